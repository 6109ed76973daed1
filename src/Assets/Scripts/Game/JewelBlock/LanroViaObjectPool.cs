/*
 * Reuses objects per prefab: GetObj pops a parked copy of the prefab if there is one, else
 * instantiates one and records its prefab, and RecycleObj deactivates an object and pushes it on
 * its prefab's stack. Only objects made by GetObj can be recycled, since the prefab is looked up
 * by object.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 对象池
/// </summary>
public class LanroViaObjectPool
{
    /// <summary>
    /// 回收的对象（按预制体）
    /// </summary>
    private static Dictionary<GameObject, Stack<GameObject>> poolDic = new Dictionary<GameObject, Stack<GameObject>>();

    /// <summary>
    /// 对象对应的预制体
    /// </summary>
    private static Dictionary<GameObject, GameObject> prefabDic = new Dictionary<GameObject, GameObject>();

    /// <summary>
    /// 获取对象：有回收的就重新使用，没有就创建
    /// </summary>
    public static GameObject GetObj(GameObject prefab, Transform parent)
    {
        if (poolDic.TryGetValue(prefab, out Stack<GameObject> pool) && pool.Count > 0)
        {
            // The last one recycled is reused first, with whatever state it had when recycled.
            GameObject obj = pool.Pop();
            obj.transform.SetParent(parent);
            obj.SetActive(true);
            return obj;
        }
        GameObject newObj = Object.Instantiate(prefab, parent);
        prefabDic[newObj] = prefab;
        return newObj;
    }

    /// <summary>
    /// 回收对象
    /// </summary>
    public static void RecycleObj(GameObject obj)
    {
        obj.SetActive(false);
        GameObject prefab = prefabDic[obj];
        if (!poolDic.ContainsKey(prefab))
        {
            poolDic[prefab] = new Stack<GameObject>();
        }
        poolDic[prefab].Push(obj);
    }
}
