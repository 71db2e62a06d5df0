/// <summary>
/// Income boost kinds, in ascending order of multiple (BoostMgr keeps one timer each in this order).
/// The names are RefBoost's BoostType cells and part of the timer save keys.
/// </summary>
public enum BoostType
{
    Boost_x2,
    Boost_x4,
    Boost_x5,
    Boost_x10,
    Boost_x20,
    Boost_x50,
    Boost_x100,
    Boost_x500,
    Boost_x1000,
}
