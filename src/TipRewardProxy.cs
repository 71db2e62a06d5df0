/*
 * Drives a tip reward panel that slides between two y positions and shows either a progress bar or
 * a claim button for the current area. Awake finds the child controls and places the panel
 * according to whether the StartTraining tutorial has been shown. It then registers messages.
 * Progress is refreshed on enable and on AreaChange or RefreshTipReward, and NextTutorial
 * re-checks visibility.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TipRewardProxy : MonoBehaviour {
    private const float SHOW_POS = -240; // 显示的时候该位置的y值
    private const float HIDE_POS = -20; // 隐藏的时候该位置的y值
    private const float MOVE_TIME = 0.35f; // 动画持续的时间
    private Transform progress; // 进度区
    private Image imgFill; // 填充条
    private Text txtProgress; // 属性值
    private Button btnGet; // 领取
    private bool show = false;

    public void Awake() {
        progress = Util.GetChildControl<Transform>(gameObject, "progress");
        progress.gameObject.SetActive(false);
        imgFill = Util.GetChildControl<Image>(gameObject, "progress/imgFill");
        txtProgress = Util.GetChildControl<Text>(gameObject, "progress/Text");
        btnGet = Util.GetChildControl<Button>(gameObject, "btnGet");
        btnGet.gameObject.SetActive(false);

        show = Singleton<TutorialMgr>.Instance.HasShow(TutorialType.StartTraining);
        // The panel is placed directly without animation. Initializing show here means Show later
        // animates only on a real change.
        Util.SetPosY(transform, show ? SHOW_POS : HIDE_POS);
        InitMsg();
    }

    void OnDestroy() {
        ClearMsg();
    }

    void OnEnable() {
        RefreshProgress();
    }

    void InitMsg() {
        Send.RegisterMsg(SendType.NextTutorial, NextTutorial);
        Send.RegisterMsg(SendType.AreaChange, RefreshIncomeReward);
        Send.RegisterMsg(SendType.RefreshTipReward, RefreshIncomeReward);
        btnGet.onClick.AddListener(OnGetClick);
    }

    void ClearMsg() {
        Send.UnregisterMsg(SendType.NextTutorial, NextTutorial);
        Send.UnregisterMsg(SendType.AreaChange, RefreshIncomeReward);
        Send.UnregisterMsg(SendType.RefreshTipReward, RefreshIncomeReward);
        btnGet.onClick.RemoveListener(OnGetClick);
    }

    void NextTutorial(params object[] objs) {
        Show(Singleton<TutorialMgr>.Instance.HasShow(TutorialType.StartTraining));
    }

    void RefreshIncomeReward(params object[] objs) {
        RefreshProgress();
    }

    void OnGetClick() {
        SoundMgr.Instance.PlaySound("click");
        Singleton<WindowMgr>.Instance.OpenWindow<TipRewardWindow>();
    }

    void RefreshProgress() {
        var info = Singleton<TipRewardMgr>.Instance.GetInfo(Singleton<AreaMgr>.Instance.CurAreaID);
        if (info != null) {
            imgFill.DOFillAmount(info.progress, 0.1f);
            // progress is treated as a 0-to-1 fraction, so 0.456 fills the bar to that amount over
            // 0.1 seconds and reads 45.6%.
            txtProgress.text = (info.progress * 100).ToString("0.0") + "%";
            // A claimable reward swaps the progress bar for the claim button.
            progress.gameObject.SetActive(!info.canGetReward);
            btnGet.gameObject.SetActive(info.canGetReward);
        } else {
            // With no info for the area the panel hides, and the bar and button stay as they were.
            Show(false);
        }
    }

    void Show(bool _show) {
        // Repeated calls with the same state start no tween.
        if (show == _show) return;
        show = _show;
        var pos = _show ? SHOW_POS : HIDE_POS;
        transform.GetComponent<RectTransform>().DOAnchorPosY(pos, MOVE_TIME);
    }
}
