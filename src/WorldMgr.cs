/*
 * Builds one WorldInfo per RefWorld entry, keyed by WorldID, and holds the saved current world ID,
 * which defaults to 1000 when nothing is saved.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldMgr : Singleton<WorldMgr>
{
    public Dictionary<int, WorldInfo> WorldDic = new Dictionary<int, WorldInfo>();
    string CUR_WORLD_ID_KEY = "CurWorldIDKey";
    int m_curWorldID;
    public int CurWorldID
    {
        get
        {
            return m_curWorldID;
        }
        set
        {
            m_curWorldID = value;
            // Every assignment is written to LocalSave immediately.
            LocalSave.SetInt(CUR_WORLD_ID_KEY, value);
        }
    }
    #region 核心游戏方法

    public void Init() {
        // Init sets the field directly, so loading doesn't rewrite the save.
        m_curWorldID = LocalSave.GetInt(CUR_WORLD_ID_KEY, 1000);
        InitDic();
        InitMsg();
    }

    void InitMsg() {
    }

    void ClearMsg() {
    }

    void InitDic() {
        foreach (var item in RefWorld.cacheMap.Values)
        {
            WorldDic.Add(item.WorldID, new WorldInfo(item));
        }
    }

    public WorldInfo GetWorldInfo(int worldID)
    {
        // Unknown IDs return null instead of throwing.
        if (!WorldDic.ContainsKey(worldID))
            return null;
        return WorldDic[worldID];
    }
    #endregion
}
