/// <summary>
/// The level steps of an upgrade window, in the order of its buttons.
/// </summary>
public enum LevelBtnType
{
    x1,
    x10,
    x50,
    Max
}
