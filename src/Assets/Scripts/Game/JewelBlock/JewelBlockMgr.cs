/*
 * Runs one jewel-block game through a scene-wide singleton. At startup it finds the JewelBlock on
 * this object and the JBWindows on a child named "Windows", then starts the first level shortly
 * after. Winning and retrying clear the boards, then a shared coroutine rebuilds the level after a
 * delay.
 */
using System.Collections;
using UnityEngine;

public class JewelBlockMgr : MonoBehaviour
{
    private static JewelBlockMgr instance;
    public static JewelBlockMgr Instance { get { return instance; } }

    private void Awake()
    {
        // A later copy leaves the first instance registered and does not replace it.
        if (instance != null)
        {
            return;
        }
        instance = this;
    }

    public JewelBlock jewelBlock;
    public JBWindows jbWindows;

    private void Start()
    {
        Init();
    }

    private void Init()
    {
        InitComponent();
        // Calls PlayGame by name 0.2 seconds later, so renaming that method would break this call.
        Invoke("PlayGame", 0.2f);
    }

    private void InitComponent()
    {
        jewelBlock = transform.GetComponent<JewelBlock>();
        jbWindows = transform.Find("Windows").GetComponent<JBWindows>();
    }

    //开始游戏
    public void PlayGame()
    {
        jbWindows.ShowLevelTips();
        jewelBlock.CreateBgBlockItems();
        jewelBlock.CreateTnt();
        jewelBlock.CreateChooseBlockItems();
    }

    //进入下一关
    public void PlayNextLevel()
    {
        SoundMgr.Instance.PlayEffect(GameAudioClipName.NextLevel);
        jbWindows.ShowWinWindow();
        jewelBlock.ClearBgBlockItems();
        jewelBlock.ClearChooseBlockItems();
        float showWinWindowTime = jbWindows.ReturnShowWinWindowTime();
        jewelBlock.jbBottomModel.InitRotateProgressValue();
        StartCoroutine(StartCreateNextLevel(showWinWindowTime));
    }

    private IEnumerator StartCreateNextLevel(float time)
    {
        // Waits as long as the win window takes to show. Background items are not recreated here,
        // unlike in PlayGame.
        yield return new WaitForSeconds(time);
        jewelBlock.jbTopModel.UpdateNextLevel();
        jewelBlock.jbTopModel.ClearGemstoneNum();
        jewelBlock.CreateTnt();
        jewelBlock.CreateChooseBlockItems();
        jbWindows.ShowLevelTips();
    }

    public int rewardGemstoneImgNum = 33;

    //复活游戏
    public void ReviveGame()
    {
        if (!jewelBlock.isBoom)
        {
            // Without an explosion, reviving clears background items; after one, it only resets
            // the flag.
            jewelBlock.ClearReviveGameBgBlockItems();        
        }
        else
        {
            jewelBlock.isBoom = false;
        }
        jewelBlock.PlayGameReviveAction();
        jewelBlock.JudgeGameOver();
    }

    //重开游戏
    public void AgainGame()
    {
        SoundMgr.Instance.PlayEffect(GameAudioClipName.GameOver);
        jewelBlock.ClearBgBlockItems();
        jewelBlock.ClearChooseBlockItems();
        // Lowers the level by one before the shared next-level routine runs after its fixed 0.25
        // second wait.
        jewelBlock.jbTopModel.level--;
        jewelBlock.jbBottomModel.InitRotateProgressValue();
        StartCoroutine(StartCreateNextLevel(0.25f));
    }
}
