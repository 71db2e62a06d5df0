using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tutorial pointing hand. It is visible while the current tutorial step is in typeList and can
/// be shown, checked again on every RefreshTutorial; shown with no typeList, it stays for the
/// current step.
/// </summary>
public class FingerProxy : MonoBehaviour
{
    public List<TutorialType> typeList;

    bool listening = false;

    public void Show()
    {
        if (typeList == null || typeList.Count == 0)
            typeList = new List<TutorialType>() { Singleton<TutorialMgr>.Instance.GetCurType() };
        if (!listening)
        {
            listening = true;
            Send.RegisterMsg(SendType.RefreshTutorial, Refresh);
        }
        Refresh();
    }

    void Refresh(params object[] objs)
    {
        TutorialType cur = Singleton<TutorialMgr>.Instance.GetCurType();
        gameObject.SetActive(typeList.Contains(cur) && Singleton<TutorialMgr>.Instance.CanShow(cur));
    }

    void OnDestroy()
    {
        Send.UnregisterMsg(SendType.RefreshTutorial, Refresh);
    }
}
