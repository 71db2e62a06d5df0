/*
 * Owns one SoldierArray per key in RefCastle.dic and lays each one onto the current area's
 * formation prefab. That prefab is fetched from the object pool as "Array/<areaID>" and cached per
 * area. Bus messages route to the matching SoldierArray: refresh, add soldiers, elevator load,
 * area respawn and area change. AreaArray indexes a prefab's children by their integer names as
 * castle IDs, and ArrayPrefab reads each child's "Spawn" transform and the children of its "List".
 */
using Pathfinding.RVO;
using RootMotion.Dynamics;
using System.Collections.Generic;
using UnityEngine;

public class CastleArrayCtrl : SingletonMonoBehavior<CastleArrayCtrl>
{
    /// <summary>
    /// Keyed by castle ID. Entries are created once in InitDic and kept across area changes.
    /// </summary>
    private Dictionary<int, SoldierArray> arrayDic = new Dictionary<int, SoldierArray>();
    /// <summary>
    /// Keyed by area ID and never cleared, so each area's pooled formation object is fetched only
    /// once.
    /// </summary>
    private Dictionary<int, AreaArray> arrayPrefabDic = new Dictionary<int, AreaArray>();

    public void InitCtrl()
    {
        InitDic();
        InitMsg();
    }

    private void OnDestroy()
    {
        ClearMsg();
    }

    private void InitMsg()
    {
        Send.RegisterMsg(SendType.RefreshCastleArraySoldier, RefreshCastleArraySoldier);
        Send.RegisterMsg(SendType.AddSoldierToCastleArray, AddSoldierToCastleArray);
        Send.RegisterMsg(SendType.ElevatorLoad, ElevatorLoad);
        Send.RegisterMsg(SendType.AreaRespawn, AreaRespawn);
        Send.RegisterMsg(SendType.AreaChange, AreaChange);
    }

    private void ClearMsg()
    {
        Send.UnregisterMsg(SendType.RefreshCastleArraySoldier, RefreshCastleArraySoldier);
        Send.UnregisterMsg(SendType.AddSoldierToCastleArray, AddSoldierToCastleArray);
        Send.UnregisterMsg(SendType.ElevatorLoad, ElevatorLoad);
        Send.UnregisterMsg(SendType.AreaRespawn, AreaRespawn);
        Send.UnregisterMsg(SendType.AreaChange, AreaChange);
    }

    private void RefreshCastleArraySoldier(params object[] objs)
    {
        // objs[0] must be a boxed int castle ID. Unknown castles are ignored.
        int castleID = (int)objs[0];
        SoldierArray soldierArray = GetSoldierArray(castleID);
        if (soldierArray != null)
        {
            soldierArray.RefreshCount();
        }
    }

    private void AddSoldierToCastleArray(params object[] objs)
    {
        int castleID = (int)objs[0];
        int count = (int)objs[1];
        SoldierArray soldierArray = GetSoldierArray(castleID);
        if (soldierArray != null)
        {
            soldierArray.Add(count);
        }
    }

    /// <summary>
    /// Sends every soldier of the castle's formation, arrived or walking, to the elevator formation
    /// through SoldierArray.Leave. objs[2] must be a boxed float, or the cast throws.
    /// </summary>
    private void ElevatorLoad(params object[] objs)
    {
        int castleID = (int)objs[0];
        float count = 1;
        float time = (float)objs[2];
        SoldierArray soldierArray = GetSoldierArray(castleID);
        if (count > 0 && soldierArray != null)
        {
            soldierArray.Leave(count);
        }
    }

    /// <summary>
    /// Empties every formation but keeps its points and CastleInfo, so nothing respawns until a
    /// refresh or add message.
    /// </summary>
    private void AreaRespawn(params object[] objs)
    {
        foreach (KeyValuePair<int, SoldierArray> item in arrayDic)
        {
            item.Value.Reset();
        }
    }

    /// <summary>
    /// On an area change every formation is emptied, then RefreshDic lays it on the new area's
    /// formation prefab, reloads its CastleInfo and respawns up to its soldier count.
    /// </summary>
    private void AreaChange(params object[] objs)
    {
        foreach (KeyValuePair<int, SoldierArray> item in arrayDic)
        {
            item.Value.Reset();
        }
        RefreshDic();
    }

    private void Update()
    {
        // Pressing T adds one soldier to castle 1's formation.
        if (Input.GetKeyDown(KeyCode.T))
        {
            arrayDic[1].Add(1);
        }
    }

    private void InitDic()
    {
        int cID = 0;
        foreach (KeyValuePair<int, Dictionary<int, int>> kv in RefCastle.dic)
        {
            cID = kv.Key;
            arrayDic.Add(cID, new SoldierArray(cID));
        }
        // Arrays are created before RefreshDic, which needs them to assign spawns and points.
        RefreshDic();
    }

    private void RefreshDic()
    {
        AreaArray areaArray = GetArray();
        if (areaArray != null)
        {
            int castleID = 0;
            ArrayPrefab prefab;
            foreach (KeyValuePair<int, SoldierArray> item in arrayDic)
            {
                castleID = item.Value.castleID;
                prefab = areaArray.GetArray(castleID);
                // A castle with no matching child in the prefab keeps the spawn and points it
                // already had.
                if (prefab != null)
                {
                    item.Value.SetModel(prefab.spawn, prefab.list);
                }
            }
        }
    }

    private AreaArray GetArray()
    {
        int areaID = Singleton<AreaMgr>.Instance.CurAreaID;
        if (!arrayPrefabDic.ContainsKey(areaID))
        {
            GameObject obj = SingletonMonoBehavior<ObjectPool>.Instance.GetObj("Array/" + areaID);
            arrayPrefabDic.Add(areaID, new AreaArray(obj));
        }
        return arrayPrefabDic[areaID];
    }

    public SoldierArray GetSoldierArray(int castleID)
    {
        if (arrayDic.ContainsKey(castleID))
        {
            return arrayDic[castleID];
        }
        return null;
    }
}

public class AreaArray
{
    public GameObject go;
    public Dictionary<int, ArrayPrefab> dic = new Dictionary<int, ArrayPrefab>();
    public AreaArray(GameObject _go)
    {
        go = _go;
        int castleID;
        // Children whose names are not integers are skipped. Two children with the same number
        // make Dictionary.Add throw.
        foreach (Transform item in go.transform)
        {
            if (int.TryParse(item.name, out castleID))
            {
                dic.Add(castleID, new ArrayPrefab(item.gameObject));
            }
        }
    }

    public ArrayPrefab GetArray(int castleID)
    {
        if (dic.ContainsKey(castleID))
        {
            return dic[castleID];
        }
        return null;
    }
}

public class ArrayPrefab
{
    public GameObject go;
    public Transform spawn;
    public List<Transform> list = new List<Transform>();

    public ArrayPrefab(GameObject _go)
    {
        go = _go;
        spawn = Util.GetChildControl<Transform>(go, "Spawn");
        // The order of the "List" children sets the point numbers SoldierArray assigns, starting
        // at 1.
        foreach (Transform item in Util.GetChildControl<Transform>(go, "List"))
        {
            list.Add(item);
        }
    }
}
