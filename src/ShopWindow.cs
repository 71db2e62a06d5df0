/*
 * Shop window that wires a close button and a daily-reward button, and keeps a hidden ShopTip
 * child that callers show through OpenTip.
 */
using UnityEngine;



using UnityEngine.UI;

using TSDictionary;

using DG.Tweening;

using System;

using UnityEngine.Assertions;

using UnityEngine.Events;



public class ShopWindow : BaseWindowWrapper<ShopWindow>

{

    Button btnClose;

    Button btnSign;

    

    [HideInInspector]

    public ShopTip shopTip;



    /// <summary>
    /// Looks up children by name, then initializes the tip and hides it, so the tip starts inactive
    /// until OpenTip is called.
    /// </summary>
    protected override void InitCtrl()

    {

        btnClose = Util.GetChildControl<Button>(gameObject, "btnClose");    

        btnSign = Util.GetChildControl<Button>(this.gameObject, "Btn_DailyReward");

        shopTip = Util.GetChildControl<ShopTip>(this.gameObject, "Tip");

        shopTip.InitCtrl();

        shopTip.gameObject.SetActive(false);

    }

    /// <summary>
    /// Hides the tip again on each open, so a tip left showing when the window last closed does not
    /// reappear.
    /// </summary>
    protected override void OnPreOpen()

    {

        shopTip.gameObject.SetActive(false);

    }



    protected override void OnOpen()

    {

    }



    protected override void InitMsg()

    {   

        btnClose.onClick.AddListener(OnCloseClick);

        btnSign.onClick.AddListener(OnSignClick);

    }



    /// <summary>
    /// Removes the same method handlers that InitMsg added.
    /// </summary>
    protected override void ClearMsg()

    {

        btnClose.onClick.RemoveListener(OnCloseClick);

        btnSign.onClick.RemoveListener(OnSignClick);

    }



    void OnCloseClick()

    {

        WindowMgr.Instance.CloseWindow<ShopWindow>();

    }



    /// <summary>
    /// Requests an ad, plays the click sound, then opens SignWindow, all on one click.
    /// </summary>
    void OnSignClick()

    {

        SDKManager.GetInstance().AdShowRequest_Unity(5, 3001);
        SoundMgr.Instance.PlaySound("click");

        WindowMgr.Instance.OpenWindow<SignWindow>();

    }



    /// <summary>
    /// Passes all arguments unchanged to shopTip; multiple defaults to 0.
    /// </summary>
    public void OpenTip(string strName, string strIcon, long cost, Action doneCallBack, float multiple = 0)

    {

        shopTip.OpenTip(strName, strIcon, cost, doneCallBack, multiple);

    }

}
