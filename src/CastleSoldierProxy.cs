/*
 * Wraps one pooled soldier object on a castle path. The constructor resets and activates it, and
 * SetData binds it to a castle ID and a path. Move switches the Walk animation when the state
 * changes and places the soldier by path progress. Reclaim returns the object to the pool.
 */
using UnityEngine;
using DG.Tweening;
using PathCreation;

public class CastleSoldierProxy {
    int castleID;
    public GameObject go;
    Animator m_anim;

    PathCreator path;

    CastleSoldierState state = CastleSoldierState.Idle;
    public CastleSoldierProxy(GameObject _go) {
        go = _go;
        m_anim = Util.GetChildControl<Animator>(go, "model");
        m_anim.Rebind();
        go.SetActive(true);
    }

    public void SetData(int _castleID, PathCreator _path) {
        castleID = _castleID;
        path = _path;
    }

    public void Move(int index, CastleSoldierState _state, float _progress)
    {
        // The animator is rebound only on a state change, so repeated calls in the same state do
        // not restart the walk cycle.
        if (state != _state) {
            state = _state;
            m_anim.Rebind();
            switch (state) {
                case CastleSoldierState.Idle:
                case CastleSoldierState.WaitEnter:
                    m_anim.SetBool("Walk", false);
                    break;
                case CastleSoldierState.Walk:
                case CastleSoldierState.Enter:
                    m_anim.SetBool("Walk", true);
                    break;
            }
        }
        SetPos(_progress);
    }

    void SetPos(float progress) {
        // Until SetData supplies a path, Move changes the animation only.
        if (path == null) return;
        // EndOfPathInstruction.Stop clamps progress past either end to that endpoint, for both
        // position and rotation.
        go.transform.position = path.path.GetPoint(progress, EndOfPathInstruction.Stop);
        go.transform.eulerAngles = path.path.GetRotation(progress, EndOfPathInstruction.Stop).eulerAngles;
    }

    public void Reclaim()
    {
        ObjectPool.Instance.Reclaim(go);
    }
}
