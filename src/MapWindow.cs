/*
 * Runs a map screen with one view per world, two side panels that toggle against each other, and
 * an expedition countdown button. InitCtrl looks up the child controls, builds the world views and
 * records the map's starting position. InitMsg wires the button clicks and broadcast messages, and
 * ClearMsg removes exactly that set. Each open resets the panels, the map position and the mask.
 * After that, Update refreshes the world views and the expedition button about once per second.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class MapWindow : BaseWindowWrapper<MapWindow>
{
    RectTransform map;

    Button btnClosePopup;
    Button btnClose;
    Button btnExpedition;
    Text txtTime;
    Image imgTip;
    Button btnPrestige;
    Button btnCollect;
    PrestigePlane Prestige;
    CollectPlane Collect;
    List<WorldView> worldList = new List<WorldView>();

    float maxMapPosX;
    float maxMapPosY;

    Vector3 mapPos;
    float curTime = 0;
    float maxTime = 1f;
    public bool canMove = true;

    MouseDragProxy dragProxy;
    Transform finger;

    protected override void InitCtrl()
    {
        map = Util.GetChildControl<RectTransform>(gameObject, "Map");
        btnClosePopup = Util.GetChildControl<Button>(gameObject, "btnClosePopup");
        btnClose = Util.GetChildControl<Button>(gameObject, "btnClose");
        btnExpedition = Util.GetChildControl<Button>(gameObject, "Map/btnExpedition");
        txtTime = Util.GetChildControl<Text>(gameObject, "Map/btnExpedition/imgBG/txtTime");
        imgTip = Util.GetChildControl<Image>(gameObject, "Map/btnExpedition/Image");
        btnPrestige = Util.GetChildControl<Button>(gameObject, "Prestige/btnPrestige");
        btnCollect = Util.GetChildControl<Button>(gameObject, "Collect/btnCollect");
        Prestige = Util.GetChildControl<PrestigePlane>(gameObject, "Prestige");
        Collect = Util.GetChildControl<CollectPlane>(gameObject, "Collect");
        dragProxy = Util.GetChildControl<MouseDragProxy>(gameObject, "Map");

        InitList();

        // Half the amount by which the map exceeds 750 by 1334. For example, a map width of 1750
        // gives (1750 - 750) / 2 = 500.
        maxMapPosX = (map.sizeDelta.x - 750) / 2;
        maxMapPosY = (map.sizeDelta.y - 1334) / 2;
        // The position is captured once at init, and OnPreOpen restores it on every open.
        mapPos = map.localPosition;
    }

    protected override void OnPreOpen()
    {
        // Resetting the timer here delays the first periodic refresh until a full second after
        // opening.
        curTime = 0;
        RefreshList();
        RefreshBtn();
        Prestige.Reset();
        Collect.Reset();
        map.localPosition = mapPos;
        ShowMask(false);
        RefreshExpeditionBtn();
        canMove = true;

    }

    protected override void OnOpen()
    {
    }

    protected override void InitMsg()
    {
        btnClosePopup.onClick.AddListener(OnClosePopupClick);
        btnClose.onClick.AddListener(OnCloseClick);
        btnExpedition.onClick.AddListener(OnExpeditionClick);
        btnCollect.onClick.AddListener(OnCollectClick);
        btnPrestige.onClick.AddListener(OnPrestigeClick);

        Send.RegisterMsg(SendType.GoldChange, GoldChange);
        Send.RegisterMsg(SendType.AreaUnlock, AreaUnlock);
        Send.RegisterMsg(SendType.MouseDrag, MouseDrag);
    }


    protected override void ClearMsg()
    {
        btnClosePopup.onClick.RemoveListener(OnClosePopupClick);
        btnClose.onClick.RemoveListener(OnCloseClick);
        btnExpedition.onClick.RemoveListener(OnExpeditionClick);
        btnCollect.onClick.RemoveListener(OnCollectClick);
        btnPrestige.onClick.RemoveListener(OnPrestigeClick);

        Send.UnregisterMsg(SendType.GoldChange, GoldChange);
        Send.UnregisterMsg(SendType.AreaUnlock, AreaUnlock);
        Send.UnregisterMsg(SendType.MouseDrag, MouseDrag);
    }

    void GoldChange(object[] objs)
    {
        RefreshList();
    }
    void AreaUnlock(object[] objs)
    {
        RefreshList();
    }
    void MouseDrag(object[] objs)
    {
        if (!canMove)
            return;
    }


    void OnClosePopupClick()
    {
        Prestige.ShowPrestige(false);
        Collect.ShowCollect(false);
        ShowMask(false);
    }

    /// <summary>
    /// Returns to the main window, broadcasts that it is shown, then asks BattleMgr for its
    /// interstitial.
    /// </summary>
    void OnCloseClick()
    {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        Singleton<WindowMgr>.Instance.CloseWindow<MapWindow>();
        Singleton<WindowMgr>.Instance.OpenWindow<MainWindow>();
        Send.SendMsg(SendType.MainWindowShow, true);
        Singleton<BattleMgr>.Instance.ShowInterAD();
    }

    void OnExpeditionClick()
    {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        Singleton<WindowMgr>.Instance.OpenWindow<ExpeditionWindow>();
        Send.SendMsg(SendType.NextTutorial, TutorialType.Expedition);
        // Stays false until the next OnPreOpen sets it back to true.
        canMove = false;
    }

    void OnPrestigeClick()
    {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        // Only one panel can be shown at a time, because opening one always hides the other. The
        // mask follows the panel's state as read after the toggle.
        Prestige.ShowPrestige(!Prestige.isShow);
        Collect.ShowCollect(false);
        ShowMask(Prestige.isShow);
    }

    void OnCollectClick()
    {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        Collect.ShowCollect(!Collect.isShow);
        Prestige.ShowPrestige(false);
        ShowMask(Collect.isShow);
    }

    /// <summary>
    /// The close-popup button is visible exactly when the drag proxy is disabled, so the map cannot
    /// be dragged while a panel is open.
    /// </summary>
    void ShowMask(bool show)
    {
        btnClosePopup.gameObject.SetActive(show);
        dragProxy.enabled = !show;
    }

    void InitList()
    {
        foreach (var item in Singleton<WorldMgr>.Instance.WorldDic)
        {
            // A world with no child of the same name under Map is skipped, so worldList can be
            // shorter than WorldDic.
            Transform viewTrans = map.Find(item.Value.refWorld.WorldName);
            if (viewTrans != null)
            {
                worldList.Add(new WorldView(viewTrans.gameObject, item.Value));
            }
        }
    }

    public void RefreshList()
    {
        for (int i = 0; i < worldList.Count; i++)
        {
            worldList[i].Refresh();
        }
    }

    void RefreshBtn()
    {
        for (int i = 0; i < worldList.Count; i++)
        {
            worldList[i].ShowBtn(0);
        }
    }

    void Update()
    {
        curTime += Time.deltaTime;
        // curTime is reset to zero rather than reduced by maxTime, so the leftover fraction is
        // dropped. A single long frame still triggers only one refresh.
        if (curTime >= maxTime)
        {
            curTime = 0;
            RefreshList();
            RefreshExpeditionBtn();
        }

    }

    void RefreshExpeditionBtn()
    {
        // An ExpeditionIndex of 0 is treated as no running expedition.
        if (Singleton<ExpeditionMgr>.Instance.ExpeditionIndex == 0)
        {
            Util.SetText(txtTime, "Idle");
            imgTip.gameObject.SetActive(false);
        }
        else
        {
            long timeLeft = Singleton<ExpeditionMgr>.Instance.CountTime();

            TimeSpan ts = System.TimeSpan.FromSeconds(timeLeft);
            // Days are folded into the hour count so it does not wrap at 24. For example, 90061
            // seconds is 1 day, 1 hour, 1 minute and 1 second, shown as "25:01:01".
            txtTime.text = (ts.Hours + 24 * ts.Days) + ":" + ts.ToString(@"mm\:ss");

            // This is the fraction of totalTime already elapsed. When timeLeft reaches 0 it
            // becomes 1, so "Complete" replaces the countdown text and the tip image is shown.
            float progress = 1 - (float)timeLeft / Singleton<ExpeditionMgr>.Instance.totalTime;

            if (progress >= 1)
            {
                Util.SetText(txtTime, "Complete");
            }
            imgTip.gameObject.SetActive(progress >= 1);
        }
    }



}
