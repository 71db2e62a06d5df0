/*
 * Runs each castle's formation of up to 5 soldiers. SoldierArray spawns pooled soldier models at
 * the castle's spawn point and sends them to formation points, keeping walking soldiers in
 * unreadyList and arrived ones in soldierList. Soldiers beyond the points stack onto the
 * least-stacked point. SetModel must run before Add, because SpawnMove reads spawn.
 * SoldierMoveProxy moves a soldier on a timed straight line, then reports to its SoldierArray, or,
 * without one, to ElevatorArrayCtrl and follows with RVO steering.
 */
using DG.Tweening;
using Pathfinding.RVO;
using RootMotion.Dynamics;
using System.Collections.Generic;
using UnityEngine;

public class SoldierArray
{
    public int castleID;
    private Transform spawn;
    private CastleInfo castleInfo;
    private List<ArrayPoint> pointList = new List<ArrayPoint>();
    private List<SoldierMoveProxy> soldierList = new List<SoldierMoveProxy>();
    private int maxSoldierCount = 5;
    private List<SoldierMoveProxy> unreadyList = new List<SoldierMoveProxy>();

    /// <summary>
    /// The array has no points and no CastleInfo until SetModel runs.
    /// </summary>
    public SoldierArray(int _castleID)
    {
        castleID = _castleID;
    }

    /// <summary>
    /// Points are numbered from 1, so pointID 0 can mean "no castle point" in SoldierMoveProxy.
    /// Each call replaces the points with the given ones, up to the cap of 5.
    /// </summary>
    public void SetModel(Transform _spawn, List<Transform> _list)
    {
        spawn = _spawn;
        pointList.Clear();
        for (int i = 0; i < _list.Count; i++)
        {
            if (pointList.Count < maxSoldierCount)
              pointList.Add(new ArrayPoint(i + 1, _list[i]));
        }
        SetData();
    }

    /// <summary>
    /// Looks up the CastleInfo for the current area and this castle. When none is found, castleInfo
    /// stays null, so Add and RefreshCount do nothing.
    /// </summary>
    public void SetData()
    {
        castleInfo = Singleton<CastleMgr>.Instance.GetCastleInfo(Singleton<AreaMgr>.Instance.CurAreaID, castleID);
        if (castleInfo == null)
        {
            Debug.Log("【Array】Not Found Info :" + castleID);
        }
        else
            RefreshCount();
    }

    /// <summary>
    /// Only the shortfall against soldierList and the soldiers still walking in unreadyList is
    /// added.
    /// </summary>
    public void RefreshCount()
    {
        if (castleInfo != null && castleInfo.IsUnlock())
        {
            // For example, SoldierCount 7 with 3 arrived and 1 walking adds 3.
            int count = castleInfo.SoldierCount - soldierList.Count - unreadyList.Count;
            if (count > 0)
            {
                Add(count);
            }
        }
    }

    /// <summary>
    /// allCount counts only arrived soldiers plus count. With 3 arrived and count 4, allCount is 7
    /// &gt; 5, giving 2 new points and 2 stacked sends. If walking soldiers already hold points,
    /// GetIdlePoint can run out, and those iterations spawn nothing.
    /// </summary>
    public void Add(int count)
    {
        if (castleInfo != null && castleInfo.IsUnlock())
        {
            int allCount = soldierList.Count + count;
            int toArrayCount = allCount > maxSoldierCount ? maxSoldierCount - soldierList.Count : allCount - soldierList.Count;
            int upgradeCount = allCount > maxSoldierCount ? allCount - maxSoldierCount : 0;
            for (int i = 0; i < toArrayCount; i++)
            {
                ArrayPoint idlePoint = GetIdlePoint();
                if (idlePoint != null)
                {
                    idlePoint.Use();
                    SpawnMove(idlePoint.point, idlePoint.index);
                }
            }
            for (int i = 0; i < upgradeCount; i++)
            {
                // Once every point has a level of 1 or more, the first point with the lowest level
                // is chosen; levels [2,1,1,1,1] pick the second point.
                int level = 0;
                ArrayPoint point = null;
                for (int j = 0; j < pointList.Count; j++)
                {
                    if (level == 0 || level > pointList[j].level)
                    {
                        point = pointList[j];
                        level = point.level;
                    }
                }
                if (point != null)
                {
                    // The point is already in use, so Use only raises its level.
                    point.Use();
                    SpawnMove(point.point, point.index);
                }
            }
        }
    }

