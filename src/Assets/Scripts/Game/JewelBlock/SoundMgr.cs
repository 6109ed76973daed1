/*
 * Plays one-shot sounds through a single AudioSource on a SoundMgr object that Instance creates on
 * first use. Clips are loaded from Resources on every play: Audio/ plus the enum name for effects,
 * and Audio/Combo1 to Combo5 for combos.
 */
using UnityEngine;

/// <summary>
/// 音效管理（第一次使用时自己创建）
/// </summary>
public class SoundMgr : MonoBehaviour
{
    private static SoundMgr instance;
    public static SoundMgr Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("SoundMgr").AddComponent<SoundMgr>();
            }
            return instance;
        }
    }

    /// <summary>
    /// 音效播放器
    /// </summary>
    private AudioSource audioSource;

    /// <summary>
    /// 连击音效数量（Audio/Combo1 ~ Audio/Combo5）
    /// </summary>
    private const int comboClipNum = 5;

    private void Awake()
    {
        InitComponent();
    }

    #region 初始化

    /// <summary>
    /// 初始化组件
    /// </summary>
    private void InitComponent()
    {
        // AddComponent calls Awake at once on an active object, so audioSource exists before
        // Instance returns the new manager.
        audioSource = gameObject.AddComponent<AudioSource>();
    }

    #endregion

    #region 播放音效

    /// <summary>
    /// 播放音效
    /// </summary>
    public void PlayEffect(GameAudioClipName clipName)
    {
        audioSource.PlayOneShot((AudioClip)LanroViaResources.LoadResource("Audio/" + clipName));
    }

    /// <summary>
    /// 播放连击音效
    /// </summary>
    /// <param name="comboNum">连续消除次数（从0开始）</param>
    /// <param name="isLoop">超过最后一个连击音效后是否从头循环，否则一直播放最后一个</param>
    /// <param name="volume">音量</param>
    public void PlayComboEffect(int comboNum, bool isLoop, float volume)
    {
        // Without isLoop the index stops at the last clip: combo 7 plays Combo3 when looping (7 %
        // 5 = 2) and Combo5 otherwise, and combo 0 plays Combo1.
        int index = isLoop ? comboNum % comboClipNum : (comboNum < comboClipNum ? comboNum : comboClipNum - 1);
        audioSource.PlayOneShot((AudioClip)LanroViaResources.LoadResource("Audio/Combo" + (index + 1)), volume);
    }

    #endregion
}
