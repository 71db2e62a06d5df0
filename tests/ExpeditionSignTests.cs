/*
 * Covers three timed systems through their windows and the SDK ad callback: the expedition, whose
 * ad takes 30 minutes off; castle 3's build-time lock, which is paid in coins, shortened by ads up
 * to an hourly limit, skipped with super cash and then unlocked; and the daily sign-in. Saved
 * prefs set up each state before StartGame, and the tests then move timestamps back instead of
 * waiting.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Expedition, the build-time lock of castle 3 (RefBuildTime) and the daily sign-in, through the started game.
/// </summary>
public class ExpeditionSignTests : GameTest
{
    /// <summary>
    /// The same overlay button starts the build lock, shows the ad offer while it runs, and later
    /// unlocks.
    /// </summary>
    const string LockBtn = "CastleUI(Clone)/Unlock/Button/btn_1";

    static bool Click(string path) => GameObject.Find(path).GetComponent<Button>().Click();

    static void AdWatched() => GameObject.Find("SDKManager").SendMessage("onAdClick");

    [Fact]
    public void ExpeditionIsShortenedByTheAdAndPaysItsRewards()
    {
        // A saved Raid offer in slot 1 whose rewards are super cash, cash item 1001 and boost 101.
        PlayerPrefs.SetInt("ExpeditionRarity_1", 2);
        for (int i = 1; i <= 3; i++) PlayerPrefs.SetInt("ExpeditionReward_1_" + i, i);
        StartGame();
        WindowMgr.Instance.OpenWindow<MapWindow>();
        Click("Win_MapWindow/Map/btnExpedition");
        Click("Win_ExpeditionWindow/imgBG/idle/btnExpedition");
        Transform offers = GameObject.Find("Win_ExpeditionWindow/ExpeditionPlane/scroll/plane/list").transform;
        // The saved offers fill three active entries in the offer list.
        Assert.Equal(3, offers.Cast<Transform>().Count(t => t.gameObject.activeSelf));
        Click("plane/list/expedition(Clone)/btnStart");

        ExpeditionMgr mgr = ExpeditionMgr.Instance;
        Assert.Equal(1, mgr.ExpeditionIndex);
        long left = mgr.CountTime();
        Click("Win_ExpeditionWindow/imgBG/btnAD");
        AdWatched();
        // The ad takes 1800 seconds off the time left, with one second of slack for the real
        // clock.
        Assert.InRange(left - mgr.CountTime(), 1800, 1801);

        // Moving the start back by the full duration makes the expedition finished.
        mgr.StartTime -= mgr.totalTime;
        Engine.Run(1.1f);
        Click("Win_ExpeditionWindow/imgBG/curExpedition/btnStart");
        Assert.Equal(0, mgr.ExpeditionIndex);
        // Super cash arrives as a range because the amount may vary between 10 and 20.
        Assert.InRange(CurrencyMgr.Instance.SuperCash.Number, 10, 20);
        Assert.Equal(1, CashItemMgr.Instance.GetCashInfo(1001).CashBackpack);
        Assert.Equal(1, BoostMgr.Instance.GetInfo(101).BoostBackpack);
        Assert.Empty(errors);
    }

    /// <summary>
    /// Starts with castles 1 and 2 ours, 1000 coins and castle 3, build-locked for 600 s, neutral.
    /// </summary>
    BuildTimeInfo StartAtBuildLock(int castle1Level = 1)
    {
        // A castle-1 level of 0 leaves castle 1 locked, so the run has to unlock it first.
        PlayerPrefs.SetInt("AreaCastle_1001_1", castle1Level);
        PlayerPrefs.SetInt("AreaCastle_1001_2", 1);
        PlayerPrefs.SetInt("1001_2", 1);
        PlayerPrefs.SetInt("1001_3", 1);
        PlayerPrefs.SetString("CoinKey_1000", "1000");
        StartGame();
        return BuildTimeMgr.Instance.GetInfo(1001, 3);
    }

    /// <summary>Presses the running lock's button and watches the ad, if one is offered.</summary>
    static void WatchLockAd()
    {
        Click(LockBtn);
        AdWatched();
        // A short step lets the overlay refresh after the ad before the next press.
        Engine.Step(0.1f);
    }

    [Fact]
    public void BuildTimeLockIsPaidShortenedSkippedAndThenUnlocked()
    {
        PlayerPrefs.SetString("SuperCash", "50");
        BuildTimeInfo info = StartAtBuildLock();
        Assert.Equal(TimeLockState.Idle, info.timeLockState);
        Assert.NotNull(GameObject.Find("fortress_3/wall"));

        Click(LockBtn);
        // Starting the lock takes 200 of the 1000 coins.
        Assert.Equal(800, CurrencyMgr.Instance.GetCoinInfo(1000).curCoin.Number);
        Assert.Equal(TimeLockState.CountTime, info.timeLockState);
        long start = info.LastTimeLock;
        WatchLockAd();
        // Each lock ad takes 300 seconds off by moving the lock's start back.
        Assert.Equal(start - 300, info.LastTimeLock);

        Click("CastleUI(Clone)/Unlock/Button/btn_2");
        // After the ad, skipping costs 4 or 5 of the 50 super cash.
        Assert.InRange(CurrencyMgr.Instance.SuperCash.Number, 45, 46);
        Engine.Run(1.1f);
        Assert.Equal(TimeLockState.Complete, info.timeLockState);
        // The first press on the completed lock removes the wall, and the second unlocks castle 3
        // at level 1.
        Click(LockBtn);
        Assert.Null(GameObject.Find("fortress_3/wall"));
        Click(LockBtn);
        Assert.Equal(1, CastleMgr.Instance.GetCastleInfo(1001, 3).Level);
        Assert.Empty(errors);
    }

    [Fact]
    public void BuildTimeLockAdRelabelsTheSkipCostAfterCastle1WasUnlockedInThisRun()
    {
        StartAtBuildLock(0);
        // With castle 1 at level 0, the first press goes to castle 1's unlock and the second
        // starts castle 3's lock.
        Click(LockBtn);
        Click(LockBtn);
        Assert.Equal("10", GameObject.Find("CastleUI(Clone)/Unlock/Button/btn_2/Text").GetComponent<Text>().text);
        WatchLockAd();
        // The skip cost is relabelled from 10 to 5 once the ad has shortened the lock.
        Assert.Equal("5", GameObject.Find("CastleUI(Clone)/Unlock/Button/btn_2/Text").GetComponent<Text>().text);
    }

    [Fact]
    public void BuildTimeLockOffersNoAdPastTheHourlyLimitUntilTheHourHasPassed()
    {
        // Two ads were already watched for this lock within the current hour.
        PlayerPrefs.SetInt("WatchRvCount_1001_3", 2);
        PlayerPrefs.SetString("LastWatchTime_1001_3", TimeMgr.GetTimeStamp().ToString());
        BuildTimeInfo info = StartAtBuildLock();
        Click(LockBtn);
        long start = info.LastTimeLock;

        WatchLockAd();
        WatchLockAd();
        // Only the first of the two ads is granted, so the watch count stops at 3 and just 300
        // seconds come off.
        Assert.Equal(start - 300, info.LastTimeLock);
        Assert.Equal(3, PlayerPrefs.GetInt("WatchRvCount_1001_3"));

        // Moving the last watch back one hour reopens the ad offer.
        info.LastWatchTime -= 3600;
        Engine.Run(1.1f);
        WatchLockAd();
        // The third granted ad brings the total shortening to 600 seconds.
        Assert.Equal(start - 600, info.LastTimeLock);
        Assert.Empty(errors);
    }

    /// <summary>
    /// Reached the CastleLvUp step, signs day 1 from the main window.
    /// </summary>
    void SignFromMainWindow()
    {
        PlayerPrefs.SetInt("TutorialIndex", 3);
        StartGame();
        Click("Win_MainWindow/Btn_DailyReward");
        Click("Win_SignWindow/imgBG/btnSign");
    }

    [Fact]
    public void SignInPaysTheDayAndHidesTheButton()
    {
        SignFromMainWindow();
        Assert.Equal(10, CurrencyMgr.Instance.SuperCash.Number);
        Assert.Equal(1, SignMgr.Instance.SignDay);
        Assert.Null(GameObject.Find("Win_MainWindow/Btn_DailyReward"));
        Assert.Empty(errors);
    }

    [Fact]
    public void SecondSignInTheSameDayIsRefusedAndTheNextDateMaySign()
    {
        SignFromMainWindow();
        // As ShopWindow's Btn_DailyReward does.
        WindowMgr.Instance.OpenWindow<SignWindow>();
        Assert.Null(GameObject.Find("Win_SignWindow/imgBG/btnSign"));
        SignMgr.Instance.Sign();
        Assert.Equal(10, CurrencyMgr.Instance.SuperCash.Number);

        // Dating the last sign-in yesterday and re-running Init allows day 2. It pays 15 more,
        // bringing super cash to 25.
        PlayerPrefs.SetString("LastSignDate", System.DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"));
        SignMgr.Instance.Init();
        WindowMgr.Instance.OpenWindow<SignWindow>();
        Click("Win_SignWindow/imgBG/btnSign");
        Assert.Equal(25, CurrencyMgr.Instance.SuperCash.Number);
    }
}
