/*
 * Connects the game to an Android ad and exit layer through one persistent singleton. The symbol
 * string picks a channel, and Start uses it on Android to set up that channel's ads on the current
 * activity; some channels also get repeating banner and full-screen showings. AdShowRequest_Unity
 * turns a numeric type into a native show call. Update turns the back key into either a
 * channel-handled quit or a press-twice-to-quit prompt. The onAd callbacks read the VideoSta tag
 * that callers set before a reward ad, and use it to choose which window or currency gets the
 * reward or which failure toast to show.
 */
using System;
using UnityEngine;

public class SDKManager : MonoBehaviour
{
    /// <summary>
    /// Single live copy; set by the first Awake and read by GetInstance.
    /// </summary>
    private static SDKManager instance;
    /// <summary>
    /// Seconds during which a second back press quits. With zero, the timer branch in Update never
    /// runs, so the flag set by a first press is never cleared.
    /// </summary>
    public float backButtonCooldown;
    /// <summary>
    /// Counts up from zero after a first back press and stops once it reaches backButtonCooldown.
    /// </summary>
    private float backButtonTimer;
    /// <summary>
    /// True from a first back press until the cooldown runs out; a press while it is true calls
    /// Application.Quit.
    /// </summary>
    private bool backButtonPressed;

    //OPPO
    private string[] adnum_1 = new string[4];
    /// <summary>
    /// Both arrays hold four ad IDs and are filled only for the channel using the
    /// multiple-native-interstitial setup; otherwise their entries stay null.
    /// </summary>
    private string[] adnum_2 = new string[4];
    /// <summary>
    /// Tag naming which reward a pending ad is for; callers set it before requesting the ad, and
    /// onAdClick and onAdFailed match it and reset it to an empty string.
    /// </summary>
    public string VideoSta;
    /// <summary>
    /// Set by onAdClick for the unlock tag; nothing in this class clears it.
    /// </summary>
    public bool unlock = false;
    public bool shopfree = false;
    public ShopGiftType typeFree;
    /// <summary>
    /// Channel selector compared throughout; as a public serialized field, a value saved on the
    /// prefab or scene overrides this default.
    /// </summary>
    public string symbol = "VIVO";
    /// <summary>
    /// Current Android activity, assigned only by Start on Android. ShowToast and the failure and
    /// back-key toasts use it, while AdShowRequest_Unity and Quit_Unity look up their own.
    /// </summary>
    AndroidJavaObject ao;
    /// <summary>
    /// Returns the singleton, creating it from the Resources prefab on first use; Awake runs inside
    /// Instantiate, so instance is already set when this returns.
    /// </summary>
    public static SDKManager GetInstance()
    {
        if (instance == null)
        {
            // Awake sets instance; the prefab carries the ad channel and the back key's settings.
            Instantiate(Resources.Load<GameObject>("SDKManager"));
        }
        return instance;
    }
    private void Awake()
    {
        // A fixed name replaces the (Clone) suffix Instantiate adds, so anything addressing this
        // object by name finds it.
        gameObject.name = "SDKManager";
        // A second copy, such as one placed in a loaded scene, removes itself at once so only the
        // first survives.
        if (instance)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            // Keeps the manager and its repeating invokes alive across scene loads.
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
    }
    /// <summary>
    /// The surviving copy runs this setup once, since the destroyed duplicate never reaches Start.
    /// On other platforms nothing is set up and ao stays null.
    /// </summary>
    private void Start()
    {
        //广告初始化
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                ao = jc.GetStatic<AndroidJavaObject>("currentActivity");

                //OPPO
                if (symbol == "OPPO")
                {
                    adnum_1[0] = "65998";
                    adnum_1[1] = "65999";
                    adnum_1[2] = "66000";
                    adnum_1[3] = "66001";
                    adnum_2[0] = "66002";
                    adnum_2[1] = "66003";
                    adnum_2[2] = "66004";
                    adnum_2[3] = "66005";
                    // Each group of four IDs is registered with its own open ID; the trailing
                    // numbers pass through as the gravity and limit arguments of the native init.
                    InitializeAds2("UInitMultipleNativeInterstitialAd", ao, adnum_1, "675", 1001, 2);
                    InitializeAds2("UInitMultipleNativeInterstitialAd", ao, adnum_2, "674", 2001, 2);
                }
                //VIVO
                else if (symbol == "VIVO")
                {
                    // This channel registers single interstitial slots under 1001 and 2001, the
                    // same IDs AdShowRequest_Unity passes for its type 7 branch.
                    InitializeAds("UInitInterstitialAd", ao, "YOUR_VIVO_AD_ID_1", "773", 1001, 2);
                    InitializeAds("UInitInterstitialAd", ao, "YOUR_VIVO_AD_ID_2", "774", 2001, 2);
                }
                //海信
                else if (symbol == "海信")
                {
                    // Each ad kind is registered under its own number: 000 for the banner, 1001
                    // for the interstitial, 2001 for the full-screen video and 3001 for the
                    // reward. The show calls reuse 1001 and 2001 as IDs.
                    InitializeAds("UInitBanner", ao, "10239", "10239", 000, -1);
                    InitializeAds("UInitInterstitialAd", ao, "10240", "10240", 1001, 2);
                    InitializeAds("UInitFullScreenVideo", ao, "10241", "10241", 2001, 2);
                    InitializeAds("UInitReward", ao, "jili", "jili", 3001, -1);
                    // The banner is requested 1.5 s after start and then every 30 s; the
                    // full-screen video comes first at 180 s, then every 180 s. InvokeRepeating
                    // finds methods by name, so renaming ShowB or ShowFull stops these silently.
                    InvokeRepeating("ShowB", 1.5f, 30.0f);
                    InvokeRepeating("ShowFull", 180, 180f);
                }
                //瞬玩
                else if (symbol == "瞬玩")
                {
                    InitializeAds("UInitBanner", ao, "10254", "10254", 000, -1);
                    InitializeAds("UInitInterstitialAd", ao, "10255", "10255", 1001, 2);
                    InitializeAds("UInitFullScreenVideo", ao, "10256", "10256", 2001, 2);
                    InitializeAds("UInitReward", ao, "jili", "jili", 3001, -1);
                    InvokeRepeating("ShowB", 1.5f, 30.0f);
                    InvokeRepeating("ShowFull", 180, 180f);
                }
                //魅族
                else if (symbol == "魅族")
                {
                    // Unlike the neighbouring channels, the ad ID and open ID differ here, and the
                    // interstitial and full-screen video share one ad ID.
                    InitializeAds("UInitBanner", ao, "63175", "10242", 000, -1);
                    InitializeAds("UInitInterstitialAd", ao, "82182", "10243", 1001, 2);
                    InitializeAds("UInitFullScreenVideo", ao, "82182", "10244", 2001, 2);
                    InitializeAds("UInitReward", ao, "14621", "jili", 3001, -1);
                    InvokeRepeating("ShowB", 1.5f, 30.0f);
                    InvokeRepeating("ShowFull", 180, 180f);
                }
                //233
                else if (symbol == "233")
                {
                    InitializeAds("UInitBanner", ao, "10265", "10265", 000, -1);
                    InitializeAds("UInitInterstitialAd", ao, "10266", "10266", 1001, 2);
                    InitializeAds("UInitFullScreenVideo", ao, "10267", "10267", 2001, 2);
                    InitializeAds("UInitReward", ao, "jili", "jili", 3001, -1);
                    InvokeRepeating("ShowB", 1.5f, 30.0f);
                    InvokeRepeating("ShowFull", 180, 180f);
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // GetKeyDown fires once per press, so holding the key does not count as a second press.
        if (Input.GetKeyDown(KeyCode.Escape))//返回键
        {
            //由渠道处理的退出方式
            if (symbol == "OPPO" || symbol == "VIVO" || symbol == "AQIYI" || symbol == "LENOVO" || symbol == "MEITU")
            {
                // These channels hand the whole exit flow to Quit_Unity, with no double-press
                // prompt.
                Quit_Unity();
            }
            //其他渠道：再按一次退出
            else
            {
                // Example with a cooldown of 2: a press at t=0 sets the flag, and a press at t=1.5
                // quits. A press at t=2.5 counts as a new first press.
                if (backButtonPressed)
                {
                    UnityEngine.Debug.Log("OTHER第二次点击退出");
                    Application.Quit();
                }
                else
                {
                    UnityEngine.Debug.Log("OTHER第一次点击退出");
                    // The first press also requests an interstitial with ID 1001, the number the
                    // interstitial was registered under in Start.
                    AdShowRequest_Unity(3, 1001);
                    backButtonPressed = true;
                    // Restarting at zero reopens the counting branch below, which was parked at
                    // the cooldown value.
                    backButtonTimer = 0f;

                    if (Application.platform == RuntimePlatform.Android)
                    {
                        AndroidJavaClass toast = new AndroidJavaClass("android.widget.Toast");
                        // Android toasts must be created on the UI thread, so the call is posted
                        // through runOnUiThread rather than made from Unity's thread.
                        ao.Call("runOnUiThread", new AndroidJavaRunnable(() =>
                        {
                            toast.CallStatic<AndroidJavaObject>("makeText", ao, "再按一次退出", toast.GetStatic<int>("LENGTH_SHORT")).Call("show");
                        }));
                    }
                }
            }
        }

        // Counts only while below the cooldown; once clamped it idles until the next first press
        // resets it. It also runs right after startup because the timer begins at zero, which only
        // clears a flag that is already false.
        if (backButtonTimer < backButtonCooldown)
        {
            backButtonTimer += Time.deltaTime;
            if (backButtonTimer >= backButtonCooldown)
            {
                // Clamping holds the timer at the cooldown so the outer check stays false and the
                // timer stops growing.
                backButtonTimer = backButtonCooldown;
                backButtonPressed = false;
            }
        }
    }

    public void ShowB()
    {
        // Type 1 shows the banner; that branch does not use the ID argument.
        GetInstance().AdShowRequest_Unity(1, 1);
        Debug.LogError("ShowB");
    }
    public void ShowFull()
    {
        // Type 4 with 2001, the number the full-screen video was registered under; on one channel
        // the type 4 branch shows an interstitial instead.
        GetInstance().AdShowRequest_Unity(4, 2001);
    }

    /// <summary>
    /// The activity is both the receiver and the first argument of the native init method.
    /// </summary>
    void InitializeAds(string Method, AndroidJavaObject ao, string adId, string openId, int gravity, int limit)
    {
        ao.Call(Method, ao, adId, openId, gravity, limit);
    }
    /// <summary>
    /// Same as InitializeAds but sends an array of ad IDs, for the multiple-native-interstitial
    /// init.
    /// </summary>
    void InitializeAds2(string Method, AndroidJavaObject ao, string[] adId, string openId, int gravity, int limit)
    {
        ao.Call(Method, ao, adId, openId, gravity, limit);
    }
    public void ShowToast(string msg = "")
    {
        // Needs ao, so it only works after Start has run on Android.
        ao.Call("showToast", msg);
    }
    public void showAd(int ID = 0)
    {
        switch (ao.Call<string>("getChannel"))
        {
            case "oppo":
                break;
            case "vivo":
                break;
            case "4399":
                break;
        }
    }

    /// <summary>
    /// Maps Type to a native call, 1 through 7, as the branch comments mark; any other value does
    /// nothing. The activity is looked up on each call, so this does not depend on the ao field.
    /// </summary>
    public void AdShowRequest_Unity(ushort Type, int ID = 0)
    {
        UnityEngine.Debug.Log("调用广告了     " + Type + "   " + ID);
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject ao = jc.GetStatic<AndroidJavaObject>("currentActivity");
                if (ao != null)
                {
                    //显示横幅
                    if (Type == 1)
                    {
                        ao.Call("UShowBanner");
                    }
                    else if (Type == 2)
                    {
                        ao.Call("UCloseBanner");
                    }
                    //显示插屏
                    else if (Type == 3)
                    {
                        UnityEngine.Debug.Log("执行插屏   " + ID);
                        ao.Call("UShowInterstitialAd", ID);
                    }
                    //显示视频
                    else if (Type == 4)
                    {
                        // On this channel the full-screen video request goes through the
                        // interstitial call instead.
                        if (symbol == "魅族")
                        {
                            ao.Call("UShowInterstitialAd", ID);
                        }
                        else
                        {
                            ao.Call("UShowFullScreenVideo", ID);
                        }
                    }
                    //显示奖励视频
                    else if (Type == 5)
                    {
                        UnityEngine.Debug.Log("执行激励视频：" + ID);
                        ao.Call("UShowReward", ID);
                    }
                    //显示原生插屏-对一
                    else if (Type == 6)
                    {
                        UnityEngine.Debug.Log("执行原生插屏：" + ID);
                        ao.Call("UShowNativeInterstitialAd", ID);
                    }
                    //显示原生插屏-对多
                    else if (Type == 7)
                    {
                        // Type 7 acts for only two channel symbols; on any other channel the
                        // request is dropped.
                        if (symbol == "OPPO")
                        {
                            UnityEngine.Debug.Log("执行一对多原生插屏：" + ID);
                            ao.Call("UShowMultipleNativeInterstitialAd", ID);
                        }
                        else if(symbol == "VIVO")
                        {
                            UnityEngine.Debug.Log("执行插屏   " + ID);
                            ao.Call("UShowInterstitialAd", ID);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Asks the native side to quit; on one channel the native back handler is asked first.
    /// </summary>
    public void Quit_Unity()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {

                AndroidJavaObject ao = jc.GetStatic<AndroidJavaObject>("currentActivity");
                //为了vivo做的特殊处理
                if (ao != null)
                {
                    if (symbol == "VIVO")
                    {
                        // A true result means the native side took the back press itself, so the
                        // game is not told to quit.
                        bool isExit = ao.Call<bool>("UBackPressed", ao);
                        UnityEngine.Debug.Log("这里是测试代码Quit_Unity中isExit的值为：" + isExit);
                        if (isExit)
                        {
                            return;
                        }
                    }
                    // Every other channel reaches this quit call, and so does that channel when
                    // the handler returns false.
                    ao.Call("UQuitGame", ao);
                }
            }
        }
    }

    //------广告回调
    public void onAdReady(System.Object obj)
    {
        // onAdReady, onAdClose and onAdShow only log their argument.
        print("WD_LOG--onAdReady--obj:" + obj);
    }

    public void onAdClose(System.Object obj)
    {
        print("WD_LOG--onAdClose--obj:" + obj);
    }

    public void onAdShow(System.Object obj)
    {
        print("WD_LOG--onAdShow--obj:" + obj);
    }

    /// <summary>
    /// Each matching tag shows the same not-ready toast and clears VideoSta, so later checks in
    /// this method cannot match again. A tag not listed here, such as the sale-manager tag handled
    /// in onAdClick, stays set after a failure.
    /// </summary>
    public void onAdFailed(System.Object obj)
    {
        print("WD_LOG--onAdFailed--obj:" + obj);
        if (VideoSta == "飞行奖励")
        {
            // Uses the ao field, so it depends on Start having run on Android.
            AndroidJavaClass toast = new AndroidJavaClass("android.widget.Toast");
            ao.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                toast.CallStatic<AndroidJavaObject>("makeText", ao, "广告未准备好，请稍后再试！", toast.GetStatic<int>("LENGTH_SHORT")).Call("show");
            }));
            VideoSta = "";
        }
        if (VideoSta == "国王奖励")
        {
            AndroidJavaClass toast = new AndroidJavaClass("android.widget.Toast");
            ao.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                toast.CallStatic<AndroidJavaObject>("makeText", ao, "广告未准备好，请稍后再试！", toast.GetStatic<int>("LENGTH_SHORT")).Call("show");
            }));
            VideoSta = "";
        }
        if (VideoSta == "征战奖励")
        {
            AndroidJavaClass toast = new AndroidJavaClass("android.widget.Toast");
            ao.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                toast.CallStatic<AndroidJavaObject>("makeText", ao, "广告未准备好，请稍后再试！", toast.GetStatic<int>("LENGTH_SHORT")).Call("show");
            }));
            VideoSta = "";
        }
        if (VideoSta == "界面征战奖励")
        {
            AndroidJavaClass toast = new AndroidJavaClass("android.widget.Toast");
            ao.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                toast.CallStatic<AndroidJavaObject>("makeText", ao, "广告未准备好，请稍后再试！", toast.GetStatic<int>("LENGTH_SHORT")).Call("show");
            }));
            VideoSta = "";
        }
        if (VideoSta == "加金币")
        {
            AndroidJavaClass toast = new AndroidJavaClass("android.widget.Toast");
            ao.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                toast.CallStatic<AndroidJavaObject>("makeText", ao, "广告未准备好，请稍后再试！", toast.GetStatic<int>("LENGTH_SHORT")).Call("show");
            }));
            VideoSta = "";
        }
        if (VideoSta == "加钻石")
        {
            AndroidJavaClass toast = new AndroidJavaClass("android.widget.Toast");
            ao.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                toast.CallStatic<AndroidJavaObject>("makeText", ao, "广告未准备好，请稍后再试！", toast.GetStatic<int>("LENGTH_SHORT")).Call("show");
            }));
            VideoSta = "";
        }
        if (VideoSta == "加倍")
        {
            AndroidJavaClass toast = new AndroidJavaClass("android.widget.Toast");
            ao.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                toast.CallStatic<AndroidJavaObject>("makeText", ao, "广告未准备好，请稍后再试！", toast.GetStatic<int>("LENGTH_SHORT")).Call("show");
            }));
            VideoSta = "";
        }
        if (VideoSta == "解锁")
        {
            AndroidJavaClass toast = new AndroidJavaClass("android.widget.Toast");
            ao.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                toast.CallStatic<AndroidJavaObject>("makeText", ao, "广告未准备好，请稍后再试！", toast.GetStatic<int>("LENGTH_SHORT")).Call("show");
            }));
            VideoSta = "";
        }
        if (VideoSta == "离线收益")
        {
            AndroidJavaClass toast = new AndroidJavaClass("android.widget.Toast");
            ao.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                toast.CallStatic<AndroidJavaObject>("makeText", ao, "广告未准备好，请稍后再试！", toast.GetStatic<int>("LENGTH_SHORT")).Call("show");
            }));
            VideoSta = "";
        }
        if (VideoSta == "商店免费")
        {
            AndroidJavaClass toast = new AndroidJavaClass("android.widget.Toast");
            ao.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                toast.CallStatic<AndroidJavaObject>("makeText", ao, "广告未准备好，请稍后再试！", toast.GetStatic<int>("LENGTH_SHORT")).Call("show");
            }));
            VideoSta = "";
        }
        if (VideoSta == "升级面板奖励")
        {
            AndroidJavaClass toast = new AndroidJavaClass("android.widget.Toast");
            ao.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                toast.CallStatic<AndroidJavaObject>("makeText", ao, "广告未准备好，请稍后再试！", toast.GetStatic<int>("LENGTH_SHORT")).Call("show");
            }));
            VideoSta = "";
        }
        if (VideoSta == "金币不足")
        {
            AndroidJavaClass toast = new AndroidJavaClass("android.widget.Toast");
            ao.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                toast.CallStatic<AndroidJavaObject>("makeText", ao, "广告未准备好，请稍后再试！", toast.GetStatic<int>("LENGTH_SHORT")).Call("show");
            }));
            VideoSta = "";
        }
        if (VideoSta == "免费升级")
        {
            AndroidJavaClass toast = new AndroidJavaClass("android.widget.Toast");
            ao.Call("runOnUiThread", new AndroidJavaRunnable(() =>
            {
                toast.CallStatic<AndroidJavaObject>("makeText", ao, "广告未准备好，请稍后再试！", toast.GetStatic<int>("LENGTH_SHORT")).Call("show");
            }));
            VideoSta = "";
        }
    }
    /// <summary>
    /// The reward for the pending tag is granted in this click callback, and VideoSta is then
    /// cleared so a second callback grants nothing. Window rewards go through GameObject.Find,
    /// which only returns active objects, so the named window must be open when the callback
    /// arrives.
    /// </summary>
    public void onAdClick(System.Object obj)
    {
        print("WD_LOG--onAdClick--obj:" + obj);
        if (VideoSta == "飞行奖励")
        {
            GameObject.Find("Win_FlyRewardWindow").GetComponent<FlyRewardWindow>().SuccessAD();
            VideoSta = "";
        }
        if (VideoSta == "国王奖励")
        {
            GameObject.Find("Win_VipRewardWindow").GetComponent<VipRewardWindow>().SuccessAD();
            VideoSta = "";
        }
        if (VideoSta == "征战奖励")
        {
            GameObject.Find("Win_ExpeditionWindow").GetComponent<ExpeditionWindow>().SuccessAD();
            VideoSta = "";
        }
        if (VideoSta == "界面征战奖励")
        {
            GameObject.Find("Win_TipRewardWindow").GetComponent<TipRewardWindow>().SuccessAD();
            VideoSta = "";
        }
        if (VideoSta == "加金币")
        {
            // The amount passed is the current world's curCoin, read before AddCoin runs.
            Singleton<CurrencyMgr>.Instance.AddCoin(Singleton<WorldMgr>.Instance.CurWorldID, Singleton<CurrencyMgr>.Instance.GetCoinInfo(Singleton<WorldMgr>.Instance.CurWorldID).curCoin);
            VideoSta = "";
        }
        if (VideoSta == "加钻石")
        {
            // A fixed 150 of the second currency, wrapped in BigNumber.
            Singleton<CurrencyMgr>.Instance.AddSuperCash(new BigNumber(150d));
            VideoSta = "";
        }
        if (VideoSta == "加倍")
        {
            GameObject.Find("Win_RvTimeWindow").GetComponent<RvTimeWindow>().SuccessAD();
            VideoSta = "";
        }
        if (VideoSta == "解锁")
        {
            unlock = true;
            VideoSta = "";
        }
        if (VideoSta == "离线收益")
        {
            GameObject.Find("Win_OfflineWindow").GetComponent<OfflineWindow>().SuccessAD();
            VideoSta = "";
        }
        if (VideoSta == "商店免费")
        {
            GameObject.Find("Gift").GetComponent<ShopGiftPanel>().SuccessAD();
            VideoSta = "";
        }
        if (VideoSta == "升级面板奖励")
        {
            GameObject.Find("Win_BigUpgradeWindow").GetComponent<BigUpgradeWindow>().SuccessAD();
            VideoSta = "";
        }
        // Gives the same upgrade-window reward as the tag above.
        if (VideoSta == "金币不足")
        {
            GameObject.Find("Win_BigUpgradeWindow").GetComponent<BigUpgradeWindow>().SuccessAD();
            VideoSta = "";
        }
        if (VideoSta == "免费升级")
        {
            // This tag levels up the castle window directly instead of calling a SuccessAD method.
            GameObject.Find("Win_CastleWindow").GetComponent<CastleWindow>().LevelUp();
            VideoSta = "";
        }
        if (VideoSta == "出售经理")
        {
            GameObject.Find("Win_SaleManagerWindow").GetComponent<SaleManagerWindow>().SuccessAD();
            VideoSta = "";
        }
    }
    /// <summary>
    /// Takes native messages but does nothing with them.
    /// </summary>
    public void onShowMsg(System.Object obj)
    {

    }
}
