/*
 * Lets the player pick how many of an item to use, from 1 up to a maximum, and passes that count
 * to a callback. OpenTip fills the popup and scales the background in, the confirm button closes
 * it and runs the callback, and the close and background buttons only close it. The shared tweener
 * field marks a running open or close animation, and confirm or close clicks are ignored until it
 * finishes. Listeners are attached in Awake and removed in OnDestroy, so InitCtrl must have found
 * the controls before Awake runs.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BoostTip : SingletonMonoBehavior<BoostTip>
{
    private Text txtTime;
    private Text txtCount;
    private Text txtMultiple;
    private Image imgBG;
    private Image imgIcon;
    private Button btnClose;
    private Button btnClick;
    private Button btnEmpty;
    private Button btnAdd;
    private Button btnMin;

    /// <summary>
    /// Selected count, kept between 1 and maxCount by the add and minus buttons and reset to 1 by
    /// each OpenTip.
    /// </summary>
    private int curCount = 1;
    private int maxCount = 1;

    /// <summary>
    /// Non-null while an open or close scale tween runs; each tween's OnComplete clears it.
    /// </summary>
    private Tweener tweener;
    /// <summary>
    /// Set by OpenTip and cleared after one call in OnClick, so the callback runs at most once per
    /// opening.
    /// </summary>
    private Action<int> clickAction;


    protected override void Awake()
    {
        InitMsg();
    }


    private void OnDestroy()
    {
        ClearMsg();
    }


    private void OnEnable()
    {
        Tutorial();
    }


    public void InitCtrl()
    {
        txtTime = Util.GetChildControl<Text>(gameObject, "imgBG/imgIcon/imgTime/txtTime");
        txtCount = Util.GetChildControl<Text>(gameObject, "imgBG/Count/txtCount");
        txtMultiple = Util.GetChildControl<Text>(gameObject, "imgBG/imgIcon/txtMultiple");
        imgBG = Util.GetChildControl<Image>(gameObject, "imgBG");
        imgIcon = Util.GetChildControl<Image>(gameObject, "imgBG/imgIcon");
        btnClose = Util.GetChildControl<Button>(gameObject, "imgBG/btnClose");
        btnClick = Util.GetChildControl<Button>(gameObject, "imgBG/btnClick");
        btnEmpty = Util.GetChildControl<Button>(gameObject, "Empty");
        btnAdd = Util.GetChildControl<Button>(gameObject, "imgBG/Count/btnAdd");
        btnMin = Util.GetChildControl<Button>(gameObject, "imgBG/Count/btnMin");
    }


    private void InitMsg()
    {
        btnClose.onClick.AddListener(OnCloseClick);
        btnClick.onClick.AddListener(OnClick);
        btnEmpty.onClick.AddListener(OnCloseClick);
        btnAdd.onClick.AddListener(OnAddClick);
        btnMin.onClick.AddListener(OnMinClick);
    }


    private void ClearMsg()
    {
        btnClose.onClick.RemoveListener(OnCloseClick);
        btnClick.onClick.RemoveListener(OnClick);
        btnEmpty.onClick.RemoveListener(OnCloseClick);
        btnAdd.onClick.RemoveListener(OnAddClick);
        btnMin.onClick.RemoveListener(OnMinClick);
    }


    private void OnCloseClick()
    {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        CloseTip();
    }


    private void OnClick()
    {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        // A click during the opening tween is dropped, so the callback cannot run before the popup
        // has finished scaling in.
        if (tweener != null) {
            return;
        }

        if (clickAction != null) {
            CloseTip(); //先关闭弹窗，防止这时候执行功能时弹出新弹窗
            clickAction(curCount);
            clickAction = null;
        }
    }


    public void OpenTip(string strName,
        string strIcon,
        string strTime,
        int _maxCount,
        Action<int> doneCallBack,
        float multiple = 0)
    {
        curCount = 1;
        maxCount = _maxCount;
        RefreshCount();
        txtTime.text = strTime;
        // The time text's parent row is hidden for a null or empty strTime, such as the empty
        // string CashItemView passes.
        txtTime.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(strTime));
        txtMultiple.text = "x" + multiple;
        // The default multiple of 0 hides the label; 1.5 would show x1.5.
        txtMultiple.gameObject.SetActive(multiple != 0);
        ToolMgr.SetSprite(imgIcon, strIcon, "UI");
        clickAction = doneCallBack;
        imgBG.transform.localScale = Vector3.zero;
        // Under DOTween's default, Kill does not fire OnComplete, so a killed close tween no
        // longer deactivates the object and tweener is simply replaced.
        if (tweener != null) tweener.Kill();

        tweener = imgBG.transform.DOScale(Vector3.one, 0.25f)
            .SetEase(Ease.OutBack)
            .OnComplete(() => {
                tweener = null;
            });
        gameObject.SetActive(true);
    }


    private void CloseTip()
    {
        // A close during either tween is dropped; the object is deactivated only when the close
        // tween completes.
        if (tweener != null) {
            return;
        }

        imgBG.transform.localScale = Vector3.one;
        tweener = imgBG.transform.DOScale(Vector3.zero, 0.25f)
            .SetEase(Ease.OutBack)
            .OnComplete(() => {
                tweener = null;
                gameObject.SetActive(false);
            });
    }


    private void OnAddClick()
    {
        if (curCount < maxCount) {
            curCount++;
            RefreshCount();
        }
    }


    private void OnMinClick()
    {
        if (curCount > 1) {
            curCount--;
            RefreshCount();
        }
    }


    private void RefreshCount()
    {
        // With maxCount 3 and curCount 3, add is disabled and locked, minus stays usable and the
        // text reads 3/3; at curCount 1 minus is locked instead.
        btnAdd.enabled = curCount < maxCount;
        Util.GetChildControl<Image>(btnAdd.gameObject, "imgLock").gameObject.SetActive(curCount == maxCount);
        btnMin.enabled = curCount > 1;
        Util.GetChildControl<Image>(btnMin.gameObject, "imgLock").gameObject.SetActive(curCount == 1);
        txtCount.text = curCount + "/" + maxCount;
    }


    private void Tutorial()
    {
    }
}
