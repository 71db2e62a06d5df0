/*
 * Keeps one BuildTimeInfo per area and RefBuildTime row, grouped by area ID and built once in
 * InitDic. On an AreaRespawn message it calls Respawn on every entry of that area. Update ticks
 * only the entries of AreaMgr's current area. Lookups index infoDic directly, so an area ID
 * without a list throws KeyNotFoundException.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildTimeMgr : Singleton<BuildTimeMgr>
{
    public Dictionary<int, List<BuildTimeInfo>> infoDic = new Dictionary<int, List<BuildTimeInfo>>();

    public void Init()
    {
        InitDic();
        InitMsg();
    }
    void InitMsg()
    {
        Send.RegisterMsg(SendType.AreaRespawn, AreaRespawn);
    }
    void ClearMsg()
    {
        Send.UnregisterMsg(SendType.AreaRespawn, AreaRespawn);
    }
    void AreaRespawn(object[] objs)
    {
        // The message's first argument is the area ID, as AreaInfo.Respawn sends it.
        int areaID = (int)objs[0];
        for (int i = 0; i < infoDic[areaID].Count; i++)
        {
            infoDic[areaID][i].Respawn();
        }
    }

    public void InitDic()
    {
        foreach (KeyValuePair<int, RefArea> item in RefArea.cacheMap)
        {
            int areaID = item.Key;
            infoDic.Add(areaID, new List<BuildTimeInfo>());
            foreach (KeyValuePair<int, RefBuildTime> buildTimeItem in RefBuildTime.cacheMap)
            {
                infoDic[areaID].Add(new BuildTimeInfo(item.Value, buildTimeItem.Value));
            }
        }
    }

    public BuildTimeInfo GetInfo(int areaID, int castleID)
    {
        BuildTimeInfo info = null;
        List<BuildTimeInfo> infoList = infoDic[areaID];
        for (int i = 0; i < infoList.Count; i++)
        {
            if (infoList[i].castleID == castleID)
            {
                info = infoList[i];
                break;
            }
        }
        return info;
    }

    public void Update()
    {
        List<BuildTimeInfo> infoList = infoDic[Singleton<AreaMgr>.Instance.CurAreaID];
        for (int i = 0; i < infoList.Count; i++)
        {
            infoList[i].Update();
        }
    }

    /// <summary>
    /// Returns the area's first entry, in RefBuildTime order, whose TimeLock is set, or null when
    /// none is.
    /// </summary>
    public BuildTimeInfo GetCurInfo(int areaID)
    {
        BuildTimeInfo info = null;
        List<BuildTimeInfo> infoList = infoDic[areaID];
        for (int i = 0; i < infoList.Count; i++)
        {
            if (infoList[i].TimeLock)
            {
                info = infoList[i];
                break;
            }
        }
        return info;
    }

    /// <summary>
    /// An unknown castle ID yields false instead of a null lookup.
    /// </summary>
    public bool GetTimeLock(int areaID, int castleID)
    {
        BuildTimeInfo info = GetInfo(areaID, castleID);
        if (info != null)
        {
            return info.TimeLock;
        }
        return false;
    }
}
