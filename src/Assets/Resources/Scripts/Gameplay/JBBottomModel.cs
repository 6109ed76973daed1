/*
 * Runs the rotate panel: a progress counter rises one step per AddRotateProgressValue call and,
 * once it reaches targetRotateProgressValue, turns into a stored rotation charge after a short
 * delay. The rotate button spends a charge, while the video button grants a rotation without
 * spending one. Both buttons set isRotate and put the board's chosen blocks into rotate mode
 * through JewelBlockMgr. UpdateRotateModelUI picks which button shows from canRotateNum and then
 * animates the fill bar toward the current ratio. Awake caches the child components and resets
 * every counter before any other method runs.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class JBBottomModel : MonoBehaviour
{
    /// <summary>
    /// 旋转进度
    /// </summary>
    private Image rotateProgress;

    /// <summary>
    /// 旋转按钮
    /// </summary>
    private Button rotateBtn;

    /// <summary>
    /// 视频获取旋转次数按钮
    /// </summary>
    private Button videoBtn;

    /// <summary>
    /// 数字背景
    /// </summary>
    private GameObject numBg;

    /// <summary>
    /// 旋转次数数字
    /// </summary>
    private NumberImgItem rotateNum;

    /// <summary>
    /// 添加旋转次数Action
    /// </summary>
    private AddRotateNumAction addRotateNumAction;

    /// <summary>
    /// 旋转进度值
    /// </summary>
    public int rotateProgressValue;

    /// <summary>
    /// 目标旋转进度值
    /// </summary>
    public int targetRotateProgressValue = 10;

    /// <summary>
    /// 可旋转次数
    /// </summary>
    public int canRotateNum;

    /// <summary>
    /// 是否有旋转
    /// </summary>
    public bool isRotate;

    private void Awake()
    {
        Init();
    }

    #region 初始化数据

    /// <summary>
    /// Components must be found before InitRotateProgressValue, because that reset redraws the UI
    /// through the cached references.
    /// </summary>
    private void Init()
    {
        InitComponent();
        InitRotateProgressValue();
    }

    /// <summary>
    /// 初始化组件
    /// </summary>
    private void InitComponent()
    {
        rotateProgress = transform.Find("RotateModel/RotateProgress").GetComponent<Image>();
        rotateBtn = transform.Find("RotateModel/RotateBtn").GetComponent<Button>();
        videoBtn = transform.Find("RotateModel/VideoBtn").GetComponent<Button>();
        numBg = transform.Find("RotateModel/NumBg").gameObject;
        rotateNum = numBg.transform.Find("RotateNum").GetComponent<NumberImgItem>();
        addRotateNumAction = transform.Find("RotateModel/AddRotateNumAction").GetComponent<AddRotateNumAction>();

        rotateBtn.onClick.AddListener(RotateBtnOnClick);
        videoBtn.onClick.AddListener(VideoBtnOnClick);
    }

    #endregion

    #region 事件

    /// <summary>
    /// 旋转按钮 - 点击事件
    /// </summary>
    private void RotateBtnOnClick()
    {
        SoundMgr.Instance.PlayEffect(GameAudioClipName.ButtonOnClick);
        isRotate = true;
        // There is no lower bound check here. UpdateRotateModelUI only shows this button while
        // canRotateNum is above zero, and UpdateIsRotateUI hides it right after the click.
        canRotateNum--;
        JewelBlockMgr.Instance.jewelBlock.SetChooseBlockItemsRotateState();
        UpdateIsRotateUI();
    }

    /// <summary>
    /// 视频按钮 - 点击事件
    /// </summary>
    private void VideoBtnOnClick()
    {
        Debug.Log("视频按钮点击");
        SoundMgr.Instance.PlayEffect(GameAudioClipName.ButtonOnClick);
        isRotate = true;
        JewelBlockMgr.Instance.jewelBlock.SetChooseBlockItemsRotateState();
        UpdateIsRotateUI();
        // Fills the bar straight to full instead of animating it, and leaves rotateProgressValue
        // unchanged.
        rotateProgress.fillAmount = 1;
        JewelBlockMgr.Instance.jewelBlock.JudgeGameOver();
    }

    #endregion

    #region 更新UI

    /// <summary>
    /// 更新旋转模块UI
    /// </summary>
    public void UpdateRotateModelUI()
    {
        
        // With charges left, the rotate button and its count badge are shown; at zero, only the
        // video button is offered.
        if (canRotateNum > 0)
        {
            rotateBtn.gameObject.SetActive(true);
            videoBtn.gameObject.SetActive(false);
            numBg.SetActive(true);
            rotateNum.Init(canRotateNum);
        }
        else
        {
            rotateBtn.gameObject.SetActive(false);
            videoBtn.gameObject.SetActive(true);
            numBg.SetActive(false);
        }
        // Re-animates the bar from its current fill. After ClearProgressValue the value is 0, so
        // the bar runs back down to empty.
        UpdateRotateProgressUI(rotateProgressValue);
    }

    /// <summary>
    /// 更新旋转进度值UI
    /// </summary>
    /// <param name="value"></param>
    private void UpdateRotateProgressUI(int value)
    {
        rotateProgressValue = value;
        // The float cast avoids integer division: 3 of 10 gives 0.3, not 0.
        StartCoroutine(StartUpdateRotateProgressUI((float)rotateProgressValue / targetRotateProgressValue));
    }

    /// <summary>
    ///更新 是否可旋转UI
    /// </summary>
    private void UpdateIsRotateUI()
    {
        // Both buttons are hidden while a rotation is in progress. Only the remaining-charge badge
        // stays, and it is hidden too when no charges remain.
        rotateBtn.gameObject.SetActive(false);
        videoBtn.gameObject.SetActive(false);
        if(canRotateNum <= 0)
        {
            numBg.SetActive(false);
            return;
        }
        numBg.SetActive(true);
        rotateNum.Init(canRotateNum);
    }

    /// <summary>
    /// 开始对旋转进度条进行UI更新
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    private IEnumerator StartUpdateRotateProgressUI(float value)
    {
        // Moves the fill by 0.02 per frame toward the target, in whichever direction is needed;
        // going from 0.3 to 0.4 takes five frames.
        float addValue = 0.02f;
        if (value < rotateProgress.fillAmount)
        {
            addValue = -addValue;
        }
        while (rotateProgress.fillAmount != value)
        {
            rotateProgress.fillAmount += addValue;
            // An overshoot is clamped to the exact target, so the inequality test in the loop ends
            // instead of stepping past the value.
            if(addValue < 0)
            {
                if(rotateProgress.fillAmount <= value)
                {
                    rotateProgress.fillAmount = value;
                }
            }
            else if(rotateProgress.fillAmount >= value)
            {
                rotateProgress.fillAmount = value;
            }
            yield return null;
        }
    }

    #endregion

    #region 对旋转按钮的游戏数据初始化

    public void InitRotateProgressValue()
    {
        // isRotate is cleared only here in this class, so progress stays frozen after a rotation
        // until this reset runs.
        isRotate = false;
        canRotateNum = 0;
        rotateProgressValue = 0;
        UpdateRotateModelUI();
    }

    /// <summary>
    /// 增加旋转进度值
    /// </summary>
    public void AddRotateProgressValue()
    {
        // While a rotation is pending, progress does not build up.
        if (isRotate) { return; }
        if(rotateProgressValue < targetRotateProgressValue)
        {
            rotateProgressValue++;
            UpdateRotateProgressUI(rotateProgressValue);
            // Reaching the target starts the conversion. During the 0.2 second wait the value
            // stays at the target, so the check above blocks further increments until it is reset
            // to 0.
            if(rotateProgressValue == targetRotateProgressValue)
            {
                StartCoroutine(ClearProgressValue());
            }
        }
    }

    /// <summary>
    /// 清空进度值
    /// </summary>
    /// <returns></returns>
    private IEnumerator ClearProgressValue()
    {
        yield return new WaitForSeconds(0.2f); //0.2秒后增加旋转次数
        canRotateNum++;
        rotateProgressValue = 0;
        SoundMgr.Instance.PlayEffect(GameAudioClipName.AddRotateNum);
        // The board re-evaluates game over once the new charge exists, before the panel is
        // redrawn.
        JewelBlockMgr.Instance.jewelBlock.JudgeGameOver();
        addRotateNumAction.Play();
        UpdateRotateModelUI();
    }

    #endregion
}
