/*
 * Holds the formation that rides with the elevator. There are at most 10 points, taken from the
 * children of "list". A soldier sent with AddSoldierToElevatorArray walks to a point within the
 * given time, then joins through Merge and follows ElevatorCtrl's lessor. SoldierFight hands all
 * of them, with an optional leader, to the fight by message and empties the formation. AreaChange
 * and AreaRespawn both return every soldier to the pool.
 */
using Pathfinding.RVO;
using RootMotion.Dynamics;
using System.Collections.Generic;
using UnityEngine;

public class ElevatorArrayCtrl : SingletonMonoBehavior<ElevatorArrayCtrl>
{
    private List<ArrayPoint> pointList = new List<ArrayPoint>();
    private List<SoldierMoveProxy> soldierList = new List<SoldierMoveProxy>();
    /// <summary>
    /// soldierCount is a clamped counter kept apart from soldierList. Only AddSoldier, Reset and
    /// SoldierFight change it.
    /// </summary>
    public int soldierCount = 0;
    private int maxSoldierCount = 10;
    private float moveTime = 1f;

    public void InitCtrl()
    {
        InitPoint();
        InitMsg();
    }

    private void OnDestroy()
    {
        ClearMsg();
    }

    private void InitMsg()
    {
        Send.RegisterMsg(SendType.AddSoldierToElevatorArray, AddSoldierToElevatorArray);
        Send.RegisterMsg(SendType.AreaChange, AreaChange);
        Send.RegisterMsg(SendType.AreaRespawn, AreaChange);
    }

    private void ClearMsg()
    {
        Send.UnregisterMsg(SendType.AddSoldierToElevatorArray, AddSoldierToElevatorArray);
        Send.UnregisterMsg(SendType.AreaChange, AreaChange);
        Send.UnregisterMsg(SendType.AreaRespawn, AreaChange);
    }

    private void AddSoldierToElevatorArray(params object[] objs)
    {
        // objs[0] must be a SoldierMoveProxy and objs[1] a boxed float travel time.
        SoldierMoveProxy soldier = (SoldierMoveProxy)objs[0];
        float time = (float)objs[1];

        AddSoldier(soldier, time);
    }

    private void AreaChange(params object[] objs)
    {
        Reset();
    }

    public void Reset()
    {
        for (int i = 0; i < soldierList.Count; i++)
        {
            soldierList[i].Remove();
        }
        soldierList.Clear();
        soldierCount = 0;
        ResetPoint();
    }

    /// <summary>
    /// Points are numbered from 1 in child order. Children past the tenth are skipped but still
    /// counted.
    /// </summary>
    private void InitPoint()
    {
        int index = 0;
        foreach (Transform item in Util.GetChildControl<Transform>(gameObject, "list"))
        {
            index++;
            if (index > maxSoldierCount) continue;
            pointList.Add(new ArrayPoint(index, item));
        }
    }

    /// <summary>
    /// soldierCount is clamped to 0..maxSoldierCount, so it counts the points in use. When every
    /// point is taken, the soldier goes to the point with the lowest level, and the first such
    /// point wins a tie; it merges there on arrival and adds nothing to the count.
    /// </summary>
    private void AddSoldier(SoldierMoveProxy _soldier, float time)
    {
        soldierCount++;
        soldierCount = Mathf.Clamp(soldierCount, 0, maxSoldierCount);

        ArrayPoint idlePoint = GetIdlePoint();
        if (idlePoint == null)
        {// 没有空闲点 直接合并最低层的
            // Level 0 is the starting marker. Every point is in use here, so each level is at
            // least 1 and the first point replaces the marker; levels [2,1,1] pick the second
            // point.
            int level = 0;
            for (int i = 0; i < pointList.Count; i++)
            {
                if (level == 0 || level > pointList[i].level)
                {
                    idlePoint = pointList[i];
                    level = idlePoint.level;
                }
            }
        }
        if (idlePoint != null)
        {
            // Use raises the point's level, so repeated overflow spreads over the points instead
            // of piling onto one.
            idlePoint.Use();
            // No SoldierArray is passed, so on arrival the soldier reports back to this Merge and
            // switches to following.
            _soldier.SetTarget(idlePoint.index, _soldier.transform.position, idlePoint.point, time);
            _soldier.SetLeader(SingletonMonoBehavior<ElevatorCtrl>.Instance.lessor.transform);
        }
    }

    /// <summary>
    /// The first soldier to arrive at a point is kept in soldierList. Later arrivals at the same
    /// pointID go back to the pool, and the kept soldier plays a scale pulse.
    /// </summary>
    public void Merge(SoldierMoveProxy _soldier)
    {
        SoldierMoveProxy oldSoldier = null;
        for (int i = 0; i < soldierList.Count; i++)
        {
            if (soldierList[i].pointID == _soldier.pointID)
            {
                oldSoldier = soldierList[i];
                break;
            }
        }
        if (oldSoldier == null)
        {// 没有现成士兵
            soldierList.Add(_soldier);
        }
        else
        {// 已有士兵 合并
            _soldier.Remove();
            oldSoldier.Merge();
        }
    }

    private ArrayPoint GetIdlePoint()
    {
        for (int i = 0; i < pointList.Count; i++)
        {
            if (!pointList[i].inUse)
            {
                return pointList[i];
            }
        }
        return null;
    }

    private ArrayPoint GetPoint(int pointID)
    {
        for (int i = 0; i < pointList.Count; i++)
        {
            if (pointList[i].index == pointID)
            {
                return pointList[i];
            }
        }
        return null;
    }

    public void SetAllIdle(bool idle)
    {
        for (int i = 0; i < soldierList.Count; i++)
        {
            soldierList[i].SetAnimIdle(idle);
        }
    }

    /// <summary>
    /// Disabling each proxy stops its FixedUpdate before the fight takes it over. The leader, when
    /// given, is first in the list.
    /// </summary>
    public void SoldierFight(Transform _leader)
    {
        List<Transform> fightList = new List<Transform>();
        if (_leader != null)
        {
            fightList.Add(_leader);
        }

        for (int i = 0; i < soldierList.Count; i++)
        {
            soldierList[i].enabled = false;
            fightList.Add(soldierList[i].transform);
        }

        soldierCount = 0;
        soldierList.Clear();
        ResetPoint();

        if (fightList.Count > 0)
        {
            Send.SendMsg(SendType.AddSoldierToFight, fightList);
        }
        else
        {
            // With no leader and no soldiers, the fight ends at once.
            Send.SendMsg(SendType.FightEnd);
        }
    }

    private void ResetPoint()
    {
        for (int i = 0; i < pointList.Count; i++)
        {
            pointList[i].Reset();
        }
    }
}
