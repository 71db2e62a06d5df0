/// <summary>
/// Vibration kind passed to SettingsMgr.Vibrate; Little is its only value.
/// </summary>
public enum VibrateType
{
    Little
}
