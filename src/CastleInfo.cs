/*
 * Tracks the runtime state of one castle in one area: its level, stats read from RefCastle tables,
 * the stored power pile, manager bonuses, hit points and bonus-level milestones. Level, current
 * manager and, through BigNumber keys, power and HP are saved with LocalSave under keys built from
 * area and castle IDs. SetData is the hub: level changes, manager changes and respawn all lead
 * into it to recompute soldier count, gain, power, next cost, corridor length and cycle time, and
 * it asks the owning AreaCastle to refresh its total gain. Update runs production cycles, while
 * Damage and SetNeutral drive ownership changes through broadcast messages.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class CastleInfo {
    public int areaID;
    public int castleID;
    public AreaCastle areaCastle;
    private int m_lv;
    /// <summary>
    /// Every write also saves the level under LEVEL_KEY plus area and castle IDs so the constructor
    /// can restore it; level 0 means locked.
    /// </summary>
    public int Level {
        get {
            return m_lv;
        }
        set {
            m_lv = value;
            LocalSave.SetInt(LEVEL_KEY + areaID + "_" + castleID, value);
        }
    }
    /// <summary>
    /// Seconds per production cycle, recomputed by SetData.
    /// </summary>
    public double maxTime;
    private int m_curManagerSID;
    /// <summary>
    /// Writes are saved; 0 means no manager, which leaves Update waiting for SoldierClick to start
    /// each cycle.
    /// </summary>
    public int CurManagerSID {
        get {
            return m_curManagerSID;
        }
        set {
            m_curManagerSID = value;
            LocalSave.SetInt(CUR_MANAGER_SID_KEY + areaID + "_" + castleID, value);
        }
    }
    /// <summary>
    /// True while a cycle runs; a manual cycle clears it at the end, while a managed cycle sets it
    /// again.
    /// </summary>
    public bool isActive;
    private string CASTLE_POWER_KEY = "CastlePower_";
    public BigNumber CastlePower = new BigNumber(null, 0);
    private string LEVEL_KEY = "AreaCastle_";
    /// <summary>
    /// Replaced in the constructor by the number of level rows defined for this castle.
    /// </summary>
    public int maxLevel = 800;
    private float baseLength = 2f;
    private float maxLength = 8f;
    /// <summary>
    /// Distance walked per trip; it stays at baseLength while locked and grows linearly with level
    /// in SetData.
    /// </summary>
    public float length = 2f;
    public BigNumber Cost = new BigNumber(null, 0);
    public int NumberOfSoldier = 0;
    public BigNumber Gain = new BigNumber(null, 0);
    public BigNumber Power = new BigNumber(null, 0);
    public int Speed = 2;
    public bool auto = true;
    public float curTime = 0;
    private float factor = 1f;
    private float difficulty = 1f;
    /// <summary>
    /// Last milestone level reached and the next one not yet reached, taken from
    /// RefCastle.bigUpdateDic by CheckBonusLv.
    /// </summary>
    public int preBonusLv = 0;
    public int nextBonusLv = 0;
    public int perBonus = 2;
    private string CUR_MANAGER_SID_KEY = "CastleCurManagerSID_";
    private ManagerInfo mgrInfo;
    public bool TimeLock = false;
    /// <summary>
    /// Order matters: factor and difficulty are read before SetManager, which triggers SetData;
    /// InitHP uses GetCost; RefreshSoldierCount divides by the Power that SetData has just set.
    /// </summary>
    public CastleInfo(int _castleID, AreaCastle _areaCastle) {
        castleID = _castleID;
        areaCastle = _areaCastle;
        areaID = areaCastle.refArea.AreaID;
        string addStr = areaID + "_" + castleID;
        CastlePower = new BigNumber(CASTLE_POWER_KEY + addStr, 0);
        m_lv = LocalSave.GetInt(LEVEL_KEY + addStr);
        maxLevel = RefCastle.dic[castleID].Count;
        factor = Singleton<AreaMgr>.Instance.GetAreaInfo(areaID).factor;
        difficulty = areaCastle.refArea.Difficulty;
        perBonus = Singleton<AreaMgr>.Instance.GetAreaInfo(areaID).GetRefSuperCash().StoreReward;
        m_curManagerSID = LocalSave.GetInt(CUR_MANAGER_SID_KEY + addStr);
        SetManager(m_curManagerSID);
        GetTimeLock();
        SetData();
        CheckBonusLv();
        InitHP();
        RefreshSoldierCount();
    }
    /// <summary>
    /// Locked castles do nothing, and time advances only while a manager is assigned or a manual
    /// cycle has been started.
    /// </summary>
    public void Update() {
        if (!IsUnlock()) return;
        if (CurManagerSID != 0 || isActive) {
            curTime += Time.deltaTime;
            if (curTime >= maxTime) {
                curTime = 0f;
                isActive = false;
                // Each soldier adds Power scaled by the walking-speed skill factor to CastlePower,
                // and SoldierCount grows by one per soldier but stops at maxSoldier (5). Example:
                // 3 soldiers, Power 10, factor 1.5 add 45.
                for (int i = 0; i < NumberOfSoldier; i++) {
                    CastlePower.Add(Power * mgrSpeedFactor);
                    if (SoldierCount < maxSoldier) {
                        SoldierCount++;
                    }
                }
                // The array message always carries between 1 and maxSoldier soldiers, whatever
                // NumberOfSoldier is.
                Send.SendMsg(SendType.AddSoldierToCastleArray, new object[] { castleID, Mathf.Clamp(NumberOfSoldier, 1, maxSoldier) });
                Send.SendMsg(SendType.AddTipReward, new object[] { areaID, Power * NumberOfSoldier });
                CastleCoinChange();
                // With a manager the next cycle restarts at once; otherwise the castle waits for
                // SoldierClick.
                if (CurManagerSID != 0) {
                    isActive = true;
                }
            }
            // Progress is broadcast only for the area on display.
            if (areaCastle.IsThisArea()) {
                Send.SendMsg(SendType.CastleProgress, new object[] { castleID, GetProgress() });
            }
        }
    }
    public float GetProgress() {
        // curTime can overshoot maxTime by one frame before it is reset, so the ratio is clamped
        // to 0..1.
        return Mathf.Clamp((float)(curTime / maxTime), 0f, 1f);
    }
    /// <summary>
    /// Starts a manual cycle only when the castle is unlocked, unmanaged and idle; clicks during a
    /// running cycle change nothing.
    /// </summary>
    public void SoldierClick() {
        if (IsUnlock() && CurManagerSID == 0 && !isActive) {
            isActive = true;
            if (castleID == 1) {
                Send.SendMsg(SendType.NextTutorial, new object[] { TutorialType.StartTraining });
            }
        }
    }
    /// <summary>
    /// Cost holds the price of the next level (Level + 1), not the current one.
    /// </summary>
    public void SetData() {
        int lastCount = NumberOfSoldier;
        NumberOfSoldier = GetCount(Level);
        Gain.SetNumber(GetGain(Level));
        Power.SetNumber(GetCapacity(Level));
        Cost.SetNumber(GetCost(Level + 1));
        if (Level > 0) {
            // Example: maxLevel 800 at Level 401 gives 2 + 8 * 400 / 800 = 6.
            length = baseLength + maxLength * (Level - 1) / maxLevel;
        }
        // Cycle time is loading time (Power over Gain boosted by the gain skill) plus a round
        // trip. Example: Power 100, Gain 20, factor 1, length 6, Speed 2 gives 5 + 6 = 11 seconds.
        maxTime = (Power / (Gain * mgrLoadingSpeedFactor)).Number + (length / Speed) * 2f;
        areaCastle.SetTotalGain();
    }
    /// <summary>
    /// SID 0 clears all skill factors, while a nonzero SID applies them and starts cycling at once;
    /// both branches end in SetData.
    /// </summary>
    public void SetManager(int sid) {
        CurManagerSID = sid;
        mgrInfo = Singleton<ManagerMgr>.Instance.GetPostInfo(areaID, ManagerPost.Castle).GetManagerInfo(CurManagerSID);
        Send.SendMsg(SendType.CastleSetMgr, new object[] { castleID });
        if (CurManagerSID == 0) {
            ResetFactor();
        } else {
            SetMgrFactor();
            isActive = CurManagerSID != 0;
        }
    }
    private bool managerInUse = false;
    public float mgrSpeedFactor = 1f;
    public float mgrLoadingSpeedFactor = 1f;
    private float mgrCostFactor = 1f;
    public void SetMgrFactor() {
        if (mgrInfo == null) return;
        // The skill-effect message fires only when the in-use state flips, not on every call.
        if (managerInUse != (mgrInfo.state == ManagerState.Use)) {
            managerInUse = mgrInfo.state == ManagerState.Use;
            Send.SendMsg(SendType.ShowManagerSkillEffect, new object[] { ManagerPost.Castle, managerInUse, castleID});
        }
        // At most one of the three factors takes ValueX, chosen by the skill, and the others stay
        // 1, so a manager that is not in use gives no bonus.
        float value = mgrInfo.refManager.ValueX;
        mgrSpeedFactor = managerInUse && mgrInfo.skill == ManagerSkill.CorridorWorkerWalkingSpeedMultiplier ? value : 1f;
        mgrLoadingSpeedFactor = managerInUse && mgrInfo.skill == ManagerSkill.CorridorWorkerGainMultiplier ? value : 1f;
        mgrCostFactor = managerInUse && mgrInfo.skill == ManagerSkill.CorridorUpgradeCostReduction ? value : 1f;
        SetData();
        Send.SendMsg(SendType.RefreshCastleInfo, new object[] { castleID });
    }
    private void ResetFactor() {
        mgrSpeedFactor = 1f;
        mgrLoadingSpeedFactor = 1f;
        mgrCostFactor = 1f;
        SetData();
    }
    /// <summary>
    /// Only locked castles fetch a build time lock; an unlocked castle keeps its current TimeLock.
    /// </summary>
    public void GetTimeLock() {
        if (!IsUnlock()) {
            TimeLock = Singleton<BuildTimeMgr>.Instance.GetTimeLock(areaID, castleID);
        }
    }
    public bool IsMax() {
        return Level >= maxLevel;
    }
    public bool IsUnlock() {
        return Level > 0;
    }
    /// <summary>
    /// Castle N can be unlocked only once castle N-1 is; a castle with no predecessor always can.
    /// </summary>
    public bool CanUnlock() {
        CastleInfo preCastle = areaCastle.GetCastleInfo(castleID - 1);
        if (preCastle == null) {
            return true;
        } else {
            return preCastle.IsUnlock();
        }
    }
    /// <summary>
    /// A missing CoinInfo for the world counts as unaffordable.
    /// </summary>
    public bool CanLvUp(int num = 1) {
        if (IsMax()) {
            return false;
        }
        CoinInfo coinInfo = Singleton<CurrencyMgr>.Instance.GetCoinInfo(areaCastle.refArea.WorldID);
        if (coinInfo != null) {
            if (num == 1) {
                return coinInfo.curCoin >= CountCost(1);
            } else {
                if (Level + num >= maxLevel) {
                    num = maxLevel - Level;
                }
                return coinInfo.curCoin >= CountCost(num);
            }
        } else {
            return false;
        }
    }
    public bool CanSuperCashUnlock() {
        return Singleton<CurrencyMgr>.Instance.SuperCash >= GetUnlockSuperCost();
    }
    /// <summary>
    /// num 1 uses the cached next-level Cost; larger counts sum GetCost for each level from Level +
    /// 1, clamped at maxLevel. Example: Level 798, maxLevel 800, num 5 becomes 2 and sums levels
    /// 799 and 800. The cost skill factor is applied once to the total.
    /// </summary>
    public BigNumber CountCost(int num = 1) {
        if (num == 1) {
            return Cost * mgrCostFactor;
        } else {
            if (Level + num >= maxLevel) {
                num = maxLevel - Level;
            }
            BigNumber sum = new BigNumber(null, 0);
            for (int j = 1; j <= num; j++) {
                sum.Add(GetCost(Level + j));
            }
            return sum * mgrCostFactor;
        }
    }
    /// <summary>
    /// Table cost times area difficulty, then doubled; a level with no table row costs zero.
    /// </summary>
    public BigNumber GetCost(int _lv) {
        BigNumber result = new BigNumber(null, 0);
        RefCastle refCastle = RefCastle.GetRefWithID(castleID, _lv);
        if (refCastle != null) {
            result.SetNumber(refCastle.CostNum, refCastle.CostUnits);
        }
        result.Times(difficulty);
        return result * 2f;
    }
    /// <summary>
    /// The super-cash price grows with how many units of idle income the next level costs: 0.65 *
    /// (Cost / income)^0.65, at least 10. Example: a ratio of 1000 gives about 58. With no positive
    /// income the price is 0.
    /// </summary>
    public BigNumber GetUnlockSuperCost() {
        double cost = 0;
        BigNumber income = new BigNumber(null, 0);
        income.SetNumber(Singleton<OfflineMgr>.Instance.GetBaseOfflineIncome(areaID, true) / Singleton<OfflineMgr>.Instance.idleFactor);
        if (income.Number > 0) {
            cost = Math.Pow((Cost / income).ToDouble(), 0.65f) * 0.65f;
            cost = Math.Max(cost, 10);
        }
        return new BigNumber(cost);
    }
    /// <summary>
    /// Capacity and gain both scale by the area factor, and a level with no row yields zero.
    /// </summary>
    public BigNumber GetCapacity(int _lv) {
        BigNumber result = new BigNumber(null, 0);
        RefCastle refCastle = RefCastle.GetRefWithID(castleID, _lv);
        if (refCastle != null) {
            result.SetNumber(refCastle.PowerNum, refCastle.PowerUnits);
        }
        result.Times(factor);
        return result;
    }
    public BigNumber GetGain(int _lv) {
        BigNumber result = new BigNumber(null, 0);
        RefCastle refCastle = RefCastle.GetRefWithID(castleID, _lv);
        if (refCastle != null) {
            result.SetNumber(refCastle.GainNum, refCastle.GainUnits);
        }
        result.Times(factor);
        return result;
    }
    /// <summary>
    /// Falls back to 1 when no row exists for the level, as GetSpeed does.
    /// </summary>
    public int GetCount(int _lv) {
        int result = 1;
        RefCastle refCastle = RefCastle.GetRefWithID(castleID, _lv);
        if (refCastle != null) {
            result = refCastle.NumOfSoldier;
        }
        return result;
    }
    public int GetSpeed(int _lv) {
        int result = 1;
        RefCastle refCastle = RefCastle.GetRefWithID(castleID, _lv);
        if (refCastle != null) {
            result = refCastle.Speed;
        }
        return result;
    }
    /// <summary>
    /// Coins are charged first, and the level rises only if MinusCoin reports success.
    /// </summary>
    public void LevelUp(int num = 1) {
        if (Singleton<CurrencyMgr>.Instance.MinusCoin(areaCastle.refArea.WorldID, CountCost(num))) {
            SetLv(num);
        }
    }
    public void FreeLevelUp() {
        int freeCount = GetFreeLevelUpCount();
        // At least the one level that the upgrade button's free offer promises, never past the max.
        if (!IsMax()) {
            SetLv(Mathf.Max(freeCount, 1));
        }
    }
    /// <summary>
    /// Counts how many levels 300 seconds of base income can buy, paying successive level costs
    /// until one is unaffordable. If none is affordable, one level is still granted when the budget
    /// covers at least a third of the next cost; e.g. budget 40 against cost 100 gives 0.4, so 1.
    /// </summary>
    public int  GetFreeLevelUpCount() {
        int seconds = 300;
        BigNumber total = new BigNumber(null, 0);
        total.SetNumber(Singleton<CashItemMgr>.Instance.GetBaseIncome() * seconds);
        BigNumber lvCost = new BigNumber(null, 0);
        int lv = 0;
        for (int i = Level + 1; i <= maxLevel; i++) {
            lvCost.SetNumber(GetCost(i));
            if (total >= lvCost) {
                total.Minus(lvCost);
                lv++;
            } else {
                break;
            }
        }
        if (lv == 0) {
            double checkNum = (total/GetCost(Level+1)).ToDouble();
            if (checkNum >= 0.33f) {
                lv++;
            }
        }
        return lv;
    }
    /// <summary>
    /// Applies num levels without charging. The tutorial steps test Level before it is raised, and
    /// unlock detection after SetData uses Level - num == 0, so both act on the level from before
    /// the upgrade.
    /// </summary>
    public void SetLv(int num = 1) {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("up");
        if (Level == 0) {
            areaCastle.RefreshLockID();
            if (castleID == 1) {
                Send.SendMsg(SendType.NextTutorial, new object[] { TutorialType.UnlockCastle });
            }
        } else if (castleID == 1) {
            Send.SendMsg(SendType.NextTutorial, new object[] { TutorialType.CastleLvUp});
        }
        Level += num;
        SetData();
        if (Level - num == 0) {
            Send.SendMsg(SendType.CastleUnlock, new object[] { areaID, castleID });
            if (areaCastle.IsThisArea()) {
                Send.SendMsg(SendType.CastleOwnerChange, new object[] { areaID, castleID});
            }
            if (Singleton<AreaMgr>.Instance.GetAreaInfo(areaID).RespawnCount == 0) {
                Singleton<GameAnalytics>.Instance.Log_Event(
                    "CastleUnlock_" + areaID,
                    castleID, "CastleID");
            }
            if (areaID == 1001 && castleID == 2) {
                Singleton<BattleMgr>.Instance.ShowRate();
            }
        }
        // preBonusLv still holds the old milestone until CheckBonusLv runs below, so this counts
        // the milestones crossed by this upgrade. Example: milestones 25, 50, 100 and preBonusLv
        // 0, reaching level 60 counts 2.
        int bonusCount = CheckBonusCount(Level);
        if (bonusCount > 0) {
            ADSelectWindow<BigUpgradeWindow>.Instance.OpenWindow(perBonus, bonusCount, 3);
        }
        CheckBonusLv();
        Send.SendMsg(SendType.RefreshCastleInfo, new object[] { castleID });
        Singleton<SettingsMgr>.Instance.Vibrate(VibrateType.Little);
    }
    public void SuperCashUnlock() {
        Singleton<CurrencyMgr>.Instance.MinusSuperCash(GetUnlockSuperCost());
        SetLv(1);
    }
    public void CastleCoinChange() {
        if (areaCastle.IsThisArea()) {
            Send.SendMsg(SendType.CastlePowerChange, new object[] { castleID, CastlePower, BoxCapacity() });
        }
    }
    /// <summary>
    /// Shown capacity of three full loads: Power * soldiers * 3.
    /// </summary>
    public BigNumber BoxCapacity(){
        BigNumber box = new BigNumber(null, 0);
        box.SetNumber(Power * NumberOfSoldier * 3);
        return box;
    }
    /// <summary>
    /// Income per second at a level, without manager factors: capacity divided by cycle time
    /// (loading plus round trip), times soldier count. Example: capacity 100, gain 20, length 2,
    /// speed 2, count 3 gives 100 / (5 + 2) * 3 ≈ 42.9.
    /// </summary>
    public BigNumber TotalGain(int _lv) {
        int count = GetCount(_lv);
        int speed = GetSpeed(_lv);
        BigNumber capacity = GetCapacity(_lv);
        BigNumber singleGain = GetGain(_lv);
        return capacity / ((capacity / singleGain) + ((baseLength + maxLength * (_lv - 1) / maxLevel) / speed) * 2) * count;
    }
    public int SoldierCount = 0;
    private int maxSoldier = 5;
    public void AddCoin(BigNumber num) {
        CastlePower.Add(num);
        CastleCoinChange();
    }
    /// <summary>
    /// Soldier count drops to 0, then is rebuilt from what remains; with nothing left it stays 0.
    /// </summary>
    public void MinusCoin(BigNumber num) {
        CastlePower.Minus(num);
        SoldierCount = 0;
        CastleCoinChange();
        RefreshSoldierCount();
    }
    /// <summary>
    /// The soldiers shown equal the full Power loads held, clamped to 1..5, so any positive pile
    /// shows at least one.
    /// </summary>
    private void RefreshSoldierCount() {
        if (CastlePower.Number > 0 && IsUnlock()) {
            int powerCount = (int)(CastlePower / Power).ToDouble();
            powerCount = Mathf.Clamp(powerCount, 1, maxSoldier);
            SoldierCount = powerCount;
            Send.SendMsg(SendType.RefreshCastleArraySoldier, new object[] { castleID });
        }
    }
    /// <summary>
    /// Level is zeroed before GetTimeLock so the lock is fetched as for a locked castle, and
    /// IsNeutral is cleared before InitHP so HP returns to the level-1 cost, with castle 1 made
    /// neutral again.
    /// </summary>
    public void Respawn() {
        CastlePower.SetNumber(0);
        Level = 0;
        preBonusLv = 0;
        GetTimeLock();
        CurManagerSID = 0;
        curTime = 0f;
        CastleHP.SetNumber(0);
        IsNeutral = false;
        InitHP();
        SoldierCount = 0;
        // Read again from the area so SetData below uses the current values.
        factor = Singleton<AreaMgr>.Instance.GetAreaInfo(areaID).factor;
        perBonus = Singleton<AreaMgr>.Instance.GetAreaInfo(areaID).GetRefSuperCash().StoreReward;
        SetData();
        if (areaCastle.IsThisArea()) {
            Send.SendMsg(SendType.ResetCastle, areaID);
        }
    }
    /// <summary>
    /// Relies on an ascending list: preBonusLv becomes the highest milestone reached and
    /// nextBonusLv the first one not reached; once past the last milestone, nextBonusLv keeps its
    /// earlier value.
    /// </summary>
    public void CheckBonusLv() {
        List<int> bonusList = RefCastle.bigUpdateDic[castleID];
        for (int i = 0; i < bonusList.Count; i++) {
            if (Level >= bonusList[i]) {
                preBonusLv = bonusList[i];
            }else {
                nextBonusLv = bonusList[i];
                break;
            }
        }
    }
    public int CheckBonusCount(int lv) {
        int result = 0;
        List<int> bonusList = RefCastle.bigUpdateDic[castleID];
        for (int i = 0; i < bonusList.Count; i++) {
            if (bonusList[i] <= preBonusLv)
                continue;
            if (lv >= bonusList[i]) {
                result += 1;
            }
        }
        return result;
    }
    public bool CanShowCustomerTip() {
        return !isActive && CurManagerSID == 0;
    }
    public BigNumber CastleHP;
    private string CASTLE_HP_KEY = "CastleHP_";
    private string CASTLE_NEUTRAL_KEY = "";
    private bool m_neutral;
    public bool IsNeutral
    {
        get
        {
            return m_neutral;
        }
        set
        {
            m_neutral = value;
            LocalSave.SetBool(areaID + "_" + castleID, value);
        }
    }
    /// <summary>
    /// Castle 1 is always neutral. A castle that is not neutral and has no HP left gets the level-1
    /// cost as its HP.
    /// </summary>
    private void InitHP() {
        string key = areaID + "_" + castleID;
        CastleHP = new BigNumber(CASTLE_HP_KEY + key, 0);
        m_neutral = LocalSave.GetBool(key);
        if (castleID == 1) {
            SetNeutral();
        }
        if (!IsNeutral && CastleHP.Number <= 0) {
            CastleHP.SetNumber(GetCost(1));
        }
    }
    /// <summary>
    /// Every hit earns coins scaled by boost and ad multipliers, even against a neutral castle. A
    /// hit at least equal to the remaining HP makes the castle neutral with 0 HP.
    /// </summary>
    public void Damage(BigNumber value) {
        float boostMul = Singleton<BoostMgr>.Instance.totalMul;
        float adMul = Singleton<AdRewardMgr>.Instance.GetRvTime(Singleton<AreaMgr>.Instance.CurAreaID).Multiple;
        Singleton<CurrencyMgr>.Instance.AddCoin(areaCastle.refArea.WorldID, value * boostMul * adMul);
        if (!IsNeutral) {
            if (CastleHP > value) {
                CastleHP.Minus(value);
            } else {
                IsNeutral = true;
                CastleHP.SetNumber(0);
                Send.SendMsg(SendType.CastleOwnerChange, new object[] { areaID, castleID});
            }
            Send.SendMsg(SendType.CastleHPChange, new object[] { castleID});
        }
    }
    /// <summary>
    /// The neutral flag is saved through the IsNeutral setter.
    /// </summary>
    public void SetNeutral() {
        IsNeutral = true;
        CastleHP.SetNumber(0);
        Send.SendMsg(SendType.CastleOwnerChange, new object[] { areaID, castleID });       
    }
}
