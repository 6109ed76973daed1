/*
 * Drives one background cell of the jewel board. Init stores the cell type, preview flag and
 * color, resets the removed and TNT state, and then UpdateUI picks the sprites and child objects
 * for that BgBlockType. Other calls change the cell later: UpdateRemoveUI shows a cleared block,
 * UpdateOverActive fades a finished overlay, UpdateTntCountDown counts a TNT block down, and
 * PlayGetRewardRotateAction plays a flip whose length it returns to the caller. Child lookups
 * happen once, guarded by isInit, and that same first call starts a highlight sweep that repeats
 * for the object's lifetime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;

/// <summary>
/// 背景方块脚本
/// </summary>
public class BgBlockItem : MonoBehaviour
{
    private GameObject placeObj;
    private Image placeObjImg;

    private GameObject overObj;

    private Image overObjImg;

    // 完成图片动画效果时间
    private float overObjImgFadeTime = 0.2f;

    private GameObject rewardObj;

    private Image rewardObjImg;
    private Image bubbleImg;

    private GameObject tnt;
    private Text tntCountDown;

    // 默认倒数数量
    private int tntDefaultCountDown = 10;

    // 亮光对象
    private GameObject heightLight;

    // 放大动画时间
    private float scaleTime = 0.2f;


    // 方块移动距离
    private float rotateMoveYDistance = 75;
    // 每次旋转一周动画时间
    private float rotateActionTime = 0.15f;
    // 转动视觉表现周期数
    private int rotateNum = 3;

    // 动画的间隔时间
    private float rotateWaitInterval = 0.2f;
    /// <summary>
    /// Pause after the block has landed and before the red packet window opens.
    /// </summary>
    private float rotateWaitInterval2 = 0.1f;

    // 亮光移动间隔时间
    private float heightLightIntervalTime = 3.5f;
    // 亮光移动动画时间
    private float heightLightMoveTime = 0.6f;


    /// <summary>
    /// Guards InitComponent, so the child lookups and the repeating highlight start only once,
    /// however many times Init runs.
    /// </summary>
    private bool isInit;

    // 背景方块类型
    public BgBlockType bgBlockType;

    // 是否是预览
    public bool isPreview;

    // 颜色下标
    public int colorIndex;

    // 是否是已移除方块
    public bool isRemove;

    // 移除方块对应的颜色
    public int removeColorIndex;

    /// <summary>
    /// When true, UpdateUI returns early for a TNT cell, so a countdown already in progress is not
    /// reset by a later refresh.
    /// </summary>
    public bool isTnt;
    /// <summary>
    /// Values of zero or less mean no custom maximum, and the default of 10 is used. Init sets it
    /// to -1, so SetTntMaxCountDown must be called after Init for its value to stick.
    /// </summary>
    public int tntMaxCountDown;
    public int tntNowCountDown;


    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="type">类型</param>
    /// <param name="preview">是否是预览</param>
    public void Init(BgBlockType type = BgBlockType.Null, bool preview = false, int color = -1)
    {
        InitComponent();

        bgBlockType = type;
        isPreview = preview;
        colorIndex = color;
        // Clears any custom TNT maximum from an earlier use of this cell.
        tntMaxCountDown = -1;

        // 重置数据
        isRemove = false;

        // 重置数据
        isTnt = false;

        // Must come after InitComponent, because UpdateUI uses the cached child references.
        UpdateUI();

    }


    private void InitComponent()
    {
        if (isInit)
        {
            return;
        }
        isInit = true;

        placeObj = transform.Find("PlaceObj").gameObject;
        placeObjImg = placeObj.GetComponent<Image>();

        overObj = transform.Find("OverObj").gameObject;
        overObjImg = overObj.GetComponent<Image>();

        rewardObj = transform.Find("RewardObj").gameObject;
        rewardObjImg = rewardObj.GetComponent<Image>();
        bubbleImg = rewardObj.transform.Find("Bubble").GetComponent<Image>();

        tnt = transform.Find("Tnt").gameObject;
        tntCountDown = tnt.transform.Find("CountDown").GetComponent<Text>();


        heightLight = transform.Find("RewardObj/HeightLight/Light").gameObject;

        // Runs only on the first initialization, so the sweep is never scheduled twice.
        StartPlayHeightLightAction();

    }

    /// <summary>
    /// 更新方块UI表现
    /// </summary>
    public void UpdateUI()
    {
        // Hides the TNT and finished overlays first. Only the TNT case turns its child back on.
        tnt.gameObject.SetActive(false);

        overObj.gameObject.SetActive(false);

        if (isPreview)
        {
            // Preview cells are drawn at half opacity, so the player can see where a dragged piece
            // would land.
            placeObjImg.color = new Color(1, 1, 1, 0.5f);
            rewardObjImg.color = new Color(1, 1, 1, 0.5f);
            bubbleImg.color = new Color(1, 1, 1, 0.5f);
        }
        else
        {
            placeObjImg.color = new Color(1, 1, 1, 1);
            rewardObjImg.color = new Color(1, 1, 1, 1);
            bubbleImg.color = new Color(1, 1, 1, 1);
        }


        switch (bgBlockType)
        {
            case BgBlockType.Null:
                placeObj.SetActive(false);
                rewardObj.SetActive(false);
                break;
            case BgBlockType.Ordinary:
                // 用来预览拖拽颜色 
                placeObj.SetActive(true);
                placeObjImg.sprite = LanroViaAtlas.LoadAtlasSprite("Atlas/Gemstone", colorIndex.ToString());
                rewardObj.SetActive(false);
                break;
            case BgBlockType.Coin:
                // 货币方块
                placeObj.SetActive(true);
                // Coin cells use the color sprite with an "e" prefix. After the flip animation
                // they become Ordinary and show the plain color sprite.
                placeObjImg.sprite = LanroViaAtlas.LoadAtlasSprite("Atlas/Gemstone", "e" + colorIndex.ToString());
                rewardObj.SetActive(false);
                break;
            case BgBlockType.RedPacket:

                // 转珠次数奖励方块
                placeObj.SetActive(true);
                placeObjImg.sprite = LanroViaAtlas.LoadAtlasSprite("Atlas/Gemstone", "e" + colorIndex.ToString());

                rewardObj.SetActive(true);
                // Builds a new Sprite from the whole Gift texture, with its pivot at the
                // bottom-left corner.
                Texture2D texture = (Texture2D)LanroViaResources.LoadResource("Texture/Gift");
                rewardObjImg.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                break;
            case BgBlockType.Gemstone:
                // 宝石方块
                placeObj.SetActive(true);
                placeObjImg.sprite = LanroViaAtlas.LoadAtlasSprite("Atlas/Gemstone", "-1");

                rewardObj.SetActive(true);
                int level = JewelBlockMgr.Instance.jewelBlock.jbTopModel.level;

                int imgNum = JewelBlockMgr.Instance.rewardGemstoneImgNum;

                // Cycles the reward image through 1 to imgNum as the level rises. For example,
                // level 7 with imgNum 5 gives 6 % 5 + 1 = 2.
                int spriteSuffixNum = (level - 1) % imgNum + 1;


                string spriteSuffixNumStr = spriteSuffixNum.ToString();
                if (spriteSuffixNumStr.Length == 1)
                {
                    // Pads to two digits to match the atlas names, so 2 becomes "02".
                    spriteSuffixNumStr = "0" + spriteSuffixNumStr;
                }
                rewardObjImg.sprite = LanroViaAtlas.LoadAtlasSprite("Atlas/RewardGemstone", spriteSuffixNumStr);
                break;
            case BgBlockType.Tnt:

                placeObj.SetActive(false);
                rewardObj.SetActive(false);
                tnt.SetActive(true);
                // 避免重复初始化
                if (isTnt)
                {
                    // Returns instead of breaking, so an existing TNT keeps its current count and
                    // text.
                    return;
                }

                isTnt = true;
                tntNowCountDown = tntDefaultCountDown;

                // 小于0表示没有
                if (tntMaxCountDown > 0)
                {
                    // A custom maximum replaces the default of 10. A value of 0 or -1 keeps the
                    // default.
                    tntNowCountDown = tntMaxCountDown;
                }

                string countDown = tntNowCountDown.ToString();
                if (countDown.Length == 1)
                {
                    countDown = "0" + countDown;
                }
                tntCountDown.text = countDown;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 更新流程完成状态表现
    /// </summary>
    /// <param name="over">是否流程完成</param>
    public void UpdateOverActive(bool over)
    {
        if (over)
        {
            overObj.SetActive(true);

            overObjImg.color = new Color(1, 1, 1, 0);

            overObjImg.DOFade(1, overObjImgFadeTime).SetEase(Ease.InCirc);
        }
        else
        {
            // Fades from whatever alpha the overlay has now, and deactivates it only when the fade
            // ends.
            overObjImg.DOFade(0, overObjImgFadeTime).OnComplete(() =>
            {
                overObj.SetActive(false);
            });
        }
    }

    public void UpdateRemoveUI(int removeColor)
    {
        // Records the cleared color, so the cell keeps it even after bgBlockType changes later.
        isRemove = true;
        removeColorIndex = removeColor;

        placeObj.SetActive(true);
        // 显示已消除方块
        switch (bgBlockType)
        {
            case BgBlockType.Ordinary:
                placeObjImg.sprite = LanroViaAtlas.LoadAtlasSprite("Atlas/Gemstone", removeColorIndex.ToString());
                break;
            case BgBlockType.Coin:
                placeObjImg.sprite = LanroViaAtlas.LoadAtlasSprite("Atlas/Gemstone", "e" + removeColorIndex.ToString());
                break;
            case BgBlockType.Tnt:
                // A cleared TNT shows nothing in the place slot. Gemstone and RedPacket keep
                // whatever sprite UpdateUI last set.
                placeObj.SetActive(false);
                break;
            case BgBlockType.Gemstone:
            case BgBlockType.RedPacket:
                break;
            default:
                break;
        }
    }

    public bool UpdateTntCountDown()
    {
        // Returns true only on the call that reaches exactly 0. Later calls go negative and return
        // false, and their text, such as "-1", is not padded.
        tntNowCountDown--;
        string countDown = tntNowCountDown.ToString();

        if (countDown.Length == 1)
        {
            countDown = "0" + countDown;
        }
        tntCountDown.text = countDown;

        if (tntNowCountDown == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 振幅动画
    /// </summary>
    private void PlayRewardObjAction()
    {
        // 上下振动效果
        Sequence sequenceY = DOTween.Sequence();
        Tween moveUpY = rewardObj.transform.DOScaleY(1.2f, scaleTime);
        Tween moveDownY = rewardObj.transform.DOScaleY(1f, scaleTime);
        sequenceY.Append(moveUpY);
        sequenceY.Append(moveDownY);
        sequenceY.SetEase(Ease.Linear);
        // Both sequences loop without end and run together. Each 0.4 second cycle stretches the
        // reward to 1.2 in height while narrowing it to 0.7 in width, then restores it.
        sequenceY.SetLoops(-1);

        // 左右振动效果
        Sequence sequenceX = DOTween.Sequence();
        Tween moveLeftX = rewardObj.transform.DOScaleX(0.7f, scaleTime);
        Tween moveRightX = rewardObj.transform.DOScaleX(1, scaleTime);
        sequenceX.Append(moveLeftX);
        sequenceX.Append(moveRightX);
        sequenceX.SetEase(Ease.Linear);
        sequenceX.SetLoops(-1);
    }

    /// <summary>
    /// 旋转翻牌动画
    /// </summary>
    public float PlayGetRewardRotateAction()
    {
        StartCoroutine(StartPlayGetRewardRotateAction());

        // Total time the caller should wait: the start delay, the rise, rotateNum spins and the
        // fall (3 + 2 steps of 0.15), and the final pause. That is 0.2 + 0.75 + 0.1 = 1.05
        // seconds, matching the coroutine's two waits.
        return rotateWaitInterval + rotateActionTime * (rotateNum + 2) + rotateWaitInterval2;
    }




    IEnumerator StartPlayGetRewardRotateAction()
    {
        yield return new WaitForSeconds(rotateWaitInterval);

        // 播放音效
        SoundMgr.Instance.PlayEffect(GameAudioClipName.GetStar);


        // 上下振动效果
        Sequence sequenceY = DOTween.Sequence();
        Tween moveUpY = placeObj.transform.DOLocalMoveY(rotateMoveYDistance, rotateActionTime);
        // RotateMode.FastBeyond360 makes each loop turn a full 360° instead of being treated as no
        // rotation. Three loops take 0.45 seconds.
        Tween moveRotate = placeObj.transform.DOLocalRotate(new Vector3(0, 360, 0), rotateActionTime, RotateMode.FastBeyond360).SetLoops(rotateNum);
        Tween moveDownY = placeObj.transform.DOLocalMoveY(0, rotateActionTime).OnComplete(() =>
        {
            // A coin cell turns into an ordinary cell once it lands, so it then shows its plain
            // color sprite.
            if (bgBlockType == BgBlockType.Coin)
            {
                bgBlockType = BgBlockType.Ordinary;
                UpdateUI();
            }
        });

        sequenceY.Append(moveUpY);
        sequenceY.Append(moveRotate);
        sequenceY.Append(moveDownY);
        sequenceY.SetEase(Ease.Linear);


        // Equals the sequence length (0.75) plus the landing pause (0.1), so the window opens
        // after the block is back in place.
        float waitTime = rotateActionTime * (rotateNum + 2) + rotateWaitInterval2;
        yield return new WaitForSeconds(waitTime);

        JewelBlockMgr.Instance.jbWindows.ShowRedPacketWindow(transform.position);

        // 播放音效
        SoundMgr.Instance.PlayEffect(GameAudioClipName.AddRotateNum);

    }

    /// <summary>
    /// 高光
    /// </summary>
    private void StartPlayHeightLightAction()
    {
        // Called by method name, so renaming PlayHeightLightMoveAction would silently stop the
        // sweep. The first sweep runs at once, then one every 3.5 seconds.
        InvokeRepeating("PlayHeightLightMoveAction", 0, heightLightIntervalTime);
    }
    private void PlayHeightLightMoveAction()
    {
        // Snaps the light back to the left edge before each sweep. A 0.6 second move to +150
        // leaves it hidden for the rest of the interval.
        heightLight.transform.localPosition = new Vector3(-150, 0, 0);
        heightLight.transform.DOLocalMoveX(150, heightLightMoveTime).SetEase(Ease.Linear);
    }



    /// <summary>
    /// 设置放入方块的最大倒计时（目前用在自定义关卡上）
    /// </summary>
    /// <param name="max"></param>
    public void SetTntMaxCountDown(int max)
    {
        tntMaxCountDown = max;
        // Clears the TNT guard so UpdateUI applies the new maximum, even to a cell that already
        // has a countdown.
        isTnt = false;
        UpdateUI();
    }
}
