/// <summary>
/// Shop boost bucket; Boost must stay 0, the plain Mystery Boost.
/// </summary>
public enum ShopBoostType
{
    Boost,
    SuperBoost,
    Limit,
}
