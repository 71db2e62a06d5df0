/*
 * Exercises the tutorial, the settings toggle, camera drag, the tip queue and Escape handling in
 * the live scene. Tests click buttons or feed pointer and key events, then advance the engine
 * clock with Engine.Run or Engine.Step before reading state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class TutorialControlsTests : GameTest
{
    static Button Btn(string path) => GameObject.Find(path).GetComponent<Button>();

    [Fact]
    public void TutorialAdvancesWithTheCastleAndRevealsTheDailyRewardButton()
    {
        StartGame();
        Assert.True(GameObject.Find("CastleUI(Clone)/Unlock/Button/btn_1/Finger(Clone)").activeInHierarchy);

        Btn("CastleUI(Clone)/Unlock/Button/btn_1").Click();
        Engine.Run(0.1f);
        Assert.Equal(TutorialType.StartTraining, TutorialMgr.Instance.GetCurType());
        Assert.NotNull(GameObject.Find("CastleUI(Clone)/btnClick/Finger(Clone)"));
        // The daily reward button does not exist until the training step is clicked.
        Assert.Null(GameObject.Find("Win_MainWindow/Btn_DailyReward"));

        Btn("CastleUI(Clone)/btnClick").Click();
        Engine.Run(0.1f);
        // Clicking the training button saves tutorial step 3.
        Assert.Equal(3, PlayerPrefs.GetInt("TutorialIndex", 0));
        Assert.NotNull(GameObject.Find("Win_MainWindow/Btn_DailyReward"));
    }

    [Fact]
    public void SettingToggleIsSavedAndShown()
    {
        StartGame();
        Btn("Win_MainWindow/Btn_setting").Click();
        Button vibrate = Btn("Win_SettingWindow/imgBG/plane/prefab(Clone)/button");

        vibrate.Click();
        Engine.Run(0.5f);
        // The first toggle is vibration; a default of -1 tells a missing key apart from a saved 0.
        Assert.Equal(0, PlayerPrefs.GetInt("OpenVibrate", -1));
        Assert.True(SettingsMgr.Instance.OpenMusic);
        Assert.Equal(ToolMgr.HtmlToColor("FF5454FF"), vibrate.GetComponent<Image>().color);
        // The knob sits at x = -30 once the toggle is off.
        Assert.Equal(-30, vibrate.transform.Find("toggle").localPosition.x, 3);
    }

    [Fact]
    public void DragOnEtCtrlMovesTheCameraAlongItsPathBothWays()
    {
        StartGame();
        Transform camera = GameObject.Find("CameraCtrl(Clone)/Camera").transform;
        Vector3 start = camera.position;

        Drag(-400);
        float forward = camera.position.x;
        // A drag to y = -400 moves the camera toward larger x while z stays put.
        Assert.True(forward > start.x);
        Assert.Equal(start.z, camera.position.z, 3);

        Drag(200);
        Assert.True(camera.position.x < forward);
    }

    /// <summary>
    /// Presses, drags to (0, dy) a frame later and releases, then runs 5 s so the camera finishes
    /// moving.
    /// </summary>
    void Drag(float dy)
    {
        EventTrigger et = GameObject.Find("Win_MainWindow/etCtrl").GetComponent<EventTrigger>();
        et.OnPointerDown(new PointerEventData());
        Engine.Step(1 / 30f);
        et.OnDrag(new PointerEventData { position = new Vector2(0, dy) });
        Engine.Step(1 / 30f);
        et.OnPointerUp(new PointerEventData());
        Engine.Run(5);
    }

    [Fact]
    public void TipQueueShowsOneTipAtATimeForThreeSeconds()
    {
        StartGame();
        TipCtrl.Instance.SaveTip("First", "a", "Icon_gold03");
        TipCtrl.Instance.SaveTip("Second", "b", "Icon_gold03");
        Text title = GameObject.Find("Win_TipWindow/imgBG/imgTitle/txtTitle").GetComponent<Text>();
        Assert.Equal("First", title.text);

        // Each tip shows for 3 s, so 3.1 s later the second has replaced the first, and 3.1 s
        // after that none is shown.
        Engine.Run(3.1f);
        Assert.Equal("Second", title.text);
        Assert.True(title.gameObject.activeInHierarchy);

        Engine.Run(3.1f);
        Assert.False(title.gameObject.activeInHierarchy);
    }

    [Fact]
    public void EscapeQuitsOnlyOnASecondPressWithinTheCooldown()
    {
        StartGame();
        Input.PressKey(KeyCode.Escape);
        Engine.Run(2.5f);
        // The press 2.5 s after the first does not quit, so it starts a fresh window; the next
        // press 0.5 s later does quit.
        Input.PressKey(KeyCode.Escape);
        Engine.Run(0.5f);
        Assert.False(Application.QuitRequested);

        Input.PressKey(KeyCode.Escape);
        Engine.Step(1 / 30f);
        Assert.True(Application.QuitRequested);
    }
}
