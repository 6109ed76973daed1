/*
 * Shows a number as a sprite: Init stores the value, then sets the child image to the
 * "Atlas/Number" entry named by that value.
 */
using UnityEngine;
using UnityEngine.UI;

public class NumberImgItem : MonoBehaviour
{
    private bool isInit;
    private Image img;
    public int value;

    public void Init(int num)
    {
        InitComponent();
        value = num;
        UpdateImg();
    }

    private void InitComponent()
    {
        // This guard lets Init be called repeatedly while looking up the "Img" child only once.
        if (isInit)
        {
            return;
        }
        isInit = true;
        
        img = this.transform.Find("Img").GetComponent<Image>();
    }

    private void UpdateImg()
    {
        img.sprite = LanroViaAtlas.LoadAtlasSprite("Atlas/Number", value.ToString());
    }
}
