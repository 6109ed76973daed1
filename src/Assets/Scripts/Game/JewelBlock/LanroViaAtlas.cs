/*
 * Loads a sprite atlas from Resources the first time its path is asked for, keeps it in a static
 * cache shared by every caller for the rest of the process, and returns the named sprite from it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;

/// <summary>
/// 图集加载
/// </summary>
public class LanroViaAtlas
{
    /// <summary>
    /// 已加载的图集
    /// </summary>
    private static Dictionary<string, SpriteAtlas> atlasDic = new Dictionary<string, SpriteAtlas>();

    /// <summary>
    /// 获取图集中的图片
    /// </summary>
    /// <param name="atlasPath">图集在Resources下的路径</param>
    /// <param name="spriteName">图片名</param>
    public static Sprite LoadAtlasSprite(string atlasPath, string spriteName)
    {
        if (!atlasDic.TryGetValue(atlasPath, out SpriteAtlas atlas))
        {
            atlas = (SpriteAtlas)LanroViaResources.LoadResource(atlasPath);
            atlasDic[atlasPath] = atlas;
        }
        return atlas.GetSprite(spriteName);
    }
}
