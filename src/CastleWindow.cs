/*
 * Upgrade window for one castle in the current area, built on UpgradeWindow. OnPreOpen looks up
 * castleInfo, and GetCanLvUpCount then sets the inherited lvUpCount, which the stat rows, cost and
 * cash bonus progress all read, so it runs before them. Currency messages, castle info messages
 * and multiplier selection repeat that sequence. A locked castle shows an unlock panel payable in
 * gold or super cash. An unaffordable upgrade falls back to a rewarded video whose success grants
 * free levels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CastleWindow : UpgradeWindow<CastleWindow>
{
    /// <summary>
    /// Defaults to 1; together with the current area ID it selects castleInfo.
    /// </summary>
    public int castleID = 1;

    /// <summary>
    /// Null until the first OnPreOpen, which SuccessAD and RefreshFreeUpgradeBtn check for.
    /// </summary>
    private CastleInfo castleInfo;

    private List<CastleInfoType> infoTypeList = new List<CastleInfoType>();

    private Image imgStoreLock;
    private Text txtUnlockCost;
    private Button btnUnlock;
    private Image imgBtnUnlockMask;
    private Text txtUnlockSuperCash;
    private Button btnUnlockSuperCash; //使用超能升级按钮
    private Image imgBtnUnlockSuperCashMask;
    private ManagerPanel managerPanel;


    protected override void InitCtrl()
    {
        base.InitCtrl();
        imgStoreLock = Util.GetChildControl<Image>(gameObject, "imgBG/imgLock");
        txtUnlockCost = Util.GetChildControl<Text>(gameObject, "imgBG/imgLock/buttons/btnUnlock/txtCost");
        btnUnlock = Util.GetChildControl<Button>(gameObject, "imgBG/imgLock/buttons/btnUnlock");
        imgBtnUnlockMask = Util.GetChildControl<Image>(gameObject, "imgBG/imgLock/buttons/btnUnlock/imgLock");
        txtUnlockSuperCash = Util.GetChildControl<Text>(gameObject, "imgBG/imgLock/buttons/btnUnlockSuperCash/txtCost");
        btnUnlockSuperCash = Util.GetChildControl<Button>(
            gameObject,
            "imgBG/imgLock/buttons/btnUnlockSuperCash");
        imgBtnUnlockSuperCashMask = Util.GetChildControl<Image>(
            gameObject,
            "imgBG/imgLock/buttons/btnUnlockSuperCash/imgLock");
        InitTypeList();
        managerPanel = Util.GetChildControl<ManagerPanel>(gameObject, "imgBG/Manager");
        managerPanel.InitCtrl();
    }


    protected override void OnPreOpen()
    {
        // Looked up before base.OnPreOpen and before the refreshes below, since each of them
        // dereferences castleInfo.
        castleInfo = Singleton<CastleMgr>.Instance.GetCastleInfo(Singleton<AreaMgr>.Instance.CurAreaID, castleID);
        base.OnPreOpen();
        GetCanLvUpCount();
        RefreshInfo();
        RefreshCost();
        RefreshCashBonus();
        RefreshUnlock();
        managerPanel.SetPost(castleID);
    }


    protected override void OnOpen()
    {
        base.OnOpen();
    }


    protected override void InitMsg()
    {
        base.InitMsg();
        Send.RegisterMsg(SendType.RefreshCastleInfo, RefreshCastleInfo);
        // One handler serves both currency messages, as either can change what the unlock buttons
        // can afford.
        Send.RegisterMsg(SendType.GoldChange, GoldChange);
        Send.RegisterMsg(SendType.SuperCashChange, GoldChange);
        btnUnlock.onClick.AddListener(OnUnlockClick);
        btnUnlockSuperCash.onClick.AddListener(OnUnlockSuperCashClick);
    }


    protected override void ClearMsg()
    {
        base.ClearMsg();
        Send.UnregisterMsg(SendType.RefreshCastleInfo, RefreshCastleInfo);
        Send.UnregisterMsg(SendType.GoldChange, GoldChange);
        Send.UnregisterMsg(SendType.SuperCashChange, GoldChange);
        btnUnlock.onClick.RemoveListener(OnUnlockClick);
        btnUnlockSuperCash.onClick.RemoveListener(OnUnlockSuperCashClick);
    }


    private void RefreshCastleInfo(params object[] objs)
    {
        GetCanLvUpCount();
        RefreshInfo();
        RefreshCost();
        // Only this handler animates the bonus progress; it also updates the free upgrade button,
        // which OnPreOpen and GoldChange leave alone.
        RefreshCashBonus(true);
        RefreshFreeUpgradeBtn();
    }


    private void GoldChange(params object[] objs)
    {
        GetCanLvUpCount();
        RefreshInfo();
        RefreshCost();
        RefreshCashBonus();
        // Once unlocked, RefreshUnlock has already hidden the panel, so its prices need no update.
        if (!castleInfo.IsUnlock()) {
            RefreshUnlock();
        }
    }


    private void ShowSuperCashFly(object[] objs)
    {
        int add = (int) objs[0];
    }


    private void OnUnlockClick()
    {
        // The argument-less CanLvUp and LevelUp act as the gold unlock; afterwards the lock panel
        // is hidden and the window closes.
        if (castleInfo.CanLvUp()) {
            castleInfo.LevelUp();
            RefreshUnlock();
            Singleton<WindowMgr>.Instance.CloseWindow<CastleWindow>();
        }
    }


    private void OnUnlockSuperCashClick()
    {
        // Super cash is compared as a BigNumber with the unlock price, and nothing happens when it
        // falls short.
        if (Singleton<CurrencyMgr>.Instance.SuperCash >= castleInfo.GetUnlockSuperCost()) {
            castleInfo.SuperCashUnlock();
            RefreshUnlock();
            Singleton<WindowMgr>.Instance.CloseWindow<CastleWindow>();
        }
    }


    #region Info

    private void InitTypeList()
    {
        foreach (CastleInfoType infoType in Enum.GetValues(typeof(CastleInfoType))) {
            infoTypeList.Add(infoType);
        }

        // Rows follow the enum's declaration order.
        listLength = infoTypeList.Count;
    }


    private void RefreshInfo()
    {
        int curLv = castleInfo.Level;
        Util.SetText(txtTitle, "Level {0}", curLv);
        string icon = "star";
        string val = "", added = "";
        CastleInfoType type;
        bool bigNumFmt = false;

        // Rows beyond the enum count get no data. Each row pairs the current value with the gain
        // from lvUpCount more levels: at Level 5 with lvUpCount 10, Total adds TotalGain(15) minus
        // TotalGain(5).
        for (int i = 0; i < viewList.Count; i++) {
            if (i < infoTypeList.Count) {
                type = infoTypeList[i];
                string desc = type.ToString();
                switch (type) {
                    case CastleInfoType.Total:
                        desc = "Total Extraction";
                        icon = "Icon_Castle01";
                        val = castleInfo.TotalGain(castleInfo.Level).To3LengthString();
                        added = "+" + (castleInfo.TotalGain(curLv + lvUpCount) - castleInfo.TotalGain(curLv))
                            .To3LengthString();
                        bigNumFmt = true;
                        break;
                    case CastleInfoType.SoldierCount:
                        desc = "Army";
                        icon = "Icon_Castle02";
                        val = castleInfo.NumberOfSoldier.ToString();
                        added = "+" + (castleInfo.GetCount(curLv + lvUpCount) - castleInfo.NumberOfSoldier);
                        bigNumFmt = false;
                        break;
                    case CastleInfoType.Power:
                        desc = "Soldier Ability";
                        icon = "Icon_Castle03";
                        val = castleInfo.Power.To3LengthString();
                        added = "+" + (castleInfo.GetCapacity(curLv + lvUpCount) - castleInfo.Power)
                            .To3LengthString();
                        bigNumFmt = true;
                        break;
                    case CastleInfoType.Gain:
                        desc = "Training speed";
                        icon = "Icon_Castle05";
                        val = castleInfo.Gain.To3LengthString();
                        added = "+" + (castleInfo.GetGain(curLv + lvUpCount) - castleInfo.Gain).To3LengthString();
                        bigNumFmt = true;
                        break;
                    case CastleInfoType.WalkSpeed:
                        desc = "Walking Speed";
                        icon = "Icon_Castle04";
                        // Speed is the only value formatted with two decimals instead of
                        // To3LengthString.
                        val = castleInfo.Speed.ToString("0.00");
                        added = "+" + (castleInfo.GetSpeed(curLv + lvUpCount) - castleInfo.Speed).ToString("0.00");
                        bigNumFmt = false;
                        break;
                }

                viewList[i].SetData(icon, desc, val, added, bigNumFmt);
            }
        }
    }


    #endregion

    #region Level

    public override void SelectLevelBtn(LevelBtnType type)
    {
        base.SelectLevelBtn(type);
        // A new multiplier changes lvUpCount, so rows, cost and bonus are recomputed after it.
        GetCanLvUpCount();
        RefreshInfo();
        RefreshCost();
        RefreshCashBonus();
    }


    //计算
    public void GetCanLvUpCount()
    {
        // x1 keeps 1, and so does Max when not even one level is affordable.
        int count = 1;
        int maxLv = castleInfo.maxLevel - castleInfo.Level;
        switch (selectType) {
            case LevelBtnType.x1:
                break;
            case LevelBtnType.x10:
                // Clamped to the levels left: with maxLevel 100 and Level 95, maxLv is 5, so x10
                // and x50 both give 5.
                count = maxLv < 10 ? maxLv : 10;
                break;
            case LevelBtnType.x50:
                count = maxLv < 50 ? maxLv : 50;
                break;
            case LevelBtnType.Max:
                // Tries ever larger batches and stops at the first it cannot pay for, leaving
                // count as the largest affordable batch.
                for (int i = 1; i <= maxLv; i++) {
                    if (!castleInfo.CanLvUp(i)) {
                        break;
                    }

                    count = i;
                }

                break;
        }

        // At max level lvUpCount is 0, so RefreshInfo shows zero gains.
        lvUpCount = castleInfo.IsMax() ? 0 : count;
    }


    /// <summary>
    /// When unaffordable, NotEnough is scheduled to run after 20 seconds, re-enabling the button
    /// and relabelling it as a free upgrade; affording the upgrade or max level cancels it.
    /// </summary>
    private void RefreshCost()
    {
        // Affordability covers the whole batch of lvUpCount levels, not only the next one.
        bool enough = castleInfo.CanLvUp(lvUpCount);
        bool isMax = castleInfo.IsMax();
        Util.SetText(txtLvUpCount, "LvUp x{0}", lvUpCount);
        txtCost.text = castleInfo.CountCost(lvUpCount).To3LengthString();
        txtCost.color = enough ? Color.black : Color.red;
        btnUpgrade.enabled = enough;
        txtCost.gameObject.SetActive(!isMax);
        imgLock.gameObject.SetActive(!enough);

        Util.SetText(Util.GetChildControl<Text>(btnUpgrade.gameObject, "Text"), isMax ? "Max" : "Upgrade");
        if(enough || isMax) {
            btnUpgrade.enabled = enough;
            CancelInvoke("NotEnough");
        }else if (!IsInvoking("NotEnough")) {
            // One call is pending at a time while short of gold.
            Invoke("NotEnough", 20);
        }
    }

    /// <summary>
    /// Called by name through Invoke, so renaming it breaks the timer. While gold is short, this
    /// lets a click reach the video branch of OnUpgradeClick; the next RefreshCost restores the
    /// enabled state and label and schedules the timer again.
    /// </summary>
    public void NotEnough() {
        btnUpgrade.enabled = true;
        imgLock.gameObject.SetActive(false);
        Util.SetText(Util.GetChildControl<Text>(btnUpgrade.gameObject, "Text"), "免费升级");
    }
    private void RefreshUnlock()
    {
        // Unlock affordability uses the argument-less CanLvUp, matching OnUnlockClick.
        bool enough = castleInfo.CanLvUp();
        imgStoreLock.gameObject.SetActive(!castleInfo.IsUnlock());
        txtUnlockCost.text = castleInfo.CountCost().To3LengthString();
        txtUnlockCost.color = enough ? Color.white : Color.red;
        btnUnlock.enabled = enough;
        imgBtnUnlockMask.gameObject.SetActive(!enough);

        BigNumber superCost = castleInfo.GetUnlockSuperCost();
        bool superEnough = Singleton<CurrencyMgr>.Instance.SuperCash >= superCost;
        // The super cash option appears only when the price has a positive Number.
        btnUnlockSuperCash.gameObject.SetActive(superCost.Number > 0);
        txtUnlockSuperCash.text = superCost.To3LengthString();
        txtUnlockSuperCash.color = superEnough ? Color.white : Color.red;
        btnUnlockSuperCash.enabled = superEnough;
        imgBtnUnlockSuperCashMask.gameObject.SetActive(!superEnough);
    }

    /// <summary>
    /// If the player cannot afford the upgrade, the click requests a rewarded video; the level up
    /// then comes through LevelUp.
    /// </summary>
    protected override void OnUpgradeClick()
    {
        base.OnUpgradeClick();
        // Checked again because NotEnough can enable the button while the batch is unaffordable.
        if (castleInfo.CanLvUp(lvUpCount)) {
            castleInfo.LevelUp(lvUpCount);
        } else {
            SDKManager.GetInstance().VideoSta = "免费升级";
            SDKManager.GetInstance().AdShowRequest_Unity(5, 3001);
        }
    }

    /// <summary>
    /// Grants levels through FreeLevelUp, as SuccessAD does, but refreshes no controls itself.
    /// </summary>
    public void LevelUp()
    {
        castleInfo.FreeLevelUp();
    }

    #endregion

    #region Cash Bonus

    private void RefreshCashBonus(bool anim = false)
    {
        int lv = castleInfo.Level;
        // Progress since the last bonus level: with preBonusLv 25 and Level 30, curCount is 5.
        int curCount = lv - castleInfo.preBonusLv;
        int nextCount = castleInfo.CheckBonusCount(lv + lvUpCount);
        // If the target level crosses no bonus, one bonus is still shown, so the displayed reward
        // is at least perBonus.
        nextCount = nextCount == 0 ? 1 : nextCount;
        bool isMax = castleInfo.IsMax();
        RefreshCashBonusProgress(castleInfo.preBonusLv, curCount, castleInfo.nextBonusLv, nextCount * castleInfo.perBonus, anim,
            isMax);
    }

    #endregion

    public void OpenWindow(int _castleID)
    {
        // castleID is set before opening because OnPreOpen reads it.
        castleID = _castleID;
        Singleton<WindowMgr>.Instance.OpenWindow<CastleWindow>();
    }
    
    /// <summary>
    /// Grants the free levels after the rewarded video, then hides or refreshes the free upgrade
    /// button for the new state.
    /// </summary>
    protected override void SuccessAD() {
        base.SuccessAD();
        // If the window has never opened, the grant is skipped, and the button refresh then hides
        // it.
        if (castleInfo != null)
        {
            castleInfo.FreeLevelUp();
        }
        RefreshFreeUpgradeBtn();
    }

    protected override void RefreshFreeUpgradeBtn(int count = 1)
    {
        // Shown only for an unlocked castle that is below max and cannot pay for the next level;
        // otherwise hidden.
        if (castleInfo == null || !(castleInfo.IsUnlock() && !castleInfo.CanLvUp()) || castleInfo.IsMax()) {
            btnFreeUpgrade.gameObject.SetActive(false);
            return;
        }

        // The count parameter is ignored; the base gets castleInfo's own free level count.
        int freeLvCount = castleInfo.GetFreeLevelUpCount();
        base.RefreshFreeUpgradeBtn(freeLvCount);
    }
}
