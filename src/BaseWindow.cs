using DG.Tweening;
using UnityEngine;

/// <summary>
/// Base of every window. WindowMgr runs InitCtrl once when it makes the window; each open runs
/// OnPreOpen, InitMsg and OnOpen, and each close ClearMsg and OnClose. The window is active exactly
/// while it is open.
/// </summary>
public class BaseWindow : MonoBehaviour
{
    /// <summary>
    /// The prefab's open and close options; a default one when the prefab has none.
    /// </summary>
    [HideInInspector]
    public WindowInfo windowInfo;

    protected virtual void InitCtrl()
    {
    }

    /// <summary>
    /// Runs before the window shows, so it appears already filled.
    /// </summary>
    protected virtual void OnPreOpen()
    {
    }

    protected virtual void InitMsg()
    {
    }

    /// <summary>
    /// Runs once the window is active.
    /// </summary>
    protected virtual void OnOpen()
    {
    }

    protected virtual void ClearMsg()
    {
    }

    /// <summary>
    /// Runs once the window is inactive, so a handler may open it again.
    /// </summary>
    protected virtual void OnClose()
    {
    }

    public void Init()
    {
        windowInfo = Util.AddMissingComponent<WindowInfo>(gameObject);
        InitCtrl();
    }

    /// <summary>
    /// Opening a window that is already open refreshes it without adding its listeners twice.
    /// </summary>
    public void Open()
    {
        bool isOpen = gameObject.activeSelf;
        OnPreOpen();
        if (!isOpen)
        {
            InitMsg();
            transform.localPosition = windowInfo.openPos;
            gameObject.SetActive(true);
            if (windowInfo.animType == OpenAnimType.Scale)
            {
                transform.localScale = Vector3.zero;
                transform.DOScale(Vector3.one, windowInfo.animTime).SetEase(Ease.OutBack);
            }
        }
        OnOpen();
    }

    /// <summary>
    /// Closing a closed window does nothing.
    /// </summary>
    public void Close()
    {
        if (!gameObject.activeSelf)
            return;
        ClearMsg();
        gameObject.SetActive(false);
        transform.localPosition = windowInfo.defaultPos;
        OnClose();
    }
}
