/*
 * Loads every data table and checks key rows, key ranges and cross-table links, then checks that
 * the first area and castle fit within the starting coins. Each test calls RefBase.LoadAll first
 * and then reads the static maps and GetRef lookups directly.
 */
using System.Linq;
using Xunit;

public class TableTests : GameTest
{
    [Fact]
    public void EveryTableLoadsWithItsKeyRows()
    {
        RefBase.LoadAll();

        Assert.Equal("World1", RefWorld.GetRef(1000).WorldName);
        Assert.All(new[] { 1001, 1002, 1003 }, a => Assert.Equal(1000, RefArea.GetRef(a).WorldID));
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, RefCastle.dic.Keys.OrderBy(k => k));
        Assert.All(RefCastle.dic.Keys, c => Assert.NotEmpty(RefCastle.bigUpdateDic[c]));
        Assert.Equal(1, RefCastle.GetRefWithID(2, 1).Level);
        Assert.True(RefElevator.GetRef(2).LoadingSpeedNum > 0);
        Assert.NotEmpty(RefElevator.bigUpdateList);
        Assert.All(RefManager.postDic.Values, list => Assert.Contains(list, m => m.CanPurchase == 1));
        Assert.Equal(3, RefManager.postDic.Count);
        // Every manager name must have a translation that differs from its key, so an untranslated
        // name fails.
        Assert.All(RefManager.cacheMap.Values, m => Assert.NotEqual(m.Name, RefLanguageName.GetValue(m.Name)));
        // Exactly 231 cost rows, keyed 0 through 230 with no gaps.
        Assert.Equal(Enumerable.Range(0, 231), RefManagerCost.cacheMap.Keys.OrderBy(k => k));
        Assert.NotNull(RefManagerCost.GetRef(230));

        // Respawn rows count from 0, so with 3 rows the top prestige is 2.
        int maxPrestige = RefRespawn.dic.Count - 1;
        Assert.True(maxPrestige >= 1);
        Assert.All(RefArea.cacheMap.Keys, a => Assert.NotNull(RefRespawn.GetRef(maxPrestige, a)));
        // One step past the top prestige returns null instead of a row.
        Assert.Null(RefRespawn.GetRef(maxPrestige + 1, 1001));
        Assert.NotNull(RefSuperCash.GetRef(maxPrestige));

        Assert.NotNull(RefBoost.GetRef(100));
        Assert.NotNull(RefBoost.GetRef(102));
        Assert.All(RefShopBoost.cacheMap.Values, s => Assert.NotNull(RefBoost.GetRef(s.BoostID)));
        // Limited shop entries must cover at least 4 different boosts.
        Assert.True(RefShopBoost.cacheMap.Values.Where(s => s.ShopBoostType == ShopBoostType.Limit).Select(s => s.BoostID).Distinct().Count() >= 4);
        Assert.Contains(RefShopBoost.cacheMap.Values, s => s.ShopBoostType == ShopBoostType.SuperBoost && s.Param == 0.5f);
        Assert.All(RefCashItem.cacheMap.Values, c => Assert.NotEqual(c.Desc, RefLanguage.GetValue(c.Desc)));
        Assert.Equal(new[] { 1001, 1002, 1003 }, RefCashItem.cacheMap.Keys.OrderBy(k => k));
        Assert.Equal(new[] { 1, 2, 3 }, RefExpedition.cacheMap.Keys.OrderBy(k => k));
        Assert.Equal(new[] { 1, 2, 3 }, RefExpeditionReward.cacheMap.Values.Select(r => r.Weight).Distinct().OrderBy(w => w));
        Assert.Equal(0, RefOfflineChest.cacheMap.Keys.First());
        Assert.True(RefBuildTime.GetRef(3).LockTime > 0);
        Assert.Equal(Enumerable.Range(1, 7), RefSign.cacheMap.Keys.OrderBy(k => k));
        Assert.Equal("Free Upgrade", RefLanguage.GetValue("免费升级"));
        // A key with no entry comes back unchanged.
        Assert.Equal("no such key", RefLanguage.GetValue("no such key"));
    }

    [Fact]
    public void CastleOneIsAffordableAfterTheFirstAreaUnlock()
    {
        RefBase.LoadAll();
        // Adds the first area's unlock cost to castle 1's cost scaled by twice the area's
        // Difficulty; the sum must not exceed the 20 starting coins.
        RefRespawn area = RefRespawn.GetRef(0, 1001);
        RefCastle castle = RefCastle.GetRefWithID(1, 1);
        BigNumber spend = new BigNumber(), castleCost = new BigNumber();
        spend.SetNumber(area.CostNum, area.CostUnits);
        castleCost.SetNumber(castle.CostNum, castle.CostUnits);
        spend.Add(castleCost * (RefArea.GetRef(1001).Difficulty * 2));

        Assert.True(spend <= 20);
    }
}
