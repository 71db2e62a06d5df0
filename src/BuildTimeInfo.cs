/*
 * Runs the timed build lock for one castle of one area. Paying coin starts a countdown of
 * buildTime seconds, and rewarded videos or super cash move the start stamp back, taking the state
 * from Idle through CountTime to Complete. The lock flag, start stamp, completion flag, watch
 * count and last watch stamp are saved through their setters to LocalSave, under a prefix plus
 * areaID_castleID. Config comes from RefBuildTime via GetTimeLock. Update reports progress and
 * video cooldown only while the area is the current one.
 */
using UnityEngine;

public class BuildTimeInfo
{
    //timeLock
    public int areaID;
    public int castleID;
    private string TIME_LOCK_KEY = "TimeLock_";
    private bool m_timeLock = false;
    public bool TimeLock
    {
        get
        {
            return m_timeLock;
        }
        set
        {
            m_timeLock = value;
            LocalSave.SetBool(TIME_LOCK_KEY + areaID + "_" + castleID, value);
        }
    }

    private string LAST_TIME_LOCK_KEY = "LastTimeLock_";
    private long m_lastTimeLock = 0;
    public long LastTimeLock
    {
        get
        {
            return m_lastTimeLock;
        }
        set
        {
            m_lastTimeLock = value;
            LocalSave.SetString(LAST_TIME_LOCK_KEY + areaID + "_" + castleID, value.ToString());
        }
    }
    private long curTimeStamp;
    public float progress;

    private string COMPLETE_TIME_LOCK_KEY = "CompleteTimeLock_";
    private bool m_completeTimeLock = false;
    public bool CompleteTimeLock
    {
        get
        {
            return m_completeTimeLock;
        }
        set
        {
            m_completeTimeLock = value;
            LocalSave.SetBool(COMPLETE_TIME_LOCK_KEY + areaID + "_" + castleID, value);
        }
    }
    public TimeLockState timeLockState = TimeLockState.Unlock;
    public BigNumber timeLockCost = new BigNumber();
    public int buildTime = 3600;
    public int reducedPerRv = 1800;
    public long superCashCost = 100;

    float curRefreshTime = 0;
    float refreshTime = 1;
    int m_watchCount;
    public int WatchCount
    {
        get
        {
            return m_watchCount;
        }
        set
        {
            m_watchCount = value;
            LocalSave.SetInt(WATCH_RV_COUNT_KEY + areaID + "_" + castleID, value);
        }
    }
    long m_lastWatchTime;
    public long LastWatchTime
    {
        get
        {
            return m_lastWatchTime;
        }
        set
        {
            m_lastWatchTime = value;
            LocalSave.SetString(LAST_WATCH_TIME_KEY + areaID + "_" + castleID, value.ToString());
        }
    }
    public int limitTimes = 2;
    public int adCoolDownTime = 3600;
    public float adCoolDownProgress = 0;
    private string WATCH_RV_COUNT_KEY = "WatchRvCount_";
    private string LAST_WATCH_TIME_KEY = "LastWatchTime_";
    RefArea refArea;
    RefBuildTime refBuildTime;

    public BuildTimeInfo(RefArea _refArea, RefBuildTime _refBuildTime)
    {
        refArea = _refArea;
        refBuildTime = _refBuildTime;
        areaID = refArea.AreaID;
        castleID = refBuildTime.FromIndex;
        string id = areaID + "_" + castleID;

        // Backing fields are read directly, so loading does not write the same values back to
        // LocalSave; a missing lock flag defaults to true.
        m_timeLock = LocalSave.GetBool(TIME_LOCK_KEY + id, true);
        // An unparsable saved stamp leaves 0, which reads as never started.
        long.TryParse(LocalSave.GetString(LAST_TIME_LOCK_KEY + id, "0"), out m_lastTimeLock);
        m_completeTimeLock = LocalSave.GetBool(COMPLETE_TIME_LOCK_KEY + id, false);
        m_watchCount = LocalSave.GetInt(WATCH_RV_COUNT_KEY + id, 0);
        long.TryParse(LocalSave.GetString(LAST_WATCH_TIME_KEY + id, "0"), out m_lastWatchTime);
        progress = (float)(curTimeStamp - LastTimeLock) / buildTime;
        progress = Mathf.Clamp(progress, 0, 1);

        // GetTimeLock may clear TimeLock when the config has no lock time, which leaves the state
        // at Unlock below.
        GetTimeLock();
        GetADTimeLock();

        // Later assignments win: Idle, then CountTime if a start stamp exists, then Complete if
        // the build already finished.
        if (TimeLock)
        {
            timeLockState = TimeLockState.Idle;
            timeLockState = LastTimeLock > 0 ? TimeLockState.CountTime : timeLockState;
            timeLockState = CompleteTimeLock ? TimeLockState.Complete : timeLockState;
        }
    }

