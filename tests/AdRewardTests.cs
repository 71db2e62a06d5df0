/*
 * Drives each ad reward through the started game's UI: a button click asks for an ad, then
 * AdWatched sends the SDK object's completion message, and the test checks coins, super cash,
 * boost timers and which windows remain. Prefs are written before StartGame so that the loaded
 * game reads them. The order matters: a reward is paid only when a button has requested the ad
 * first, and the last test shows that the completion message alone pays nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AdRewardTests : GameTest
{
    /// <summary>
    /// Coins of currency 1000. A fresh game starts with 20, as the last test asserts, so the coin
    /// ad's 40 is that amount doubled.
    /// </summary>
    static double Coins => CurrencyMgr.Instance.GetCoinInfo(1000).curCoin.Number;
    static double SuperCash => CurrencyMgr.Instance.SuperCash.Number;

    /// <summary>
    /// A saved game past the tutorial, with the first three castles of area 1001 unlocked.
    /// </summary>
    void StartPlayed()
    {
        // These prefs are set before StartGame so that the game loads as a played save rather than
        // entering the tutorial with no castles.
        PlayerPrefs.SetInt("TutorialIndex", 8);
        for (int c = 1; c <= 3; c++)
            PlayerPrefs.SetInt("AreaCastle_1001_" + c, 1);
        StartGame();
    }

    static bool Active(string path) => GameObject.Find(path) != null;
    /// <summary>
    /// Fails the test when Button.Click returns false, which is how a refused click reports itself
    /// in these tests.
    /// </summary>
    static void Click(string path) => Assert.True(GameObject.Find(path).GetComponent<Button>().Click());
    /// <summary>
    /// Sends onAdClick to the SDKManager object. This pays whatever reward the most recently
    /// pressed ad button requested.
    /// </summary>
    static void AdWatched() => GameObject.Find("SDKManager").SendMessage("onAdClick");

    [Fact]
    public void DoubleIncomeAdAddsFiveMinutesAndEverySixthAdPaysSuperCash()
    {
        PlayerPrefs.SetInt("CurWatchCount", 5);
        StartPlayed();
        RvTime rvTime = AdRewardMgr.Instance.GetRvTime(1001);
        Assert.False(Active("Win_MainWindow/Btn_Boostx2/layout/mul"));

        Click("Win_MainWindow/Btn_Boostx2");
        Click("Win_RvTimeWindow/imgBG/btnAD");
        AdWatched();
        // Game time advances past one second so the boost timer ticks and the x2 label is shown.
        Engine.Run(1.1f);

        Assert.Equal(2, rvTime.Multiple);
        // Five minutes left, less a second if the real clock ticked meanwhile.
        Assert.InRange(rvTime.progress * rvTime.maxRvTime, 298, 301);
        Assert.True(Active("Win_MainWindow/Btn_Boostx2/layout/mul"));
        Assert.Equal(30, SuperCash);
        Assert.Equal(0, AdRewardMgr.Instance.CurWatchCount);
    }

    [Fact]
    public void MainWindowAdButtonsDoubleCoinsAndPaySuperCash()
    {
        StartGame();
        Click("Win_MainWindow/addCoin");
        AdWatched();
        Assert.Equal(40, Coins);

        Click("Win_MainWindow/addDia");
        AdWatched();
        Assert.Equal(150, SuperCash);
    }

    [Fact]
    public void FlyButtonOpensTheRewardAndComesBackAfterIt()
    {
        StartPlayed();
        // Thirty seconds of play lets the fly button appear before it is pressed.
        Engine.Run(30);
        Click("Win_MainWindow/btnFly");
        Click("Win_FlyRewardWindow/imgBG/buttons/btnAD");
        double before = Coins;
        AdWatched();

        // The coin gain must equal the fly reward to 3 decimal places.
        Assert.Equal(FlyRewardMgr.Instance.reward.Number, Coins - before, 3);
        Assert.False(Active("Win_FlyRewardWindow"));
        Assert.False(Active("Win_MainWindow/btnFly"));
        // The button stays hidden after the reward and returns within 90 seconds of game time.
        Engine.Run(90);
        Assert.True(Active("Win_MainWindow/btnFly"));
    }

    [Fact]
    public void VipVisitorAdPaysTheFullReward()
    {
        StartPlayed();
        // Seventy-one seconds of play is enough for the VIP visitor's button to appear.
        Engine.Run(71);
        Click("Win_MainWindow/btnVip");
        VipRewardInfo info = VipRewardMgr.Instance.GetInfo(1001);
        double reward = info.reward.Number;
        // The window shows "+" followed by the reward for the full rewardTime, in three-digit unit
        // form.
        Assert.Equal("+" + info.GetReward(info.rewardTime).To3LengthString(), GameObject.Find("Win_VipRewardWindow/imgBG/txtCount").GetComponent<Text>().text);

        Click("Win_VipRewardWindow/imgBG/buttons/btnAD");
        double before = Coins;
        AdWatched();

        Assert.Equal(reward, Coins - before, 3);
        Assert.False(Active("Win_VipRewardWindow"));
        Assert.False(info.CanClick());
    }

    [Fact]
    public void FullTipBarPaysTenTimesThirtySecondsOfIncomeAfterTheAd()
    {
        // A bar at 0.999 means a single castle click fills it, so the get button is hidden only
        // until that click.
        PlayerPrefs.SetFloat("TipReward_1001", 0.999f);
        StartPlayed();
        Assert.False(Active("Win_MainWindow/TipReward/btnGet"));

        Click("SceneCanvas(Clone)/Castle/CastleUI(Clone)/btnClick");
        Engine.Run(10);
        Click("Win_MainWindow/TipReward/btnGet");
        Click("Win_TipRewardWindow/imgBG/buttons/btnAD");
        double before = Coins;
        AdWatched();

        // Expected payout is castle income per second × 30 seconds × 10. The bar then restarts at
        // 0 and the progress view returns.
        Assert.Equal(CastleMgr.Instance.GetTotalGain(1001, true).Number * 30 * 10, Coins - before, 3);
        Assert.Equal(0, TipRewardMgr.Instance.GetInfo(1001).progress);
        Assert.True(Active("Win_MainWindow/TipReward/progress"));
    }

    [Fact]
    public void AdCallbackWithNoAdRequestedPaysNothing()
    {
        StartGame();
        AdWatched();
        Assert.Equal(20, Coins);
        Assert.Equal(0, SuperCash);
        Assert.Empty(errors);
    }
}
