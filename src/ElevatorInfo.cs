/*
 * Simulates one area's elevator. It saves the level and the assigned manager per area, and it
 * takes capacity, loading speed, speed and upgrade cost from the RefElevator row for the level.
 * Each Update call advances a state machine along a bezier path. The elevator stops at each castle
 * in the area's castle list and loads that castle's power into curNum. At the end it either pays
 * the load out as coins or goes to a battle point to unload it. SetPath must run before any trip,
 * because stop times come from points sampled on the path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PathCreation;
using UnityEngine;
public class ElevatorInfo
{
    public RefArea refArea;
    int areaID;
    const string LEVEL_KEY = "LessorLv_";
    int m_lv;
    /// <summary>
    /// The setter writes through to LocalSave under a per-area key, so every level change is saved
    /// at once.
    /// </summary>
    public int Level { get => m_lv; set { m_lv = value; LocalSave.SetInt(LEVEL_KEY + areaID, value); } }
    /// <summary>
    /// The constructor overwrites this with the number of RefElevator rows, so 2400 only holds
    /// until then.
    /// </summary>
    public int maxLevel = 2400;
    public BigNumber Capacity = new BigNumber();
    public BigNumber Cost = new BigNumber();
    public BigNumber LoadingSpeed = new BigNumber();
    public float Speed = 0.5F;
    public BigNumber totalGain = new BigNumber();
    float factor = 1;
    float difficulty = 1;
    /// <summary>
    /// preBonusLv is the highest milestone level already reached and nextBonusLv the first one not
    /// yet reached; CheckBonusLv keeps both up to date.
    /// </summary>
    public int preBonusLv = 0;
    public int nextBonusLv = 0;
    public int perBonus = 2;
    const string CUR_MANAGER_SID_KEY = "LessorCurManagerSID_";
    private int m_curManagerSID;
    public int CurManagerSID { get => m_curManagerSID; set { m_curManagerSID = value; LocalSave.SetInt(CUR_MANAGER_SID_KEY + areaID, value); } }
    /// <summary>
    /// Indexes castleList for the next castle to load and, offset by one, timesList for the next
    /// stop; it returns to 0 at the start of every trip.
    /// </summary>
    public int nextStoreIndex = 0;
    public PathCreator path;
    /// <summary>
    /// curTime grows toward targetTime in path-time units; curTime / maxTime is the path fraction
    /// sent to the view.
    /// </summary>
    double curTime = 0;
    double maxTime = 90;
    double targetTime;
    double curLoadingTime = 0;
    public float loadingTime = 1;
    /// <summary>
    /// timesList holds the normalized path times of every third bezier point; entry i + 1 is the
    /// stop for castle i.
    /// </summary>
    List<int> castleList = new List<int>();
    List<float> timesList = new List<float>();
    bool click;
    bool managerInUse = false;
    ManagerInfo mgrInfo;
    public float mgrSpeedFactor = 1;
    float mgrCapacityFactor = 1;
    float mgrLoadingSpeedFactor = 1;
    float mgrCostFactor = 1;
    /// <summary>
    /// Every trip starts with curNum at this value, not at zero.
    /// </summary>
    int firstPower = 10;
    public BigNumber curNum = new BigNumber();
    public BigNumber change = new BigNumber();
    ElevatorState state = ElevatorState.Idle;
    float battleProgress = 0.5f;
    bool isTutorial = false;

    #region constructure and data
    /// <summary>
    /// Order matters here. The level is loaded before anything derived from it, and RefreshStore
    /// fills castleList before SetData computes throughput. CheckBonusLv runs last, once Level is
    /// known. With manager SID 0, SetManager already reaches SetData through ResetFactor.
    /// </summary>
    public ElevatorInfo(RefArea _refArea)
    {
        refArea = _refArea;
        areaID = refArea.AreaID;
        m_lv = LocalSave.GetInt(LEVEL_KEY + areaID, 1);
        maxLevel = RefElevator.cacheMap.Count;
        factor = Singleton<AreaMgr>.Instance.GetAreaInfo(areaID).factor;
        difficulty = refArea.Difficulty;
        perBonus = Singleton<AreaMgr>.Instance.GetAreaInfo(areaID).GetRefSuperCash().LessorReward;

        m_curManagerSID = LocalSave.GetInt(CUR_MANAGER_SID_KEY + areaID, 0);
        SetManager(m_curManagerSID);
        curNum.SetNumber(firstPower);
        // The tutorial gate applies only to area 1001 and only while the StartTraining tutorial
        // has not been shown; Move keeps the elevator idle until castle 1 has soldiers.
        isTutorial = !Singleton<TutorialMgr>.Instance.HasShow(TutorialType.StartTraining) && areaID == 1001;
        RefreshStore();
        SetData();
        CheckBonusLv();
    }

    /// <summary>
    /// 初始化等級數據
    /// </summary>
    void SetData()
    {
        Capacity.SetNumber(GetCapacity(this.Level));
        LoadingSpeed.SetNumber(GetLoadingSpeed(this.Level));
        Speed = GetSpeed(Level);
        // Cost is the price of level Level + 1 without the manager factor; CountCost applies
        // mgrCostFactor.
        Cost.SetNumber(GetCost(Level + 1));
        SetTotalTransport();
    }
    #endregion
    #region Manager Fn
    public void SetManager(int sid)
    {
        // Assigning through the property saves the SID, so the constructor's call writes back the
        // value it just read.
        CurManagerSID = sid;
        mgrInfo = Singleton<ManagerMgr>.Instance.GetPostInfo(areaID, ManagerPost.Elevator).GetManagerInfo(CurManagerSID);
        // SID 0 means no manager: every factor returns to 1 and level data is recomputed.
        if (CurManagerSID == 0)
            ResetFactor();
        else
            SetMgrFactor();

    }
    /// <summary>
    /// Only the factor that matches the manager's skill takes refManager.ValueX, and only while the
    /// manager's state is Use; every other factor is 1. A null manager leaves all factors as they
    /// were. The refresh message is sent only when the in-use state flips.
    /// </summary>
    public void SetMgrFactor()
    {
        float value;
        bool inUse;
        bool changed;
        if (mgrInfo == null) return;
        value = mgrInfo.refManager.ValueX;
        inUse = mgrInfo.state == ManagerState.Use;
        changed = inUse != managerInUse;
        managerInUse = inUse;
        mgrSpeedFactor = inUse && mgrInfo.skill == ManagerSkill.ElevatorTiersPerSecondsMultiplier ? value : 1;
        mgrCapacityFactor = inUse && mgrInfo.skill == ManagerSkill.ElevatorCapacityMultiplier ? value : 1;
        mgrLoadingSpeedFactor = inUse && mgrInfo.skill == ManagerSkill.ElevatorLoadingSpeedPerSecondMultiplier ? value : 1;
        mgrCostFactor = inUse && mgrInfo.skill == ManagerSkill.ElevatorUpgradeCostReduction ? value : 1;
        if (changed)
            Send.SendMsg(SendType.ElevatorInfoRefresh);
    }

    void ResetFactor()
    {
        mgrSpeedFactor = 1;
        mgrCapacityFactor = 1;
        mgrLoadingSpeedFactor = 1;
        mgrCostFactor = 1;
        SetData();
    }
    #endregion

    #region Path Fn
    /// <summary>
    /// Samples the path's normalized time at every third bezier point, only once per instance, then
    /// aims at the stop after the current index. Example: maxTime 90 and timesList[1] = 0.2 give
    /// targetTime 18, which takes 36 seconds at Speed 0.5 with no manager. There must be at least
    /// nextStoreIndex + 2 samples.
    /// </summary>
    public void SetPath(PathCreator _path)
    {
        int skip = 3;
        path = _path;
        if (timesList.Count == 0)
            for (int i = 0; i < path.bezierPath.NumPoints; i += skip)
            {
                timesList.Add(path.path.GetClosestTimeOnPath(path.bezierPath.GetPoint(i)));
            }
        targetTime = maxTime * timesList[nextStoreIndex + 1];
    }
    public BigNumber GetCost(int _lv)
    {
        BigNumber ans = new BigNumber();
        RefElevator refElevator = RefElevator.GetRef(_lv);
        if (refElevator != null)
            ans.SetNumber(refElevator.CostNum, refElevator.CostUnits);
        // Cost scales by area difficulty; a level with no row still gets an empty BigNumber times
        // difficulty.
        ans.Times(difficulty);
        return ans;
    }
    public BigNumber GetCapacity(int _lv)
    {
        BigNumber ans = new BigNumber();
        RefElevator refElevator = RefElevator.GetRef(_lv);
        if (refElevator != null)
        {
            ans.SetNumber(refElevator.CapacityNum, refElevator.CapacityUnits);
        }
        // Capacity and loading speed scale by the area factor, while cost scales by difficulty.
        ans.Times(factor);
        return ans;
    }
    public BigNumber GetLoadingSpeed(int _lv)
    {
        BigNumber ans = new BigNumber();
        RefElevator refElevator = RefElevator.GetRef(_lv);
        if (refElevator != null)
        {
            ans.SetNumber(refElevator.LoadingSpeedNum, refElevator.LoadingSpeedUnits);
        }
        ans.Times(factor);
        return ans;
    }
    public float GetSpeed(int _lv)
    {
        // Levels without a RefElevator row fall back to speed 1.
        float ans = 1;
        RefElevator refElevator = RefElevator.GetRef(_lv);
        if (refElevator != null)
        {
            ans = refElevator.Speed;
        }
        return ans;
    }
    /// <summary>
    /// Depends on castleList, so the result can change after RefreshStore even at the same level.
    /// </summary>
    public BigNumber TotalGain(int _lv)
    {
        float speed = GetSpeed(_lv);
        BigNumber cap = GetCapacity(_lv);
        BigNumber loadingSpd = GetLoadingSpeed(_lv);
        // Throughput per unit time is capacity divided by a round trip: (load time + travel time
        // over 1 + castle count stops) × 2. For example, cap 100, loadSpd 10, 2 castles, speed 0.5
        // gives 100 / ((10 + 6) × 2) = 3.125.
        return cap / (((cap / loadingSpd) + ((1 + castleList.Count) / speed)) * 2);
    }
    public void SetTotalTransport()
    {
        totalGain.SetNumber(TotalGain(Level));
        if (IsThisArea())
        {
        }
    }
    #endregion

    #region Login Cost & LevelUp
    /// <summary>
    /// One level uses the cached Cost. Several levels sum GetCost for Level + 1 through Level +
    /// num, with num clamped so the sum stops at maxLevel. Example: Level 2398, maxLevel 2400 and
    /// num 5 clamp num to 2 and sum levels 2399 and 2400. At max level the clamp gives 0 and an
    /// empty sum. Either result is multiplied by mgrCostFactor.
    /// </summary>
    public BigNumber CountCost(int num = 1)
    {
        if (num == 1)
        {
            return Cost * mgrCostFactor;
        }
        else
        {
            if (Level + num >= maxLevel)
                num = maxLevel - Level;
            BigNumber ans = new BigNumber();
            for (int i = 1; i <= num; i++)
            {
                ans.Add(GetCost(Level + i));
            }
            return ans * mgrCostFactor;
        }
    }

    public bool IsThisArea()
    {
        return (areaID == Singleton<AreaMgr>.Instance.CurAreaID);
    }

    public bool IsMax()
    {
        return Level >= maxLevel;
    }

    /// <summary>
    /// Compares the coin balance of the area's world with CountCost; if that world has no coin
    /// info, the answer is false.
    /// </summary>
    public bool CanLvUp(int num = 1)
    {
        var coin = CurrencyMgr.Instance.GetCoinInfo(refArea.WorldID);
        if (coin != null)
        {
            if (num == 1)
            {
                return (coin.curCoin >= CountCost(1));
            }
            else
            {
                if (Level + num >= maxLevel)
                    num = maxLevel - Level;
                return (coin.curCoin >= CountCost(num));
            }
        }
        return false;
    }

    /// <summary>
    /// Coins are taken first, and nothing changes if MinusCoin fails. The level gain is clamped
    /// like CountCost, so Level 2398 with num 5 ends at 2400 and pays for two levels.
    /// </summary>
    public void LevelUp(int num = 1)
    {
        if (Singleton<CurrencyMgr>.Instance.MinusCoin(refArea.WorldID, CountCost(num)))
        {
            Level += Mathf.Min(num, maxLevel - Level);
            SetData();
            // Must run before CheckBonusLv, because it counts the milestones above the old
            // preBonusLv that the new level now reaches.
            var bonusCount = CheckBonusCount(Level);
            if (bonusCount > 0)
            {
                ADSelectWindow<BigUpgradeWindow>.Instance.OpenWindow(perBonus, bonusCount, 3);
            }
            CheckBonusLv();

            Send.SendMsg(SendType.ElevatorInfoRefresh);
            Singleton<SettingsMgr>.Instance.Vibrate(VibrateType.Little);
        }
    }

    /// <summary>
    /// Walks bigUpdateList in order and stops at the first entry above Level, so it needs the list
    /// to be ascending. Example: list 25, 50, 100 at Level 60 gives preBonusLv 50 and nextBonusLv
    /// 100. If Level reaches every entry, nextBonusLv keeps its previous value.
    /// </summary>
    public void CheckBonusLv()
    {
        List<int> _list = RefElevator.bigUpdateList;
        for (int i = 0; i < _list.Count; i++)
        {
            if (Level >= _list[i])
                preBonusLv = _list[i];
            else
            {
                nextBonusLv = _list[i];
                break;
            }
        }
    }

    /// <summary>
    /// Example: with list 25, 50, 100, preBonusLv 25 and lv 60, only 50 counts, giving 1; lv 100
    /// would give 2.
    /// </summary>
    public int CheckBonusCount(int lv)
    {
        int ans = 0;
        List<int> _list = RefElevator.bigUpdateList;
        for (int i = 0; i < _list.Count; i++)
        {
            if (_list[i] > preBonusLv && lv >= _list[i])
                ++ans;
        }
        return ans;
    }
    #endregion

    #region InvokeByElevator
    public void ChangeSkin()
    {
        SetData();
        SetTotalTransport();
    }

    /// <summary>
    /// Resets the whole run. Carried power, timers, stop index and the saved manager SID go back to
    /// their start values, and the area factor and reward are read again. Then the castle list,
    /// level data and trip are rebuilt. RespawnElevator needs timesList filled by SetPath. Only the
    /// current area's view gets the reset message.
    /// </summary>
    public void Respawn()
    {
        curNum.SetNumber(firstPower);
        curTime = 0;
        curLoadingTime = 0;
        nextStoreIndex = 0;
        CurManagerSID = 0;
        state = ElevatorState.Idle;

        factor = Singleton<AreaMgr>.Instance.GetAreaInfo(areaID).factor;
        perBonus = Singleton<AreaMgr>.Instance.GetAreaInfo(areaID).GetRefSuperCash().LessorReward;

        RefreshStore();
        SetData();
        RespawnElevator();

        if (IsThisArea())
            Send.SendMsg(SendType.ElevatorReset);
    }

    /// <summary>
    /// Replaces castleList with the area's current list and recomputes throughput, because
    /// TotalGain depends on the castle count.
    /// </summary>
    public void RefreshStore()
    {
        castleList = Singleton<CastleMgr>.Instance.GetCastleList(areaID);
        SetTotalTransport();
    }

    public void Update()
    {
        // Locked areas and elevators without a path do not move.
        if (!Singleton<AreaMgr>.Instance.GetAreaInfo(areaID).IsUnlock || path == null)
            return;

        Move();

    }
    public void ElevatorClick()
    {
        Singleton<WindowMgr>.Instance.OpenWindow<ElevatorWindow>();
    }

    /// <summary>
    /// Sets change to the castle's full CastlePower and loadingTime to 0, so the Loading state ends
    /// on the next frame. Past the end of castleList it returns early and leaves the old change in
    /// place.
    /// </summary>
    void CountLoading()
    {
        if (nextStoreIndex >= castleList.Count)
            return;
        var castle = Singleton<CastleMgr>.Instance.GetCastleInfo(areaID, castleList[nextStoreIndex]);

        change.SetNumber(castle.CastlePower);
        loadingTime = 0;
        Send.SendMsg(SendType.ElevatorLoad, castleList[nextStoreIndex], loadingTime, Speed);
    }

    /// <summary>
    /// Advances one frame of the trip. Idle waits for castles, Forward travels to targetTime and
    /// Loading takes one castle's power. After loading, the elevator goes on to the next castle,
    /// pays out at the path's end, or heads to the battle point where Unload hands over the load.
    /// Frames that change state return early and skip the ElevatorMove message at the bottom.
    /// </summary>
    void Move()
    {
        switch (state)
        {
            case ElevatorState.Idle:
                // With no castles the elevator stays Idle.
                if (castleList.Count > 0)
                {
                    if (isTutorial)
                    {
                        int soldierCount = Singleton<CastleMgr>.Instance.GetCastleInfo(areaID, 1).SoldierCount;
                        if (soldierCount > 0)
                        {
                            isTutorial = false;
                        }
                        else
                        {
                            return;
                        }
                    }
                    state = ElevatorState.Forward;
                }
                break;
            case ElevatorState.Forward:
                // Travel is scaled by Speed and the manager speed factor; curTime is clamped to
                // targetTime on arrival so the view does not pass the stop.
                curTime += Time.deltaTime * Speed * mgrSpeedFactor;
                if (curTime >= targetTime)
                {
                    curTime = targetTime;
                    CountLoading();
                    state = ElevatorState.Loading;
                    return;
                }
                break;
            case ElevatorState.Loading:
                curLoadingTime += Time.deltaTime * mgrLoadingSpeedFactor;
                if (curLoadingTime >= loadingTime)
                {
                    curLoadingTime = 0;
                    Load();
                    ++nextStoreIndex;
                    if (nextStoreIndex >= castleList.Count) //继续往前运动 直到全完
                    {
                        // No sample follows the current index, so the elevator is at the path's
                        // end: the load is paid out and the trip restarts.
                        if (nextStoreIndex + 1 >= timesList.Count)
                        {
                            SingletonMonoBehavior<ElevatorArrayCtrl>.Instance.Reset();
                            var finalBoost = Singleton<BoostMgr>.Instance.totalMul;
                            var finalRV = Singleton<AdRewardMgr>.Instance.GetRvTime(Singleton<AreaMgr>.Instance.CurAreaID).Multiple;
                            // The payout is curNum × BoostMgr's total multiplier × the current
                            // area's ad reward multiple, added to the current world's coins; the
                            // popup shows curNum without the multipliers.
                            Singleton<CurrencyMgr>.Instance.AddCoin(Singleton<WorldMgr>.Instance.CurWorldID,
                            curNum * finalBoost * finalRV);

                            SingletonMonoBehavior<GainCoinCtrl>.Instance.ShowStationCoin(curNum, SingletonMonoBehavior<ElevatorCtrl>.Instance.lessor.transform.position);

                            curNum.SetNumber(firstPower);
                            RespawnElevator();
                        }
                        else
                        {
                            // battleProgress 0.5 puts the battle point halfway between this sample
                            // and the next: times 0.6 and 0.8 give 0.7, so targetTime is 63 with
                            // maxTime 90.
                            targetTime = maxTime * (timesList[nextStoreIndex] + (timesList[nextStoreIndex + 1] - timesList[nextStoreIndex]) * battleProgress); // 超人决斗场
                            state = ElevatorState.Battle;
                        }
                    }
                    else
                    {
                        // More castles remain, so the next stop is the sample after this index.
                        targetTime = maxTime * timesList[nextStoreIndex + 1];
                        state = ElevatorState.Forward;
                    }
                    return;
                }
                break;
            case ElevatorState.Battle:
                curTime += Time.deltaTime * Speed * mgrSpeedFactor;
                if (curTime >= targetTime)
                {
                    curTime = targetTime;
                    loadingTime = (float)(curNum / LoadingSpeed).Number;
                    loadingTime = 0f;
                    state = ElevatorState.Unload;
                }
                break;
            case ElevatorState.Unload:
                curLoadingTime += Time.deltaTime * mgrLoadingSpeedFactor;
                if (curLoadingTime >= loadingTime)
                {
                    curLoadingTime = 0;
                    // Unload sends the load and resets curNum to firstPower before the state moves
                    // to Back.
                    Unload();
                    state = ElevatorState.Back;
                    return;
                }
                break;
            case ElevatorState.Back:
                break;
            default:
                break;
        }

        if (IsThisArea())
            Send.SendMsg(SendType.ElevatorMove, state, (float)(curTime / maxTime), GetLoadingProgress(), curNum, CanShowTip());
    }
    /// <summary>
    /// True only while no manager is assigned, the elevator is idle and at least one listed castle
    /// has positive Power.
    /// </summary>
    bool CanShowTip()
    {
        if (CurManagerSID == 0 && state == ElevatorState.Idle)
        {
            for (int i = 0; i < castleList.Count; i++)
            {
                if (Singleton<CastleMgr>.Instance.GetCastleInfo(areaID, castleList[i]).Power.Number > 0)
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Adds change to the carried amount and takes the same amount from the castle at
    /// nextStoreIndex, so power moves rather than being created.
    /// </summary>
    void Load()
    {
        if (nextStoreIndex < castleList.Count)
        {
            curNum.Add(change);
            Singleton<CastleMgr>.Instance.GetCastleInfo(areaID, castleList[nextStoreIndex]).MinusCoin(change);
        }
    }
    void Unload()
    {
        BigNumber num = new BigNumber(LoadingSpeed);
        Send.SendMsg(SendType.ElevatorUnload, areaID, curNum, num);
        curNum.SetNumber(firstPower);
    }

    /// <summary>
    /// Returns 0 when loadingTime is 0 instead of dividing by zero.
    /// </summary>
    float GetLoadingProgress()
    {
        if (loadingTime == 0f)
            return 0;
        return (float)(curLoadingTime / loadingTime);
    }

    /// <summary>
    /// Restarts the trip from the path start without touching level, manager or carried power; it
    /// reads timesList[1], so SetPath must come first.
    /// </summary>
    public void RespawnElevator()
    {
        curTime = 0;
        nextStoreIndex = 0;
        targetTime = maxTime * timesList[nextStoreIndex + 1];
        state = ElevatorState.Idle;
        click = false;
    }

    #endregion

    public float GetSpeed()
    {
        return Speed;
    }
}
