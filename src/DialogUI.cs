/*
 * Shows a speech bubble at a world position that pops in, stays for hideTime seconds, then shrinks
 * away. The scale-in tween's completion starts the curTime countdown. Update, which the owner must
 * call each frame, counts it down and starts the shrink tween that deactivates the background.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DialogUI
{
    GameObject go;
    Image imgBG;
    Text txtDesc;
    Tweener tweener;

    /// <summary>
    /// A value of zero means no countdown is running.
    /// </summary>
    float curTime = 0;
    float hideTime = 1f;

    public DialogUI(GameObject _go)
    {
        go = _go;
        imgBG = Util.GetChildControl<Image>(go, "imgBG");
        txtDesc = Util.GetChildControl<Text>(go, "imgBG/Text");
        imgBG.gameObject.SetActive(false);
        curTime = 0;
    }

    public void Update()
    {
        if (curTime > 0)
        {
            curTime -= Time.deltaTime;
            if (curTime <= 0)
            {
                curTime = 0;
                // The shrink tween is stored too, so Reset can kill it before it deactivates a
                // newer bubble.
                tweener = imgBG.transform.DOScale(Vector3.zero, 0.25f).OnComplete(() =>
                {
                    imgBG.gameObject.SetActive(false);
                });
            }
        }
    }

    /// <summary>
    /// textPosY moves the text vertically, and bgStr picks the background sprite.
    /// </summary>
    public void ShowDialog(Vector3 pos, string desc, string bgStr = "Btn_manger 1", float textPosY = 0)
    {
        go.transform.position = pos;

        Util.SetPosY(txtDesc.transform, textPosY);
        Util.SetText(txtDesc, desc);
        ToolMgr.SetSprite(imgBG, bgStr, "UI", false);
        // The previous bubble's tween and countdown end here, so they cannot hide this one.
        Reset();
        imgBG.transform.localScale = Vector3.zero;
        imgBG.gameObject.SetActive(true);
        tweener = imgBG.transform.DOScale(Vector3.one, 0.25f).OnComplete(() =>
        {
            curTime = hideTime;
        });
    }

    public void Reset()
    {
        // Killing the tween stops a pending OnComplete from restarting the countdown; a running
        // countdown is dropped too.
        if (null != tweener)
        {
            tweener.Kill();
        }
        curTime = 0;
        imgBG.gameObject.SetActive(false);
    }
}
