/*
 * Routes castle messages from the Send bus to per-castle CastleProxy objects and binds those
 * proxies to the current area's models. InitCtrl builds one proxy per key of RefCastle.dic.
 * RefreshDic then fetches or builds the AreaCastleProxy for AreaMgr's current area, gives each
 * proxy its fortress transform and path by ID, and shows only that area's object. Handlers take
 * the castle ID from the message arguments and ignore IDs that have no proxy. Area changes and
 * castle resets rebind the models, and the subscriptions are dropped in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using PathCreation;
public class CastleCtrl : SingletonMonoBehavior<CastleCtrl>
{
    /// <summary>
    /// Proxies are keyed by castle ID; they are filled once in InitDic and never removed.
    /// </summary>
    Dictionary<int, CastleProxy> castleDic = new Dictionary<int, CastleProxy>();
    /// <summary>
    /// Area wrappers are keyed by area ID and cached, so a revisited area reuses its earlier object
    /// instead of pulling a new one from the pool.
    /// </summary>
    Dictionary<int, AreaCastleProxy> areaCastleDic = new Dictionary<int, AreaCastleProxy>();

    /// <summary>
    /// Must run before castle messages arrive; BattleCtrl.LoadPrefab calls it. A second call
    /// throws, because InitDic adds the same keys again.
    /// </summary>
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
        Send.RegisterMsg(SendType.CastleClick, CastleClick);
        Send.RegisterMsg(SendType.CastleSoldierClick, CastleSoldierClick);
        Send.RegisterMsg(SendType.CastleProgress, CastleProgress);
        Send.RegisterMsg(SendType.CastleSoldierMove, CastleSoldierMove);
        Send.RegisterMsg(SendType.CastleSoldierRemove, CastleSoldierRemove);
        Send.RegisterMsg(SendType.CastlePowerChange, CastlePowerChange);
        Send.RegisterMsg(SendType.RefreshCastleInfo, RefreshCastleInfo);
        Send.RegisterMsg(SendType.GoldChange, GoldChange);
        Send.RegisterMsg(SendType.CastleHPChange, CastleHPChange);
        Send.RegisterMsg(SendType.CastleOwnerChange, CastleOwnerChange);
        Send.RegisterMsg(SendType.ResetCastle, ResetCastle);
        Send.RegisterMsg(SendType.AreaChange, AreaChange);
        Send.RegisterMsg(SendType.CastleSetMgr, CastleSetMgr);
        Send.RegisterMsg(SendType.ShowManagerSkillEffect, ShowManagerSkillEffect);
        Send.RegisterMsg(SendType.HideFightUI, HideFightUI);
        Send.RegisterMsg(SendType.TimeUnlcok, TimeUnlcok);
    }

    private void ClearMsg()
    {
        Send.UnregisterMsg(SendType.CastleClick, CastleClick);
        Send.UnregisterMsg(SendType.CastleSoldierClick, CastleSoldierClick);
        Send.UnregisterMsg(SendType.CastleProgress, CastleProgress);
        Send.UnregisterMsg(SendType.CastleSoldierMove, CastleSoldierMove);
        Send.UnregisterMsg(SendType.CastleSoldierRemove, CastleSoldierRemove);
        Send.UnregisterMsg(SendType.CastlePowerChange, CastlePowerChange);
        Send.UnregisterMsg(SendType.RefreshCastleInfo, RefreshCastleInfo);
        Send.UnregisterMsg(SendType.GoldChange, GoldChange);
        Send.UnregisterMsg(SendType.CastleHPChange, CastleHPChange);
        Send.UnregisterMsg(SendType.CastleOwnerChange, CastleOwnerChange);
        Send.UnregisterMsg(SendType.ResetCastle, ResetCastle);
        Send.UnregisterMsg(SendType.AreaChange, AreaChange);
        Send.UnregisterMsg(SendType.CastleSetMgr, CastleSetMgr);
        Send.UnregisterMsg(SendType.ShowManagerSkillEffect, ShowManagerSkillEffect);
        Send.UnregisterMsg(SendType.HideFightUI, HideFightUI);
        Send.UnregisterMsg(SendType.TimeUnlcok, TimeUnlcok);
    }

    private void CastleClick(params object[] objs)
    {
        // Most messages carry the castle ID as their first argument; IDs without a proxy are
        // ignored.
        int castleID = (int)objs[0];
        if (castleDic.ContainsKey(castleID))
            castleDic[castleID].CastleClick();
    }

    private void CastleSoldierClick(params object[] objs)
    {
        int castleID = (int)objs[0];
        if (castleDic.ContainsKey(castleID))
            castleDic[castleID].SoldierClick();
    }

    private void CastleProgress(params object[] objs)
    {
        int castleID = (int)objs[0];
        float progress = (float)objs[1];
        if (castleDic.ContainsKey(castleID))
            castleDic[castleID].SetProgress(progress);
    }

    private void CastleSoldierMove(params object[] objs)
    {
        int castleID = (int)objs[0];
        int index = (int)objs[1];
        // A soldier move carries the castle ID, soldier index, state, time and stone flag, in that
        // order; each cast throws if the sender boxed a different type.
        CastleSoldierState state = (CastleSoldierState)objs[2];
        float time = (float)objs[3];
        bool stone = (bool)objs[4];
        if (castleDic.ContainsKey(castleID))
            castleDic[castleID].SoldierMove(index, state, time, stone);
    }

    private void CastleSoldierRemove(params object[] objs)
    {
        int castleID = (int)objs[0];
        if (castleDic.ContainsKey(castleID))
            castleDic[castleID].SoldierRemove();
    }

    private void CastlePowerChange(params object[] objs)
    {
        int castleID = (int)objs[0];
        if (castleDic.ContainsKey(castleID))
            castleDic[castleID].RefreshPower();
    }

    private void RefreshCastleInfo(params object[] objs)
    {
        int castleID = (int)objs[0];
        if (castleDic.ContainsKey(castleID))
            castleDic[castleID].RefreshInfo();
    }

    private void GoldChange(params object[] objs)
    {
        // A gold change can affect what every castle shows, so all proxies refresh, not just one.
        foreach(KeyValuePair<int, CastleProxy> kv in castleDic)
        {
            kv.Value.RefreshInfo();
        }
    }

    private void CastleHPChange(params object[] objs)
    {
        int castleID = (int)objs[0];
        if (castleDic.ContainsKey(castleID))
            castleDic[castleID].RefreshHP(false);
    }

    private void CastleOwnerChange(params object[] objs)
    {
        // Unlike the other handlers, this one reads the castle ID from the second argument.
        int castleID = (int)objs[1];
        if (castleDic.ContainsKey(castleID))
            castleDic[castleID].RefreshOwner();
    }

    private void ResetCastle(params object[] objs)
    {
        // A castle reset and an area switch both rebind models through RefreshDic.
        RefreshDic();
    }

    private void AreaChange(params object[] objs)
    {
        RefreshDic();
    }

    private void CastleSetMgr(params object[] objs)
    {
        int castleID = (int)objs[0];
        if (castleDic.ContainsKey(castleID))
            castleDic[castleID].SetMgr();
    }

    private void ShowManagerSkillEffect(params object[] objs)
    {
        ManagerPost managerPost = (ManagerPost)objs[0];
        bool on = (bool)objs[1];
        int castleID = (int)objs[2];

        // Only manager effects for the castle post are handled here; the castle ID is the third
        // argument.
        if (managerPost != ManagerPost.Castle)
            return;

        if (castleDic.ContainsKey(castleID))
            castleDic[castleID].ShowManagerEffect(on);
    }

    private void HideFightUI(params object[] objs)
    {
        int castleID = (int)objs[0];
        bool show = (bool)objs[1];
        // The enemy manager laughs only when the fight UI is being hidden, that is, when show is
        // false.
        if(castleDic.ContainsKey(castleID) && !show)
        {
            castleDic[castleID].EnemyMgrLaugh();
        }
    }

    private void TimeUnlcok(params object[] objs)
    {
        int castleID = (int)objs[0];
        if(castleDic.ContainsKey(castleID))
        {
            castleDic[castleID].RefreshWall();
        }
    }
    // -------------------------------- 功能区--------------------------------

    private void InitDic()
    {
        // One proxy is created per entry in RefCastle.dic, then every proxy is bound to the
        // current area's models.
        int castleID = 0;
        foreach (KeyValuePair<int, Dictionary<int, int>> kv in RefCastle.dic)
        {
            castleID = kv.Key;
            castleDic.Add(castleID, new CastleProxy(castleID));
        }

        RefreshDic();
    }

    private void RefreshDic()
    {
        // GetAreaCastle creates the current area's wrapper on first use and returns the cached one
        // after that.
        AreaCastleProxy areaCastleProxy = GetAreaCastle();
        if (areaCastleProxy != null)
        {
            int castleID = 0;
            foreach (KeyValuePair<int, CastleProxy> kv in castleDic)
            {
                castleID = kv.Value.castleID;
                // Proxy IDs index the area's fortress list starting at 1; an ID beyond that list's
                // count receives null for both the castle and the path.
                kv.Value.SetModel(areaCastleProxy.GetCastle(castleID), areaCastleProxy.GetPath(castleID));
            }
        }

        foreach (KeyValuePair<int, AreaCastleProxy> kv in areaCastleDic)
        {
            // Only the current area's object stays active, and every other cached area is hidden.
            kv.Value.go.SetActive(kv.Key == Singleton<AreaMgr>.Instance.CurAreaID);
        }
    }

    // -------------------------------- 功能区end--------------------------------

    private AreaCastleProxy GetAreaCastle()
    {
        int areaID = Singleton<AreaMgr>.Instance.CurAreaID;
        if (!areaCastleDic.ContainsKey(areaID))
        {
            // The area object is fetched from ObjectPool under the name "Area/Area_" plus the ID,
            // for example "Area/Area_2".
            GameObject prefab = SingletonMonoBehavior<ObjectPool>.Instance.GetObj("Area/Area_" + areaID);
            areaCastleDic.Add(areaID, new AreaCastleProxy(prefab));
        }
        return areaCastleDic[areaID];
    }
}
