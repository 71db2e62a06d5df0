/*
 * An upgrade window for the current area's elevator. It shows each stat at the current level, the
 * gain from the selected number of level-ups, the cost of those levels and the progress toward the
 * cash bonus. InitCtrl fills the list of stat types from the ElevatorInfoType enum; OnPreOpen
 * fetches the current area's ElevatorInfo and runs the refresh sequence. The same sequence runs on
 * the ElevatorInfoRefresh and GoldChange messages and when a level button is picked.
 * GetCanLvUpCount always runs first, because RefreshInfo, RefreshCost and RefreshCashBonus all
 * read the lvUpCount it sets.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ElevatorWindow : UpgradeWindow<ElevatorWindow> {
    /// <summary>
    /// Holds one entry per enum value, in declaration order; row i of viewList shows
    /// infoTypeList[i].
    /// </summary>
    List<ElevatorInfoType> infoTypeList = new List<ElevatorInfoType>();
    ElevatorInfo elevatorInfo;
    Transform finger;
    private ManagerPanel managerPanel;

    protected override void InitCtrl() {
        base.InitCtrl();
        finger = Util.GetChildControl<Transform>(gameObject, "imgBG/btnUpgrade/Finger");
        InitTypeList();
        managerPanel = Util.GetChildControl<ManagerPanel>(gameObject, "imgBG/Manager");
        managerPanel.InitCtrl();
    }

    protected override void OnPreOpen() {
        base.OnPreOpen();
        // Fetched again on every open, so the window follows whichever area is current at that
        // moment.
        elevatorInfo = Singleton<ElevatorMgr>.Instance.GetInfo(Singleton<AreaMgr>.Instance.CurAreaID);
        GetCanLvUpCount();
        RefreshInfo();
        RefreshCost();
        RefreshCashBonus();
        Tutorial();
        managerPanel.SetPost(0);
    }

    protected override void OnOpen() {
        base.OnOpen();
    }

    #region 消息

    protected override void InitMsg() {
        base.InitMsg();
        Send.RegisterMsg(SendType.ElevatorInfoRefresh, ElevatorInfoRefresh);
        Send.RegisterMsg(SendType.GoldChange, GoldChange);
    }

    protected override void ClearMsg() {
        base.ClearMsg();
        Send.UnregisterMsg(SendType.ElevatorInfoRefresh, ElevatorInfoRefresh);
        Send.UnregisterMsg(SendType.GoldChange, GoldChange);
    }

    void ElevatorInfoRefresh(params object[] objs) {
        GetCanLvUpCount();
        RefreshInfo();
        RefreshCost();
        // Only this path passes anim as true, so the bonus bar animates after a level change but
        // not after a gold change.
        RefreshCashBonus(true);
    }

    void GoldChange(params object[] objs) {
        GetCanLvUpCount();
        RefreshInfo();
        RefreshCost();
        RefreshCashBonus();
    }

    void ShowSuperCashFly(params object[] objs) {
        int bonus = (int)objs[0];
    }

    #endregion

    #region 刷新

    void InitTypeList() {
        foreach (ElevatorInfoType type in Enum.GetValues(typeof(ElevatorInfoType))) {
            infoTypeList.Add(type);
        }
        // listLength is set to the number of enum values.
        listLength = infoTypeList.Count;
    }

    /// <summary>
    /// Fills rows up to whichever is smaller, the row count or the type count. Each row shows the
    /// current value and a "+" gain after lvUpCount more levels. Example: capacity 500 now and 800
    /// after 10 more levels shows 500 and +300.
    /// </summary>
    void RefreshInfo() {
        int level = elevatorInfo.Level;
        Util.SetText(txtTitle, "Level {0}", elevatorInfo.Level);

        ElevatorInfoType infoType;
        // These are declared outside the loop. A type with no case keeps the icon, numbers and
        // show flag from the previous row, and its name comes from ToString.
        var icon = "star";
        var _name = "";
        var curNum = "";
        var addNum = "";
        bool show = false;
        for (int i = 0; i < viewList.Count; i++) {
            if (i < infoTypeList.Count) {
                infoType = infoTypeList[i];
                _name = infoType.ToString();
                switch (infoType) {
                    case ElevatorInfoType.Total:
                        _name = "Transportation";
                        icon = "Icon_Castle01";
                        curNum = elevatorInfo.TotalGain(elevatorInfo.Level).To3LengthString() + "/s";
                        addNum = "+"+(elevatorInfo.TotalGain(level + lvUpCount) - elevatorInfo.TotalGain(level)).To3LengthString();
                        show = true;
                        break;
                    case ElevatorInfoType.Capacity:
                        _name = "Load Capacity";
                        icon = "Icon_Castle02";
                        curNum = elevatorInfo.Capacity.To3LengthString();
                        addNum = "+" + (elevatorInfo.GetCapacity(level + lvUpCount) - elevatorInfo.Capacity).To3LengthString();
                        show = true;
                        break;
                    case ElevatorInfoType.LoadingSpeed:
                        _name = "Loading Speed";
                        icon = "Icon_Castle03";
                        curNum = elevatorInfo.LoadingSpeed.To3LengthString() + "/s";
                        addNum = "+" + (elevatorInfo.GetLoadingSpeed(level + lvUpCount) - elevatorInfo.LoadingSpeed).To3LengthString();
                        show = true;
                        break;
                    case ElevatorInfoType.WalkSpeed:
                        _name = "Movement Speed";
                        icon = "Icon_Castle04";
                        // Speed is shown to two decimal places. The other stats use
                        // To3LengthString.
                        curNum = elevatorInfo.Speed.ToString("0.00");
                        addNum = "+" + (elevatorInfo.GetSpeed(level + lvUpCount) - elevatorInfo.Speed).ToString("0.00");
                        show = false;
                        break;
                }

                viewList[i].SetData(icon, _name, curNum, addNum, show);
            }
        }
    }

    #endregion

    #region 响应

    public override void SelectLevelBtn(LevelBtnType type) {
        base.SelectLevelBtn(type);
        GetCanLvUpCount();
        RefreshInfo();
        RefreshCost();
        RefreshCashBonus();
    }

    /// <summary>
    /// Turns the selected button into a level count capped by the levels left. Example: level 45 of
    /// 50 with x10 gives 5. Max counts upward while CanLvUp(i) holds, and stops at the first count
    /// that fails. If even one level fails, the count stays at 1. At max level it is always 0.
    /// </summary>
    public void GetCanLvUpCount() {
        int res = 1;
        int leftLevel = elevatorInfo.maxLevel - elevatorInfo.Level;
        switch (selectType) {
            case LevelBtnType.x1:
                break;
            case LevelBtnType.x10:
                res = (leftLevel < 10) ? leftLevel : 10;
                break;
            case LevelBtnType.x50:
                res = (leftLevel < 50) ? leftLevel : 50;
                break;
            case LevelBtnType.Max:
                for (int i = 1; i <= leftLevel; i++) {
                    if (elevatorInfo.CanLvUp(i) == false) {
                        break;
                    }
                    res = i;
                }
                break;
        }
        // Every refresh step reads lvUpCount, so this method must run before them.
        lvUpCount = elevatorInfo.IsMax() ? 0 : res;
    }

    /// <summary>
    /// The cost is always the cost of lvUpCount levels. If those levels can't be bought, the cost
    /// turns red, the button is disabled and the lock icon is shown. At max level the cost is
    /// hidden and the label reads "Max".
    /// </summary>
    void RefreshCost() {
        bool canLvUp = elevatorInfo.CanLvUp(lvUpCount);
        bool isMax = elevatorInfo.IsMax();
        Util.SetText(txtLvUpCount, "LvUp x{0}", lvUpCount);
        txtCost.text = elevatorInfo.CountCost(lvUpCount).To3LengthString();
        txtCost.color = (canLvUp) ? Color.black : Color.red;
        btnUpgrade.enabled = canLvUp;
        txtCost.gameObject.SetActive(!isMax);
        imgLock.gameObject.SetActive(!canLvUp);
        Util.SetText(Util.GetChildControl<Text>(btnUpgrade.gameObject,"Text"), isMax ? "Max" : "Upgrade");
    }

    /// <summary>
    /// CanLvUp is checked again when the button is clicked, so the level-up happens only if the
    /// current lvUpCount passes at that moment.
    /// </summary>
    protected override void OnUpgradeClick() {
        base.OnUpgradeClick();
        if (elevatorInfo.CanLvUp(lvUpCount)) {
            elevatorInfo.LevelUp(lvUpCount);
        }
    }

    #endregion

    /// <summary>
    /// Example: with preBonusLv 25 and level 30, offBonus is 5. If the selected levels cross two
    /// bonus thresholds, the target passed on is 2 × perBonus.
    /// </summary>
    void RefreshCashBonus(bool anim = false) {
        int beginLv = elevatorInfo.Level;
        // Bonus progress counts from preBonusLv. A result of zero bonus thresholds is shown as 1,
        // so the target always shows at least one perBonus.
        int offBonus = beginLv - elevatorInfo.preBonusLv;
        int addBonus = elevatorInfo.CheckBonusCount(beginLv + lvUpCount);
        addBonus = (addBonus == 0) ? 1 : addBonus;
        bool isMax = elevatorInfo.IsMax();
        RefreshCashBonusProgress(elevatorInfo.preBonusLv, offBonus, elevatorInfo.nextBonusLv, addBonus * elevatorInfo.perBonus, anim, isMax);
    }

    void Tutorial() {
    }
}
