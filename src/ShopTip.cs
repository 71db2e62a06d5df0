/*
 * Pop-up tip for a shop item: it scales in and shows a name, an icon, a price or a free label, and
 * an optional multiplier, then runs a callback when its button is pressed. OpenTip fills the
 * controls and starts a 0.25 s grow tween, and CloseTip runs the matching shrink and hides the
 * object when it finishes. The tweener field is non-null while either animation runs, and OnClick
 * and CloseTip ignore input during that time. InitCtrl has to run before OpenTip so that the
 * controls it writes to have been found.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ShopTip : SingletonMonoBehavior<ShopTip>
{
    Text txtName;
    Text txtCost;
    Text txtFree;
    Text txtMultiple;
    Image imgBG;
    Image imgIcon;
    Button btnClose;
    Button btnClick;
    Button btnEmpty;
    /// <summary>
    /// Current scale tween; it is cleared in its own OnComplete, so null means no animation is
    /// running.
    /// </summary>
    Tweener tweener;
    /// <summary>
    /// Callback passed to OpenTip; it runs at most once and is then cleared.
    /// </summary>
    Action clickAction;

    Transform finger;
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
        txtName = Util.GetChildControl<Text>(this.gameObject, "imgBG/txtName");
        txtCost = Util.GetChildControl<Text>(this.gameObject, "imgBG/txtCost");
        txtFree = Util.GetChildControl<Text>(this.gameObject, "imgBG/txtFree");
        txtMultiple = Util.GetChildControl<Text>(this.gameObject, "imgBG/imgIcon/txtMultiple");
        imgBG = Util.GetChildControl<Image>(this.gameObject, "imgBG");
        imgIcon = Util.GetChildControl<Image>(this.gameObject, "imgBG/imgIcon");
        btnClose = Util.GetChildControl<Button>(this.gameObject, "imgBG/btnClose");
        btnClick = Util.GetChildControl<Button>(this.gameObject, "imgBG/btnClick");
        btnEmpty = Util.GetChildControl<Button>(this.gameObject, "Empty");
        finger = Util.GetChildControl<Transform>(this.gameObject, "imgBG/btnClick/Finger");
    }

    void InitMsg()
    {
        btnClose.onClick.AddListener(OnCloseClick);
        btnClick.onClick.AddListener(OnClick);
        btnEmpty.onClick.AddListener(OnCloseClick);
    }

    void ClearMsg()
    {
        btnClose.onClick.RemoveListener(OnCloseClick);
        btnClick.onClick.RemoveListener(OnClick);
        btnEmpty.onClick.RemoveListener(OnCloseClick);
    }

    void OnCloseClick()
    {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        CloseTip();
    }

    void OnClick()
    {
        SingletonMonoBehavior<SoundMgr>.Instance.PlaySound("click");
        if (tweener != null)
            return;
        if (clickAction != null)
        {
            CloseTip();
            clickAction();
            clickAction = null;
        }
        Tutorial();
    }

    public void OpenTip(string strName, string strIcon, long cost, Action doneCallBack, float multiple = 0)
    {
        Util.SetText(txtName, strName);
        ToolMgr.SetSprite(imgIcon, strIcon);
        txtCost.text = cost.ToString();
        // A cost of zero or less shows the free label instead of a number.
        txtCost.gameObject.SetActive(cost > 0);
        txtFree.gameObject.SetActive(cost <= 0);
        // A multiple of 2 gives "x2"; the default of 0 hides the label.
        txtMultiple.text = "x" + multiple;
        txtMultiple.gameObject.SetActive(multiple != 0);
        clickAction = doneCallBack;
        imgBG.transform.localScale = Vector3.zero;
        // Killing the old tween skips its OnComplete, so a shrink that was under way cannot hide
        // the tip that is being reopened.
        if (tweener != null) tweener.Kill();
        tweener = imgBG.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.Linear).OnComplete(() =>
        {
            tweener = null;
        });
        this.gameObject.SetActive(true);
    }

    void CloseTip()
    {
        if (tweener != null)
            return;
        imgBG.transform.localScale = Vector3.one;
        tweener = imgBG.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.Linear).OnComplete(() =>
          {
              tweener = null;
              // Hiding waits until the shrink ends so that the animation stays visible.
              this.gameObject.SetActive(false);
          });
    }

    private void Tutorial()
    {
    }
}
