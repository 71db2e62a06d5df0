/// <summary>
/// Where a manager works; the names are RefManager's Post cells and part of the manager save keys.
/// </summary>
public enum ManagerPost
{
    Transport,
    Elevator,
    Castle,
}
