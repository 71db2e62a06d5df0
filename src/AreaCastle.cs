/*
 * Holds one CastleInfo per entry of RefCastle.dic for a single area and combines their results.
 * The constructor builds the list, then sums income into totalGain and picks the next unlockable
 * castle, so both of those steps need the list filled first. Per-frame updates, respawns and
 * manager skill refreshes are passed on to the castles in the list. Gain changes are broadcast
 * only while this area is the current one.
 */
using System.Collections.Generic;
using UnityEngine;

public class AreaCastle
{
    public RefArea refArea;
    public int maxCastle = 30;
    public List<CastleInfo> castleList = new List<CastleInfo>();
    public BigNumber totalGain = new BigNumber();
    public int curLockID = 0;

    public AreaCastle(RefArea _refArea)
    {
        refArea = _refArea;
        maxCastle = RefCastle.dic.Count;
        InitList();
        SetTotalGain();
        RefreshLockID();
    }

    void InitList()
    {
        foreach (var kv in RefCastle.dic)
        {
            castleList.Add(new CastleInfo(kv.Key, this));
        }
    }

    /// <summary>
    /// Linear search by ID; returns null when no castle matches.
    /// </summary>
    public CastleInfo GetCastleInfo(int castleID)
    {
        for (int i = 0; i < castleList.Count; i++)
        {
            if (castleList[i].castleID == castleID)
            {
                return castleList[i];
            }
        }
        return null;
    }

    public void Update()
    {
        // Castles in an area that is not unlocked get no updates at all.
        if (!AreaMgr.Instance.GetAreaInfo(refArea.AreaID).IsUnlock)
        {
            return;
        }
        for (int i = 0; i < castleList.Count; i++)
        {
            castleList[i].Update();
        }
    }

    public List<int> GetCanUseCastle()
    {
        List<int> list = new List<int>();
        for (int i = 0; i < castleList.Count; i++)
        {
            // Unlike GetTotalGain, this scans the whole list and skips zero-level castles instead
            // of stopping at them.
            if (castleList[i].Level > 0)
            {
                list.Add(castleList[i].castleID);
            }
        }
        return list;
    }

    public bool IsThisArea()
    {
        return refArea.AreaID == AreaMgr.Instance.CurAreaID;
    }

    public void Respawn()
    {
        for (int i = 0; i < castleList.Count; i++)
        {
            castleList[i].Respawn();
        }
    }

    public void SetTotalGain()
    {
        totalGain.SetNumber(GetTotalGain());
        if (IsThisArea())
        {
            Send.SendMsg(SendType.IdleCashChange);
        }
    }


    public BigNumber GetTotalGain(bool skipMgr = false)
    {
        BigNumber result = new BigNumber();
        for (int i = 0; i < castleList.Count; i++)
        {
            // Stops at the first castle with no level, so later castles are ignored: with levels
            // 3, 2, 0, 5 only the first two count.
            if (castleList[i].Level <= 0)
            {
                break;
            }

            // A castle with no manager (SID 0) adds nothing unless skipMgr is true.
            if (castleList[i].CurManagerSID == 0 && !skipMgr)
            {
            }
            else
                result.Add(castleList[i].TotalGain(castleList[i].Level));
        }
        return result;
    }

    public void RefreshLockID()
    {
        curLockID = 0;
        for (int i = 0; i < castleList.Count; i++)
        {
            // Picks the first castle still locked that can be unlocked next, or leaves 0 when
            // none is.
            if (!castleList[i].IsUnlock() && castleList[i].CanUnlock())
            {
                curLockID = castleList[i].castleID;
                return;
            }
        }
    }

    public void ChangeSkin()
    {
    }

    public void UseMgrSkill(int sid, bool use)
    {
        for (int i = 0; i < castleList.Count; i++)
        {
            // Only castles whose manager matches sid recompute their factor.
            if (castleList[i].CurManagerSID == sid)
            {
                castleList[i].SetMgrFactor();
            }
        }
    }

    public CastleInfo GetFightCastle()
    {
        CastleInfo info = null;
        for (int i = 0; i < castleList.Count; i++)
        {
            info = castleList[i];
            // A castle qualifies while it has HP left, or while it is neutral and still locked.
            if (info.CastleHP.Number > 0 || (info.IsNeutral && !info.IsUnlock()))
            {
                return info;
            }
        }
        // When no castle qualifies, info keeps the last castle the loop visited, and that castle
        // is returned.
        if (info == null)
        {
            info = castleList[castleList.Count - 1];
        }
        return info;
    }
}
