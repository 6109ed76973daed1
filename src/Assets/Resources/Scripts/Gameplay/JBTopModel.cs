/*
 * Drives the top bar: level label, the gemstone goal for the current level, stars, step count, and
 * the stop and gift buttons. Awake caches child components and wires the buttons. Start then loads
 * the saved level and fills every display, level first, so the gemstone sprite matches the loaded
 * level. Collecting gemstones through AddNowGemstoneNum calls JewelBlockMgr.PlayNextLevel once the
 * goal is met. UpdateNextLevel advances and saves the level and resets the step count. Only
 * ClearGemstoneNum resets the gemstone counter.
 */
using UnityEngine;
using UnityEngine.UI;

public class JBTopModel : MonoBehaviour
{
    /// <summary>
    /// 停止按钮
    /// </summary>
    private Button stopBtn;

    /// <summary>
    /// 关卡文本
    /// </summary>
    private Text levelTxt;

    /// <summary>
    /// 步数文本
    /// </summary>
    private Text steps;

    /// <summary>
    /// 宝石模块
    /// </summary>
    public GameObject gemstoneModel;

    /// <summary>
    /// 宝石图片
    /// </summary>
    private Image gemstonImg;

    /// <summary>
    /// 当前宝石数量
    /// </summary>
    private NumberImgItem nowGemstoneNumItem;

    /// <summary>
    /// 最大宝石数量
    /// </summary>
    private NumberImgItem maxGemstoneNumItem;

    /// <summary>
    /// 倒数数字文本
    /// </summary>
    private Text countDownNumTxt;

    /// <summary>
    /// 星星数字
    /// </summary>
    private NumberImgItem starNumItem;

    /// <summary>
    /// 星星数字文本
    /// </summary>
    private Text starNumTxt;

    /// <summary>
    /// 礼物按钮
    /// </summary>
    private Button giftBtn;

    /// <summary>
    /// 当前宝石数量
    /// </summary>
    public int nowGemstoneNum;

    /// <summary>
    /// 关卡数
    /// </summary>
    public int level = 1;

    /// <summary>
    /// 最大宝石数量
    /// </summary>
    public int maxGemstoneNum = 10;

    /// <summary>
    /// 星星数量
    /// </summary>
    public int starNum;

    /// <summary>
    /// 步数
    /// </summary>
    public int stepsNum;

    private void Awake()
    {
        Init();
    }

    private void Start()
    {
        // The level must load first, because InitGemstoneData reads it when choosing the gemstone
        // sprite.
        InitLevelData();
        InitGemstoneData();
        InitStarData();
        InitStepsData();
    }

