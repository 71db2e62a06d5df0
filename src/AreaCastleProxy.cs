/*
 * Wraps one area's scene object, collecting the "fortress" children under its "Castle" child and
 * every PathCreator under its "path" child, and serves them by castle ID.
 */
using UnityEngine;
using System.Collections.Generic;
using PathCreation;

public class AreaCastleProxy
{
    public GameObject go;
    List<Transform> castleList = new List<Transform>();
    List<PathCreator> pathList = new List<PathCreator>();

    public AreaCastleProxy(GameObject _go)
    {
        go = _go;
        Transform trCastles = Util.GetChildControl<Transform>(go, "Castle");
        foreach (Transform trCastle in trCastles)
        {
            // Only children whose name contains "fortress" are kept, so list order follows their
            // sibling order under "Castle".
            if (trCastle.name.Contains("fortress"))
            {
                castleList.Add(trCastle);
            }
        }

        PathCreator[] pathCreators = Util.GetChildControl<Transform>(go, "path").GetComponentsInChildren<PathCreator>();
        foreach (PathCreator path in pathCreators)
        {
            pathList.Add(path);
        }
    }

    public Transform GetCastle(int castleID)
    {
        if (castleID > castleList.Count)
            return null;

        // Castle IDs start at 1, so castle ID 3 reads index 2.
        return castleList[castleID - 1];
    }

    public PathCreator GetPath(int castleID)
    {
        if (castleID > castleList.Count)
            return null;

        return pathList[castleID - 1];
    }
}
