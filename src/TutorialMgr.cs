/*
 * Tracks the tutorial step as a saved index cast to TutorialType, starting at 1. Other code
 * advances it by sending NextTutorial with the step it finished, and gold changes or castle
 * unlocks trigger a re-check. When the current step's conditions hold, RefreshTutorial is
 * broadcast. Conditions read only the first area (1001) and the first world (1000).
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialMgr : Singleton<TutorialMgr>
{
    /// <summary>
    /// 当前新手指引索引
    /// </summary>
    string TUTORIAL_INDEX_KEY = "TutorialIndex";
    int m_tutorialIndex = 0;
    public int TutorialIndex {
        get {
            return m_tutorialIndex;
        }
        set {
            m_tutorialIndex = value;
            LocalSave.SetInt(TUTORIAL_INDEX_KEY, value);
        }
    }
    int firstAreaID = 1001;
    int firstWorldID = 1000;

    #region 核心游戏方法

    public void Init() {
        m_tutorialIndex = LocalSave.GetInt(TUTORIAL_INDEX_KEY, 1);
        Send.RegisterMsg(SendType.NextTutorial, NextTutorial);
        Send.RegisterMsg(SendType.GoldChange, Refresh);
        Send.RegisterMsg(SendType.CastleUnlock, Refresh);
    }

    public void Clear() {
        Send.UnregisterMsg(SendType.NextTutorial, NextTutorial);
        Send.UnregisterMsg(SendType.GoldChange, Refresh);
        Send.UnregisterMsg(SendType.CastleUnlock, Refresh);
    }

    void NextTutorial(params object[] objs) {
        TutorialType type = (TutorialType)objs[0];
        // Only a message naming the current step advances the index, so repeated or late messages
        // for earlier steps are ignored.
        if (type == GetCurType())
        {
            NextTutorial();
        }
    }

    void Refresh(params object[] objs)
    {
        if (CanShow(GetCurType(),true))
        {
            Send.SendMsg(SendType.RefreshTutorial);
        }
    }


    /// <summary>
    /// 下一个新手指引
    /// </summary>
    public void NextTutorial() {
        // Goes through the setter, so the new index is saved before listeners refresh.
        TutorialIndex++;
        Send.SendMsg(SendType.RefreshTutorial);
    }
    #endregion
    /// <summary>
    ///判断是否可以显示新手指引（需要前置条件）
    /// </summary>
    /// <param name="type"></param>
    /// <param name="limitCur">是否只显示当前关卡的步骤</param>
    /// <returns></returns>
    public bool CanShow(TutorialType type, bool limitCur = true)
    {
        //1.判断是否在当前新手指引
        if (GetCurType() != type && limitCur) return false;
        bool res = false;
        //2.数据前置条件
        int curCastleCount = Singleton<CastleMgr>.Instance.areaCastleDic[firstAreaID].GetCanUseCastle().Count;
        BigNumber curGold = Singleton<CurrencyMgr>.Instance.GetCoinInfo(firstWorldID).curCoin;
        switch (type)
        {
            case TutorialType.UnlockCastle:
                res = true;
                break;
            case TutorialType.StartTraining:
                res = true;
                break;
            case TutorialType.CastleLvUp:
                BigNumber castleCost = Singleton<CastleMgr>.Instance.GetCastleInfo(firstAreaID, 1).CountCost();
                // With limitCur false, cost checks are skipped and the step counts as available;
                // the castle-count checks below still apply.
                res = limitCur ? curGold >=castleCost : true;
                break;
            case TutorialType.HireManager:
                BigNumber managerCost = Singleton<ManagerMgr>.Instance.GetPostInfo(firstAreaID, ManagerPost.Castle).cost;
                res =limitCur? curGold >= managerCost : true;
                break;
            case TutorialType.BuyBoost:
                res = curCastleCount >= 2;
                break;
            case TutorialType.UseBoost:
                res = true;
                break;
            case TutorialType.WatchRv:
                res = curCastleCount >= 3;
                break;
            case TutorialType.Expedition:
                res =  curCastleCount >= 4;
                break;
            // Null, and any type without a case, returns false.
            case TutorialType.Null:
                break;
        }
        return res;
    }
    
    /// <summary>
    /// 判断是否完成了某一个步骤
    /// 当前可见则认为已完成
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public bool HasShow(TutorialType type)
    {
        // A step counts as done once the index has reached its enum value and its conditions hold
        // without the current-step and cost limits; for example, index 5 and a step whose value is
        // 3 passes the first test.
        return TutorialIndex >= (int)type && CanShow(type,false);
    }

    public TutorialType GetCurType() {
        return (TutorialType)TutorialIndex;
    }
}
