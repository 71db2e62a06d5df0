/*
 * Runs one battle between friendly and enemy FightSoldierProxy units along a leader path. InitCtrl
 * samples path times at anchor points and gathers the fight point, spawn points and enemy
 * placement points. AddSoldier takes friendly units and SpawnEnemy creates enemies over time, and
 * each unit goes into its side list and totalList. CheckReady sets battleStart once every unit is
 * ready. FixedUpdate then drives FightCtrl updates and sends FightEnd when both side lists are
 * empty. RemoveSoldier and SoldierReadyDead shrink the sides, and ClearSoldierRig resets
 * everything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathCreation;

public class FightBattle : MonoBehaviour {

    public int index;
    public PathCreator leaderPath;

    public Transform fightPoint;//战斗点
    Transform ourSpawnPoint;//我方出生点

    public Transform enemySpawnPoint;//敌人出生点

    /// <summary>
    /// A step of 3 visits bezier points 0, 3, 6 and so on, which in PathCreation's layout of
    /// anchor, control, control are the anchor points.
    /// </summary>
    int pointCount = 3;
    int waitIndex = 1;
    int fightIndex = 2;
    int finalIndex = 3;
    /// <summary>
    /// The path time of each sampled anchor, in order. CountProgress interpolates between
    /// neighbouring entries.
    /// </summary>
    List<float> pathTimeList = new List<float>();

    List<FightSoldierProxy> ourList = new List<FightSoldierProxy>(); //我方单位列表 
    List<FightSoldierProxy> enemyList = new List<FightSoldierProxy>();//敌方单位列表
    List<FightSoldierProxy> totalList = new List<FightSoldierProxy>();//战斗单位列表

    public Point curPoint = new Point();
    public bool battleStart = false;
    Coroutine coDelaySoldier;
    Coroutine coDelayEnemy;

    List<Transform> ourPoints = new List<Transform>();
    List<Transform> enemyPoints = new List<Transform>();

    public void InitCtrl(int _index) {
        index = _index;
        leaderPath = Util.GetChildControl<PathCreator>(this.gameObject, "path");

        pathTimeList.Clear();
        for(int i = 0; i < leaderPath.bezierPath.NumPoints; i += pointCount) {
            pathTimeList.Add(leaderPath.path.GetClosestTimeOnPath(leaderPath.bezierPath.GetPoint(i)));
        }

        fightPoint = Util.GetChildControl<Transform>(this.gameObject, "fightPoint");
        ourSpawnPoint = Util.GetChildControl<Transform>(this.gameObject, "ourSpawn");
        enemySpawnPoint = Util.GetChildControl<Transform>(this.gameObject, "enemySpawn");

        foreach(Transform pos in Util.GetChildControl<Transform>(this.gameObject, "our")) {
            ourPoints.Add(pos);
        }
        foreach (Transform pos in Util.GetChildControl<Transform>(this.gameObject, "enemy")) {
            enemyPoints.Add(pos);
        }
    }

    //战斗Update
    private void FixedUpdate()
    {
        if (battleStart) {
            // FightEnd needs both sides empty. Clearing battleStart first means it is sent once.
            if (ourList.Count <= 0 && enemyList.Count <= 0) {
                battleStart = false;

                Send.SendMsg(SendType.FightEnd, new object[0]);

                return;
            }

            // FightUpdate is called once per friendly unit with hit set, so several hitting units
            // cause several calls in one fixed step.
            for (int i = 0; i < ourList.Count; i++) {
                if (ourList[i].hit) {
                    FightCtrl.Instance.FightUpdate(); //帧数更新
                }
            }
        }
    }

    //进度计算
    float CountProgress(int index, float progress) {
        // Maps progress within segment index to a time on the whole path. With times [0, 0.4, 1],
        // index 2 and progress 0.5 give 0.4 + 0.5 × 0.6 = 0.7. Index 0 returns the first time and
        // ignores progress.
        float last = pathTimeList[index];
        if (index - 1 < 0) return last;
        last -= pathTimeList[index - 1];
        progress *= last;
        progress += pathTimeList[index - 1];
        return progress;
    }

    //敌人创建
    public void SpawnEnemy(int enemyCount) {
        //清除当前list
        totalList.Clear();
        if (coDelayEnemy != null) {
            StopCoroutine(coDelayEnemy);
        }
        coDelayEnemy = StartCoroutine(DelaySpawnEnemy(enemyCount));
    }

    //清除所有的Rig
    public void ClearSoldierRig() {
        battleStart = false;
        for (int i = 0 ; i < totalList.Count; i ++ )
        {
            // totalList holds units of both sides, so every spawned unit is cleared before the
            // lists are emptied.
            totalList[i].ClearDead(true);
        }
        ourList.Clear();
        enemyList.Clear();
        totalList.Clear();

    }

    //获取最近的目标
    public Transform GetClosestTarget(SoldierCamp camp, Vector3 pos) {
        Transform closest = null;
        // The Friendly camp looks up the enemy list; any other camp gets our list, so each
        // side targets the other.
        List<FightSoldierProxy> curList = camp == SoldierCamp.Friendly ? enemyList : ourList;
        for (int i = 0; i < curList.Count; i ++ ) {
            // A linear scan that keeps the first unit among equal distances. It returns null when
            // the opposing list is empty.
            if(closest == null) {
                closest = curList[i].model;
            } else if(Vector3.Distance(pos,closest.position) > Vector3.Distance(pos, curList[i].model.position)) {
                closest = curList[i].model;
            }
        }
        return closest;
    }

    //单个将要死亡
    public void SoldierReadyDead(SoldierCamp camp) {
        // Marks one living unit of the given camp to die. The first one with hit set is chosen,
        // otherwise a random one. If every unit is already marked, or the camp is neither side,
        // nothing happens.
        List<FightSoldierProxy> enablelist = new List<FightSoldierProxy>();
        List<FightSoldierProxy> curList = new List<FightSoldierProxy>();
        switch (camp) {
            case SoldierCamp.Friendly:
                curList = ourList;
                break;
            case SoldierCamp.Enemy:
                curList = enemyList;
                break;
        }

        for (int i = 0;i < curList.Count; i++) {
            if (!curList[i].isReadyDead) {
                enablelist.Add(curList[i]);
            }
        }

        if (enablelist.Count > 0) {
            for (int i = 0; i < enablelist.Count; i++) {
                if (enablelist[i].hit) {
                    enablelist[i].isReadyDead = true;
                    return;
                }
            }
            int id = Random.Range(0, enablelist.Count);
            enablelist[id].isReadyDead = true;
        }
        
    }

    void RefreshTarget() {
        for (int i = 0; i < ourList.Count; i++) {
            ourList[i].FindTarget();
        }
        for (int i = 0; i < enemyList.Count; i++) {
            enemyList[i].FindTarget();
        }
    }

    public void RemoveSoldier(FightSoldierProxy soldier) {
        List<FightSoldierProxy> curList = new List<FightSoldierProxy>();
        switch (soldier.soldierCamp)
        {
            case SoldierCamp.Friendly:
                curList = ourList;
                break;
            case SoldierCamp.Enemy:
                curList = enemyList;
                break;
        }
        // The unit leaves its side list but stays in totalList until ClearDead. Every remaining
        // unit then picks a new target.
        curList.Remove(soldier);

        RefreshTarget();
    }

    public void AddTotal(FightSoldierProxy soldier) {
        totalList.Add(soldier);
    }

    public void ClearDead(FightSoldierProxy soldier) {
        if (totalList.Contains(soldier)) {
            totalList.Remove(soldier);
        }
    }

    public class Point {
        public Vector3 pos;
        public Vector3 euler;
    }

    IEnumerator DelaySpawnEnemy(int enemyCount) {
        // Enemies cycle through the placement points 0.1 s apart. With 3 points and 5 enemies the
        // indices are 0, 1, 2, 0, 1. Each one spawns at and heads for enemySpawnPoint.
        Transform readyPoint = fightPoint;
        int readyPointID = 0;
        for (int i = 0; i < enemyCount; i++) {
            if(readyPointID >= enemyPoints.Count) {
                readyPointID = 0;
            }
            readyPoint = enemyPoints[readyPointID++];
            Spawn("Soldier/enemy_1_rig", SoldierCamp.Enemy, enemySpawnPoint, enemySpawnPoint, readyPoint);
            yield return new WaitForSeconds(0.1f);
        }

        yield return null;
        StopCoroutine(coDelayEnemy);
    }

    void Spawn(string objStr, SoldierCamp camp, Transform spawn, Transform final, Transform readyPoint, bool isNoEnemy = false)
    {
        GameObject go =  ObjectPool.Instance.GetObj(objStr);
        // The proxy is added only if missing and is enabled explicitly before Spawn.
        FightSoldierProxy proxy = Util.AddMissingComponent<FightSoldierProxy>(go);
        proxy.enabled = true;

        proxy.Spawn(this, camp, spawn.position, final.position, fightPoint, readyPoint, isNoEnemy);

        switch (camp) {
            case SoldierCamp.Friendly:
                ourList.Add(proxy);
                break;
            case SoldierCamp.Enemy:
                enemyList.Add(proxy);
                // The enemy's weapon is chosen by the current area and this battle's index.
                proxy.ShowWeapon(CastleMgr.Instance.GetWeaponID(AreaMgr.Instance.CurAreaID, index));
                break;
        }
        AddTotal(proxy);
    }

    public void AddSoldier(List<Transform> soldierList, int enemyCount) {
        FightSoldierProxy proxy;
        Transform final = fightPoint;
        Vector3 offset = Vector3.zero;
        for (int i = 0; i < soldierList.Count; i ++ ) {
            // The offset is measured from the first soldier, which itself gets zero. Each friendly
            // unit targets enemySpawnPoint and waits at fightPoint, and enemyCount <= 0 marks the
            // fight as having no enemies.
            offset = soldierList[i].position - soldierList[0].position;
            proxy = Util.AddMissingComponent<FightSoldierProxy>(soldierList[i]);
            proxy.enabled = true;
            proxy.Spawn(this, SoldierCamp.Friendly, soldierList[i].position, enemySpawnPoint.position, fightPoint, final, enemyCount <= 0);
            proxy.SetOffsetWithLeader(offset);
            ourList.Add(proxy);
            AddTotal(proxy);
        }
        // The battle stays stopped until CheckReady finds every unit ready.
        battleStart = false;
    }
    //检查准备
    public void CheckReady()
    {
        bool isReady = true;
        // With no friendly units the battle never starts.
        if (ourList.Count <= 0)
        {
            return;
        }

        for (int i = 0; i < ourList.Count; i++)
        {
            if (!ourList[i].isReadyFight)
            {
                isReady = false;
                return;
            }
        }
        for (int i = 0; i < enemyList.Count; i++)
        {
            if (!enemyList[i].isReadyFight)
            {
                isReady = false;
                return;
            }
        }

        if (isReady)
        {
            battleStart = true;
            // FightStart is sent only when enemies exist. battleStart is still set without
            // enemies, so FightEnd follows once the friendly list empties.
            if (enemyList.Count > 0)
            {
                Send.SendMsg(SendType.FightStart, new object[0]);
            }

        }
    }
}
