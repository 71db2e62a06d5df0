/*
 * Plays the castle loop through the overlay buttons. Training adds power and sends a soldier to
 * the formation, the carrier loads the power and fights the next castle, the damage is paid in
 * coins, and a neutral castle can then be unlocked. Castle state is read from CastleMgr, and
 * soldiers and enemies are counted among the engine's active roots by name.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The core loop through the castle overlays (SceneCanvas's CastleUI clones): train, carrier run and fight, unlock.
/// </summary>
public class CoreLoopTests : GameTest
{
    /// <summary>
    /// Partial paths that GameObject.Find resolves to the first matching castle overlay, which is
    /// castle 1's in these tests.
    /// </summary>
    const string Unlock = "CastleUI(Clone)/Unlock/Button/btn_1", Train = "CastleUI(Clone)/btnClick";

    static bool Click(string path) => GameObject.Find(path).GetComponent<Button>().Click();
    static CastleInfo Castle(int id) => CastleMgr.Instance.GetCastleInfo(1001, id);
    static double Coins => CurrencyMgr.Instance.GetCoinInfo(1000).curCoin.Number;
    /// <summary>
    /// Counts active root objects with this exact name, such as pooled soldier or enemy clones.
    /// </summary>
    static int Active(string name) => Engine.Roots.Count(r => r.activeSelf && r.name == name);

    [Fact]
    public void TrainButtonAddsPowerAndASoldierInTheFormation()
    {
        StartGame();
        Click(Unlock);
        CastleInfo castle = Castle(1);

        Assert.True(Click(Train));
        // While training runs, the train button is hidden.
        Engine.Run(0.1f);
        Assert.Null(GameObject.Find(Train));
        // One training cycle, plus time for the new soldier to walk to formation point p0.
        Engine.Run((float)castle.maxTime + 1.5f);

        // Castle power is the per-soldier power times the soldier count.
        Assert.Equal(castle.Power.Number * castle.NumberOfSoldier, castle.CastlePower.Number);
        Vector3 point = GameObject.Find("1001(Clone)/1/List/p0").transform.position;
        Assert.Single(Engine.Roots, r => r.activeSelf && r.GetComponent<SoldierMoveProxy>() != null
            && Vector3.Distance(r.transform.position, point) < 0.01f);
        Assert.NotNull(GameObject.Find(Train));
    }

    [Fact]
    public void ASoldierStillWalkingToItsPointCountsWhenTheCastleRecountsItsSoldiers()
    {
        StartGame();
        Click(Unlock);
        CastleInfo castle = Castle(1);
        Click(Train);
        Engine.Run((float)castle.maxTime + 0.3f);
        // What the carrier's Load does: the castle recounts its soldiers from the power left.
        castle.MinusCoin(new BigNumber(0));
        // After two more seconds, the soldier that was still walking must be the one active
        // soldier.
        Engine.Run(2);

        Assert.Equal(1, Active("soldier_1_rig(Clone)"));
    }

    [Fact]
    public void FifteenSoldiersOnTheCarriersTenPointsMeetElevenDefenders()
    {
        PlayerPrefs.SetInt("TutorialIndex", 8);
        for (int c = 1; c <= 4; c++) PlayerPrefs.SetInt("AreaCastle_1001_" + c, 1);
        // Castles 1 to 3 hold 1,000,000 power each, enough to fill the carrier with 15 soldiers.
        // The carrier's formation shows only 10 points.
        for (int c = 1; c <= 3; c++) PlayerPrefs.SetString("CastlePower_1001_" + c, "1000000");
        StartGame();
        Engine.Run(38);

        Assert.Equal(10, Active("soldier_1_rig(Clone)"));
        Assert.Equal(11, Active("enemy_1_rig(Clone)"));
    }

    [Fact]
    public void CarrierLoadsTheCastleFightsAndPaysTheDamageInCoins()
    {
        StartGame();
        Click(Unlock);
        Click(Train);
        Engine.Run(30);

        Assert.Equal(0, Castle(1).CastlePower.Number);
        double hp = Castle(2).CastleHP.Number;
        Assert.True(hp < 80);
        // The fresh 20 coins minus the 10 paid to unlock leave 10. Every point of HP taken from
        // castle 2's 80 is then paid as one coin.
        Assert.Equal(80 - hp, Coins - 10);
        // The only errors allowed are log lines that contain this combat message.
        Assert.All(errors, e => Assert.Contains("开始作战", e));
    }

    [Fact]
    public void UnlockPaysAndSavesAndAConqueredCastleCanBeUnlocked()
    {
        StartGame();
        Assert.True(Click(Unlock));
        Assert.Equal(10, Coins);
        Assert.Equal(1, PlayerPrefs.GetInt("AreaCastle_1001_1"));

        // Trains whenever the button is shown and waits 2 seconds each round, for at most 60
        // rounds, until castle 2 has been beaten to neutral.
        for (int i = 0; i < 60 && !Castle(2).IsNeutral; i++)
        {
            GameObject.Find(Train)?.GetComponent<Button>().Click();
            Engine.Run(2);
        }
        Assert.True(Castle(2).IsNeutral);
        double coins = Coins;
        Assert.True(Click(Unlock));
        // Unlocking castle 2 costs 80 coins.
        Assert.Equal(coins - 80, Coins);
        Assert.Equal(1, PlayerPrefs.GetInt("AreaCastle_1001_2"));
        Assert.Equal(new[] { 1, 2 }, CastleMgr.Instance.GetCastleList(1001));
    }

    [Fact]
    public void UnlockThatCannotBeAffordedPaysNothing()
    {
        StartGame();
        // Leaves 20 − 15 = 5 coins, below the 10 that the unlock costs.
        CurrencyMgr.Instance.MinusCoin(1000, new BigNumber(15));

        Button unlock = GameObject.Find(Unlock).GetComponent<Button>();
        Assert.False(unlock.Click());
        // Running the listeners directly, past Click's refusal, must still neither pay nor unlock.
        unlock.onClick.Invoke();

        Assert.Equal(5, Coins);
        Assert.False(Castle(1).IsUnlock());
    }
}
