using UnityEngine;

/// <summary>
/// The player's settings, saved with LocalSave; vibration and sound are on until switched off.
/// </summary>
public class SettingsMgr : Singleton<SettingsMgr>
{
    const string VIBRATE_KEY = "OpenVibrate";
    const string MUSIC_KEY = "OpenMusic";

    public bool OpenVibrate
    {
        get { return LocalSave.GetBool(VIBRATE_KEY, true); }
        set { LocalSave.SetBool(VIBRATE_KEY, value); }
    }

    public bool OpenMusic
    {
        get { return LocalSave.GetBool(MUSIC_KEY, true); }
        set { LocalSave.SetBool(MUSIC_KEY, value); }
    }

    /// <summary>
    /// A short vibration, where the device has one and vibration is on.
    /// </summary>
    public void Vibrate(VibrateType type)
    {
        if (OpenVibrate)
            Handheld.Vibrate();
    }
}
