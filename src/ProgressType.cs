/// <summary>
/// Two progress kinds: Normal is 0 and Point is 1.
/// </summary>
public enum ProgressType
{
    Normal,
    Point
}
