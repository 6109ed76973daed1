/*
 * Represents one cell of a block piece. Init sets the cell's type and colour and caches child
 * objects once, and UpdateUI picks sprites from atlases by type. Gemstone and red-packet cells
 * keep their reward icon upright every frame. Each cell also starts a repeating highlight sweep
 * over its reward icon. The remaining public methods toggle the drop shadow, the not-clickable
 * overlay and the background transparency, and reset rotations.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SmallBlockItem : MonoBehaviour
{
    /// <summary>
    /// 阴影
    /// </summary>
    private GameObject shadow;

    /// <summary>
    /// 背景图的物体
    /// </summary>
    private GameObject bg;

    /// <summary>
    /// 背景图
    /// </summary>
    private Image bgImg;

    /// <summary>
    /// 奖励物体
    /// </summary>
    private GameObject rewardObj;

    /// <summary>
    /// 奖励物体
    /// </summary>
    private Image rewardObjImg;

    /// <summary>
    /// 高光图物体
    /// </summary>
    private GameObject heightLight;

    /// <summary>
    /// 不可点击Loading
    /// </summary>
    private GameObject noClick;

    /// <summary>
    /// 小物块类型
    /// </summary>
    public SmallBlockType smallBlockType;

    /// <summary>
    /// 该颜色的类型 - 组件锁使用
    /// </summary>
    public int colorIndex;

    /// <summary>
    /// 奖励物体——缩放时间
    /// </summary>
    private float scaleTime = 0.2f;

    /// <summary>
    /// 高光效果间隔时间
    /// </summary>
    private float heightLightIntervalTime = 3.5f;

    /// <summary>
    /// 高光移动时间
    /// </summary>
    private float heightLightMoveTime = 0.6f;

    /// <summary>
    /// Guards InitComponent so Init can run many times without looking up children again or
    /// starting a second repeating highlight.
    /// </summary>
    private bool isInit;

    private void Update()
    {
        // Only these two types show the reward icon, so only they need the per-frame correction.
        if (smallBlockType == SmallBlockType.Gemstone || smallBlockType == SmallBlockType.RedPacket)
        {
            UpdateRewardUIEulerAngles();
        }
    }

    /// <summary>
    /// 初始化小物块
    /// </summary>
    /// <param name="type"></param>
    /// <param name="color"></param>
    public void Init(SmallBlockType type, int color = -1)
    {
        // Components are cached before the type is set, because UpdateUI and the toggles below use
        // them.
        InitComponent();
        smallBlockType = type;
        // The default of -1 is used as-is in the sprite names UpdateUI builds.
        colorIndex = color;
        UpdateShadowActive(false);
        UpdateNoClickActive(false);
        UpdateUI();
    }

    /// <summary>
    /// 初始化组件
    /// </summary>
    private void InitComponent()
    {
        if (isInit) return;
        isInit = true;
        shadow = transform.Find("Shadow").gameObject;
        bg = transform.Find("Bg").gameObject;
        bgImg = bg.transform.GetComponent<Image>();
        rewardObj = transform.Find("RewardObj").gameObject;
        rewardObjImg = rewardObj.GetComponent<Image>();
        heightLight = transform.Find("RewardObj/HeightLight/Light").gameObject;
        noClick = transform.Find("NoClick").gameObject;
        StartPlayHeightLightAction();
    }

    /// <summary>
    /// 更新UI
    /// </summary>
    public void UpdateUI()
    {
        // The background is re-enabled first, so a cell that was Null can be reused as a visible
        // type.
        bg.SetActive(true);
        switch (smallBlockType)
        {
            case SmallBlockType.Null:
                {
                    bg.SetActive(false);
                    rewardObj.SetActive(false);
                    break;
                }
            case SmallBlockType.Ordinary:
                {
                    // Ordinary cells use the colour number as the sprite name, so colour 3 loads
                    // "3". Coin and RedPacket prefix it with e, giving "e3".
                    bgImg.sprite = LanroViaAtlas.LoadAtlasSprite("Atlas/Gemstone", colorIndex + "");
                    rewardObj.SetActive(false);
                    break;
                }
            case SmallBlockType.Coin:
                {
                    bgImg.sprite = LanroViaAtlas.LoadAtlasSprite("Atlas/Gemstone", "e" + colorIndex + "");
                    rewardObj.SetActive(false);
                    break;
                }
            case SmallBlockType.RedPacket:
                {
                    bgImg.sprite = LanroViaAtlas.LoadAtlasSprite("Atlas/Gemstone", "e" + colorIndex + "");
                    rewardObj.SetActive(true);
                    // The gift texture is loaded and wrapped in a new Sprite on every call, with
                    // its pivot at the bottom-left corner (Vector2.zero).
                    Texture2D texture = (Texture2D)LanroViaResources.LoadResource("Texture/Gift");
                    rewardObjImg.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                    break;
                }
            case SmallBlockType.Gemstone:
                {
                    bgImg.sprite = LanroViaAtlas.LoadAtlasSprite("Atlas/Gemstone", "-1");
                    rewardObj.SetActive(true);
                    int level = JewelBlockMgr.Instance.jewelBlock.jbTopModel.level;
                    int imgNum = JewelBlockMgr.Instance.rewardGemstoneImgNum;
                    // Uses the same cycling rule as the top bar's gemstone image, so the cell
                    // shows the current level's target gemstone: level 7 with 5 images picks "02".
                    int spriteSuffixNum = (level - 1) % imgNum + 1;
                    string levelStr = spriteSuffixNum + "";
                    if (levelStr.Length == 1) { levelStr = "0" + levelStr; }
                    rewardObjImg.sprite = LanroViaAtlas.LoadAtlasSprite("Atlas/RewardGemstone", levelStr);
                    break;
                }
        }
    }

    /// <summary>
    /// 更新背景图UI角度
    /// </summary>
    public void UpdateBgUIEulerAngles()
    {
        // Setting world euler angles to zero cancels any rotation inherited from the parent piece.
        bg.transform.eulerAngles = Vector3.zero;
    }

    /// <summary>
    /// 更新奖励物体UI角度
    /// </summary>
    public void UpdateRewardUIEulerAngles()
    {
        rewardObj.transform.eulerAngles = Vector3.zero;
    }

    /// <summary>
    /// 更改阴影的显示
    /// </summary>
    /// <param name="judge"></param>
    public void UpdateShadowActive(bool judge)
    {
        if (judge)
        {
            shadow.SetActive(true);
            // The shadow is offset 5 units right and 6 down in world space. Its position is set
            // only when shown, so call this again after the cell moves.
            Vector3 pos = new Vector3(transform.position.x + 5, transform.position.y - 6, transform.position.z);
            shadow.transform.position = pos;
        }
        else
        {
            shadow.SetActive(false);
        }
    }

    /// <summary>
    /// 更改NoClick的显示
    /// </summary>
    /// <param name="judge"></param>
    public void UpdateNoClickActive(bool judge)
    {
        if (judge)
        {
            noClick.SetActive(true);
        }
        else
        {
            noClick.SetActive(false);
        }
    }

    /// <summary>
    /// 更新背景图的透明度
    /// </summary>
    /// <param name="value"></param>
    public void UpdateBgPellucidity(float value)
    {
        // Replaces the whole tint with white at the given alpha. A value of 0.5 draws the
        // background half transparent, and any earlier colour tint is lost.
        bgImg.color = new Color(1, 1, 1, value);
    }

    #region 播放动画

    /// <summary>
    /// 播放奖励物体Action
    /// </summary>
    private void PlayRewardObjAction()
    {
        // Pulses the icon's height from its current scale to 1.2 and back to 1, each half taking
        // scaleTime, looping forever.
        Sequence heightRotateSequence = DOTween.Sequence();
        Tween firstHeightRotate = rewardObj.transform.DOScaleY(1.2f, scaleTime);
        Tween secondHeightRotate = rewardObj.transform.DOScaleY(1f, scaleTime);
        heightRotateSequence.Append(firstHeightRotate);
        heightRotateSequence.Append(secondHeightRotate);
        heightRotateSequence.SetEase(Ease.Linear);
        heightRotateSequence.SetLoops(-1);

        // A second endless sequence squeezes the width to 0.7 and back at the same pace, so the
        // two run together as a 0.4 second wobble.
        Sequence transverseRotateSequence = DOTween.Sequence();
        Tween firstTransverseRotate = rewardObj.transform.DOScaleX(0.7f, scaleTime);
        Tween secondTransverseRotate = rewardObj.transform.DOScaleX(1, scaleTime);
        transverseRotateSequence.Append(firstTransverseRotate);
        transverseRotateSequence.Append(secondTransverseRotate);
        transverseRotateSequence.SetEase(Ease.Linear);
        transverseRotateSequence.SetLoops(-1);
    }

    /// <summary>
    /// 开始播放高光效果
    /// </summary>
    private void StartPlayHeightLightAction()
    {
        // InvokeRepeating looks the method up by name, so renaming PlayHeightLightMoveAction
        // silently stops the effect. The first sweep runs immediately, then one follows every 3.5
        // seconds.
        InvokeRepeating("PlayHeightLightMoveAction", 0, heightLightIntervalTime);
    }

    /// <summary>
    /// 播放高光动画
    /// </summary>
    private void PlayHeightLightMoveAction()
    {
        // Each sweep snaps the light back to x = -150, then moves it linearly to 150 over 0.6
        // seconds, well inside the 3.5 second interval.
        heightLight.transform.localPosition = new Vector3(-150, 0, 0);
        heightLight.transform.DOLocalMoveX(150, heightLightMoveTime).SetEase(Ease.Linear);
    }

    #endregion
}
