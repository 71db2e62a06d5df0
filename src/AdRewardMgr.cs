/*
 * Tracks ad-watch rewards. A saved watch count pays ExtraReward super cash every
 * GetExtraRewardCount watches. Each RefArea entry gets one RvTime, which saves the end timestamp
 * of a doubled-multiplier window for that area. Init reads the saved count and builds the RvTime
 * set. Update must be called to tick each RvTime, and OnQuitGame stamps every area's quit time so
 * GetChange can later report how much of the window was left at that moment.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdRewardMgr : Singleton<AdRewardMgr>
{
    const string CUR_WATCH_COUNT_KEY = "CurWatchCount";
    public int GetExtraRewardCount = 6;
    public int ExtraReward = 30;
    int m_CurWatchCount;
    public int CurWatchCount
    {
        get
        {
            return m_CurWatchCount;
        }
        set
        {
            m_CurWatchCount = value;
            // The setter saves on every change, so each step of AddExtraCount persists at once.
            LocalSave.SetInt(CUR_WATCH_COUNT_KEY, m_CurWatchCount);
        }
    }

    public void Init()
    {
        m_CurWatchCount = LocalSave.GetInt(CUR_WATCH_COUNT_KEY, 0);
        InitDic();
        InitMsg();
    }

    private void InitMsg()
    {

    }

    private void ClearMsg()
    {

    }

    /// <summary>
    /// Keyed by area ID. It is filled once in Init, and Dictionary.Add throws if two RefArea
    /// entries share an AreaID.
    /// </summary>
    private Dictionary<int, RvTime> rvTimeDic = new Dictionary<int, RvTime>();
    private void InitDic()
    {
        foreach (var refArea in RefArea.cacheMap.Values)
        {
            rvTimeDic.Add(refArea.AreaID, new RvTime(refArea.AreaID));
        }
    }

    public void Update()
    {
        foreach (var item in rvTimeDic)
        {
            item.Value.Update();
        }
    }

    /// <summary>
    /// Returns null for an area ID with no RvTime.
    /// </summary>
    public RvTime GetRvTime(int areaID)
    {
        RvTime rvTime = null;
        if (rvTimeDic.ContainsKey(areaID))
        {
            rvTime = rvTimeDic[areaID];
        }
        return rvTime;
    }

    public void OnQuitGame()
    {
        foreach (var item in rvTimeDic)
        {
            item.Value.QuitGame();
        }
    }

    /// <summary>
    /// With the defaults, the sixth call resets the count to 0 and pays 30 super cash.
    /// </summary>
    public void AddExtraCount()
    {
        CurWatchCount++;
        if (CurWatchCount >= GetExtraRewardCount)
        {
            CurWatchCount = 0;
            Singleton<CurrencyMgr>.Instance.AddSuperCash(new BigNumber(ExtraReward));
        }
    }
}

/// <summary>
/// Holds one area's doubled window as an absolute end timestamp, doubleRvTime. progress is the
/// share of maxRvTime still left, clamped to 0..1.
/// </summary>
public class RvTime
{
    int areaID;
    /// <summary>
    /// The area ID is appended to this prefix, so each area saves its own end time.
    /// </summary>
    string DOUBLE_RV_TIME_KEY = "DoubleRvTime_";
    private long doubleRvTime
    {
        get => m_doubleRvTime;
        set
        {
            m_doubleRvTime = value;
            LocalSave.SetString(DOUBLE_RV_TIME_KEY + areaID, m_doubleRvTime.ToString());
        }
    }
    long m_doubleRvTime = 0;
    /// <summary>
    /// Each AddTime extends the window by 300. The window never reaches more than 10800 past the
    /// current timestamp.
    /// </summary>
    long perAddTime = 5 * 60;
    public long maxRvTime = 3 * 60 * 60;
    /// <summary>
    /// Multiple is 2 while the window is open and 1 after it ends.
    /// </summary>
    public float Multiple = 1;
    long curTimeStamp;
    string LAST_TIME_KEY = "DoubleRvLastTime_";
    long m_lastTime = 0;
    public float progress;
    private long LastTime 
    {
        get => m_lastTime;
        set
        {
            m_lastTime = value;
            LocalSave.SetString(LAST_TIME_KEY + areaID, value.ToString());
        }
    }

    public RvTime(int _areaID)
    {
        areaID = _areaID;
        // TryParse sets the out value to 0 on failure, so a missing or unreadable save means no
        // window and no quit time.
        long.TryParse(LocalSave.GetString(DOUBLE_RV_TIME_KEY + areaID, "0"), out m_doubleRvTime);
        long.TryParse(LocalSave.GetString(LAST_TIME_KEY + areaID, "0"), out m_lastTime);

        CountProgress();

        // A window saved from a previous run keeps the multiplier at 2 after a restart.
        Multiple = progress > 0 ? 2 : 1;
    }

    float curTime = 0;
    float refreshTime = 1;
    public void Update()
    {
        // Once the window has ended, progress stops refreshing until AddTime sets Multiple back to
        // 2.
        if (Multiple == 1) return;

        curTime += Time.deltaTime;
        if (curTime >= refreshTime)
        {
            curTime = 0;
            CountProgress();
        }
    } 

    private void CountProgress()
    {
        curTimeStamp = TimeMgr.GetTimeStamp(true);

        // For example, 5400 left of 10800 gives 0.5. An ended window gives a negative value, which
        // clamps to 0.
        progress = (float)(doubleRvTime - curTimeStamp) / maxRvTime;
        progress = Mathf.Clamp(progress, 0, 1);
        if (progress <= 0)
        {
            Multiple = 1;
        }

        if (IsThisArea())
        {
            Send.SendMsg(SendType.RvDoubleTime, areaID, maxRvTime, progress);
        }
    }

    public bool CanWatch()
    {
        // True when at least perAddTime of room is left under the cap. With 10600 left, 10800 -
        // 10600 = 200 < 300, so it returns false. An ended window always returns true.
        return maxRvTime - (doubleRvTime - TimeMgr.GetTimeStamp(true)) >= perAddTime;
    }

    public void AddTime()
    {
        // Setting curTime to refreshTime makes the next Update recompute progress straight away.
        curTime = refreshTime;
        curTimeStamp = TimeMgr.GetTimeStamp(true);
        // An ended window restarts from now instead of extending a past end time.
        if (doubleRvTime <= curTimeStamp)
        {
            doubleRvTime = curTimeStamp;
        }
        doubleRvTime += perAddTime;
        // For example, 10700 left plus 300 gives 11000, which is cut back to now + 10800.
        if (doubleRvTime - curTimeStamp > maxRvTime)
        {
            doubleRvTime = curTimeStamp + maxRvTime;
        }
        Multiple = 2;

        Singleton<AdRewardMgr>.Instance.AddExtraCount();
    }

    private bool IsThisArea()
    {
        return areaID == Singleton<AreaMgr>.Instance.CurAreaID;
    }

    public void QuitGame()
    {
        LastTime = TimeMgr.GetTimeStamp(true);
    }

    public long GetChange()
    {
        // Returns 0 if no quit was recorded or if the window had ended by the quit time. Otherwise
        // it returns the window still left at quit; an end of 5000 and a quit at 4000 give 1000.
        return LastTime == 0 || doubleRvTime <= LastTime ? 0 : doubleRvTime - LastTime;
    }
}
