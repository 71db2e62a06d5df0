/*
 * Checks castle and carrier upgrades through their windows: the cost paid, the level saved to
 * PlayerPrefs, the values shown, milestone rewards and free levels granted after an ad. OpenCastle
 * must run first: it starts the game, unlocks castle 1 of area 1001, stores it in the castle
 * field, adds coins and opens the castle window by sending OnMouseDown to its model. AdWatched
 * sends the SDK object's onAdClick message to finish a pending ad reward.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UpgradeTests : GameTest
{
    CastleInfo castle;

    /// <summary>
    /// Starts the game, unlocks castle 1 (10 of the 20 starting coins), adds coins and taps the castle.
    /// </summary>
    void OpenCastle(double coins)
    {
        StartGame();
        castle = CastleMgr.Instance.GetCastleInfo(1001, 1);
        castle.LevelUp(1);
        CurrencyMgr.Instance.AddCoin(1000, new BigNumber(coins));
        GameObject.Find("fortress_1").SendMessage("OnMouseDown");
    }

    /// <summary>
    /// Returns the button's result instead of asserting it, so tests can check a refused upgrade.
    /// </summary>
    static bool Click(string path) => GameObject.Find(path).GetComponent<Button>().Click();
    static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;
    static double Coins => CurrencyMgr.Instance.GetCoinInfo(1000).curCoin.Number;
    static void AdWatched() => GameObject.Find("SDKManager").SendMessage("onAdClick", null);

    [Fact]
    public void CastleUpgradeX10PaysTheShownCostAndSavesTheLevel()
    {
        OpenCastle(1000);
        Click("Win_CastleWindow/imgBG/Level/x10");
        // From level 1, x10 aims at level 10, so 9 levels are shown.
        Assert.Equal("LvUp x9", Text("Win_CastleWindow/imgBG/txtLvUpCount"));
        // The price of those 9 levels is read before paying, to compare with the coins actually
        // spent.
        double cost = castle.CountCost(9).Number, before = Coins;

        Assert.True(Click("Win_CastleWindow/imgBG/btnUpgrade"));

        Assert.Equal(cost, before - Coins, 6);
        Assert.Equal(10, castle.Level);
        Assert.Equal(10, PlayerPrefs.GetInt("AreaCastle_1001_1"));
        Assert.Equal("Level 10", Text("Win_CastleWindow/imgBG/txtTitle"));
        Assert.Empty(errors);
    }

    [Fact]
    public void EachCastleLevelRaisesTheTotalExtractionTheWindowShows()
    {
        OpenCastle(1e9);
        foreach (CastleInfo info in Enumerable.Range(1, 5).Select(c => CastleMgr.Instance.GetCastleInfo(1001, c)))
        {
            if (info.Level == 0) info.LevelUp(1);
            // Levels each castle one step at a time up to its max; the total gain must rise
            // strictly at every level, and the message names the failing castle and level.
            for (double last = 0, now; ; info.LevelUp(1))
            {
                Assert.True((now = info.TotalGain(info.Level).Number) > last, $"castle {info.castleID} level {info.Level}");
                if (info.IsMax()) break;
                last = now;
            }
        }
    }

    [Fact]
    public void UnaffordableUpgradePaysNothingAndLaterOffersTheFreeLevelsThroughTheAd()
    {
        OpenCastle(0);
        Assert.False(Click("Win_CastleWindow/imgBG/btnUpgrade"));
        // After the unlock only 10 coins remain, and none were spent.
        Assert.Equal(10, Coins);

        // 21 s later the window offers more than one free level; the click starts the ad, and its
        // callback grants the levels without coins, taking the castle from level 1 to 1 + free.
        Engine.Run(21);
        double before = Coins;
        int free = castle.GetFreeLevelUpCount();
        Assert.True(free > 1);
        Assert.True(Click("Win_CastleWindow/imgBG/btnUpgrade"));
        AdWatched();

        Assert.Equal(before, Coins);
        Assert.Equal(1 + free, castle.Level);
        // Only error messages containing the given text are tolerated.
        Assert.Empty(errors.FindAll(e => !e.Contains("开始作战")));
    }

    [Fact]
    public void UpgradeAffordedLaterStaysAPaidUpgrade()
    {
        OpenCastle(0);
        CurrencyMgr.Instance.AddCoin(1000, new BigNumber(100));
        Engine.Run(21);
        // With 100 coins the button keeps its paid label after the same wait.
        Assert.Equal("Upgrade", Text("Win_CastleWindow/imgBG/btnUpgrade/Text"));
    }

    [Theory]
    [InlineData("fortress_1", "Win_CastleWindow")]
    [InlineData("flagModel(Clone)", "Win_ElevatorWindow")]
    public void MaxStepFollowsTheGold(string model, string window)
    {
        OpenCastle(100);
        GameObject.Find(model).SendMessage("OnMouseDown");
        Click(window + "/imgBG/Level/Max");
        CurrencyMgr.Instance.AddCoin(1000, new BigNumber(1000));
        string[] shown = { Text(window + "/imgBG/txtLvUpCount"), Text(window + "/imgBG/btnUpgrade/txtCost") };
        Click(window + "/imgBG/Level/Max");
        // Max already followed the added gold, so clicking it again changes neither the level
        // count nor the cost shown.
        Assert.Equal(new[] { Text(window + "/imgBG/txtLvUpCount"), Text(window + "/imgBG/btnUpgrade/txtCost") }, shown);
    }

    [Fact]
    public void MilestoneRewardPaysSuperCashPlainlyAndThreefoldAfterTheAd()
    {
        OpenCastle(1000);
        for (int i = 0; i < 4; i++) Click("Win_CastleWindow/imgBG/btnUpgrade");
        // Four upgrades reach the first milestone, worth 5 super cash.
        Assert.Equal("+5", Text("Win_BigUpgradeWindow/imgBG/txtCount"));
        Click("Win_BigUpgradeWindow/imgBG/buttons/btnCollect");
        Assert.Equal(5, CurrencyMgr.Instance.SuperCash.Number);
        Assert.Null(GameObject.Find("Win_BigUpgradeWindow"));

        Click("Win_CastleWindow/imgBG/Level/Max");
        Click("Win_CastleWindow/imgBG/btnUpgrade");
        Click("Win_BigUpgradeWindow/imgBG/buttons/btnAD");
        AdWatched();

        // The ad pays threefold: 15 more on top of the 5 collected earlier.
        Assert.Equal(20, CurrencyMgr.Instance.SuperCash.Number);
        Assert.Empty(errors);
    }

    [Fact]
    public void TappingTheCarrierOpensItsWindowAndAnUpgradePaysAndSavesTheLevel()
    {
        OpenCastle(100);
        GameObject.Find("flagModel(Clone)").SendMessage("OnMouseDown");
        double before = Coins;

        Assert.True(Click("Win_ElevatorWindow/imgBG/btnUpgrade"));

        Assert.Equal(15, before - Coins, 6);
        Assert.Equal(2, PlayerPrefs.GetInt("LessorLv_1001"));
        Assert.Equal("Level 2", Text("Win_ElevatorWindow/imgBG/txtTitle"));
        Transform rows = GameObject.Find("Win_ElevatorWindow/imgBG/Info").transform;
        // Rows 2 to 4 of the info list show the level 2 values.
        Assert.Equal(new[] { "26", "6.25/s", "2.25" }, new[] { 2, 3, 4 }.Select(i => rows.GetChild(i).Find("txtValue").GetComponent<Text>().text));
        Assert.Empty(errors);
    }

    [Fact]
    public void CarrierMilestoneOpensTheRewardWindowAndItsCollectPaysEachMilestoneCrossed()
    {
        OpenCastle(1000);
        GameObject.Find("flagModel(Clone)").SendMessage("OnMouseDown");
        Click("Win_ElevatorWindow/imgBG/btnUpgrade");
        // Level 2 is not a milestone, so no reward window opens.
        Assert.Null(GameObject.Find("Win_BigUpgradeWindow"));

        Click("Win_ElevatorWindow/imgBG/Level/x10");
        Click("Win_ElevatorWindow/imgBG/btnUpgrade");
        Assert.Equal(10, ElevatorMgr.Instance.GetInfo(1001).Level);
        Click("Win_BigUpgradeWindow/imgBG/buttons/btnCollect");

        // 10 super cash for the milestones crossed up to level 10.
        Assert.Equal(10, CurrencyMgr.Instance.SuperCash.Number);
        // The only distinct logged error allowed is the lookup of carrier key 11.
        Assert.Equal(new[] { "Error: error RefElevator key:11" }, errors.Distinct());
    }
}
