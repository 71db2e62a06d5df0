/*
 * Tracks each area's idle earnings between sessions, plus a session score. AreaOffline stamps the
 * quit time in OnQuitGame. On the next launch, GetOffTime measures the gap, gets per-second income
 * from OfflineMgr and active boosts from BoostMgr, and stores the boosted total. CanShow gates the
 * reward prompt, and GetOfflineReward pays it out and clears every stored value. ScoreMgr keeps
 * the in-game score and a persisted best score, and broadcasts each change.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AreaOffline
{
    public int areaID;
    public RefArea refArea;

    //游戏存档
    private const string LAST_TIME_KEY = "AreaLastTime_";
    /// <summary>
    /// Quit timestamp mirrored to LocalSave under LAST_TIME_KEY plus areaID; 0 means there is
    /// nothing to count.
    /// </summary>
    private long m_lastTime;
    private const string OFFLINE_REWARD = "OfflineReward_";
    public BigNumber OffLineReward;
    private const string OFFLINE_TIME_KEY = "AreaOfflineTime_";
    private long m_offlineTime;
    private long LastTime
    {
        get
        {
            return m_lastTime;
        }
        set
        {
            m_lastTime = value;
            LocalSave.SetString(LAST_TIME_KEY + areaID, value.ToString());
        }
    }
    public long OffLineTime
    {
        get
        {
            return m_offlineTime;
        }
        set
        {
            m_offlineTime = value;
            LocalSave.SetString(OFFLINE_TIME_KEY + areaID, value.ToString());
        }
    }

    private float offlineLimit = 120f;
    private long maxOfflineTime = 2592000;//30天

    public AreaOffline(RefArea _refArea)
    {
        refArea = _refArea;
        areaID = refArea.AreaID;
        //存档初始化
        m_lastTime = long.Parse(LocalSave.GetString(LAST_TIME_KEY + areaID, "0"));
        m_offlineTime = long.Parse(LocalSave.GetString(OFFLINE_TIME_KEY + areaID, "0"));
        OffLineReward = new BigNumber(OFFLINE_REWARD + areaID, 0);
    }

    /// <summary>
    /// 获取离线奖励时间
    /// </summary>
    public void GetOffTime()
    {
        long offTime = CountOffTime();
        int gameTimes = LocalSave.GetInt(TaskType.GameTimes);
        // The very first session only bumps the GameTimes counter, so no reward is computed then.
        if (gameTimes == 0)
        {
            LocalSave.SetInt(TaskType.GameTimes, gameTimes + 1);
        }
        else
            CountOffLineReward(offTime);
    }
    /// <summary>
    /// 读取离线时间
    /// </summary>
    /// <returns></returns>
    public long CountOffTime()
    {
        long curTime = TimeMgr.GetTimeStamp();
        // A zero LastTime yields 0 rather than the whole timestamp, so a missing or cleared quit
        // stamp never produces a reward.
        long offTime = LastTime == 0 ? 0 : curTime - LastTime;
        if (offTime >= maxOfflineTime)
        {
            offTime = maxOfflineTime;
        }
        return offTime;
    }
    /// <summary>
    /// 判断是否可以显示：有离线奖励，且离线时间足够或切换区域
    /// </summary>
    /// <param name="isChangeArea"></param>
    /// <returns></returns>
    public bool CanShow(bool isChangeArea = false)
    {
        long offTime = CountOffTime();
        // After GetOfflineReward clears LastTime the live gap is 0, so from then on only an area
        // switch can pass the middle test.
        return OffLineTime > 0 && (offTime >= offlineLimit || isChangeArea) && OffLineReward.Number > 0;
    }
    /// <summary>
    /// 计算离线奖励
    /// </summary>
    /// <param name="time"></param>
    private void CountOffLineReward(long time)
    {
        BigNumber baseIncome = Singleton<OfflineMgr>.Instance.GetBaseOfflineIncome(areaID, false);//读取每秒的收入
        // With no per-second income nothing is stored, and any earlier OffLineTime and reward stay
        // as they were.
        if (baseIncome.Number <= 0) return;

        //环境数据
        OffLineTime = time;
        //影响因子
        BigNumber gold = CountBoostIncome(baseIncome, OffLineTime);//计算增益
        OffLineReward.SetNumber(gold);
    }
    /// <summary>
    /// 计算离线时间的增益收益
    /// </summary>
    BigNumber CountBoostIncome(BigNumber income, long time)
    {
        // Boost entries (key = multiplier, value = duration) are taken in dictionary order. While
        // the remaining time outlasts an entry, that duration earns income times the sum of all
        // multipliers still in the dictionary. The entry is then removed and its duration
        // subtracted. While the value from GetRvTime is nonzero, the summed multiplier is doubled
        // and that value is used up.
        BigNumber totalIncome = new BigNumber(null, 0);
        Dictionary<float, long> boost = Singleton<BoostMgr>.Instance.GetUseTimeDic();
        long rvTimeLeft = Singleton<AdRewardMgr>.Instance.GetRvTime(areaID).GetChange();
        if (boost.Count == 0) //没开启增益，单倍收入
        {
            totalIncome.SetNumber(income * time);
        }
        else //有增益
        {
            // Example with rvTimeLeft 0, income 10, time 100 and boosts {2:30, 3:50}: the first
            // pass adds 10×5×30=1500 and leaves 70, the second adds 10×3×50=1500 and leaves 20,
            // and the last 20 pay 10×20=200, for a total of 3200.
            while (boost.Count > 0)
            {
                long itemTime = boost.First().Value;
                long leftTime = time - itemTime;
                // Clamp with min 0 turns a negative remainder into 0, which reaches the break when
                // an entry lasts at least as long as the time left.
                leftTime = (long)Mathf.Clamp(leftTime, 0, leftTime);
                if (leftTime > 0)
                {
                    if (rvTimeLeft != 0) //时间扩展
                    {
                        if (rvTimeLeft > itemTime)
                        {
                            totalIncome.Add(income * (boost.Keys.Sum() * 2) * itemTime);
                            rvTimeLeft -= itemTime;
                        }
                        else
                        {
                            totalIncome.Add(income * (boost.Keys.Sum() * 2) * rvTimeLeft);
                            totalIncome.Add(income * boost.Keys.Sum() * (itemTime - rvTimeLeft));
                            rvTimeLeft = 0;
                        }
                    }
                    else
                    {
                        totalIncome.Add(income * boost.Keys.Sum() * itemTime);
                    }
                    time = leftTime;
                    boost.Remove(boost.First().Key);
                }
                else
                    break;
            }
            //剩余时间没有增益
            if (boost.Count > 0)
            {
                if (rvTimeLeft != 0) //时间扩展
                {
                    if (rvTimeLeft > time)
                    {
                        totalIncome.Add(income * (boost.Keys.Sum() * 2) * time);
                        time = 0;
                    }
                    else
                    {
                        totalIncome.Add(income * (boost.Keys.Sum() * 2) * rvTimeLeft);
                        totalIncome.Add(income * boost.Keys.Sum() * (time - rvTimeLeft));
                        time = 0;
                    }
                }
                else
                {
                    totalIncome.Add(income * boost.Keys.Sum() * time);
                    time = 0;
                }
            }
            if (time > 0)
            {
                totalIncome.Add(income * time);
            }
        }
        return totalIncome;
    }

    public void GetOfflineReward(int mul)
    {
        // Pays the stored reward times mul into this area's world, then zeroes the duration, the
        // reward and LastTime so the same absence can't be paid twice.
        Singleton<CurrencyMgr>.Instance.AddCoin(refArea.WorldID, OffLineReward * mul);
        OffLineTime = 0;
        OffLineReward.SetNumber(0);
        LastTime = 0;
    }

    public void OnQuitGame()
    {
        LastTime = TimeMgr.GetTimeStamp();
    }
}

public class ScoreMgr : Singleton<ScoreMgr>
{
    #region 游戏分
    /// <summary>
    /// 游戏内分数
    /// </summary>
    int m_score;
    /// <summary>
    /// 游戏内分数
    /// </summary>
    public int Score { get => m_score;
        set
        {
            // Listeners get the delta first and the new total second; assigning the same value
            // still sends delta 0.
            int changeValue = value - m_score;
            m_score = value;
            Send.SendMsg (SendType.ScoreChange,changeValue, m_score);
        }
    }
    #endregion

    #region 历史分数
    /// <summary>
    /// 历史最高分
    /// </summary>
    int m_bestScore;
    /// <summary>
    /// 历史最高分
    /// </summary>
    public int BestScore
    {
        get => m_bestScore;
        set
        {
            m_bestScore = value;
            // The setter doesn't compare with the old value, so callers decide whether a score
            // beats it.
            LocalSave.SetInt(TaskType.BestScore, value);
            Send.SendMsg(SendType.TaskValueChange, TaskType.BestScore);
        }
    }
    #endregion

    #region 核心游戏方法

    public void Init() {
        // Only the best score is loaded; Score starts at 0 without sending a message.
        m_bestScore = LocalSave.GetInt(TaskType.BestScore);
    }

    public void Clear() { }
    #endregion
}
