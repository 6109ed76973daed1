/*
 * Shows and hides the popup windows under the scene's Windows node. Awake finds each window and
 * button by child name and wires the four button listeners, so those children must exist when it
 * wakes. The level banner and the win window hide themselves after a coroutine timer; the revive
 * window's buttons close it and hand off to JewelBlockMgr, the red packet button adds a star
 * through the top model, and the stop window's button only closes it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 弹窗管理（根节点下的Windows）
/// </summary>
public class JBWindows : MonoBehaviour
{
    /// <summary>
    /// 关卡提示
    /// </summary>
    private GameObject levelTips;

    /// <summary>
    /// 关卡提示文本
    /// </summary>
    private Text levelTipsTxt;

    /// <summary>
    /// 过关弹窗
    /// </summary>
    private GameObject winWindow;

    /// <summary>
    /// 复活弹窗
    /// </summary>
    private GameObject reviveWindow;

    /// <summary>
    /// 复活按钮
    /// </summary>
    private Button reviveBtn;

    /// <summary>
    /// 重新开始按钮
    /// </summary>
    private Button againBtn;

    /// <summary>
    /// 红包弹窗
    /// </summary>
    private GameObject redPacketWindow;

    /// <summary>
    /// 领取红包按钮
    /// </summary>
    private Button getBtn;

    /// <summary>
    /// 暂停弹窗
    /// </summary>
    private GameObject stopWindow;

    /// <summary>
    /// 继续按钮
    /// </summary>
    private Button continueBtn;

    /// <summary>
    /// 关卡提示显示时间
    /// </summary>
    private float levelTipsShowTime = 1f;

    /// <summary>
    /// 过关弹窗显示时间
    /// </summary>
    private float winWindowShowTime = 1.5f;

    private void Awake()
    {
        InitComponent();
    }

    #region 初始化

    /// <summary>
    /// 初始化组件
    /// </summary>
    private void InitComponent()
    {
        levelTips = transform.Find("LevelTips").gameObject;
        levelTipsTxt = levelTips.transform.Find("LevelTxt").GetComponent<Text>();
        winWindow = transform.Find("WinWindow").gameObject;
        reviveWindow = transform.Find("ReviveWindow").gameObject;
        reviveBtn = reviveWindow.transform.Find("ReviveBtn").GetComponent<Button>();
        againBtn = reviveWindow.transform.Find("AgainBtn").GetComponent<Button>();
        redPacketWindow = transform.Find("RedPacketWindow").gameObject;
        getBtn = redPacketWindow.transform.Find("GetBtn").GetComponent<Button>();
        stopWindow = transform.Find("StopWindow").gameObject;
        continueBtn = stopWindow.transform.Find("ContinueBtn").GetComponent<Button>();

        reviveBtn.onClick.AddListener(ReviveBtnOnClickEvent);
        againBtn.onClick.AddListener(AgainBtnOnClickEvent);
        getBtn.onClick.AddListener(GetBtnOnClickEvent);
        continueBtn.onClick.AddListener(ContinueBtnOnClickEvent);
    }

    #endregion

    #region 显示弹窗

    /// <summary>
    /// 显示关卡提示
    /// </summary>
    public void ShowLevelTips()
    {
        string levelStr = JewelBlockMgr.Instance.jewelBlock.jbTopModel.level.ToString();
        // Level 7 shows as 07, 12 stays 12, and 100 keeps three digits.
        if (levelStr.Length == 1)
        {
            levelStr = "0" + levelStr;
        }
        levelTipsTxt.text = "关卡" + levelStr;
        levelTips.SetActive(true);
        // Showing it again before the timer ends starts a second timer while the first still hides
        // it: shown at 0 s and 0.5 s, it goes at 1 s.
        StartCoroutine(StartHideWindow(levelTips, levelTipsShowTime));
    }

    /// <summary>
    /// 显示过关弹窗
    /// </summary>
    public void ShowWinWindow()
    {
        winWindow.SetActive(true);
        StartCoroutine(StartHideWindow(winWindow, winWindowShowTime));
    }

    /// <summary>
    /// 返回过关弹窗显示时间
    /// </summary>
    public float ReturnShowWinWindowTime()
    {
        // Lets callers wait as long as the win window stays up.
        return winWindowShowTime;
    }

    /// <summary>
    /// 显示复活弹窗
    /// </summary>
    public void ShowReviveWindow()
    {
        reviveWindow.SetActive(true);
    }

    /// <summary>
    /// 显示红包弹窗（从获得红包的格子处打开）
    /// </summary>
    public void ShowRedPacketWindow(Vector3 pos)
    {
        redPacketWindow.SetActive(true);
        // The window is moved after it is shown and stays at that position until the next call.
        redPacketWindow.transform.position = pos;
    }

    /// <summary>
    /// 显示暂停弹窗
    /// </summary>
    public void ShowStopWindow()
    {
        stopWindow.SetActive(true);
    }

    /// <summary>
    /// 一段时间后隐藏弹窗
    /// </summary>
    private IEnumerator StartHideWindow(GameObject window, float time)
    {
        // WaitForSeconds counts scaled game time, so the delay follows Time.timeScale.
        yield return new WaitForSeconds(time);
        window.SetActive(false);
    }

    #endregion

    #region 按钮事件

    /// <summary>
    /// 复活按钮 - 点击事件
    /// </summary>
    private void ReviveBtnOnClickEvent()
    {
        SoundMgr.Instance.PlayEffect(GameAudioClipName.ButtonOnClick);
        reviveWindow.SetActive(false);
        // The window is closed before ReviveGame runs, so nothing that call opens is hidden by
        // this handler.
        JewelBlockMgr.Instance.ReviveGame();
    }

    /// <summary>
    /// 重新开始按钮 - 点击事件
    /// </summary>
    private void AgainBtnOnClickEvent()
    {
        SoundMgr.Instance.PlayEffect(GameAudioClipName.ButtonOnClick);
        reviveWindow.SetActive(false);
        JewelBlockMgr.Instance.AgainGame();
    }

    /// <summary>
    /// 领取红包按钮 - 点击事件
    /// </summary>
    private void GetBtnOnClickEvent()
    {
        SoundMgr.Instance.PlayEffect(GameAudioClipName.ButtonOnClick);
        JewelBlockMgr.Instance.jewelBlock.jbTopModel.AddStarNum();
        redPacketWindow.SetActive(false);
    }

    /// <summary>
    /// 继续按钮 - 点击事件
    /// </summary>
    private void ContinueBtnOnClickEvent()
    {
        SoundMgr.Instance.PlayEffect(GameAudioClipName.ButtonOnClick);
        // Only closes the window; this handler does nothing else to the game.
        stopWindow.SetActive(false);
    }

    #endregion
}
