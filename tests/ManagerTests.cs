/*
 * Tests managers through the castle and carrier windows: hiring pays coins and assigns the
 * manager, skills speed up training or the carrier and then cool down, and sales refund half at
 * once or the full price after an ad. Skill timing is tested by moving LastUseTime back instead of
 * waiting, followed by a short run so the managers update.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ManagerTests : GameTest
{
    /// <summary>
    /// Path prefixes for the castle window's manager panel, the carrier window's manager panel, and
    /// the assigned-manager area inside either panel.
    /// </summary>
    const string Castle = "Win_CastleWindow/imgBG/Manager/", Carrier = "Win_ElevatorWindow/imgBG/Manager/", Cur = "scroll/panel/Cur/curManager/";
    CastleInfo castle;

    BigNumber Coins => CurrencyMgr.Instance.GetCoinInfo(1000).curCoin;

    static bool Click(string path) => GameObject.Find(path).GetComponent<Button>().Click();

    /// <summary>Starts the game with castle 1 built and the coins given, and opens its window.</summary>
    void OpenCastle(int coins)
    {
        StartGame();
        castle = CastleMgr.Instance.GetCastleInfo(1001, 1);
        castle.LevelUp();
        // Adds the difference from the current balance, so afterwards the balance equals the coins
        // argument.
        CurrencyMgr.Instance.AddCoin(1000, new BigNumber(coins - Coins.Number));
        CastleWindow.Instance.OpenWindow(1);
        // One step lets the newly opened window build its panel before anything is looked up in
        // it.
        Engine.Step(0.1f);
    }

    [Fact]
    public void HirePaysAndAssignsAndTheCastleTrainsByItself()
    {
        OpenCastle(100);

        Assert.True(Click(Castle + "btnHire"));
        Engine.Run(5);

        // The first hire costs 50 of the 100 coins.
        Assert.Equal(50, Coins.Number);
        Assert.Equal(1, castle.CurManagerSID);
        Assert.Equal("Arthur", GameObject.Find(Castle + Cur + "txtName").GetComponent<Text>().text);
        Assert.True(castle.CastlePower.Number > 0);
        // The next hire is then priced at 70.
        Assert.Equal("70", GameObject.Find(Castle + "btnHire/txtCost").GetComponent<Text>().text);
    }

    [Fact]
    public void HireIsRefusedWithoutEnoughCoins()
    {
        OpenCastle(49);

        Assert.False(Click(Castle + "btnHire"));
        Assert.Equal(49, Coins.Number);
        Assert.Equal(0, ManagerMgr.Instance.GetPostInfo(1001, ManagerPost.Castle).ManagerCount);
        Assert.Equal(0, castle.CurManagerSID);
    }

    [Fact]
    public void CastleSkillSpeedsTrainingThenCoolsDown()
    {
        OpenCastle(50);
        Click(Castle + "btnHire");
        // Training cycle length before the skill is used.
        double cycle = castle.maxTime;
        ManagerInfo mgr = ManagerMgr.Instance.GetPostInfo(1001, ManagerPost.Castle).GetManagerInfo(1);

        Assert.True(Click(Castle + Cur + "Skill"));
        Assert.True(castle.maxTime < cycle);
        // Thirty-one seconds after use, the skill's speed-up has ended and the cycle is back to
        // normal.
        mgr.LastUseTime -= 31;
        Engine.Run(1.1f);

        Assert.Equal(cycle, castle.maxTime);
        // With 301 seconds gone in total, the manager is still cooling down, with about 20-odd
        // seconds left, and the skill button refuses.
        mgr.LastUseTime -= 270;
        Engine.Run(1.1f);

        Assert.Equal(ManagerState.CoolDown, mgr.state);
        Assert.StartsWith("Ready in 0:00:2", GameObject.Find(Castle + Cur + "Skill/panel/txtTime").GetComponent<Text>().text);
        Assert.False(Click(Castle + Cur + "Skill"));
    }

    [Fact]
    public void CarrierSkillSpeedsTheCarrier()
    {
        StartGame();
        CurrencyMgr.Instance.AddCoin(1000, new BigNumber(60));
        WindowMgr.Instance.OpenWindow<ElevatorWindow>();
        ElevatorInfo carrier = ElevatorMgr.Instance.GetInfo(1001);

        Assert.True(Click(Carrier + "btnHire"));
        Assert.Equal(1, carrier.CurManagerSID);
        // The carrier's speed factor is 1 without the skill and 2 while it runs.
        Assert.Equal(1, carrier.mgrSpeedFactor);
        Assert.True(Click(Carrier + Cur + "Skill"));
        Assert.Equal(2, carrier.mgrSpeedFactor);
        // Away past both the skill and its cooldown: the effect still ends.
        ManagerMgr.Instance.GetPostInfo(1001, ManagerPost.Elevator).GetManagerInfo(1).LastUseTime -= 3600;
        Engine.Run(1.1f);
        Assert.Equal(1, carrier.mgrSpeedFactor);
    }

    /// <summary>Hires castle 1's manager for its 50 coins, unassigns it and opens its sale window.</summary>
    MgrPostInfo OpenSale()
    {
        OpenCastle(50);
        Click(Castle + "btnHire");
        // Pressing assign on the current manager unassigns it, which puts it in the list where it
        // can be sold.
        Assert.True(Click(Castle + Cur + "btnAssign"));
        Assert.Equal(0, castle.CurManagerSID);
        Engine.Step(0.1f);
        Assert.True(Click(Castle + "scroll/panel/list/manager(Clone)/btnSale"));
        Engine.Step(0.1f);
        return ManagerMgr.Instance.GetPostInfo(1001, ManagerPost.Castle);
    }

    [Fact]
    public void SaleReturnsCoinsAndEmptiesTheSlot()
    {
        MgrPostInfo post = OpenSale();
        // The half-price sale refunds 25 of the 50 paid and clears the manager's slot at once.
        Assert.True(Click("Win_SaleManagerWindow/imgBG/btnHalf"));

        Assert.Equal(25, Coins.Number);
        Assert.Equal(0, post.GetManagerInfo(1).Index);
        Assert.Empty(post.canUseList);
    }

    [Fact]
    public void FullPriceSaleWaitsForTheAd()
    {
        MgrPostInfo post = OpenSale();
        Assert.True(Click("Win_SaleManagerWindow/imgBG/btnFull"));
        // A full-price sale keeps the manager listed until the ad completes.
        Assert.Single(post.canUseList);

        GameObject.Find("SDKManager").SendMessage("onAdClick", null);
        Assert.Equal(50, Coins.Number);
        Assert.Empty(post.canUseList);
    }

    [Fact]
    public void ReopenedPanelHiresOnceAndShowsOnlyItsOwnAssignments()
    {
        OpenCastle(200);
        // Opening the window a second time must not make one press hire twice, so only 50 coins
        // are paid.
        CastleWindow.Instance.OpenWindow(1);
        Assert.True(Click(Castle + "btnHire"));
        Assert.Equal(150, Coins.Number);

        Click(Castle + Cur + "btnAssign");
        WindowMgr.Instance.OpenWindow<ElevatorWindow>();
        Assert.True(Click(Carrier + "btnHire"));
        // After the carrier hire, the castle panel no longer shows an assigned manager, since it
        // shows only its own post.
        Assert.Null(GameObject.Find(Castle + "scroll/panel/Cur/curManager"));
    }
}
