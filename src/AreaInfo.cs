/*
 * Holds one area's unlock flag and respawn count. Both are loaded from LocalSave and written back
 * under keys that end with the area ID. From the RefRespawn table it derives the area's income
 * factor and next cost. SetData recomputes factor and cost from the current respawn count, so it
 * runs after construction, after a successful Unlock and after each successful Respawn. Unlock and
 * Respawn both spend the world's coins through CurrencyMgr and change state only when MinusCoin
 * succeeds. They then broadcast a message and log an analytics event.
 */
using UnityEngine;

public class AreaInfo
{
    public RefArea refArea;
    private WorldInfo worldInfo;
    private string AREA_UNLOCK_KEY = "Area_Unlock_";
    private string RESPAWN_COUNT_KEY = "RespawnCount_";
    private bool m_unlock;
    public bool IsUnlock
    {
        get { return m_unlock; }
        set
        {
            m_unlock = value;
            LocalSave.SetBool(AREA_UNLOCK_KEY + refArea.AreaID, value);
        }
    }
    private int m_respawnCount;
    public int RespawnCount
    {
        get { return m_respawnCount; }
        set
        {
            m_respawnCount = value;
            LocalSave.SetInt(RESPAWN_COUNT_KEY + refArea.AreaID, value);
        }
    }


    private int maxCount = 5;

    public BigNumber cost = new BigNumber();
    public float factor = 1f;

    public AreaInfo(RefArea _ref)
    {
        refArea = _ref;
        worldInfo = Singleton<WorldMgr>.Instance.GetWorldInfo(refArea.WorldID);
        m_unlock = LocalSave.GetBool(AREA_UNLOCK_KEY + refArea.AreaID, false);
        m_respawnCount = LocalSave.GetInt(RESPAWN_COUNT_KEY + refArea.AreaID, 0);

        // maxCount is one less than the number of RefRespawn entries, and IsMax turns true once
        // RespawnCount reaches it; e.g. 6 entries give a cap of 5.
        maxCount = (RefRespawn.dic.Count - 1);
        SetData();

        // Area 1001 unlocks itself on first load, still through Unlock. Unlock spends the cost
        // SetData just set from the locked branch.
        if (!IsUnlock && refArea.AreaID == 1001)
        {
            Unlock();
        }
    }

    /// <summary>
    /// 可使用的地区
    /// </summary>
    /// <returns></returns>
    public bool CanUse()
    {
        if (worldInfo == null)
            return false;
        // An area is usable only when both it and its world are unlocked; a world that was not
        // found makes it unusable.
        return IsUnlock && worldInfo.IsUnlock;
    }

    /// <summary>
    /// 可解锁的地区
    /// </summary>
    /// <returns></returns>
    public bool CanUnlock()
    {
        // Compares the world's coins with cost. While locked, cost holds the unlock price; after
        // unlocking, it holds the next respawn price.
        return Singleton<CurrencyMgr>.Instance.GetCoinInfo(refArea.WorldID).curCoin >= cost;
    }

    public void Unlock()
    {
        if (Singleton<CurrencyMgr>.Instance.MinusCoin(refArea.WorldID, cost))
        {
            IsUnlock = true;
            SetData();
            Send.SendMsg(SendType.AreaUnlock);
            Singleton<GameAnalytics>.Instance.Log_Event("AreaUnlock_" + refArea.AreaID);
        }
    }

    public void Respawn()
    {
        if (Singleton<CurrencyMgr>.Instance.MinusCoin(refArea.WorldID, cost))
        {
            // The count is raised before the reward lookup, so the super cash comes from the entry
            // for the new count; e.g. going from 2 to 3 reads entry 3.
            RespawnCount++;

            int superCash = GetRefRespawn(RespawnCount, refArea.AreaID).SuperCashGained;
            if (superCash > 0)
            {
                Singleton<CurrencyMgr>.Instance.AddSuperCash(new BigNumber(superCash));
                SingletonMonoBehavior<TipCtrl>.Instance.SaveTip("You Get:", "+" + superCash, "Icon_gold03", "");
                SingletonMonoBehavior<GainCoinCtrl>.Instance.ShowFlyEffect("Icon_gold03", BaseWindowWrapper<MainWindow>.Instance.transform.position, BaseWindowWrapper<MainWindow>.Instance.topPanel.imgSuperCash.transform.position, superCash);
            }

            SetData();

            Send.SendMsg(SendType.AreaRespawn, refArea.AreaID);
            Singleton<GameAnalytics>.Instance.Log_Event("AreaPrestige_" + refArea.AreaID, RespawnCount, "RespawnCount");
        }
    }

    public bool IsMax()
    {
        return RespawnCount >= maxCount;
    }

    /// <summary>
    /// Sets factor from the current count's entry. Once unlocked, cost comes from the next entry;
    /// while locked, it comes from the current entry, and a negative value is clamped to zero. When
    /// no next entry exists, cost keeps its previous value, and factor likewise stays unchanged
    /// when the current entry is missing.
    /// </summary>
    private void SetData()
    {
        RefRespawn refCurRespawn = GetRefRespawn(RespawnCount, refArea.AreaID);
        RefRespawn refNextRespawn = GetRefRespawn(RespawnCount + 1, refArea.AreaID);

        if (refCurRespawn != null)
        {
            factor = refCurRespawn.Factor;
        }

        if (refNextRespawn != null)
        {
            if (IsUnlock)
            {
                cost.SetNumber(refNextRespawn.CostNum, refNextRespawn.CostUnits);
            }
            else
            {
                cost.SetNumber(refCurRespawn.CostNum, refCurRespawn.CostUnits);
                if (cost.Number < 0)
                {
                    cost.SetNumber(0);
                }
            }
        }
    }

    /// <summary>
    /// Looks up the factor for any respawn count and falls back to 1 when the table has no entry
    /// for it.
    /// </summary>
    public float GetFactor(int count)
    {
        float factorC = 1f;
        RefRespawn refCurRespawn = GetRefRespawn(count, refArea.AreaID);
        if (refCurRespawn != null)
        {
            factorC = refCurRespawn.Factor;
        }
        return factorC;
    }

    public RefRespawn GetRefRespawn(int respawnCount, int areaID)
    {
        return RefRespawn.GetRef(respawnCount, areaID);
    }

    public RefSuperCash GetRefSuperCash()
    {
        return RefSuperCash.GetRef(RespawnCount);
    }
}
