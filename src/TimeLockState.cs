/// <summary>
/// Lock states, counted from 0 in the declared order, with Unlock first.
/// </summary>
public enum TimeLockState
{
    Unlock,
    Idle,
    CountTime,
    Complete
}
