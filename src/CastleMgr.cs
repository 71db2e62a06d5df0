/*
 * Keeps one AreaCastle per RefArea and routes broadcasts to them: manager-skill use for the castle
 * post, castle damage and area respawn. Init has to run first, because lookups and Update read
 * areaCastleDic, which InitDic fills. Update ticks only the current area's AreaCastle. Lookups for
 * unknown areas return null or an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

public class CastleMgr : Singleton<CastleMgr> {
    public Dictionary<int, AreaCastle> areaCastleDic = new Dictionary<int, AreaCastle>();

    public void Init() {
        InitDic();
        InitMsg();
    }

    private void InitMsg() {
        Send.RegisterMsg(SendType.UseManagerSkill, new BroadcastCallBack(UseManagerSkill));
        Send.RegisterMsg(SendType.CastleDamage, new BroadcastCallBack(CastleDamage));
        Send.RegisterMsg(SendType.AreaRespawn, new BroadcastCallBack(AreaRespawn));
    }
    private void ClearMsg() {
        Send.UnregisterMsg(SendType.UseManagerSkill, new BroadcastCallBack(UseManagerSkill));
        Send.UnregisterMsg(SendType.CastleDamage, new BroadcastCallBack(CastleDamage));
        Send.UnregisterMsg(SendType.AreaRespawn, new BroadcastCallBack(AreaRespawn));
    }
    /// <summary>
    /// Payload: area ID. The indexer is used directly, so the area has to exist.
    /// </summary>
    private void AreaRespawn(object[] objs) {
        int areaID = (int)objs[0];
        areaCastleDic[areaID].Respawn();
    }
    private void ChangeSkin(object[] objs) {
    }

    /// <summary>
    /// Payload: area ID, post, manager index, in-use flag; only Castle-post events for known areas
    /// are passed on.
    /// </summary>
    private void UseManagerSkill(object[] objs) {
        int areaID = (int)objs[0];
        ManagerPost post = (ManagerPost)objs[1];
        int index = (int)objs[2];
        bool use = (bool)objs[3];
        if (areaCastleDic.ContainsKey(areaID)){
            if (post == ManagerPost.Castle) {
                areaCastleDic[areaID].UseMgrSkill(index, use);
            }
        }  
    }

    /// <summary>
    /// Payload: area ID, castle ID, damage; unknown castles are ignored.
    /// </summary>
    private void CastleDamage(object[] objs) {
        int areaID = (int)objs[0];
        int castleID = (int)objs[1];
        BigNumber value = (BigNumber)objs[2];
        CastleInfo info = GetCastleInfo(areaID, castleID);
        if (info != null) {
            info.Damage(value);
        }
    }

    private void InitDic() {
        // One entry per cached RefArea; Dictionary.Add throws on a duplicate area ID.
        foreach (RefArea refArea in RefArea.cacheMap.Values) {
            areaCastleDic.Add(refArea.AreaID, new AreaCastle(refArea));
        }
    }
    public CastleInfo GetCastleInfo(int areaID, int castleID) {
        AreaCastle area = null;
        if (areaCastleDic.TryGetValue(areaID, out area)) {
            return area.GetCastleInfo(castleID);
        } else {
            return null;
        }
    }
    public void Update() {
        areaCastleDic[Singleton<AreaMgr>.Instance.CurAreaID].Update();
    }
    public List<int> GetCastleList(int areaID) {
        if (!areaCastleDic.ContainsKey(areaID))
            return new List<int>();
        return areaCastleDic[areaID].GetCanUseCastle();
    }
    public BigNumber GetTotalGain(int areaID, bool skipMgr = false) {
        BigNumber total = new BigNumber(null, 0);
        if (areaCastleDic.ContainsKey(areaID)) {
            total = areaCastleDic[areaID].GetTotalGain(skipMgr);
        }
        return total;
    }

    public CastleInfo GetFightCastle(int areaID) {
        AreaCastle area = null;
        if (areaCastleDic.TryGetValue(areaID, out area)) {
            return area.GetFightCastle();
        } else {
            return null;
        }
    }

    /// <summary>
    /// Groups castles in fives: IDs 1-5 give 0, 6-10 give 1, 11 gives 2. areaID is not used.
    /// </summary>
    public int GetWeaponID(int areaID, int castleID) {
        int result = 0;
        int rest = castleID;
        while(rest > 5) {
            result += 1;
            rest -= 5;
        }
        return result;
    }
}
