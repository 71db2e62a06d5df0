/*
 * Drives the shop and boost windows through their UI buttons and checks the currency, backpack and
 * boost state that results. Most tests open the shop from the top bar with a chosen super cash
 * balance, click a buy button and then call Confirm, which waits out the tip's tween before its
 * confirm click and so must follow the buy click. Assertions read the singleton managers directly,
 * and a refused click fails at once because Click asserts the button's result.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
    /// <summary>
    /// GameObject.Find returns null for missing or inactive objects, so a wrong path throws here
    /// rather than failing the assert.
    /// </summary>
    static void Click(string path) => Assert.True(GameObject.Find(path).GetComponent<Button>().Click());

    /// <summary>Starts the game with that much super cash and the shop open from the top bar's +.</summary>
    void OpenShop(double superCash)
    {
        StartGame();
        CurrencyMgr.Instance.AddSuperCash(new BigNumber(superCash));
        Click("Win_MainWindow/Top/Cash/Icon_+");
    }

    /// <summary>Confirms the open ShopTip or BoostTip once its opening tween is over.</summary>
    static void Confirm(string window)
    {
        Engine.Run(0.5f);
        Click(window + "/Tip/imgBG/btnClick");
    }

    [Fact]
    public void MysteryBoostPaysAndAddsABoostToTheBackpack()
    {
        OpenShop(200);
        Click("Win_ShopWindow/Boost/Mystery Boost/btnBuy");
        Confirm("Win_ShopWindow");

        // 200 minus the 50 left means the Mystery Boost costs 150.
        Assert.Equal(50, CurrencyMgr.Instance.SuperCash.Number);
        Assert.Equal(1, BoostMgr.Instance.GetBackpackList()[0].BoostBackpack);
        Assert.NotNull(GameObject.Find("Win_RandomTipWindow"));
    }

    [Fact]
    public void UsingABoostRaisesTheMultipleForItsTime()
    {
        StartGame();
        BoostMgr.Instance.GetInfo(102).Add(false);
        WindowMgr.Instance.OpenWindow<BoostWindow>();
        Click("Win_BoostWindow/Panel/Backpack/panel/boost/item(Clone)");
        Confirm("Win_BoostWindow");
        GameObject shown = GameObject.Find("Win_MainWindow").transform.Find("Btn_Boost/txtTime").gameObject;
        while (!shown.activeSelf) Engine.Step(0.02f);
        // A second may tick between the start and the read, so both 30:00 and 29:59 pass.
        Assert.Matches("^0:(30:00|29:59)$", shown.GetComponent<Text>().text);

        BoostTime x4 = BoostMgr.Instance.timeList.Find(t => t.type == BoostType.Boost_x4);
        Assert.Equal(4, BoostMgr.Instance.totalMul);
        Assert.InRange(x4.TotalTime - TimeMgr.GetTimeStamp(true), 1799, 1800);
        // Moving the end time to now expires the boost, and the next 1.1 s of updates must drop
        // the multiple back to 1.
        x4.TotalTime = TimeMgr.GetTimeStamp(true);
        Engine.Run(1.1f);
        Assert.Equal(1, BoostMgr.Instance.totalMul);
    }

    [Fact]
    public void BoughtCashItemPaysItsHoursOfIncome()
    {
        // One cash item 1001 is already in the backpack; the purchase adds a second, which is why
        // the payout below is twice the income.
        PlayerPrefs.SetInt("CashBackpack_1001", 1);
        OpenShop(100);
        Click("SceneCanvas(Clone)/Castle/CastleUI(Clone)/Unlock/Button/btn_1");
        Click("Win_ShopWindow/Cash/panel/Cash(Clone)/btnBuy");
        Confirm("Win_ShopWindow");
        Assert.Equal(40, CurrencyMgr.Instance.SuperCash.Number);
        WindowMgr.Instance.OpenWindow<BoostWindow>();
        Click("Win_BoostWindow/Panel/Backpack/panel/cash/item(Clone)");
        Engine.Run(0.5f);
        // Raises the use count from 1 to 2 so both items are spent.
        Click("Win_BoostWindow/Tip/imgBG/Count/btnAdd");

        BigNumber coins = CurrencyMgr.Instance.GetCoinInfo(1000).curCoin;
        // Each item pays 43200 s, which is 12 hours, of base income.
        double before = coins.Number, income = CashItemMgr.Instance.GetBaseIncome().Number * 43200;
        Click("Win_BoostWindow/Tip/imgBG/btnClick");
        Assert.True(income > 1000);
        Assert.Equal(before + 2 * income, coins.Number, 3);
        Assert.Equal(0, CashItemMgr.Instance.GetCashInfo(1001).CashBackpack);
    }

    [Fact]
    public void LimitedBoostSellsOutUntilTheDayChanges()
    {
        OpenShop(2000);
        ShopLimitTimeBoost slot = BoostShopMgr.Instance.limitBoostList[0];
        // Held now because GameObject.Find cannot find the button once it is hidden.
        GameObject buy = GameObject.Find("Win_ShopWindow/Boost/LimitBoost/Boost(Clone)/btnBuy");
        Click("Win_ShopWindow/Boost/LimitBoost/Boost(Clone)/btnBuy");
        Confirm("Win_ShopWindow");

        Assert.Equal(2000 - slot.Cost, CurrencyMgr.Instance.SuperCash.Number);
        Assert.Equal(1, BoostMgr.Instance.GetInfo(slot.BoostIndex).BoostBackpack);
        Assert.True(slot.SellOut);
        Assert.False(buy.activeSelf);

        WindowMgr.Instance.CloseWindow<ShopWindow>();
        // Yesterday's date as the last refresh makes the reopened shop restock the limited slot.
        BoostShopMgr.Instance.LastRefreshBoostTime = DateTime.Now.Date.AddDays(-1).ToString();
        WindowMgr.Instance.OpenWindow<ShopWindow>();
        Engine.Run(1.1f);
        Assert.False(slot.SellOut);
        Assert.True(buy.activeSelf);
        TimeSpan left = TimeSpan.Parse(GameObject.Find("Win_ShopWindow/Boost/LimitTime/txtTime").GetComponent<Text>().text);
        // The countdown must match the time left to midnight within 2 s either way.
        Assert.InRange((DateTime.Today.AddDays(1) - DateTime.Now - left).TotalSeconds, -2, 2);
    }

    [Fact]
    public void PurchaseWithoutEnoughSuperCashIsRefused()
    {
        OpenShop(700);
        Click("Win_ShopWindow/Boost/Super Mystery Boost/btnBuy");
        Engine.Run(0.5f);

        Assert.Equal(700, CurrencyMgr.Instance.SuperCash.Number);
        Assert.Empty(BoostMgr.Instance.GetBackpackList());
        // No Tip child means the confirm dialog never opened.
        Assert.Null(GameObject.Find("Win_ShopWindow/Tip"));
        Assert.Equal("Not Enough Super Cash", GameObject.Find("Win_MiniTipWindow/imgBG/txtTitle").GetComponent<Text>().text);
    }
}