    /// <summary>
    /// Takes a pooled soldier, reinitialises it before activating it, and walks it from spawn to
    /// the point over 1 time unit. It stays in unreadyList until its Merge call.
    /// </summary>
    private void SpawnMove(Transform target, int pointID)
    {
        GameObject go = SingletonMonoBehavior<ObjectPool>.Instance.GetObj("Soldier/soldier_1_rig");
        SoldierMoveProxy move = Util.AddMissingComponent<SoldierMoveProxy>(go);
        move.Init();
        go.SetActive(true);
        move.enabled = true;
        move.SetTarget(pointID, spawn.position, target, 1, this);

        unreadyList.Add(move);
    }

    /// <summary>
    /// Called by a soldier that reaches its point. Only the first soldier at a pointID is kept;
    /// later ones go back to the pool and the kept one pulses.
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

        // Marks the point in use again if a Reset or Leave freed it while the soldier was walking.
        ArrayPoint point = GetPoint(_soldier.pointID);
        if (point != null && !point.inUse)
        {
            point.Use();
        }
        unreadyList.Remove(_soldier);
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

    /// <summary>
    /// Soldiers are handed over by message, not returned to the pool. Their new SetTarget clears
    /// m_array, so they never report back to this array. All points are freed.
    /// </summary>
    public void Leave(float time)
    {
        for (int i = 0; i < soldierList.Count; i++)
        {
            Send.SendMsg(SendType.AddSoldierToElevatorArray, soldierList[i], time);
        }
        soldierList.Clear();
        for (int i = 0; i < unreadyList.Count; i++)
        {
            Send.SendMsg(SendType.AddSoldierToElevatorArray, unreadyList[i], time);
        }
        unreadyList.Clear();
        for (int i = 0; i < pointList.Count; i++)
        {
            pointList[i].Reset();
        }
    }

    /// <summary>
    /// Returns every arrived and walking soldier to the pool and frees all points. spawn and
    /// castleInfo are kept.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < soldierList.Count; i++)
        {
            soldierList[i].Remove();
        }
        soldierList.Clear();
        for (int i = 0; i < unreadyList.Count; i++)
        {
            unreadyList[i].Remove();
        }
        unreadyList.Clear();

        for (int i = 0; i < pointList.Count; i++)
        {
            pointList[i].Reset();
        }
    }
}

/// <summary>
/// A formation slot. index starts at 1, pos is the slot's position when the ArrayPoint was built,
/// and level counts Use calls since the last Reset.
/// </summary>
public class ArrayPoint
{
    public int index;
    public Transform point;
    public Vector3 pos;
    public bool inUse = false;
    public int level = 0;

    public ArrayPoint(int _index, Transform _point)
    {
        index = _index;
        point = _point;
        pos = point.position;
        inUse = false;
    }

    public void Use()
    {
        inUse = true;
        level++;
    }

    public void Reset()
    {
        inUse = false;
        level = 0;
    }
}

/// <summary>
/// Moves one soldier model through the Idle, LimitTime and Follow states in FixedUpdate. pointID 0
/// means the soldier has no formation point.
/// </summary>
public class SoldierMoveProxy : MonoBehaviour
{
    private float speed = 0.5f;
    private float followSpeed = 6f;
    private Collider m_collider;
    private Animator soldierAnim;
    private SkinnedMeshRenderer m_mesh;
    private PuppetMaster puppetMaster;
    private RVOController m_RvoCtrl;
    private Vector3 lastPos;
    private Vector3 forward;
    private float curTime = 0f;
    private float maxTime = 2f;
    private Transform target;
    private SoldierArray m_array;
    private Transform leader;


    private Transform weapon;
    private int weaponLv = 0;
    private List<SoldierWeapon> weaponList = new List<SoldierWeapon>();

    private enum MoveState
    {
        Idle,
        Follow,
        LimitTime
    }

    private MoveState state = MoveState.Idle;
    public int pointID = 0;

