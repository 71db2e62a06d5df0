/*
 * Manages hired managers for each area and post, saving their data through LocalSave. ManagerMgr
 * builds one MgrPostInfo per area for each ManagerPost value, and each MgrPostInfo owns
 * ManagerInfo slots keyed by sid 1..ManagerCount. After any hire, sale or assignment, the post
 * rebuilds its canUseList and assignList. A hire runs Hire, RandomHire, AddManager and optionally
 * AssignManager, which swaps the previous holder out. Each ManagerInfo works out its skill phase
 * from the saved LastUseTime timestamp; each frame only the current area is ticked, and within it
 * only assigned managers.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class ManagerInfo
{
    /// <summary>
    /// Every save key combines a prefix with area, post and sid, so each slot of each post in each
    /// area has its own entries.
    /// </summary>
    private string MANAGER_INDEX_KEY = "ManagerIndex_";
    private int m_index;

    private string LAST_USE_TIME_KEY = "LastUseTimeLock_";
    private long m_lastUseTime = 0;
    private string MODEL_NAME_KEY = "ModelName_";
    private string m_modelName;

    private string ISASSIGNED_KEY = "ManagerIsAssigned";
    private bool m_isAssigned = false;

    public int Sid;
    private int areaID;
    private ManagerPost post;

    public MgrPostInfo postInfo;
    public RefManager refManager;

    public ManagerState state = ManagerState.Idle;
    /// <summary>
    /// Seconds since LastUseTime as of the last SetState call; GetProgress reads it right after
    /// refreshing it.
    /// </summary>
    float offsetTime = 0;

    private string txtName;

    public ManagerSkill skill;
    public string strDesc;
    public string strSkillIcon;

    /// <summary>
    /// Sale value of this manager, taken from the post's cost table rather than saved.
    /// </summary>
    public BigNumber Cost = new BigNumber();

    public int Index
    {
        get
        {
            return m_index;
        }
        set
        {
            m_index = value;
            LocalSave.SetInt(MANAGER_INDEX_KEY + areaID + "_" + post + "_" + Sid, value);
        }
    }

    public long LastUseTime
    {
        get
        {
            return m_lastUseTime;
        }
        set
        {
            m_lastUseTime = value;
            LocalSave.SetString(LAST_USE_TIME_KEY + areaID + "_" + post + "_" + Sid, value.ToString());
        }
    }

    public string ModelName
    {
        get
        {
            return m_modelName;
        }
        set
        {
            m_modelName = value;
            LocalSave.SetString(MODEL_NAME_KEY + areaID + "_" + post + "_" + Sid, value);
        }
    }

    public bool isAssigned
    {
        get
        {
            return m_isAssigned;
        }
        set
        {
            m_isAssigned = value;
            LocalSave.SetBool(ISASSIGNED_KEY + areaID + "_" + post + "_" + Sid, m_isAssigned);
        }
    }

    public ManagerInfo(MgrPostInfo _info, int _sid)
    {
        postInfo = _info;
        areaID = postInfo.areaID;
        post = postInfo.post;
        Sid = _sid;

        m_index = LocalSave.GetInt(MANAGER_INDEX_KEY + areaID + "_" + post + "_" + Sid, 0);
        // A missing timestamp reads as 0, which SetState treats as long past, so the skill starts
        // idle.
        m_lastUseTime = long.Parse(LocalSave.GetString(LAST_USE_TIME_KEY + areaID + "_" + post + "_" + Sid, "0"));
        m_modelName = LocalSave.GetString(MODEL_NAME_KEY + areaID + "_" + post + "_" + Sid, "");
        m_isAssigned = LocalSave.GetBool(ISASSIGNED_KEY + areaID + "_" + post + "_" + Sid, false);

        // A default is picked only when the saved name is empty, and the setter saves it, so a
        // randomly chosen clerk model stays the same across loads.
        if (string.IsNullOrEmpty(ModelName))
        {
            switch (post)
            {
                case ManagerPost.Transport:
                    ModelName = "manager2";
                    break;
                case ManagerPost.Elevator:
                    ModelName = "manager1";
                    break;
                case ManagerPost.Castle:
                    ModelName = "Clerk_" + ToolMgr.Range(1, 5);
                    break;
            }
        }

        // Index 0 marks a slot with no manager (never set, sold or respawned); for such a slot the
        // reference, name, state and skill stay unset.
        if (m_index != 0)
        {
            SetIndex(m_index);
        }

        // The sale value is not saved, so it is filled from the cost table whenever it is not
        // positive.
        if (Cost.Number <= 0)
        {
            SetCost();
        }
    }

    public string GetName()
    {
        return txtName;
    }

    /// <summary>
    /// Stores the index, then loads the reference row that SetState and SetSkill depend on, so a
    /// row must exist for any nonzero index.
    /// </summary>
    public void SetIndex(int _index)
    {
        Index = _index;
        refManager = RefManager.GetRef(Index);
        txtName = RefLanguageName.GetValue(refManager.Name);
        SetState();
        SetSkill();
    }

    public void Update()
    {
        switch (state)
        {
            case ManagerState.Idle:
                break;
            case ManagerState.Use:
                // Sends the skill-ended message once, on the frame the active time runs out, even
                // when the cooldown has also run out since the last frame.
                SetState();
                if (state != ManagerState.Use)
                {
                    Send.SendMsg(SendType.UseManagerSkill, areaID, post, Sid, false);
                }
                break;
            case ManagerState.CoolDown:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Both phases count from LastUseTime, so with ActiveTime 30 and Cooldown 300 the skill is in
    /// use for 0..30, cooling for 30..330 and idle after. A LastUseTime of 0 reads as long idle.
    /// </summary>
    public void SetState()
    {
        if (refManager == null) return;

        offsetTime = TimeMgr.GetTimeStamp(true) - LastUseTime;
        if (offsetTime < refManager.ActiveTime)
        {
            state = ManagerState.Use;
        }
        else if (offsetTime >= refManager.ActiveTime && offsetTime < refManager.ActiveTime + refManager.Cooldown)
        {
            state = ManagerState.CoolDown;
        }
        else
        {
            state = ManagerState.Idle;
        }
    }

    public float GetProgress()
    {
        if (refManager == null) return 0;

        // Refreshes state and offsetTime first, so the branch below and its formula read the same
        // moment.
        SetState();

        float progress = 0;

        switch (state)
        {
            case ManagerState.Idle:
                progress = 1;
                break;
            case ManagerState.Use:
                // Use counts down and cooldown counts up: with ActiveTime 30 and Cooldown 300, 10
                // seconds after use gives (30-10)/30 = 0.67, and 180 seconds gives (180-30)/300 =
                // 0.5.
                progress = (refManager.ActiveTime - offsetTime) / refManager.ActiveTime;
                break;
            case ManagerState.CoolDown:
                progress = (offsetTime - refManager.ActiveTime) / refManager.Cooldown;
                break;
            default:
                break;
        }

        // Clamping keeps the bar within 0..1, for example when the clock reads earlier than
        // LastUseTime and the use formula exceeds 1.
        progress = Mathf.Clamp(progress, 0, 1);

        return progress;
    }

    public void SetSkill()
    {
        if (refManager == null) return;

        // EffectID is cast straight to the enum; a value not listed below keeps the previous
        // strDesc and strSkillIcon.
        skill = (ManagerSkill)refManager.EffectID;
        switch (skill)
        {
            case ManagerSkill.GroundWalkingSpeedBoost:
                // strDesc keeps a {0} placeholder for the skill's value to be formatted in.
                strDesc = "{0}x Driving Speed Boost";
                strSkillIcon = "icn_Skill01";
                break;
            case ManagerSkill.GroundUpgradeCostReduction:
                strDesc = "-{0}% Upgrade Cost";
                strSkillIcon = "icn_Skill02";
                break;
            case ManagerSkill.GroundLoadingSpeedPerSecondMultiplier:
                strDesc = "{0}x Loading Speed Boost";
                strSkillIcon = "icn_Skill03";
                break;
            case ManagerSkill.GroundWorkerCapacityMultiplier:
                strDesc = "{0}x Ability";
                strSkillIcon = "icn_Skill04";
                break;
            case ManagerSkill.CorridorWorkerGainMultiplier:
                strDesc = "{0}x Training Speed Boost";
                strSkillIcon = "icn_Skill03";
                break;
            case ManagerSkill.CorridorWorkerWalkingSpeedMultiplier:
                strDesc = "{0}x Power Boost";
                strSkillIcon = "icn_Skill04";
                break;
            case ManagerSkill.CorridorUpgradeCostReduction:
                strDesc = "-{0}% Upgrade Cost";
                strSkillIcon = "icn_Skill02";
                break;
            case ManagerSkill.ElevatorTiersPerSecondsMultiplier:
                strDesc = "{0}x Walk Speed Boost";
                strSkillIcon = "icn_Skill01";
                break;
            case ManagerSkill.ElevatorCapacityMultiplier:
                strDesc = "{0}x Ability";
                strSkillIcon = "icn_Skill04";
                break;
            case ManagerSkill.ElevatorLoadingSpeedPerSecondMultiplier:
                strDesc = "{0}x Loading Speed Boost";
                strSkillIcon = "icn_Skill03";
                break;
            case ManagerSkill.ElevatorUpgradeCostReduction:
                strDesc = "-{0}% Upgrade Cost";
                strSkillIcon = "icn_Skill02";
                break;
            default:
                break;
        }
    }

    public void UseSkill()
    {
        // Only an idle skill can start, so presses during use or cooldown do nothing; the
        // timestamp is saved, so the phase carries over a restart.
        if (state == ManagerState.Idle)
        {
            LastUseTime = TimeMgr.GetTimeStamp(true);
            state = ManagerState.Use;
            Send.SendMsg(SendType.UseManagerSkill, areaID, post, Sid, true);
        }
    }

    public void Assign(bool assign, int storeID = 0)
    {
        isAssigned = assign;

        if (!assign && state == ManagerState.Use)
        {
            // Moving LastUseTime back by ActiveTime puts offsetTime at exactly ActiveTime, so an
            // unassigned manager goes straight from use to the start of cooldown.
            LastUseTime = TimeMgr.GetTimeStamp(true) - refManager.ActiveTime;
        }

        switch (post)
        {
            case ManagerPost.Transport:
                break;
            case ManagerPost.Elevator:
                break;
            case ManagerPost.Castle:
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Clears every saved field of this slot, so a later manager with the same sid starts from
    /// defaults.
    /// </summary>
    public void Respawn()
    {
        Index = 0;
        LastUseTime = 0;
        ModelName = "";

        isAssigned = false;
    }

    public void SetCost()
    {
        // Uses the price of the hire that created this sid: sid 1 was bought while ManagerCount
        // was 0, so its value is GetCost(0).
        Cost.SetNumber(postInfo.GetCost(Sid - 1));
    }

    public void Sale(bool isAD)
    {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("up");

        // Dividing by 1 for an ad sale refunds the full value, otherwise half: a value of 1000
        // pays 1000 or 500.
        Cost.SetNumber(Cost / (isAD ? 1 : 2));
        Singleton<CurrencyMgr>.Instance.AddCoin(Singleton<WorldMgr>.Instance.CurWorldID, Cost);
        // RemoveManager sets the slot's Index to 0 and keeps the entry, so the sid is not reused.
        postInfo.RemoveManager(Sid);

        Send.SendMsg(SendType.CollectEffect);
    }

    public string GetTimeDesc()
    {
        string strTime = "";
        TimeSpan t;

        float progress = GetProgress();

        switch (state)
        {
            case ManagerState.Use:
                // ActiveTime times the remaining fraction gives the seconds left: 0.67 of 30 shows
                // 00:20. In cooldown, 300 times (1 - 0.5) shows 02:30, and an idle manager gets an
                // empty string.
                t = TimeSpan.FromSeconds(refManager.ActiveTime * progress);
                strTime = t.ToString("mm\\:ss");
                break;
            case ManagerState.CoolDown:
                t = TimeSpan.FromSeconds(refManager.Cooldown * (1 - progress));
                strTime = t.ToString("mm\\:ss");
                break;
            default:
                break;
        }

        return strTime;
    }
}

public class ManagerMgr : Singleton<ManagerMgr>
{
    /// <summary>
    /// Maps an area ID to one MgrPostInfo per ManagerPost value, in enum order.
    /// </summary>
    Dictionary<int, List<MgrPostInfo>> postDic = new Dictionary<int, List<MgrPostInfo>>();

    int areaID;

    #region Init

    public void Init()
    {
        InitDic();
        InitMsg();
    }

    private void InitMsg()
    {
        Send.RegisterMsg(SendType.AreaRespawn, AreaRespawn);
    }

    private void ClearMsg()
    {
        Send.UnregisterMsg(SendType.AreaRespawn, AreaRespawn);
    }

    private void AreaRespawn(object[] objs)
    {
        // The message carries the area ID as its first argument, and every post of that area is
        // reset.
        int areaID = (int)objs[0];

        for (int i = 0; i < postDic[areaID].Count; i++)
        {
            postDic[areaID][i].Respawn();
        }
    }

    private void InitDic()
    {
        foreach (RefArea refArea in RefArea.cacheMap.Values)
        {
            int areaID = refArea.AreaID;
            foreach (ManagerPost post in Enum.GetValues(typeof(ManagerPost)))
            {
                if (!postDic.ContainsKey(areaID))
                {
                    postDic.Add(areaID, new List<MgrPostInfo>());
                }

                postDic[areaID].Add(new MgrPostInfo(areaID, post));
            }
        }
    }

    /// <summary>
    /// Linear search over the area's posts; returns null for an unknown area or post.
    /// </summary>
    public MgrPostInfo GetPostInfo(int areaID, ManagerPost post)
    {
        MgrPostInfo info = null;
        if (postDic.ContainsKey(areaID))
        {
            for (int i = 0; i < postDic[areaID].Count; i++)
            {
                if (postDic[areaID][i].post == post)
                {
                    info = postDic[areaID][i];
                    break;
                }
            }
        }

        return info;
    }

    #endregion

    public void Update()
    {
        // Only the current area's managers are ticked, so the skill-ended message is sent only for
        // managers in that area.
        areaID = Singleton<AreaMgr>.Instance.CurAreaID;
        if (postDic.ContainsKey(areaID))
        {
            for (int i = 0; i < postDic[areaID].Count; i++)
            {
                postDic[areaID][i].Update();
            }
        }
    }
}

public class MgrPostInfo
{
    private const string MANAGER_COUNT_KEY = "ManagerCount_";
    private int m_managerCount;

    public int areaID;
    public ManagerPost post;

    public int ManagerCount
    {
        get
        {
            return m_managerCount;
        }
        set
        {
            m_managerCount = value;
            LocalSave.SetInt(MANAGER_COUNT_KEY + areaID + "_" + post, value);
        }
    }

    /// <summary>
    /// Highest cost table row used; later hires keep that price, so GetCost(300) reads row 230.
    /// </summary>
    int maxCount = 230;

    public BigNumber cost = new BigNumber();
    /// <summary>
    /// Every slot hired since the last respawn, keyed by sid; sold slots stay here with Index 0.
    /// </summary>
    public Dictionary<int, ManagerInfo> infoDic = new Dictionary<int, ManagerInfo>();

    /// <summary>
    /// Hired, unassigned managers; assignList holds the sids of hired, assigned ones, and
    /// RefreshCanUse rebuilds both.
    /// </summary>
    public List<ManagerInfo> canUseList = new List<ManagerInfo>();

    private List<int> assignList = new List<int>();

    public MgrPostInfo(int _areaID, ManagerPost _post)
    {
        areaID = _areaID;
        post = _post;

        m_managerCount = LocalSave.GetInt(MANAGER_COUNT_KEY + areaID + "_" + post, 0);

        // The next hire's price depends on ManagerCount, so it is set after the count loads.
        SetCost();

        InitList();
    }

    private void InitList()
    {
        for (int i = 0; i < ManagerCount; i++)
        {
            // Sids run from 1 to ManagerCount, and each ManagerInfo reloads its own saved fields.
            infoDic.Add((i + 1), new ManagerInfo(this, i + 1));
        }

        RefreshCanUse();
    }

    public void AddManager(int index, bool autoAssign, int storeID)
    {
        // The count is raised and saved first so that the new sid equals it: after three hires,
        // the next one gets sid 4.
        ManagerCount++;
        ManagerInfo info = new ManagerInfo(this, ManagerCount);
        info.SetIndex(index);
        infoDic.Add(ManagerCount, info);
        // AssignManager ends with RefreshCanUse, so only the unassigned path refreshes here.
        if (autoAssign)
        {
            AssignManager(info.Sid, storeID);
        }
        else
            RefreshCanUse();
    }

    public void RemoveManager(int sid)
    {
        if (infoDic.ContainsKey(sid))
        {
            infoDic[sid].Index = 0;
        }
        RefreshCanUse();
    }

    private void SetCost()
    {
        cost.SetNumber(GetCost(ManagerCount));
    }

    public BigNumber GetCost(int count)
    {
        if (count >= maxCount)
        {
            count = maxCount;
        }

        BigNumber cost = new BigNumber();
        // Each post reads its own number and unit columns from the same row; any other post
        // returns the BigNumber as newly created.
        RefManagerCost refManagerCost = RefManagerCost.GetRef(count);

        switch (post)
        {
            case ManagerPost.Transport:
                cost.SetNumber(refManagerCost.TransportNum, refManagerCost.TransportUnits);
                break;
            case ManagerPost.Elevator:
                cost.SetNumber(refManagerCost.LessorNum, refManagerCost.LessorUnits);
                break;
            case ManagerPost.Castle:
                cost.SetNumber(refManagerCost.StoreNum, refManagerCost.StoreUnits);
                break;
            default:
                break;
        }

        return cost;
    }

    public bool CanHire()
    {
        // Compares against the coins of the world this area belongs to.
        return Singleton<CurrencyMgr>.Instance.GetCoinInfo(RefArea.GetRef(areaID).WorldID).curCoin >= cost;
    }

    public void Hire(bool autoAssign, int storeID)
    {
        // The hire and everything after it happen only when MinusCoin returns true.
        if (Singleton<CurrencyMgr>.Instance.MinusCoin(RefArea.GetRef(areaID).WorldID, cost))
        {
            RandomHire(autoAssign, storeID);
            // Recomputed after the hire because ManagerCount has grown, which gives the next
            // price.
            SetCost();

            Send.SendMsg(SendType.NextTutorial, TutorialType.HireManager);
        }
    }

    private void RandomHire(bool autoAssign, int storeID)
    {
        List<RefManager> managers = RefManager.postDic[post];

        List<RefManager> purchasable = new List<RefManager>();
        List<RefManager> inBuyOrder = new List<RefManager>();

        for (int i = 0; i < managers.Count; i++)
        {
            if (managers[i].CanPurchase == 1)
            {
                purchasable.Add(managers[i]);

                // A row whose ManagerBuyOrder equals the number of this hire takes precedence: the
                // first hire picks among rows with order 1, the fifth among rows with order 5. If
                // none match, any row with CanPurchase 1 is picked uniformly.
                if (managers[i].ManagerBuyOrder == ManagerCount + 1)
                {
                    inBuyOrder.Add(managers[i]);
                }
            }
        }

        int index = 0;

        if (inBuyOrder.Count > 0)
        {
            index = inBuyOrder[UnityEngine.Random.Range(0, inBuyOrder.Count)].ManagerID;
            AddManager(index, autoAssign, storeID);
        }
        else
        {
            index = purchasable[UnityEngine.Random.Range(0, purchasable.Count)].ManagerID;
            AddManager(index, autoAssign, storeID);
        }
    }

    public ManagerInfo GetManagerInfo(int sid)
    {
        ManagerInfo info = null;
        if (infoDic.ContainsKey(sid))
        {
            info = infoDic[sid];
        }

        return info;
    }

    public void Update()
    {
        for (int i = 0; i < assignList.Count; i++)
        {
            if (infoDic.ContainsKey(assignList[i]))
            {
                infoDic[assignList[i]].Update();
            }
        }

    }

    public void AssignManager(int sid, int storeID)
    {
        // Stays 0 for Transport, which has no holder lookup here; sids start at 1, so
        // GetManagerInfo(0) returns null and no one is unassigned.
        int otherID = 0;

        switch (post)
        {
            case ManagerPost.Elevator:
                ElevatorInfo eInfo = Singleton<ElevatorMgr>.Instance.GetInfo(areaID);
                otherID = eInfo.CurManagerSID;
                eInfo.SetManager(sid);
                break;
            case ManagerPost.Castle:
                CastleInfo cInfo = Singleton<CastleMgr>.Instance.GetCastleInfo(areaID, storeID);
                otherID = cInfo.CurManagerSID;
                cInfo.SetManager(sid);
                break;
        }

        // The new manager is marked assigned before the previous holder is released, and releasing
        // a holder whose skill is in use moves it into cooldown.
        ManagerInfo info = GetManagerInfo(sid);

        if (info != null)
        {
            info.Assign(true, storeID);
        }

        ManagerInfo otherInfo = GetManagerInfo(otherID);

        if (otherInfo != null)
        {
            otherInfo.Assign(false, storeID);
        }

        RefreshCanUse();

        // Sent after the lists are rebuilt, so listeners read the updated canUseList.
        Send.SendMsg(SendType.AssignedManager, post, sid, storeID);
    }

    public void Respawn()
    {
        foreach (var info in infoDic)
        {
            info.Value.Respawn();
        }
        // Once each slot has cleared its saved fields, the dictionary and count reset, and the
        // price returns to GetCost(0).
        infoDic.Clear();
        canUseList.Clear();

        ManagerCount = 0;
        SetCost();
    }

    public void RefreshCanUse()
    {
        canUseList.Clear();
        assignList.Clear();
        foreach (var info in infoDic)
        {
            // A slot with Index 0 goes into neither list.
            if (info.Value.Index != 0 && !info.Value.isAssigned)
            {
                canUseList.Add(info.Value);
            }

            if (info.Value.Index != 0 && info.Value.isAssigned)
            {
                assignList.Add(info.Value.Sid);
            }
        }

        Send.SendMsg(SendType.CanUseManagerChange);
    }
}
