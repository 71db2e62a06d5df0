/// <summary>
/// Four castle soldier states, numbered 0 to 3 in declaration order.
/// </summary>
public enum CastleSoldierState
{
    Idle,
    Walk,
    WaitEnter,
    Enter
}
