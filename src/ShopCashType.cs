/// <summary>
/// Cash items of the shop, one view each in this order.
/// </summary>
public enum ShopCashType
{
    Hour_12,
    Day_1,
    Day_3
}
