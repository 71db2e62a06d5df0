/*
 * Controls one area button on the map. The constructor caches the button, its area ID and its
 * authored scale, then hides it. Show scales the button in or out with a linear 0.25-second
 * DOTween tween and ignores calls while a tween is running. The completion callbacks clear the
 * tween to allow the next call. Clicking the button switches the current area, replaces the map
 * window with the main window and broadcasts a main-window show message.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AreaButtonView
{
    public int areaID;
    //控件
    GameObject go;
    Button btnClick;
    AreaInfo info;
    //Tweener
    Tweener tweener;
    //变量
    Vector3 scaleBtn;

    public AreaButtonView(GameObject _go, AreaInfo _info)
    {
        go = _go;
        btnClick = go.GetComponent<Button>();
        btnClick.onClick.AddListener(OnClick);

        info = _info;
        areaID = info.refArea.AreaID;
        // The scale is captured before hiding so that later tweens can restore the authored size.
        scaleBtn = go.transform.localScale;
        go.SetActive(false);
    }

    public void Show(int _areaID)
    {
        //AreaID = 0时关闭
        if(_areaID == 0)
        {
            go.SetActive(false);
            return;
        }
        //如果已经关闭，并且和输入的areaID不相同，则不处理
        if (!go.activeSelf && areaID != _areaID)
            return;
        //动画正在播放，当前不处理
        if (tweener != null)
            return;
        //状态切换
        btnClick.enabled = areaID == _areaID;
        //显示
        if (go.activeSelf)
        {
            // Resetting to the cached scale first makes the shrink always start from full size.
            go.transform.localScale = scaleBtn;
            tweener = go.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.Linear).OnComplete(OnClose);
        }
        else
        {
            // The button is set to zero scale before it is activated, so it never appears for a
            // frame at full size.
            go.transform.localScale = Vector3.zero;
            go.SetActive(true);
            tweener = go.transform.DOScale(scaleBtn, 0.25f).SetEase(Ease.Linear).OnComplete(OnOpen);
        }
    }

    void OnClick()
    {
        SoundMgr.Instance.PlaySound("click");
        AreaMgr.Instance.ChangeArea(info.refArea.AreaID);
        WindowMgr.Instance.CloseWindow<MapWindow>();
        WindowMgr.Instance.OpenWindow<MainWindow>();
        Send.SendMsg(SendType.MainWindowShow, true);
    }

    void OnClose()
    {
        go.SetActive(false);
        // Clearing the tween lets the next Show call run.
        tweener = null;
    }

    void OnOpen()
    {
        tweener = null;
    }
}
