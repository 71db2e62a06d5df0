/// <summary>
/// A manager's skill cycle.
/// </summary>
public enum ManagerState
{
    Idle,
    Use,
    CoolDown
}
