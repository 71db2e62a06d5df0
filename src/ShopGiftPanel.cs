/*
 * Shows the shop's three free gifts (boost, super cash and random), each with a button that plays
 * a rewarded ad. ShopGiftPanel builds one ShopGiftView per child object in Awake. It then keeps
 * every view's button in step with ad availability by polling once a second until an ad is ready,
 * and by listening for the CheckAD message while enabled. A click stores the gift type on
 * SDKManager before requesting the ad, and SuccessAD later reads that stored type to grant the
 * matching gift and broadcast CheckAD.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopGiftPanel : MonoBehaviour
{
    private GameObject boostGift;
    private GameObject superCashGift;
    private GameObject randomGift;

    /// <summary>
    /// One view per gift, filled once in InitList; RefreshBtn walks this list to update every
    /// button.
    /// </summary>
    List<ShopGiftView> viewList = new List<ShopGiftView>();

    /// <summary>
    /// Cached result of the last ad check; while it is true, Update stops polling.
    /// </summary>
    bool adReady = false;

    float curTime = 0;
    /// <summary>
    /// Polling interval in seconds, used only while no ad is ready.
    /// </summary>
    float refreshTime = 1;


    private void Awake()
    {
        boostGift = Util.GetChildControl<Transform>(this.gameObject, "panel/Boost").gameObject;
        superCashGift = Util.GetChildControl<Transform>(this.gameObject, "panel/SuperCash").gameObject;
        randomGift = Util.GetChildControl<Transform>(this.gameObject, "panel/Random").gameObject;
        InitList();
    }

    /// <summary>
    /// Makes the ad-display analytics event fire at most once per enable; OnEnable resets it.
    /// </summary>
    bool sendFB = false;

    private void OnEnable()
    {
        adReady = false;
        sendFB = false;
        InitMsg();
        RefreshBtn();
    }

    private void OnDisable()
    {
        ClearMsg();
    }


    void InitMsg()
    {
        Send.RegisterMsg(SendType.CheckAD, CheckAD);
    }

    void ClearMsg()
    {
        Send.UnregisterMsg(SendType.CheckAD, CheckAD);
    }

    void CheckAD(object[] objs)
    {
        RefreshBtn();
    }

    private void InitList()
    {
        viewList.Add(new ShopGiftView(boostGift, ShopGiftType.Boost));
        viewList.Add(new ShopGiftView(superCashGift, ShopGiftType.SuperCash));
        viewList.Add(new ShopGiftView(randomGift, ShopGiftType.Random));
        RefreshBtn();
    }

    private void Update()
    {
        // Once an ad is ready, polling stops; later changes arrive through CheckAD, which is
        // registered only while the panel is enabled.
        if (adReady)
            return;
            curTime += Time.deltaTime;
            if (curTime >= refreshTime)
            {
                curTime = 0;
                RefreshBtn();
            }
    }

    public void SuccessAD()
    {
        Debug.LogError(SDKManager.GetInstance().typeFree);
        // typeFree was set by ShopGiftView.OnADClick, so the reward matches the gift whose button
        // was clicked.
        Singleton<ShopGiftMgr>.Instance.GetRewardGift(SDKManager.GetInstance().typeFree);
        Send.SendMsg(SendType.CheckAD);
    }

    private void RefreshBtn()
    {
        adReady = Singleton<AdManager>.Instance.IsRewardADReady();
        for (int i = 0; i < viewList.Count; i++)
            viewList[i].RefreshADBtn(adReady);
        // Logged on the first refresh that finds an ad ready: for example, if no ad is ready on
        // enable and one is ready at the next one-second poll, that poll logs it.
        if (adReady && !sendFB)
        {
            sendFB = true;
            Singleton<GameAnalytics>.Instance.Log_AD_DisPlay(ADType.ShopGift);
        }
    }
}

public class ShopGiftView
{
    GameObject go;
    ShopGiftType type;
    Text txtTitle;
    Image imgIcon;
    Text txtMultiple;
    Text txtTime;
    Button btnAD;
    Image imgADLock;

    public ShopGiftView(GameObject _go, ShopGiftType _type)
    {
        go = _go;
        type = _type;
        txtTitle = Util.GetChildControl<Text>(go, "txtTitle");
        imgIcon = Util.GetChildControl<Image>(go, "imgIcon");
        txtMultiple = Util.GetChildControl<Text>(go, "imgIcon/Text");
        txtTime = Util.GetChildControl<Text>(go, "txtTime");
        btnAD = Util.GetChildControl<Button>(go, "btnAD");
        imgADLock = Util.GetChildControl<Image>(go, "btnAD/imgLock");
        SetData();
        btnAD.onClick.AddListener(OnADClick);
    }

    private void SetData()
    {
        // Boost gifts show a duration instead of a title; the other types show the title.
        txtTitle.gameObject.SetActive(type != ShopGiftType.Boost);
        txtTime.gameObject.SetActive(type == ShopGiftType.Boost);
        switch (type)
        {
            case ShopGiftType.Boost:
                BoostInfo info = Singleton<ShopGiftMgr>.Instance.GetBoostInfo();
                int time;
                string unit;
                // TimeFormat turns the boost's Time into a number and a unit, which are
                // concatenated without a space.
                ToolMgr.TimeFormat(info.refBoost.Time, out time, out unit, true);
                txtTime.text = time + unit;
                txtMultiple.text = info.refBoost.Multiple + "x";
                ToolMgr.SetSprite(imgIcon, info.refBoost.IconStr);
                break;
            case ShopGiftType.SuperCash:
                txtTitle.text = "Super Cash";
                txtMultiple.text = "?";
                ToolMgr.SetSprite(imgIcon, "Icon_gold03");
                break;
            // Random sets no title or icon here and keeps what the object already has; it is still
            // activated below.
            case ShopGiftType.Random:
                break;
        }
        go.SetActive(true);
    }

    public void RefreshADBtn(bool adReady)
    {
        // Disabling the Button component blocks clicks while the lock image is shown over it.
        btnAD.enabled = adReady;
        imgADLock.gameObject.SetActive(!adReady);
    }

    public void OnADClick()
    {
        // Stored on SDKManager so the ad-success handler can tell which gift to grant.
        SDKManager.GetInstance().typeFree = type;
        SDKManager.GetInstance().VideoSta = "商店免费";
        SDKManager.GetInstance().AdShowRequest_Unity(5, 3001);
    }

    public void SuccessAD()
    {
        Debug.LogError(type);

        Singleton<ShopGiftMgr>.Instance.GetRewardGift(type);
        // Broadcasting CheckAD makes enabled listeners recheck ad readiness after the ad has been
        // used.
        Send.SendMsg(SendType.CheckAD);
    }
}
