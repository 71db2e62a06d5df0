/*
 * Tracks one boost type's running time as an end timestamp, TotalTime, persisted as a string
 * together with LastTime, the timestamp saved on quit. The constructor takes multiple and icon
 * from the first RefBoost row of its type. CountTime then derives inUse and OffsetTime, the time
 * left. Update re-runs CountTime about once a second while active, and an extension or an expiry
 * tells BoostMgr to recompute its total multiple.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoostTime
{
    public BoostType type;

    private const string TOTAL_TIME_KEY = "BoostTotalTime_";
    private long m_totalTime;
    public long TotalTime
    {
        get { return m_totalTime; }
        set
        {
            m_totalTime = value;
            LocalSave.SetString(TOTAL_TIME_KEY + type, value.ToString());
        }
    }

    private const string LAST_TIME_KEY = "BoostLastTime_";
    private long m_lastTime;
    public long LastTime
    {
        get { return m_lastTime; }
        set
        {
            m_lastTime = value;
            LocalSave.SetString(LAST_TIME_KEY + type, value.ToString());
        }
    }

    public long OffsetTime = 0;
    public float multiple = 1f;
    public string iconStr;
    float curTime = 0f;
    float refreshTime = 1f;
    public bool inUse = false;

    public BoostTime(BoostType _type)
    {
        type = _type;
        foreach (KeyValuePair<int, RefBoost> item in RefBoost.cacheMap)
        {
            if (item.Value.BoostType == type)
            {
                multiple = item.Value.Multiple;
                iconStr = item.Value.IconStr;
                break;
            }
        }

        m_totalTime = long.Parse(LocalSave.GetString(TOTAL_TIME_KEY + type, "0"));
        m_lastTime = long.Parse(LocalSave.GetString(LAST_TIME_KEY + type, "0"));

        CountTime();
    }

    public void Update()
    {
        if (!inUse) return;
        curTime += Time.deltaTime;
        if (curTime >= refreshTime)
        {
            curTime = 0f;
            CountTime();
        }
    }

    public void AddTime(long addTime)
    {
        long curTime = TimeMgr.GetTimeStamp(true);
        // An expired or unused timer restarts from now, so added time counts from the present
        // rather than from a past end. E.g. end 1000, now 1200, add 300 gives 1500; end 1500, now
        // 1200, add 300 gives 1800.
        if(TotalTime <= curTime)
        {
            TotalTime = curTime;
            LastTime = TimeMgr.GetTimeStamp(true);
        }
        TotalTime += addTime;
        OffsetTime = TotalTime - curTime;
        inUse = true;
        Singleton<BoostMgr>.Instance.GetTotalMul();
    }

    public void CountTime()
    {
        if (TotalTime > TimeMgr.GetTimeStamp(true))
        {
            inUse = true;
        }
        else
        {
            // Only the change from active to expired recomputes BoostMgr's total here. AddTime
            // recomputes it on extension, and BoostMgr.Init does so after construction.
            if (inUse)
            {
                inUse = false;
                Singleton<BoostMgr>.Instance.GetTotalMul();
            }
        }
        OffsetTime = TotalTime - TimeMgr.GetTimeStamp(true);
        // OffsetTime goes negative once the boost has ended, and the message still carries it on
        // every tick.
        Send.SendMsg(SendType.BoostTime, type, OffsetTime, multiple);


    }

    public void QuitGame()
    {
        LastTime = TimeMgr.GetTimeStamp(true);
    }

    public long GetChange()
    {
        long changeValue = 0;
        // Zero when the game was never quit or when the boost had ended by the saved quit time.
        if (LastTime == 0 || TotalTime <= LastTime)
        {
            changeValue = 0;
        }
        else
        {
            changeValue = TotalTime - LastTime;
        }
        return changeValue;
    }
}
