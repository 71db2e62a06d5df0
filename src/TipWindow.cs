/*
 * Timed notice window that shows a title, a description and an icon, and closes itself three
 * seconds after opening. ShowTip fills the text and icon before asking WindowMgr to open the
 * window. OnPreOpen resets the timer, and Update counts it up each frame. Closing also tells
 * TipCtrl that the tip is gone.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TipWindow : BaseWindowWrapper<TipWindow>
{
    Image imgIcon;
    Text txtIconDesc;
    Text txtTitle;
    Text txtDesc;
    Button btnClose;
    /// <summary>
    /// Seconds the tip stays open before Update closes it.
    /// </summary>
    private float closeTime = 3;
    private float curTime;


    protected override void InitCtrl()
    {
        txtTitle = Util.GetChildControl<Text>(this.gameObject, "imgBG/imgTitle/txtTitle");
        txtDesc = Util.GetChildControl<Text>(this.gameObject, "imgBG/imgDesc/txtDesc");
        imgIcon = Util.GetChildControl<Image>(this.gameObject, "imgBG/imgIcon");
        txtIconDesc = Util.GetChildControl<Text>(this.gameObject, "imgBG/imgIcon/txtDesc");
        btnClose = Util.GetChildControl<Button>(this.gameObject, "btnClose");
    }

    protected override void OnPreOpen()
    {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("up");
        curTime = 0;
    }

    protected override void OnOpen()
    {

    }

    protected override void OnClose()
    {
        base.OnClose();
        SingletonMonoBehavior<TipCtrl>.Instance.CloseTip();
    }

    protected override void InitMsg()
    {
        btnClose.onClick.AddListener(OnCloseClick);
    }

    protected override void ClearMsg()
    {
        btnClose.onClick.RemoveListener(OnCloseClick);
    }

    public void ShowTip(string titleStr, string desc, string iconStr, string iconDesc = "")
    {
        Util.SetText(txtTitle, titleStr);
        Util.SetText(txtDesc, desc);
        ToolMgr.SetSprite(imgIcon, iconStr);
        txtIconDesc.text = iconDesc;
        Singleton<WindowMgr>.Instance.OpenWindow<TipWindow>();
    }

    void OnCloseClick()
    {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        // Jumping the timer to the limit makes the next Update close the window, so a click goes
        // through the same close path as the timeout.
        curTime = closeTime;
    }

    private void Update()
    {
        curTime += Time.deltaTime;
        if (curTime >= closeTime)
        {
            curTime = 0;
            Singleton<WindowMgr>.Instance.CloseWindow<TipWindow>();
        }
    }
}
