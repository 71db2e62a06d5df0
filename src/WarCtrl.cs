/*
 * InitCtrl and OnDestroy call message hooks whose bodies are empty, so nothing is registered.
 */
using UnityEngine;

public class WarCtrl : SingletonMonoBehavior<WarCtrl>
{
    public void InitCtrl()
    {
        InitMsg();
    }

    private void OnDestroy()
    {
        ClearMsg();
    }

    private void InitMsg()
    {

    }

    private void ClearMsg()
    {

    }
}