    public void Update()
    {
        if (timeLockState == TimeLockState.CountTime)
        {
            curRefreshTime += Time.deltaTime;
            // Progress is recomputed only after refreshTime seconds of frame time have built up.
            if (curRefreshTime >= refreshTime)
            {
                curTimeStamp = TimeMgr.GetTimeStamp();
                // Progress is elapsed seconds over buildTime: with buildTime 3600 and a start 900
                // seconds ago it is 0.25.
                progress = (float)(curTimeStamp - LastTimeLock) / buildTime;
                progress = Mathf.Clamp(progress, 0, 1);
                if (progress >= 1)
                {
                    progress = 1;
                    // Completion is saved, so a reload starts in the Complete state.
                    CompleteTimeLock = true;
                    timeLockState = TimeLockState.Complete;
                }
                GetADTimeLock();
                if (IsThisArea())
                {
                    Send.SendMsg(SendType.TimeLock, castleID, buildTime, progress, adCoolDownTime, adCoolDownProgress);
                }
            }
        }
    }

    void GetTimeLock()
    {
        // A lock time of zero or less disables the lock and saves that.
        if (refBuildTime.LockTime <= 0)
        {
            TimeLock = false;
            return;
        }
        timeLockCost.SetNumber(refBuildTime.CostNum, refBuildTime.CostUnits);
        timeLockCost.SetNumber(timeLockCost * 2);//实际要2张门票啊
        buildTime = refBuildTime.LockTime;
        reducedPerRv = refBuildTime.SecondsReducedPerRv;
        limitTimes = refBuildTime.NumberOfRvPerHour;
    }

    void GetADTimeLock()
    {
        // Cooldown progress since the last video: with adCoolDownTime 3600 and a watch 1800
        // seconds ago it is 0.5. Once a full cooldown has passed the watch count resets; a stamp
        // of 0 clamps straight to 1.
        adCoolDownProgress = (float)(TimeMgr.GetTimeStamp() - LastWatchTime) / adCoolDownTime;
        adCoolDownProgress = Mathf.Clamp(adCoolDownProgress, 0, 1);
        if (adCoolDownProgress >= 1)
        {
            WatchCount = 0;
        }
    }

    public bool CanWatchRv()
    {
        return WatchCount < limitTimes;
    }

    public bool CanTimeUnlock()
    {
        // No coin record for the world counts as unable to pay.
        CoinInfo coinInfo = CurrencyMgr.Instance.GetCoinInfo(refArea.WorldID);
        if (coinInfo != null)
        {
            return coinInfo.curCoin >= timeLockCost;
        }
        return false;
    }

    public void StartTimeLock()
    {
        if (CurrencyMgr.Instance.MinusCoin(refArea.WorldID, timeLockCost))
        {
            // Setting the timer to refreshTime makes the next Update refresh progress at once.
            curRefreshTime = refreshTime;
            LastTimeLock = TimeMgr.GetTimeStamp();
            timeLockState = TimeLockState.CountTime;
        }
        else
        {
            BaseWindowWrapper<MiniTipWindow>.Instance.ShowTip("Not Enough Cash");
        }
    }

    public void TimeUnLock()
    {
        TimeLock = false;
        timeLockState = TimeLockState.Unlock;
        // The castle's own TimeLock flag is cleared too, so both records agree.
        CastleMgr.Instance.GetCastleInfo(areaID, castleID).TimeLock = false;

        Send.SendMsg(SendType.TimeUnlcok, castleID);
    }

    public void RvReduce()
    {
        // Moving the start stamp back advances progress: 1800 seconds off a 3600-second build adds
        // 0.5. This method does not check CanWatchRv itself.
        LastTimeLock -= reducedPerRv;
        WatchCount++;
        LastWatchTime = TimeMgr.GetTimeStamp();
    }

    public void SuperCashReduce()
    {
        if (CanCashReduce())
        {
            CurrencyMgr.Instance.MinusSuperCash(new BigNumber(GetSuperCashCost()));
            // Shifting the start back by a full buildTime makes progress reach 1 on the next
            // refresh.
            LastTimeLock -= buildTime;
        }
        else
        {
            BaseWindowWrapper<MiniTipWindow>.Instance.ShowTip("Not Enough Super Cash");
        }
    }

    public long GetSuperCashCost()
    {
        // Remaining seconds in whole minutes, truncated: buildTime 3600 with 1000 seconds elapsed
        // costs 2600 / 60 = 43.
        return (buildTime - (TimeMgr.GetTimeStamp() - LastTimeLock)) / 60;
    }

    public bool IsThisArea()
    {
        return areaID == AreaMgr.Instance.CurAreaID;
    }

    public void Respawn()
    {
        // Resets every saved value and reloads config, then chooses Idle or Unlock depending on
        // whether GetTimeLock kept the lock.
        TimeLock = true;
        LastTimeLock = 0;
        CompleteTimeLock = false;
        WatchCount = 0;
        LastWatchTime = 0;
        GetTimeLock();
        GetADTimeLock();
        timeLockState = TimeLock ? TimeLockState.Idle : TimeLockState.Unlock;
    }

    public bool CanCashReduce()
    {
        return CurrencyMgr.Instance.SuperCash >= new BigNumber(GetSuperCashCost());
    }
}
