/*
 * Tracks when the app was last left and acts on the gap when it returns. Init loads that time, or
 * stamps it on first launch, turns the offline span into a chest count from the RefOfflineChest
 * table, and builds one AreaOffline per area. Losing focus tells the current area, boosts and ad
 * rewards that the game is quitting, then stamps the time. Regaining focus or changing area has
 * that area's AreaOffline measure its own gap, and the offline window opens when it can show. Base
 * offline income is the castles' total gain scaled by idleFactor.
 */
using System.Collections.Generic;
using UnityEngine;

public class OfflineMgr : Singleton<OfflineMgr>
{
    #region Var

    private const string LAST_TIME_KEY = "LastTime";
    private long m_lastTime;

    private int preTime = 43200;

    public Dictionary<int, AreaOffline> offlineDic = new Dictionary<int, AreaOffline>();

    public int chestCount = 0;

    /// <summary>
    /// Offline earnings are this fraction of the live gain: a total gain of 5000 yields 500.
    /// </summary>
    public float idleFactor = 0.1f;

    #endregion

    #region Property

    private long LastTime
    {
        get
        {
            return m_lastTime;
        }
        set
        {
            m_lastTime = value;
            LocalSave.SetString(LAST_TIME_KEY, value.ToString());
        }
    }

    #endregion

    public void Init()
    {
        m_lastTime = long.Parse(LocalSave.GetString(LAST_TIME_KEY, "0"));

        // A first launch has no saved time, so it is stamped now and the first offline span is
        // zero.
        if (LastTime == 0)
        {
            LastTime = TimeMgr.GetTimeStamp(true);
        }

        GetOfflineReward();

        InitDic();

        InitMsg();
    }

    public void Clear()
    {
        ClearMsg();
    }

    private void InitMsg()
    {
        Send.RegisterMsg(SendType.AreaChange, AreaChange);
    }

    private void ClearMsg()
    {
        Send.UnregisterMsg(SendType.AreaChange, AreaChange);
    }

    private void AreaChange(object[] objs)
    {
        OpenAreaOffline(Singleton<AreaMgr>.Instance.CurAreaID, true);
    }

    public void Update()
    {
    }

    private void GetOfflineReward()
    {
        long offTime = TimeMgr.GetTimeStamp(true) - LastTime;

        RefOfflineChest tempChest = null;

        foreach (var chestItem in RefOfflineChest.cacheMap)
        {
            // Keeps the last row whose key is at or below the offline seconds and stops at the
            // first larger key, so it relies on cacheMap yielding keys in ascending order: with
            // keys 600, 3600 and 7200 and 5000 seconds away, the 3600 row is picked.
            if (offTime < chestItem.Key) { break; }
            tempChest = chestItem.Value;
        }

        if (tempChest != null)
        {
            chestCount = tempChest.ChestNumber;
            // The int overload excludes 10000, so draws are 0..9999; a ChanceAdd of 7000 adds a
            // chest on 3000 of every 10000 draws.
            int randVar = Random.Range(0, 10000);
            if (tempChest.ChanceAdd != 0 && randVar >= tempChest.ChanceAdd)
            {
                chestCount += 1;
            }

        }
        else
        {
            Debug.LogError("【Offline】Cant find refOfflineChest");
        }
    }

    void InitDic()
    {
        foreach (var refArea in RefArea.cacheMap.Values)
        {
            offlineDic.Add(refArea.AreaID, new AreaOffline(refArea));
        }
    }

    public void OnFocus(bool focus)
    {
        int curAreaID = Singleton<AreaMgr>.Instance.CurAreaID;

        if (focus)
        {
            OpenAreaOffline(curAreaID);
        }
        else
        {
            // Areas, boosts and ad rewards are told first, then the new leave time is saved.
            OnQuitGame(curAreaID);
            LastTime = TimeMgr.GetTimeStamp(true);
        }
    }

    public void OnQuitGame(int areaID)
    {
        if (offlineDic.ContainsKey(areaID))
        {
            offlineDic[areaID].OnQuitGame();
        }

        BoostMgr.Instance.OnQuitGame();

        AdRewardMgr.Instance.OnQuitGame();
    }

    public void OpenAreaOffline(int areaID, bool isChangeArea = false)
    {
        if (offlineDic.ContainsKey(areaID))
        {
            // The area measures its own gap before CanShow decides; an area change passes true.
            offlineDic[areaID].GetOffTime();

            if (offlineDic[areaID].CanShow(isChangeArea))
            {
                Singleton<WindowMgr>.Instance.CloseGroupWindow(1);
                Singleton<WindowMgr>.Instance.CloseWindow<MapWindow>();
                Singleton<WindowMgr>.Instance.OpenWindow<MainWindow>();
                Send.SendMsg(SendType.MainWindowShow, true);
                Singleton<WindowMgr>.Instance.OpenWindow<OfflineWindow>();
            }
        }
    }

    public AreaOffline GetAreaOffline(int areaID)
    {
        if (offlineDic.ContainsKey(areaID))
        {
            return offlineDic[areaID];
        }

        return null;
    }

    public BigNumber GetBaseOfflineIncome(int areaID, bool skipMgr = false)
    {
        BigNumber income = new BigNumber(Singleton<CastleMgr>.Instance.GetTotalGain(areaID, skipMgr));

        income *= idleFactor;
        return income;
    }

    public void GetOfflineChest()
    {

    }
}
