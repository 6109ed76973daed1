/*
 * Spawns reward icons that fly across the screen. Awake loads the RewardItem prefab, and
 * CreateRewardItem takes a pooled instance parented under this object and starts its flight from
 * pos. A gemstone flies to the gemstone counter in the top panel. Any other type gets a target
 * equal to its start point.
 */
using DG.Tweening;
using UnityEngine;

public class RewardActionItemsParent : MonoBehaviour
{
    private GameObject rewardItemPrefab;

    private void Awake()
    {
        InitComponent();
    }

    private void InitComponent()
    {
        // 奖励展示物预制体
        rewardItemPrefab = (GameObject)LanroViaResources.LoadResource("Prefabs/RewardItem");

    }

    /// <summary>
    /// 创建奖励移动物
    /// </summary>
    /// <param name="type"></param>
    public void CreateRewardItem(RewardItemType type, Vector3 pos)
    {
        // Relies on Awake having loaded the prefab before the first call.
        GameObject rewardItemObj = LanroViaObjectPool.GetObj(rewardItemPrefab, transform);
        RewardItem rewardItem = rewardItemObj.GetComponent<RewardItem>();
        Vector3 targetPos = pos;
        switch (type)
        {
            case RewardItemType.Gemstone:
                // 原来的位置
                targetPos = JewelBlockMgr.Instance.jewelBlock.jbTopModel.gemstoneModel.transform.position;
                break;
            case RewardItemType.star:
                break;
            default:
                break;
        }
        // For star, targetPos still equals pos, so the icon's path starts and ends at the same
        // point.
        rewardItem.Init(type, pos, targetPos);
    }

}
