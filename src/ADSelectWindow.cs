/*
 * A generic base for reward windows, where the player either watches a rewarded ad or collects
 * directly. Instance gets the window of type T from WindowMgr by the type's name and caches it.
 * InitCtrl finds the child controls by path, InitMsg hooks up both buttons and the CheckAD
 * message, and ClearMsg removes those same handlers. RefreshBtn greys out and disables the ad
 * button unless AdManager reports a rewarded ad ready. While the button is disabled, Update
 * re-checks about once a second.
 */
using UnityEngine;
using UnityEngine.UI;

//广告随机界面
public class ADSelectWindow<T> : BaseWindow where T : BaseWindow
{
    static T instance_ = null;
    public static T Instance
    {
        get
        {
            // If WindowMgr does not exist yet, this returns null and caches nothing, so a later
            // access tries again.
            if (Singleton<WindowMgr>.Instance == null)
                return null;

            if (instance_ == null)
            {
                // The window is found by T's class name. If the lookup or the cast gives null,
                // nothing is cached and the next access retries.
                instance_ = Singleton<WindowMgr>.Instance.GetWindow(typeof(T).Name) as T;
            }
            return instance_;
        }
    }

    private Text txtTitle;
    //通用数值
    [HideInInspector]
    public Text txtCount;
    private Text txtDesc;
    public Text txtBtnAD;
    //领取按钮文本
    private Text txtBtnCollect;
    private Image imgIcon;
    private Button btnAD;
    private Button btnCollect;

    protected override void InitCtrl()
    {
        txtTitle = Util.GetChildControl<Text>(gameObject, "imgBG/txtTitle");
        txtCount = Util.GetChildControl<Text>(gameObject, "imgBG/txtCount");
        txtDesc = Util.GetChildControl<Text>(gameObject, "imgBG/txtDesc");
        txtBtnAD = Util.GetChildControl<Text>(gameObject, "imgBG/buttons/btnAD/Text");
        txtBtnCollect = Util.GetChildControl<Text>(gameObject, "imgBG/buttons/btnCollect");
        imgIcon = Util.GetChildControl<Image>(gameObject, "imgBG/imgIcon");
        btnAD = Util.GetChildControl<Button>(gameObject, "imgBG/buttons/btnAD");
        btnCollect = Util.GetChildControl<Button>(gameObject, "imgBG/buttons/btnCollect");
    }


    protected override void OnPreOpen()
    {
        RefreshBtn();
    }

    protected override void OnOpen()
    {

    }

    protected override void InitMsg()
    {
        btnAD.onClick.AddListener(OnADClick);
        btnCollect.onClick.AddListener(OnCollectClick);
        // Any code that sends CheckAD makes every open window of this kind re-check ad readiness.
        Send.RegisterMsg(SendType.CheckAD, CheckAD);
    }

    protected override void ClearMsg()
    {
        btnAD.onClick.RemoveListener(OnADClick);
        btnCollect.onClick.RemoveListener(OnCollectClick);
        Send.UnregisterMsg(SendType.CheckAD, CheckAD);

    }

    private void CheckAD(object[] objs)
    {
        RefreshBtn();
    }
    protected virtual void OnADClick()
    {

    }

    protected virtual void OnCollectClick()
    {

    }
    /// <summary>
    /// curTime adds up frame time and goes back to 0 at each poll, so with refreshTime at 1 the
    /// check runs about once per second.
    /// </summary>
    float curTime = 0;
    float refreshTime = 1;
    private void Update()
    {
        // Polling runs only while the ad button is disabled. Once it is enabled, it stays enabled
        // until RefreshBtn is called again through OnPreOpen or CheckAD.
        if(!btnAD.enabled)
        {
            curTime += Time.deltaTime;
            if(curTime >= refreshTime)
            {
                curTime = 0;
                RefreshBtn();
            }

        }
    }

    public virtual void RefreshBtn()
    {
        bool isReady = Singleton<AdManager>.Instance.IsRewardADReady(true);
        btnAD.GetComponent<Image>().color = isReady ? Color.white : Color.gray;
        // Turning off the Button component stops clicks, and the gray tint shows that state.
        btnAD.enabled = isReady;
    }
}
