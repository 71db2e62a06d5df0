/// <summary>
/// Saved in window prefabs, so Normal stays 0.
/// </summary>
public enum WindowType
{
    Normal = 0
}
