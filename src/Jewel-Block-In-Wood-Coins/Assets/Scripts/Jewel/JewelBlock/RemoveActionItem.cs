/*
 * Plays a short burst effect. Init starts a coroutine that takes seven gem pieces from the pool
 * under this object, one every 0.02 s, and sends each falling while it spins and fades. Each piece
 * returns itself to the pool when its fall ends, and this object returns itself after a further
 * wait.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RemoveActionItem : MonoBehaviour
{
    private bool isInit;
    private GameObject smallGemstonItemPrefab;


    public void Init(int color)
    {
        InitComponent();
        StartCoroutine(PlayAction(color));
    }

    void InitComponent()
    {
        if (isInit)
        {
            return;
        }
        isInit = true;
        smallGemstonItemPrefab = LanroViaResources.LoadResource("Prefabs/SmallGemstoneItem") as GameObject;
    }

    IEnumerator PlayAction(int color)
    {
        for (int i = 0; i < createSmallGemstoneItemNum; i++)
        {
            GameObject obj = LanroViaObjectPool.GetObj(smallGemstonItemPrefab, transform);
            // The sprite name is the color index, an underscore and a random variant from 1 to 4;
            // for example, color 2 gives "2_1" to "2_4".
            string spriteName = color + "_" + Random.Range(1, 5);
            obj.transform.GetComponent<Image>().sprite = LanroViaAtlas.LoadAtlasSprite("Atlas/SmallGemstone", spriteName);
            // Resets the alpha, which the fade below drives to 0.
            obj.transform.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            // Alternates sides: even pieces drift left and odd pieces drift right.
            int direction = i % 2 == 0 ? -1 : 1;
            PlaySmallGemstoneAction(obj, direction);
            yield return new WaitForSeconds(createInterval);
        }
        // Waits twice the flight time, so the last piece is done before this object is recycled.
        yield return new WaitForSeconds(actionTime * 2);
        LanroViaObjectPool.RecycleObj(gameObject);
    }

    void PlaySmallGemstoneAction(GameObject obj,int direction)
    {
        Vector3 pos = obj.transform.localPosition;
        // Random start offset of 0 to 124 units sideways and from 100 down to 19 up.
        obj.transform.localPosition = new Vector3(pos.x + direction * Random.Range(0, 125), pos.y + Random.Range(-100, 20), 0);
        Tween moveTween = obj.transform.DOLocalMoveY(-moveDistance, actionTime).SetEase(Ease.OutQuad);
        obj.transform.DOLocalRotate(new Vector3(0f, 0f, -360f), actionTime, RotateMode.FastBeyond360).SetEase(Ease.Linear);
        obj.transform.GetComponent<Image>().DOFade(0, actionTime).SetEase(Ease.OutCubic);
        moveTween.OnComplete(() => {
            LanroViaObjectPool.RecycleObj(obj);
        });
    }

    float createInterval = 0.02f;
    int createSmallGemstoneItemNum = 7;
    float actionTime = 1.5f;
    float moveDistance = 800;
}
