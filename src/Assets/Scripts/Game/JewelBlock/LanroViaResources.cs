using UnityEngine;

/// <summary>
/// 资源加载
/// </summary>
public class LanroViaResources
{
    /// <summary>
    /// 从Resources加载资源
    /// </summary>
    public static Object LoadResource(string path)
    {
        return Resources.Load(path);
    }
}