    /// <summary>
    /// The collider and the PuppetMaster child are switched off for formation movement. The
    /// weaponList.Count check builds the weapon list only on the first Init of this component
    /// instance.
    /// </summary>
    public void Init()
    {
        m_collider = Util.GetChildControl<Collider>(gameObject, "model");
        m_collider.enabled = false;
        soldierAnim = Util.GetChildControl<Animator>(gameObject, "model");
        soldierAnim.Rebind();
        m_mesh = Util.GetChildControl<SkinnedMeshRenderer>(gameObject, "model/body");
        m_mesh.sharedMaterial = SingletonMonoBehavior<ObjectPool>.Instance.GetMaterial("ours");
        puppetMaster = Util.GetChildControl<PuppetMaster>(gameObject, "PuppetMaster");
        puppetMaster.gameObject.SetActive(false);
        m_RvoCtrl = Util.GetChildControl<RVOController>(gameObject, "model"); m_RvoCtrl.enabled = true;
        m_RvoCtrl.radius = 0.2f;
        curTime = 0;
        weaponLv = 0;

        weapon = Util.GetChildControl<Transform>(gameObject, "model/Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand/Weapon");
        if (weapon != null)
            if (weaponList.Count <= 0)
                foreach (var item in weapon)
                {
                    weaponList.Add(new SoldierWeapon((Transform)item));
                }
        ShowWeapon();
    }

    /// <summary>
    /// Teleports the soldier to _pos and starts a timed move. Passing no array sends the arrival to
    /// ElevatorArrayCtrl instead of a SoldierArray.
    /// </summary>
    public void SetTarget(int _pointID, Vector3 _pos, Transform _target, float _time, SoldierArray _array = null)
    {
        m_array = _array;
        pointID = _pointID;
        lastPos = _pos;
        transform.position = lastPos;
        target = _target;
        maxTime = _time;
        state = MoveState.LimitTime;
        soldierAnim.SetBool("Run", true);
        speed = Vector3.Distance(lastPos, target.position) / maxTime;
        curTime = 0f;
    }

    public void SetLeader(Transform _leader)
    {
        leader = _leader;
    }

    private void FixedUpdate()
    {
        switch (state)
        {
            case MoveState.Idle:
                break;
            case MoveState.LimitTime:
                transform.LookAt(target);
                curTime += Time.fixedDeltaTime;
                // Vector3.Lerp clamps its factor to 1. With maxTime 1 and a 0.02 fixed step, the
                // soldier lands on the target at step 50.
                transform.position = Vector3.Lerp(lastPos, target.position, curTime / maxTime);
                if (curTime >= maxTime)
                {
                    curTime = 0;
                    SetIdle();
                    // Castle soldiers stop at their point. Elevator soldiers keep steering toward
                    // it at followSpeed.
                    if (pointID != 0 && m_array != null)
                    {
                        m_array.Merge(this);
                        m_array = null;
                    }
                    else
                    {
                        SingletonMonoBehavior<ElevatorArrayCtrl>.Instance.Merge(this);
                        state = MoveState.Follow;
                        soldierAnim.SetBool("Run", true);
                        speed = followSpeed;
                    }
                }
                break;
            case MoveState.Follow:
                if (leader != null)
                {
                    transform.LookAt(leader);
                }
                else
                {
                    transform.LookAt(target);
                }
                // The RVO controller steers toward the target point at speed, with a maximum of
                // 1.2 times that speed; the delta it computes is added to the position directly.
                m_RvoCtrl.SetTarget(target.position, speed, speed * 1.2f);
                transform.position += m_RvoCtrl.CalculateMovementDelta(Time.fixedDeltaTime);
                break;
        }
    }

    private void SetIdle()
    {
        state = MoveState.Idle;
        soldierAnim.SetBool("Run", false);
    }

    public void Remove()
    {
        SingletonMonoBehavior<ObjectPool>.Instance.Reclaim(gameObject);
        // Disabling the component stops FixedUpdate from moving the pooled object.
        enabled = false;
    }

    public void Merge()
    {
        // Grows to 1.5 times its size over 0.25, then shrinks back to 1 over 0.25.
        transform.DOScale(Vector3.one * 1.5f, 0.25f).OnComplete(() => { transform.DOScale(Vector3.one, 0.25f); });
    }

    public void SetAnimIdle(bool idle)
    {
        soldierAnim.SetBool("Run", !idle);
    }

    public void AddWeaponLv()
    {
        weaponLv++;
        ShowWeapon();
    }

    private void ShowWeapon()
    {
        int areaID = Singleton<AreaMgr>.Instance.CurAreaID;
        int weaponID = Singleton<CastleMgr>.Instance.GetWeaponID(areaID, Singleton<CastleMgr>.Instance.GetCastleList(areaID).Count);
        // The weapon index comes from the number of castles in the area and is capped at the last
        // weapon. With no weapons, the index becomes -1 and the loop shows nothing.
        weaponID = weaponID >= weaponList.Count ? weaponList.Count - 1 : weaponID;

        for (int i = 0; i < weaponList.Count; i++)
        {
            weaponList[i].Show(i == weaponID, weaponLv);
        }
    }
}
