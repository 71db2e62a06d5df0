/*
 * Keeps a saved rate counter and starts a battle by notifying PlayerMgr and then broadcasting
 * BattleStart, which BattleCtrl handles.
 */
using UnityEngine;

public class BattleMgr : Singleton<BattleMgr>
{
    private string RATE_COUNT_KEY = "RateCount";

    private int m_rateCount;
    public int RateCount
    {
        get { return m_rateCount; }
        set
        {
            m_rateCount = value;
            // Each write is also saved under "RateCount"; Init reads it back with 0 as the
            // default.
            LocalSave.SetInt(RATE_COUNT_KEY, value);
        }
    }

    public void Init()
    {
        m_rateCount = LocalSave.GetInt(RATE_COUNT_KEY, 0);     
    }

    public void Clear()
    {

    }

    public void StartBattle()
    {
        Singleton<PlayerMgr>.Instance.StartBattle();
        Send.SendMsg(SendType.BattleStart);

    }

    public void ShowRate()
    {
        // Only a count of 0 is incremented, so it goes from 0 to 1 and stays there.
        if(RateCount == 0)
        {
            RateCount++;
        }
    }

    public void ShowInterAD()
    {
        if(Singleton<TutorialMgr>.Instance.HasShow(TutorialType.BuyBoost))
            Singleton<AdManager>.Instance.ShowInterAD();
    }
}
