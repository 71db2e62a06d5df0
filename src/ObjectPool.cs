using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of objects made from prefabs in Resources, keyed by the prefab path. GetObj reuses only
/// objects given back with Reclaim; GetObjAuto reuses any of its own objects that has been hidden.
/// Both return the object active.
/// </summary>
public class ObjectPool : SingletonMonoBehavior<ObjectPool>
{
    Dictionary<string, List<GameObject>> freeDic = new Dictionary<string, List<GameObject>>();
    Dictionary<string, List<GameObject>> autoDic = new Dictionary<string, List<GameObject>>();
    Dictionary<GameObject, string> pathDic = new Dictionary<GameObject, string>();

    public GameObject GetObj(string path)
    {
        List<GameObject> list = GetList(freeDic, path);
        // Objects destroyed with their parent while in the pool are dropped.
        list.RemoveAll(o => o == null);
        GameObject go;
        if (list.Count > 0)
        {
            go = list[0];
            list.RemoveAt(0);
        }
        else
        {
            go = Create(path);
        }
        go.SetActive(true);
        return go;
    }

    public GameObject GetObjAuto(string path)
    {
        List<GameObject> list = GetList(autoDic, path);
        GameObject go = list.Find(o => o != null && !o.activeSelf);
        if (go == null)
        {
            go = Create(path);
            list.Add(go);
        }
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// Hides the object and keeps it for the next GetObj of its path.
    /// </summary>
    public void Reclaim(GameObject go)
    {
        go.SetActive(false);
        string path;
        if (pathDic.TryGetValue(go, out path) && !GetList(autoDic, path).Contains(go))
        {
            List<GameObject> list = GetList(freeDic, path);
            if (!list.Contains(go))
                list.Add(go);
        }
    }

    /// <summary>
    /// Reclaims the object after delay seconds.
    /// </summary>
    public void AddDelay(GameObject go, float delay)
    {
        StartCoroutine(DelayReclaim(go, delay));
    }

    IEnumerator DelayReclaim(GameObject go, float delay)
    {
        yield return new WaitForSeconds(delay);
        Reclaim(go);
    }

    /// <summary>
    /// The soldier materials "ours", "enemy", "dead_our" and "dead_enemy", from Resources/Material.
    /// </summary>
    public Material GetMaterial(string name)
    {
        return Resources.Load<Material>("Material/" + name);
    }

    GameObject Create(string path)
    {
        GameObject go = Instantiate(Resources.Load<GameObject>(path));
        pathDic[go] = path;
        return go;
    }

    static List<GameObject> GetList(Dictionary<string, List<GameObject>> dic, string path)
    {
        List<GameObject> list;
        if (!dic.TryGetValue(path, out list))
        {
            list = new List<GameObject>();
            dic[path] = list;
        }
        return list;
    }
}
