/*
 * Starts the game and checks the opening balances, both as the main window's top bar shows them
 * and as the currency manager holds them, with the battle running and nothing logged.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void SceneOneOpensMainWindowWithStartingBalancesAndRunsClean()
    {
        StartGame(5);

        Transform main = GameObject.Find("Win_MainWindow").transform;
        Assert.Equal("20", main.Find("Top/Cash/Text").GetComponent<Text>().text);
        Assert.Equal("0", main.Find("Top/SuperCash/Text").GetComponent<Text>().text);
        Assert.Equal(20, CurrencyMgr.Instance.GetCoinInfo(1000).curCoin.Number);
        Assert.Equal(0, CurrencyMgr.Instance.SuperCash.Number);
        Assert.True(BattleCtrl.Instance.battleStart);
        Assert.Empty(errors);
    }
}
