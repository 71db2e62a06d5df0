/// <summary>
/// The settings, one entry each in SettingWindow in this order; the name is the entry's title.
/// </summary>
public enum SettingType
{
    Vibrate,
    Sound
}
