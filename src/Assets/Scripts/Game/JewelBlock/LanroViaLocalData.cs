/*
 * Keeps string values in PlayerPrefs under the LocalData key's name, so LocalData.Level is stored
 * as Level; each write is saved to disk at once.
 */
using UnityEngine;

/// <summary>
/// 本地数据存取
/// </summary>
public class LanroViaLocalData
{
    /// <summary>
    /// 读取本地数据
    /// </summary>
    public static string GetLocalData(LocalData key, string defaultValue)
    {
        return PlayerPrefs.GetString(key.ToString(), defaultValue);
    }

    /// <summary>
    /// 保存本地数据
    /// </summary>
    public static void SetLocalData(LocalData key, string value)
    {
        PlayerPrefs.SetString(key.ToString(), value);
        PlayerPrefs.Save();
    }
}
