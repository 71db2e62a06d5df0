/// <summary>
/// Kinds of shop gift, declared without explicit numbers, so counted from 0.
/// </summary>
public enum ShopGiftType
{
    Boost,
    SuperCash,
    Random
}
