/*
 * Keeps the current area ID, saved with a default of 1001, and one AreaInfo per RefArea entry.
 * ChangeArea ignores unknown IDs and the area already in use. For any other area it tells
 * OfflineMgr the focus is lost, then saves the new ID, sets the world from RefArea, and broadcasts
 * AreaChange, which the formation controllers react to.
 */
using System.Collections.Generic;

public class AreaMgr : Singleton<AreaMgr>
{
    string CUR_AREA_ID_KEY = "CurAreaIDKey";
    int m_curAreaID;
    public int CurAreaID
    {
        get
        {
            return m_curAreaID;
        }
        set
        {
            m_curAreaID = value;
            LocalSave.SetInt(CUR_AREA_ID_KEY, value);
        }
    }

    public Dictionary<int, AreaInfo> AreaDic = new Dictionary<int, AreaInfo>();
    public void Init()
    {
        // Without a saved value, the game starts in area 1001.
        m_curAreaID = LocalSave.GetInt(CUR_AREA_ID_KEY, 1001);
        InitDic();
        InitMsg();
    }

    private void InitMsg()
    {

    }

    private void ClearMsg()
    {

    }

    private void InitDic()
    {
        foreach (var refArea in RefArea.cacheMap.Values)
        {
            AreaDic.Add(refArea.AreaID, new AreaInfo(refArea));
        }
    }

    public AreaInfo GetAreaInfo(int areaID)
    {
        if (!AreaDic.ContainsKey(areaID))
            return null;
        return AreaDic[areaID];
    }

    public void ChangeArea(int areaID)
    {
        if (!AreaDic.ContainsKey(areaID))
            return;
        if (CurAreaID == areaID)
            return;

        // OnFocus(false) runs while CurAreaID still names the old area.
        Singleton<OfflineMgr>.Instance.OnFocus(false);
        CurAreaID = areaID;
        Singleton<WorldMgr>.Instance.CurWorldID = RefArea.GetRef(CurAreaID).WorldID;
        Send.SendMsg(SendType.AreaChange);
    }

    /// <summary>
    /// Returns only areas whose IsUnlock is true, in dictionary order.
    /// </summary>
    public List<AreaInfo> GetCanUseList()
    {
        List<AreaInfo> list = new List<AreaInfo>();
        foreach (var item in AreaDic)
        {
            if (item.Value.IsUnlock)
            {
                list.Add(item.Value);
            }
        }
        return list;
    }

    /// <summary>
    /// Filters by refArea.WorldID and ignores lock state.
    /// </summary>
    public List<AreaInfo> GetWorldAreas(int worldID)
    {
        List<AreaInfo> list = new List<AreaInfo>();
        foreach (var item in AreaDic)
        {
            if (item.Value.refArea.WorldID == worldID)
            {
                list.Add(item.Value);
            }
        }
        return list;
    }
}