    #region 初始化

    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        InitComponent();
    }

    /// <summary>
    /// 初始化组件
    /// </summary>
    private void InitComponent()
    {
        stopBtn = transform.Find("StopBtn").GetComponent<Button>();
        levelTxt = transform.Find("Level").GetComponent<Text>();
        steps = transform.Find("Steps").GetComponent<Text>();
        gemstoneModel = transform.Find("GemstoneModel").gameObject;
        gemstonImg = gemstoneModel.transform.Find("Gemstone").GetComponent<Image>();
        nowGemstoneNumItem = gemstoneModel.transform.Find("NowGemstoneNum").GetComponent<NumberImgItem>();
        maxGemstoneNumItem = gemstoneModel.transform.Find("MaxGemstoneNum").GetComponent<NumberImgItem>();
        countDownNumTxt = gemstoneModel.transform.Find("CountDownNum").GetComponent<Text>();
        starNumItem = transform.Find("StarModel/StarNum").GetComponent<NumberImgItem>();
        starNumTxt = transform.Find("StarModel/StarNumTxt").GetComponent<Text>();
        giftBtn = transform.Find("GiftBtn").GetComponent<Button>();

        stopBtn.onClick.AddListener(StopBtnOnClickEvent);
        giftBtn.onClick.AddListener(GiftBtnOnClickEvent);
    }

    /// <summary>
    /// 停止按钮 - 点击事件
    /// </summary>
    private void StopBtnOnClickEvent()
    {
        SoundMgr.Instance.PlayEffect(GameAudioClipName.ButtonOnClick);
        // Opening the pause window is handed to the manager's window set.
        JewelBlockMgr.Instance.jbWindows.ShowStopWindow();
    }

    /// <summary>
    /// 礼物按钮 - 点击事件
    /// </summary>
    private void GiftBtnOnClickEvent()
    {
        Debug.Log("礼物点击事件");
    }

    #endregion

    #region 更新UI

    /// <summary>
    /// 更新关卡UI
    /// </summary>
    public void UpdateLevelTxtUI()
    {
        string levelStr = "关卡：";
        // Single-digit levels get a leading zero: level 7 shows as 关卡：07, and level 12 as 关卡：12.
        if (level.ToString().Length == 1)
        {
            levelStr += "0" + level.ToString();
        }
        else
        {
            levelStr += level.ToString();
        }
        levelTxt.text = levelStr;
    }

    /// <summary>
    /// 更新宝石关卡UI
    /// </summary>
    public void UpdateGemstoneImgUI()
    {
        int imgNum = JewelBlockMgr.Instance.rewardGemstoneImgNum;
        // Cycles through the available gemstone sprites. With 5 images, level 7 gives (6 % 5) + 1
        // = 2, loaded as "02", and level 5 gives "05".
        int spriteSuffixNum = (level - 1) % imgNum + 1;
        string levelStr = spriteSuffixNum + "";
        if (levelStr.Length == 1)
        {
            levelStr = "0" + levelStr;
        }
        gemstonImg.sprite = LanroViaAtlas.LoadAtlasSprite("Atlas/RewardGemstone", levelStr);
    }

    #endregion

    #region 关卡次数数据管理

    /// <summary>
    /// 初始化关卡次数数据
    /// </summary>
    private void InitLevelData()
    {
        // Falls back to "1" when nothing is stored. int.Parse throws if the stored text is not a
        // number.
        level = int.Parse(LanroViaLocalData.GetLocalData(LocalData.Level, "1"));
        UpdateLevelTxtUI();
    }

    /// <summary>
    /// 更新下个关卡
    /// </summary>
    public void UpdateNextLevel()
    {
        level++;
        UpdateLevelTxtUI();
        UpdateGemstoneImgUI();
        // Redraws the gemstone display with whatever nowGemstoneNum holds, since this method does
        // not reset it.
        InitGemstoneData();
        InitStepsData();
        // Saved after the display update, so the next start resumes at the new level.
        LanroViaLocalData.SetLocalData(LocalData.Level, level.ToString());
    }

    #endregion

    #region 宝石数量数据管理

    /// <summary>
    /// 初始化宝石数量数据
    /// </summary>
    private void InitGemstoneData()
    {
        nowGemstoneNumItem.Init(nowGemstoneNum);
        maxGemstoneNumItem.Init(maxGemstoneNum);
        UpdateGemstoneImgUI();
        // The countdown shows how many gemstones are still needed: a goal of 10 with 4 collected
        // shows 6.
        countDownNumTxt.text = (maxGemstoneNum - nowGemstoneNum).ToString();
    }

    /// <summary>
    /// 增加当前宝石数量
    /// </summary>
    public void AddNowGemstoneNum(int addNum = 1)
    {
        // Once the goal is reached, further calls do nothing, so PlayNextLevel fires once per
        // fill.
        if (nowGemstoneNum >= maxGemstoneNum) { return; }
        nowGemstoneNum += addNum;
        nowGemstoneNumItem.Init(nowGemstoneNum);
        countDownNumTxt.text = (maxGemstoneNum - nowGemstoneNum).ToString();
        // addNum can carry the count past the goal; for example, 9 plus 3 gives 12, and the >=
        // test still triggers the level change.
        if (nowGemstoneNum >= maxGemstoneNum)
        {
            JewelBlockMgr.Instance.PlayNextLevel();
        }
    }

    /// <summary>
    /// 清空当前宝石数
    /// </summary>
    public void ClearGemstoneNum()
    {
        nowGemstoneNum = 0;
        nowGemstoneNumItem.Init(nowGemstoneNum);
        countDownNumTxt.text = (maxGemstoneNum - nowGemstoneNum).ToString();
        UpdateGemstoneImgUI();
    }

    /// <summary>
    /// 判断宝石数量是否足够过关
    /// </summary>
    /// <param name="num"></param>
    /// <returns></returns>
    public bool JudgeGemstoneNumCanPlayNextLevel(int num)
    {
        // Checks, without changing state, whether adding num would meet the goal: 8 collected plus
        // 2 with a goal of 10 returns true.
        if (nowGemstoneNum + num >= maxGemstoneNum)
        {
            return true;
        }
        return false;
    }

    #endregion

    #region 星星数量数据管理

    /// <summary>
    /// 初始化星星数量数据
    /// </summary>
    private void InitStarData()
    {
        starNumItem.Init(starNum);
        starNumTxt.text = starNum.ToString();
    }

    /// <summary>
    /// 增加星星数值
    /// </summary>
    /// <param name="addNum"></param>
    public void AddStarNum(int addNum = 1)
    {
        // No upper limit is applied. The image digits and the text label both show the same total.
        starNum += addNum;
        starNumItem.Init(starNum);
        starNumTxt.text = starNum.ToString();
    }

    #endregion

    #region 步数数据管理

    /// <summary>
    /// 初始化步数数据
    /// </summary>
    public void InitStepsData()
    {
        // Called at start and on every level change, so steps are counted per level.
        stepsNum = 0;
        steps.text = "步数：" + stepsNum.ToString();
    }

    /// <summary>
    /// 增加步数数据
    /// </summary>
    public void AddStepNum(int addNum = 1)
    {
        stepsNum += addNum;
        steps.text = "步数：" + stepsNum.ToString();
    }

    #endregion
}
