/*
 * Plays a one-shot frame animation on this object's Image each time the object is enabled. Awake
 * caches the Image, and OnEnable starts a coroutine that swaps through imgList every 0.05 seconds
 * and then deactivates the object. Because it runs on enable, turning the object off and on again
 * replays it from the first frame.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 添加翻牌次数动画
/// </summary>
public class AddRotateNumAction : MonoBehaviour
{
    /// <summary>
    /// Frames in play order. The coroutine shows each one for 0.05 seconds, so N frames run for
    /// about N × 0.05 seconds before the object hides.
    /// </summary>
    public List<Sprite> imgList = new List<Sprite>();

    private Image img;


    private void Awake()
    {
        InitComponent();

    }

    private void OnEnable()
    {
        Play();

    }

    private void InitComponent()
    {
        // Cached once in Awake so the coroutine can reuse it on every replay.
        img = transform.GetComponent<Image>();
    }

    /// <summary>
    /// 开始播放动画
    /// </summary>
    public void Play()
    {
        // 显示
        gameObject.SetActive(true);

        PlayAction();
    }

    /// <summary>
    /// 播放帧动画
    /// </summary>
    private void PlayAction()
    {

        StartCoroutine(StartPlayAction());
    }
    IEnumerator StartPlayAction()
    {
        // Starts from frame 0 on every run, so a replay never continues from where an earlier run
        // stopped.
        int index = 0;
        img.sprite = imgList[index];

        do
        {
            yield return new WaitForSeconds(0.05f);

            // 按帧切换图片
            img.sprite = imgList[++index];

        }
        while (index != imgList.Count - 1);

        // Holds the last frame for one more interval before hiding, so it is shown as long as the
        // others.
        yield return new WaitForSeconds(0.05f);

        // 隐藏自己
        gameObject.SetActive(false);
    }
}
