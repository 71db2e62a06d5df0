/// <summary>
/// The visitor's cycle, in order.
/// </summary>
public enum VipRewardState
{
    Spawn,
    Walk,
    Idle,
    Leave
}
