using UnityEngine;

/// <summary>
/// Loads prefabs from Resources for the caller to instantiate.
/// </summary>
public class LocalAssetMgr : Singleton<LocalAssetMgr>
{
    public GameObject Load_Prefab(string path)
    {
        return Resources.Load<GameObject>(path);
    }
}
