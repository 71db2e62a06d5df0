/*
 * Prestige window for one area, showing the current and next multipliers, the next reward, the
 * cost and a row of stars. OpenWindow stores the area ID before opening, because OnPreOpen reads
 * it to load the AreaInfo that every refresh uses. An AreaRespawn message redraws the contents
 * while the window is open.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RespawnWindow : BaseWindowWrapper<RespawnWindow>
{
    Button btnClose;
    Transform curPrestige;
    Transform nextPrestige;
    Text txtCurFactor;
    Text txtNextFactor;
    Image imgCurIcon;
    Image imgNextIcon;
    Text txtNextReward;
    Text txtCost;
    Button btnRespawn;
    List<Image> starList = new List<Image>();

    int curAreaID;
    AreaInfo areaInfo;

    protected override void InitCtrl()
    {
        btnClose = Util.GetChildControl<Button>(gameObject, "imgBG/popup_bg/btnClose");
        curPrestige = Util.GetChildControl<Transform>(gameObject, "imgBG/popup_bg/plane/curPrestige");
        txtCurFactor = Util.GetChildControl<Text>(curPrestige.gameObject, "txtFactor");
        imgCurIcon = Util.GetChildControl<Image>(curPrestige.gameObject, "imgIcon");
        nextPrestige = Util.GetChildControl<Transform>(gameObject, "imgBG/popup_bg/plane/nextPrestige");
        txtNextFactor = Util.GetChildControl<Text>(nextPrestige.gameObject, "txtFactor");
        imgNextIcon = Util.GetChildControl<Image>(nextPrestige.gameObject, "imgIcon");
        txtNextReward = Util.GetChildControl<Text>(nextPrestige.gameObject, "txtReward");
        txtCost = Util.GetChildControl<Text>(gameObject, "imgBG/btnRespawn/txtCost");
        btnRespawn = Util.GetChildControl<Button>(gameObject, "imgBG/btnRespawn");
        // Each direct child of the progress node becomes a star, in hierarchy order, and each must
        // carry an Image.
        foreach (Transform star in Util.GetChildControl<Transform>(gameObject, "imgBG/popup_bg/progress"))
        {
            starList.Add(star.GetComponent<Image>());
        }
    }

    protected override void OnPreOpen()
    {
        areaInfo = AreaMgr.Instance.GetAreaInfo(curAreaID);
        RefreshUI();
        RefreshStars();
    }

    protected override void OnOpen()
    {
    }

    protected override void InitMsg()
    {
        btnClose.onClick.AddListener(OnCloseClick);
        btnRespawn.onClick.AddListener(OnRespawnClick);
        Send.RegisterMsg(SendType.AreaRespawn, AreaRespawn);
    }

    protected override void ClearMsg()
    {
        btnClose.onClick.RemoveListener(OnCloseClick);
        btnRespawn.onClick.RemoveListener(OnRespawnClick);
        Send.UnregisterMsg(SendType.AreaRespawn, AreaRespawn);
    }

    void AreaRespawn(object[] objs)
    {
        RefreshUI();
        RefreshStars();
    }

    void OnCloseClick()
    {
        SoundMgr.Instance.PlaySound("click");
        WindowMgr.Instance.CloseWindow<RespawnWindow>();
    }

    void OnRespawnClick()
    {
        SoundMgr.Instance.PlaySound("click");
        // At the maximum level with enough cash, the click does nothing. The tip appears whenever
        // the cost cannot be paid.
        if (!areaInfo.IsMax() && areaInfo.CanUnlock())
        {
            // Other windows are closed and the main window is shown before Respawn runs.
            WindowMgr.Instance.CloseGroupWindow(1);
            WindowMgr.Instance.CloseWindow<MapWindow>();
            WindowMgr.Instance.OpenWindow<MainWindow>();
            Send.SendMsg(SendType.MainWindowShow, true);
            areaInfo.Respawn();
        }
        else if (!areaInfo.CanUnlock())
        {
            MiniTipWindow.Instance.ShowTip("Not Enough Cash");
        }
    }

    void RefreshUI()
    {
        txtCurFactor.text = "x" + areaInfo.factor;
        bool isMax = areaInfo.IsMax();
        nextPrestige.gameObject.SetActive(!isMax);
        if (!isMax)
        {
            // The next prestige uses RespawnCount + 1, so after two prestiges the window shows the
            // factor and reward of the third.
            int respawnCount = areaInfo.RespawnCount + 1;
            txtNextFactor.text = "x" + areaInfo.GetFactor(respawnCount);
            txtNextReward.text = areaInfo.GetRefRespawn(respawnCount, areaInfo.refArea.AreaID).SuperCashGained.ToString();
        }
        txtCost.gameObject.SetActive(!isMax);
        // The cost is coloured and written even at max, where the text is hidden.
        txtCost.color = areaInfo.CanUnlock() ? Color.white : ToolMgr.HtmlToColor("FF3434");
        txtCost.text = areaInfo.cost.To3LengthString();
        Util.SetText(Util.GetChildControl<Text>(btnRespawn.gameObject, "Text"), isMax ? "Max" : "Prestige");
    }

    void RefreshStars()
    {
        bool isLit = false;
        for (int i = 0; i < starList.Count; i++)
        {
            // Star i lights when RespawnCount ≥ i + 1, so two respawns light the first two stars.
            isLit = areaInfo.RespawnCount >= i + 1;
            starList[i].color = ToolMgr.HtmlToColor(isLit ? "FFFFFF":"9A9A9A");
            ToolMgr.SetSprite(starList[i], isLit ? "Icon_Prestige02" : "Icon_Prestige03", "UI", false);
        }
    }

    public void OpenWindow(int areaID)
    {
        curAreaID = areaID;
        WindowMgr.Instance.OpenWindow<RespawnWindow>();
    }
}
