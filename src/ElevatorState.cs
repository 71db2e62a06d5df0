/// <summary>
/// The carrier's trip, in order.
/// </summary>
public enum ElevatorState
{
    Idle,
    Forward,
    Loading,
    Battle,
    Unload,
    Back
}
