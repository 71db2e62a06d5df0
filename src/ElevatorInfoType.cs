/// <summary>
/// One row of the carrier upgrade window each, in row order.
/// </summary>
public enum ElevatorInfoType
{
    Total,
    Capacity,
    LoadingSpeed,
    WalkSpeed
}
