/*
 * Tests areas through the map window: unlocking and changing areas with their own castles,
 * managers and formation; offline earnings, which count boosts, are capped, and are paid twice by
 * collect-all or three times after an ad; and prestige. Restart simulates time away by quitting so
 * the game saves, resetting everything through a second GameTest while keeping the same prefs
 * file, and moving the area's saved last time back before starting again.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests : GameTest
{
    /// <summary>
    /// A concrete GameTest used only to run the base constructor's reset again partway through a
    /// test.
    /// </summary>
    class Fresh : GameTest { }

    /// <summary>
    /// Starts a player past the tutorial, with area 1001's first four castles and the given coins.
    /// </summary>
    void Start(string coins)
    {
        PlayerPrefs.SetInt("TutorialIndex", 8);
        for (int c = 1; c <= 4; c++) PlayerPrefs.SetInt("AreaCastle_1001_" + c, 1);
        PlayerPrefs.SetString("CoinKey_1000", coins);
        StartGame(2);
    }

    /// <summary>
    /// Quits, sets areaID's saved last time back by hours and starts again on the same prefs.
    /// </summary>
    void Restart(int areaID, long hours)
    {
        // Quitting lets the game write its state to the prefs file before the reset.
        Engine.SendApplicationQuit();
        string file = PlayerPrefs.FilePath;
        new Fresh();
        // The Fresh constructor points PlayerPrefs at a new temporary file and the log sink at its
        // own errors list, so both are restored here.
        PlayerPrefs.FilePath = file;
        Debug.Sink = s => { if (s.StartsWith("Error")) errors.Add(s); };
        string key = "AreaLastTime_" + areaID;
        // The saved last time is in seconds, so going back h hours subtracts h × 3600.
        PlayerPrefs.SetString(key, (long.Parse(PlayerPrefs.GetString(key)) - hours * 3600).ToString());
        StartGame(2);
    }

    static void Click(string path)
    {
        Assert.True(GameObject.Find(path).GetComponent<UnityEngine.UI.Button>().Click(), path);
    }

    static string IdleCash => GameObject.Find("Win_MainWindow/Top/IdleCash/Text").GetComponent<UnityEngine.UI.Text>().text;

    static BigNumber Coins => CurrencyMgr.Instance.GetCoinInfo(1000).curCoin;

    /// <summary>
    /// Unlocks area 1002 from the map and changes to it: 1002 gets a castle and a manager of its own.
    /// </summary>
    void UnlockAndChangeTo1002()
    {
        Click("Win_MainWindow/Btn_Map");
        Click("Win_MapWindow/Map/World1/Area/1002/Button");
        Click("Win_MapWindow/Map/World1/Area/1002/Button");
        Click("Win_MapWindow/Map/World1/Buttons/btn_1002");
    }

    [Fact]
    public void AnAreaIsUnlockedForItsPriceAndChangedToWithItsOwnCastlesAndManagers()
    {
        Start("100000");
        ManagerMgr.Instance.GetPostInfo(1001, ManagerPost.Castle).Hire(true, 1);
        ManagerMgr.Instance.GetPostInfo(1001, ManagerPost.Elevator).Hire(true, 0);
        double coins = Coins.Number;

        UnlockAndChangeTo1002();

        Assert.True(AreaMgr.Instance.GetAreaInfo(1002).IsUnlock);
        // Unlocking area 1002 costs 20000 coins.
        Assert.Equal(coins - 20000, Coins.Number);
        Assert.Equal(1002, AreaMgr.Instance.CurAreaID);
        Assert.NotNull(GameObject.Find("Win_MainWindow"));
        Assert.Null(GameObject.Find("Win_MapWindow"));
        Assert.Empty(CastleMgr.Instance.GetCastleList(1002));
        Assert.True(ElevatorCtrl.Instance.transform.Find("path/1002").gameObject.activeSelf);
        Assert.Equal(0, CastleMgr.Instance.GetCastleInfo(1002, 1).CurManagerSID);
        Engine.Run(5);
        // Area 1002 has no castles yet, so its idle income is zero.
        Assert.Equal("0/s", IdleCash);

        Click("Win_MainWindow/Btn_Map");
        Click("Win_MapWindow/Map/World1/Area/1001/Button");
        Click("Win_MapWindow/Map/World1/Buttons/btn_1001");
        Assert.Equal(1001, AreaMgr.Instance.CurAreaID);
        Assert.Equal(4, CastleMgr.Instance.GetCastleList(1001).Count);
        Assert.Equal(1, CastleMgr.Instance.GetCastleInfo(1001, 1).CurManagerSID);
        Assert.Equal(1, ElevatorMgr.Instance.GetInfo(1001).CurManagerSID);
        // Back in 1001, its managed castles again earn 0.17 per second.
        Assert.Equal("0.17/s", IdleCash);
        Assert.Empty(errors);
    }

    /// <summary>
    /// The change to 1002 comes while 1001's carrier holds five soldiers.
    /// </summary>
    [Fact]
    public void AfterAnAreaChangeSoldiersUseItsFormationAndTheCarrierCountsOnlyItsSoldiers()
    {
        PlayerPrefs.SetString("CastlePower_1001_1", "1000000");
        Start("100000");
        Engine.Run(8);
        // Castle 1's power lets the carrier pick up five soldiers before the change.
        Assert.Equal(5, ElevatorArrayCtrl.Instance.soldierCount);
        UnlockAndChangeTo1002();
        Transform formation = Engine.Roots.First(r => r.name == "1002(Clone)").transform;
        // Moving 1002's formation far away makes its points tell apart from 1001's.
        formation.position = new Vector3(0, 0, 50);
        Click("CastleUI(Clone)/Unlock/Button/btn_1");
        Click("CastleUI(Clone)/btnClick");
        Engine.Run(5);
        Vector3 point = formation.Find("1/List/p0").position;
        // Exactly one soldier stands on 1002's point p0.
        Assert.Single(Engine.Roots, r => r.activeSelf && r.name == "soldier_1_rig(Clone)" && r.transform.position == point);

        Engine.Run(7);
        // The carrier and its one soldier meet two defenders.
        Assert.Equal(2, Engine.Roots.Count(r => r.activeSelf && r.name == "enemy_1_rig(Clone)"));
        Assert.All(errors, e => Assert.Contains("开始作战", e));
    }

    [Fact]
    public void AnAreaThatCannotBeAffordedStaysLocked()
    {
        Start("19999");
        Click("Win_MainWindow/Btn_Map");
        Click("Win_MapWindow/Map/World1/Area/1002/Button");

        Assert.False(AreaMgr.Instance.GetAreaInfo(1002).IsUnlock);
        Assert.Equal(19999, Coins.Number);
        Assert.NotNull(GameObject.Find("Win_MiniTipWindow"));
        Assert.Empty(errors);
    }

    [Fact]
    public void CollectAllPaysOtherAreasTwiceAndBoostAllDoublesEveryArea()
    {
        Start("100000");
        UnlockAndChangeTo1002();
        CastleMgr.Instance.GetCastleInfo(1002, 1).LevelUp();
        ManagerMgr.Instance.GetPostInfo(1002, ManagerPost.Castle).Hire(true, 1);
        AreaMgr.Instance.ChangeArea(1001);
        // One hour away, counted for area 1002 only.
        Restart(1002, 1);

        Click("Win_MainWindow/Btn_Map");
        AreaOffline offline = OfflineMgr.Instance.GetAreaOffline(1002);
        double reward = offline.OffLineReward.Number, coins = Coins.Number;
        // The time away is at least an hour, with slack for real seconds that passed during the
        // restart.
        Assert.InRange(offline.OffLineTime, 3600, 3610);
        // The reward is the area's base income per second times the seconds away.
        Assert.Equal(OfflineMgr.Instance.GetBaseOfflineIncome(1002).Number * offline.OffLineTime, reward, 3);
        Click("Win_MapWindow/Collect/btnCollect");
        Click("Win_MapWindow/Collect/Panel/Total/btnCollect");
        // Collect reads the time away again, so a second may have passed.
        double perSecond = OfflineMgr.Instance.GetBaseOfflineIncome(1002).Number;
        // Collect-all pays other areas twice. It reads the time again, so it may add up to two
        // extra seconds of doubled income.
        Assert.InRange(Coins.Number - coins - 2 * reward, -0.01, 2 * perSecond + 0.01);
        string tip = GameObject.Find("Win_TipWindow/imgBG/imgDesc/txtDesc").GetComponent<UnityEngine.UI.Text>().text;
        Assert.Equal("Offline Reward +" + new BigNumber(Coins.Number - coins).To3LengthString(), tip);
        // Collecting empties the area's stored reward.
        Assert.Equal(0, offline.OffLineReward.Number);

        Click("Win_MapWindow/Collect/Panel/Total/btnBoost");
        Assert.Equal(2, AdRewardMgr.Instance.GetRvTime(1001).Multiple);
        // The boost-all button doubles income in every area, not just the current one.
        Assert.Equal(2, AdRewardMgr.Instance.GetRvTime(1002).Multiple);
        Assert.Empty(errors);
    }

    [Fact]
    public void OfflineEarningsOfManagedCastlesCountBoostsAreCappedAndPaidThreefoldAfterTheAd()
    {
        Start("100000");
        ManagerMgr.Instance.GetPostInfo(1001, ManagerPost.Castle).Hire(true, 1);
        BoostMgr.Instance.AddTime(BoostType.Boost_x2, 3600);
        // Forty days back, of which at most 30 days are counted.
        Restart(1001, 24 * 40);

        AreaOffline offline = OfflineMgr.Instance.GetAreaOffline(1001);
        double reward = offline.OffLineReward.Number, coins = Coins.Number;
        Assert.NotNull(GameObject.Find("Win_OfflineWindow"));
        Assert.Equal(30 * 24 * 3600, offline.OffLineTime);
        // The boost's hour (less a second if the clock ticked before the quit) counts twice.
        double boosted = reward / OfflineMgr.Instance.GetBaseOfflineIncome(1001).Number - offline.OffLineTime;
        Assert.InRange(boosted, 3598.99, 3600.01);
        Click("Win_OfflineWindow/imgBG/buttons/btnAD");
        GameObject.Find("SDKManager").SendMessage("onAdClick", null);
        // After the ad, the offline reward is paid three times.
        Assert.Equal(coins + 3 * reward, Coins.Number, 3);
        Assert.Null(GameObject.Find("Win_OfflineWindow"));

        // A boost that outlasts the hour away, with 5 minutes of doubled ad time: each second is paid once.
        BoostMgr.Instance.AddTime(BoostType.Boost_x2, 3 * 3600);
        // Adds 5 minutes of doubled ad time to area 1001.
        AdRewardMgr.Instance.GetRvTime(1001).AddTime();
        Restart(1001, 1);
        offline = OfflineMgr.Instance.GetAreaOffline(1001);
        double units = offline.OffLineReward.Number / OfflineMgr.Instance.GetBaseOfflineIncome(1001).Number;
        // Beyond the doubled hour, the 300 ad seconds add about 600 base units, so each of those
        // seconds pays 4 units.
        Assert.InRange(units - 2 * offline.OffLineTime, 590, 600.01);
        Assert.Empty(errors);
    }

    [Fact]
    public void PrestigePaysSuperCashRaisesTheFactorAndStartsTheAreaOver()
    {
        PlayerPrefs.SetInt("TimeLock_1001_3", 0);
        Start("100000");
        ManagerMgr.Instance.GetPostInfo(1001, ManagerPost.Castle).Hire(true, 1);
        // Reaching level 5 opens the milestone window, which the next click collects.
        CastleMgr.Instance.GetCastleInfo(1001, 1).LevelUp(4);
        Click("Win_BigUpgradeWindow/imgBG/buttons/btnCollect");
        double coins = Coins.Number;
        Click("Win_MainWindow/Btn_Map");
        Click("Win_MapWindow/Prestige/btnPrestige");
        Click("Win_MapWindow/Prestige/Panel/view(Clone)/btnPrestige");
        Click("Win_RespawnWindow/imgBG/btnRespawn");

        AreaInfo area = AreaMgr.Instance.GetAreaInfo(1001);
        Assert.Equal(1, area.RespawnCount);
        // Prestige costs 10000 coins and pays 25 super cash.
        Assert.Equal(coins - 10000, Coins.Number);
        Assert.Equal(25, CurrencyMgr.Instance.SuperCash.Number);
        // After one prestige, the area's factor is 2.
        Assert.Equal(2, area.factor);
        Assert.Empty(CastleMgr.Instance.GetCastleList(1001));
        Assert.Equal(0, CastleMgr.Instance.GetCastleInfo(1001, 1).CurManagerSID);
        Assert.Equal(0, ManagerMgr.Instance.GetPostInfo(1001, ManagerPost.Castle).ManagerCount);
        // The reset also puts castle 3's build lock back to idle, undoing the prefs value set
        // before the start.
        Assert.True(CastleMgr.Instance.GetCastleInfo(1001, 3).TimeLock);
        Assert.Equal(TimeLockState.Idle, BuildTimeMgr.Instance.GetInfo(1001, 3).timeLockState);
        Engine.Run(20);
        Assert.NotNull(GameObject.Find("Win_MainWindow"));
        Assert.Null(GameObject.Find("Win_RespawnWindow"));
        // The milestone at level 5 is paid again in the new run.
        CastleMgr.Instance.GetCastleInfo(1001, 1).LevelUp(5);
        Assert.NotNull(GameObject.Find("Win_BigUpgradeWindow"));
        Assert.Empty(errors);
    }
}
