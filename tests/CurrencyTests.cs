/*
 * Checks that spending coins refuses an amount above the balance, allows the whole balance, and
 * saves the result.
 */
using Xunit;

public class CurrencyTests : GameTest
{
    [Fact]
    public void CoinsCannotBeOverspentButCanAllBeSpent()
    {
        RefBase.LoadAll();
        CurrencyMgr.Instance.Init();
        BigNumber coins = CurrencyMgr.Instance.GetCoinInfo(1000).curCoin;

        Assert.False(CurrencyMgr.Instance.MinusCoin(1000, new BigNumber(21)));
        Assert.Equal(20, coins.Number);
        Assert.True(CurrencyMgr.Instance.MinusCoin(1000, new BigNumber(20)));
        Assert.Equal(0, coins.Number);
        // The balance is saved under CoinKey_1000, so a keyed BigNumber reads 0 and not its
        // default of 20.
        Assert.Equal(0, new BigNumber("CoinKey_1000", 20).Number);
    }
}
