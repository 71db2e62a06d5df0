/// <summary>
/// One row of the castle upgrade window each, in row order.
/// </summary>
public enum CastleInfoType
{
    Total,
    SoldierCount,
    Power,
    Gain,
    WalkSpeed
}
