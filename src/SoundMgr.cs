using UnityEngine;

/// <summary>
/// Plays the short UI sounds ("click", "up") from Resources/Sound while sound is switched on.
/// </summary>
public class SoundMgr : SingletonMonoBehavior<SoundMgr>
{
    public void PlaySound(string name)
    {
        if (Singleton<SettingsMgr>.Instance.OpenMusic)
            Util.AddMissingComponent<AudioSource>(gameObject).PlayOneShot(Resources.Load<AudioClip>("Sound/" + name));
    }
}
