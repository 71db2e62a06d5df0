/*
 * Holds one ElevatorInfo per RefArea, keyed by area ID, and routes broadcast messages to the
 * matching instance. Init must run first to build the dictionary and register the handlers; Clear
 * unregisters the same handlers. Update advances only the current area's elevator. Handlers that
 * receive an area ID ignore IDs that are not in the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using PathCreation;
public class ElevatorMgr : Singleton<ElevatorMgr>
{
    
    Dictionary<int, ElevatorInfo> infoDic = new Dictionary<int, ElevatorInfo>();
    public void Init()
    {
        InitDic();
        InitMsg();
    }
    public void Clear()
    {
        ClearMsg();
    }

    void InitMsg()
    {
        Send.RegisterMsg(SendType.ElevatorSetPath, ElevatorSetPath);
        Send.RegisterMsg(SendType.ElevatorClick, ElevatorClick);
        Send.RegisterMsg(SendType.CastleUnlock, CastleUnlock);
        Send.RegisterMsg(SendType.UseManagerSkill, UseManagerSkill);
        Send.RegisterMsg(SendType.FightEnd, FightEnd);
        Send.RegisterMsg(SendType.AreaChange, AreaChange);
		Send.RegisterMsg(SendType.AreaRespawn, AreaRespawn);
    }

    void ClearMsg()
    {
        Send.UnregisterMsg(SendType.ElevatorSetPath, ElevatorSetPath);
        Send.UnregisterMsg(SendType.ElevatorClick, ElevatorClick);
        Send.UnregisterMsg(SendType.CastleUnlock, CastleUnlock);
        Send.UnregisterMsg(SendType.UseManagerSkill, UseManagerSkill);
        Send.UnregisterMsg(SendType.FightEnd, FightEnd);
        Send.UnregisterMsg(SendType.AreaChange, AreaChange);
		Send.UnregisterMsg(SendType.AreaRespawn, AreaRespawn);
    }

    /// <summary>
    /// objs[0] must be the area ID and objs[1] the PathCreator; the casts throw on any other
    /// payload order.
    /// </summary>
    void ElevatorSetPath(params object[] objs)
    {
        int areaID = (int)objs[0];
        PathCreator path = (PathCreator)objs[1];
        if (infoDic.ContainsKey(areaID))
        {
            infoDic[areaID].SetPath(path);
        }
    }

    void ElevatorClick(params object[] objs)
    {
        int areaID = (int)objs[0];
        if (infoDic.ContainsKey(areaID))
        {
            infoDic[areaID].ElevatorClick();
        }
    }

    void CastleUnlock(params object[] objs)
    {
        int areaID = (int)objs[0];
        if (infoDic.ContainsKey(areaID))
        {
            infoDic[areaID].RefreshStore();
        }
    }

    /// <summary>
    /// Refreshes factors only for an elevator-post message about the manager currently assigned to
    /// that area; other posts or SIDs are ignored.
    /// </summary>
    void UseManagerSkill(params object[] objs)
    {
        int areaID = (int)objs[0];
        ManagerPost post = (ManagerPost)objs[1];
        int sid = (int)objs[2];
        bool isNow = (bool)objs[3];
        if (infoDic.ContainsKey(areaID))
        {
            if ((post == ManagerPost.Elevator)
                && (infoDic[areaID].CurManagerSID == sid))
                infoDic[areaID].SetMgrFactor();
        }
    }

    /// <summary>
    /// Uses the current area instead of the message payload and restarts that elevator's trip.
    /// </summary>
    void FightEnd(params object[] objs)
    {
        int areaID = Singleton<AreaMgr>.Instance.CurAreaID;
        if (infoDic.ContainsKey(areaID))
        {
            infoDic[areaID].RespawnElevator();
        }
    }

    /// <summary>
    /// Restarts the trip of every area's elevator, not only the old and new areas.
    /// </summary>
    void AreaChange(params object[] objs)
    {
        foreach (KeyValuePair<int, ElevatorInfo> kv in infoDic)
        {
            kv.Value.RespawnElevator();
        }
    }

	void AreaRespawn(params object[] objs)
	{
		int areaID = (int)objs[0];
        if (infoDic.ContainsKey(areaID))
        {
            infoDic[areaID].Respawn();
        }
	}

    /// <summary>
    /// Dictionary.Add throws if two RefArea entries share an AreaID.
    /// </summary>
    void InitDic()
    {
        foreach (var refArea in RefArea.cacheMap.Values)
        {
            infoDic.Add(refArea.AreaID, new ElevatorInfo(refArea));
        }
    }

    public ElevatorInfo GetInfo(int areaID)
    {
        ElevatorInfo info = null;
        if (infoDic.ContainsKey(areaID))
        {
            info = infoDic[areaID];
        }
        return info;
    }

    /// <summary>
    /// Returns an empty BigNumber unless the area has a manager or skipMgr is true; otherwise it
    /// returns the elevator's own totalGain instance, so changes made by the caller reach it.
    /// </summary>
    public BigNumber GetTotalGain(int areaID, bool skipMgr = false)
    {
        BigNumber ans = new BigNumber();
        if (infoDic.ContainsKey(areaID))
        {
            if (infoDic[areaID].CurManagerSID != 0 || skipMgr)
                ans = infoDic[areaID].totalGain;
        }
        return ans;
    }

    /// <summary>
    /// Indexes the dictionary directly, so the current area ID must have an entry or this throws.
    /// </summary>
    public void Update()
    {
        infoDic[Singleton<AreaMgr>.Instance.CurAreaID].Update();
    }
    /// <summary>
    /// Turns per-step speed into per-second speed: speed 0.5 with fixedDeltaTime 0.02 gives 25;
    /// unknown areas use 0.5.
    /// </summary>
    public float GetSpeed(int areaID)
    {
        float speed = 0.5f;
        if (infoDic.ContainsKey(areaID))
        {
            speed = infoDic[areaID].GetSpeed() ;
        }
        return speed / Time.fixedDeltaTime;
    }
}
