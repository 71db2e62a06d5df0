using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The flying reward's button in MainWindow: ShowFlyBtn shows it, HideFlyBtn hides it, and a click
/// opens FlyRewardWindow.
/// </summary>
public class FlyRewardBtn : MonoBehaviour
{
    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
        Send.RegisterMsg(SendType.ShowFlyBtn, ShowFlyBtn);
        Send.RegisterMsg(SendType.HideFlyBtn, HideFlyBtn);
        // Hidden until the first fly comes.
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        Send.UnregisterMsg(SendType.ShowFlyBtn, ShowFlyBtn);
        Send.UnregisterMsg(SendType.HideFlyBtn, HideFlyBtn);
    }

    void ShowFlyBtn(object[] objs)
    {
        gameObject.SetActive(true);
    }

    void HideFlyBtn(object[] objs)
    {
        gameObject.SetActive(false);
    }

    void OnClick()
    {
        SoundMgr.Instance.PlaySound("click");
        Singleton<WindowMgr>.Instance.OpenWindow<FlyRewardWindow>();
    }
}
