/*
 * Moves one pooled reward icon along a curved path and returns it to the pool when it arrives.
 * Init caches the Image, sets the sprite for the reward type, starts a 0.5 second path tween, and
 * returns that duration so callers can time what happens next. When the path ends, a gemstone adds
 * one to the gemstone count and plays a sound, and then the object is recycled.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 奖励道具实体脚本
/// </summary>
public class RewardItem : MonoBehaviour
{
    // 移动动画时间
    private float moveActionTime = 0.5f;
    // 是否初始化
    private bool isInit;
    private Image img;


    /// <summary>
    /// Returns the flight time, 0.5 seconds, without waiting for it to finish.
    /// </summary>
    public float Init(RewardItemType type, Vector3 pos, Vector3 targetPos)
    {
        InitComponent();
        PlayMoveAction(type, pos, targetPos);
        return moveActionTime;
    }

    private void InitComponent()
    {
        if (isInit)
        {
            return;
        }
        isInit = false;
        img = transform.GetComponent<Image>();

    }

    /// <summary>
    /// 移动动画
    /// </summary>
    /// <param name="type"></param>
    private void PlayMoveAction(RewardItemType type, Vector3 pos, Vector3 targetPos)
    {
        // 同步位置
        transform.position = pos;
        // 切换图片
        switch (type)
        {
            case RewardItemType.Gemstone:
                // Uses the same level cycle and two-digit padding as the gemstone cell, so the
                // flying icon matches the reward shown on the board.
                string levelStr = ((JewelBlockMgr.Instance.jewelBlock.jbTopModel.level - 1) % JewelBlockMgr.Instance.rewardGemstoneImgNum + 1).ToString();
                if (levelStr.Length == 1)
                {
                    levelStr = "0" + levelStr;
                }
                img.sprite = LanroViaAtlas.LoadAtlasSprite("Atlas/RewardGemstone", levelStr);
                break;
            case RewardItemType.star:
                break;
            default:
                break;
        }

        Vector3[] paths = new Vector3[3];

        // 计算中间点
        float x = transform.position.x + (targetPos.x - transform.position.x) / 2;
        // The midpoint is halfway along x but only a quarter along y. For example, start (0,0) and
        // target (4,8) give (2,2), which bends the path. Its z is 0 whatever the endpoints are.
        float y = transform.position.y + (targetPos.y - transform.position.y) / 4;

        Vector3 middlePos = new Vector3(x, y, 0);

        paths[0] = transform.position;
        paths[1] = middlePos;
        paths[2] = targetPos;

        // CatmullRom passes through all three points. InCirc starts slowly and speeds up into the
        // target.
        Tweener tweener = transform.DOPath(paths, moveActionTime, PathType.CatmullRom, PathMode.Full3D);
        tweener.SetEase(Ease.InCirc);
        tweener.OnComplete(() =>
        {
            switch (type)
            {
                case RewardItemType.Gemstone:
                    // 数量加一
                    JewelBlockMgr.Instance.jewelBlock.jbTopModel.AddNowGemstoneNum();

                    // 播放音效
                    SoundMgr.Instance.PlayEffect(GameAudioClipName.GetStar);

                    break;
                case RewardItemType.star:
                    break;
                default:
                    break;
            }

            // Recycled inside OnComplete, so the object returns to the pool only after the counter
            // update and sound.
            LanroViaObjectPool.RecycleObj(gameObject);
        });
    }







}
