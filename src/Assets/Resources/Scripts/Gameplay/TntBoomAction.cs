/*
 * Plays a one-shot explosion at a given position by stepping an Image through a sprite list. When
 * the list ends, it starts the game-over sequence and hides itself. Init is the entry point, and
 * it relies on Awake having cached the Image first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TntBoomAction : MonoBehaviour
{
    public List<Sprite> imgList = new List<Sprite>();

    private Image img;

    private void Awake()
    {
        InitComponent();
    }

    /// <summary>
    /// 初始化组件
    /// </summary>
    private void InitComponent()
    {
        img = transform.GetComponent<Image>();
    }

    #region (公共)初始化数据 播放-爆炸动画

    /// <summary>
    /// (公共)初始化数据 - 播放爆炸动画
    /// </summary>
    /// <param name="pos"></param>
    public void Init(Vector3 pos)
    {
        gameObject.SetActive(true);
        transform.position = pos;
        PlayBoomAction();
    }

    #endregion

    #region 爆炸动画

    /// <summary>
    /// 播放爆炸动画
    /// </summary>
    private void PlayBoomAction()
    {
        StartCoroutine(StartPlayBoomAction());
    }

    /// <summary>
    /// 开始播放爆炸动画
    /// </summary>
    /// <returns></returns>
    private IEnumerator StartPlayBoomAction()
    {
        // With five sprites, frames 0 to 4 each show for 0.025 s, so game over starts after 0.125
        // s. The list needs at least two sprites.
        int num = 0;
        img.sprite = imgList[num];
        do
        {
            yield return new WaitForSeconds(0.025f);
            img.sprite = imgList[++num];
        } while (num != imgList.Count - 1);
        yield return new WaitForSeconds(0.025f);
        JewelBlockMgr.Instance.jewelBlock.PlayGameOverAction();
        // Hides the object so a later Init can show it and replay the animation.
        gameObject.SetActive(false);
    }

    #endregion
}
