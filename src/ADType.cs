/// <summary>
/// Analytics tag of an ad offer. BigUpgradeWindow also passes BigUpgrade as the ad show type,
/// where 5 is a rewarded video.
/// </summary>
public enum ADType
{
    ADBoost,
    Offline,
    FlyReward,
    TipReward,
    ShopGift,
    BigUpgrade = 5,
    CollectAll,
    BoostAll,
    SaleManager,
    ReduceExpeditionTime
}
