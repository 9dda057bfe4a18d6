/*
 * Checks Notification's popups: the buttons, labels and icon each TYPE shows, what each button
 * does, the progress bar, the one-time Wow prompt, and the sound toggle. Settings' slide-in panel
 * is checked as well. The table tests encode the expected state compactly and run the same open,
 * click and check cycle for each row. Manage.Instance is captured before each action so the test
 * can tell a closed popup from a scene reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;
using static Navigation;
using T = Notification.TYPE;

public class PopupTests : GameTest
{
    static Notification N => Notification.Instance;

    [Fact]
    public void OpenPopUpShowsEachTypesButtonsLabelsAndOneIcon()
    {
        // shown is one digit per entry in N.buttons, 1 when that button is active. texts gives the
        // label per buttonTexts index, and "_" means that label is not checked. Exactly one child
        // ending in "Icon" is expected.
        var table = new (T type, string shown, string icon, string texts)[] {
            (T.SUCCESS, "001000", "Success", "_ _ OK"), (T.ERROR, "001000", "Error", "_ _ OK"), (T.ERROR_REVIVAL, "001000", "Error", "_ _ OK"),
            (T.REVIVAL, "110000", "Revival", "RESUME NO"), (T.COIN_REVIVAL, "110000", "CoinRevival", "RESUME NO"), (T.RATE, "110000", "Rate", "YES NO"),
            (T.PAUSE, "001011", "Pause", "_ _ RESUME"), (T.WOW, "010100", "Wow", "_ NO _ SHARE"), (T.EXIT, "110000", "Error", "YES NO") };
        foreach (var (type, shown, icon, texts) in table)
        {
            N.OpenPopUp("a", "b", type);
            // Only PAUSE opens at full scale at once. The other types scale in and reach full
            // scale within 0.5 s.
            Assert.Equal(type == T.PAUSE, N.UIParentPopUp.transform.localScale == Vector3.one);
            Assert.Equal(shown, string.Concat(N.buttons.Select(b => b.activeSelf ? 1 : 0)));
            string[] words = texts.Split(' ');
            for (int i = 0; i < words.Length; i++)
                if (words[i] != "_") Assert.Equal(words[i], N.buttonTexts[i].text);
            Assert.Equal(new[] { icon + "Icon" }, N.UIParentPopUp.GetComponentsInChildren<Transform>().Where(t => t.name.EndsWith("Icon")).Select(t => t.name));
            Run(0.5f);
            Assert.Equal((Vector3.one, "a", "b"), (N.UIParentPopUp.transform.localScale, N.UIPopUpTitle.text, N.UIPopUpDescription.text));
            N.ClosePopUp();
            Run(0.5f);
            Assert.False(N.canvas.activeSelf);
        }
        // On the STAT level, OpenPopUp opens nothing.
        Navigation.Instance.LoadLevel(LEVEL.STAT);
        N.OpenPopUp("a", "b", T.SUCCESS);
        Assert.False(N.isOpened || N.canvas.activeSelf);
    }

    [Fact]
    public void EachButtonDoesItsTypesActionOnce()
    {
        IAPStore.Give("vc", 100);
        PlayerPrefs.SetInt(CONSTANT.KEY_HS, 420);
        Manage manage = null;
        // closed means the popup is shut and Manage survived. reloaded means Manage was destroyed
        // by a scene reload.
        Func<bool> closed = () => !N.isOpened && manage, reloaded = () => !manage;
        var table = new (T type, string button, Func<bool> done)[] {
            (T.SUCCESS, "PopUpOk", closed), (T.ERROR, "PopUpOk", closed), (T.ERROR_REVIVAL, "PopUpOk", reloaded),
            (T.RATE, "PopUpYes", () => closed() && Analytics.Sent.Contains("Rated") && EngineHost.OpenedUrls.Single().Contains("play.google.com")),
            (T.REVIVAL, "PopUpNo", () => reloaded() && !Manage.isToRevival), (T.REVIVAL, "PopUpYes", () => reloaded() && Manage.isToRevival && !GlobalData.isInGamePlay),
            (T.COIN_REVIVAL, "PopUpYes", () => closed() && IAPStore.GetBalance("vc") == 75 && GlobalData.isInGamePlay && !GlobalData.isInGameOver),
            (T.PAUSE, "PopUpOk", () => closed() && Time.timeScale == 1 && !GlobalData.isInPause),
            (T.PAUSE, "PopUpMenu", () => reloaded() && !GlobalData.isInGamePlay && !GlobalData.isInGameOver),
            (T.WOW, "PopUpShare", () => closed() && FacebookHost.Posts.Single().Text.Contains("420")),
            (T.EXIT, "PopUpYes", () => EngineHost.QuitRequested) };
        foreach (var (type, button, done) in table)
        {
            Run(1f);
            manage = Manage.Instance;
            // Both flags are set before each row, so every check shows what that button changed.
            GlobalData.isInGamePlay = GlobalData.isInGameOver = true;
            if (type == T.PAUSE) manage.DoPause(); else N.OpenPopUp("a", "b", type);
            Run(0.5f);
            Click(button);
            // The second click shows the action runs once. The balance stays at 75 and only one
            // post exists.
            Click(button);
            Run(1f);
            Assert.True(done(), type + button);
        }
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ProgressBarCallsBackAfterItsAnimationDimsAndHidesClearEachTime()
    {
        bool? shown = null;
        // The callback fires only after about 0.5 s, not at 0.3 s. The panel is then dimmed to 0.9
        // alpha. Hiding clears it to 0 or below, and the next show dims it to 0.9 again.
        N.ShowProgressBar(b => shown = b);
        Run(0.3f);
        Assert.Null(shown);
        Run(0.2f);
        Assert.True(shown == true && N.UIParentProgressBar.activeSelf);
        Assert.Equal(0.9f, N.NotificationPanel.color.a, 2);
        N.HideProgressBar();
        Run(0.5f);
        Assert.False(N.UIParentProgressBar.activeSelf || N.canvas.activeSelf);
        Assert.True(N.NotificationPanel.color.a <= 0);
        N.ShowProgressBar(b => { });
        Run(0.5f);
        Assert.Equal(0.9f, N.NotificationPanel.color.a, 2);
    }

    [Fact]
    public void OkPressedDuringTheOpeningFadeClosesOnceTheFadeEnds()
    {
        // The second try shows that the first left no state that would stop the popup from
        // closing.
        foreach (int i in new[] { 1, 2 })
        {
            N.OpenPopUp("a", "b", T.SUCCESS);
            Run(0.05f);
            Click("PopUpOk");
            Run(1f);
            Assert.False(N.isOpened || N.canvas.activeSelf, "try " + i);
        }
    }

    [Fact]
    public void OneTimeWowPandaOpensSharingOncePerInstallAtTheThreshold()
    {
        // One point below SCORE_TO_SHOW_WOW opens nothing, and reaching it opens WOW. After a
        // restart with reread prefs, it does not open again.
        ScoreManager.score = CONSTRAIN.SCORE_TO_SHOW_WOW - 1;
        N.OneTimeWowPanda();
        Assert.False(N.isOpened);
        ScoreManager.score++;
        N.OneTimeWowPanda();
        Assert.True(N.isOpened && N.CURRENT_ACTION == T.WOW);
        PlayerPrefs.Reload();
        Load(LEVEL.GAMEPLAY);
        N.OneTimeWowPanda();
        Assert.False(N.isOpened);
    }

    [Fact]
    public void ButtonSoundPlaysUntilToggledOffAndTheChoiceHolds()
    {
        Manage.Instance.DoPause();
        // The first click still plays the button sound and turns sound off. After the restart the
        // choice holds, no sound is played, and the stored sound_on value is 1.
        Click("PopUpSound");
        Assert.Equal(new[] { SoundManager.Instance.button }, SoundManager.Instance.audioSource.played);
        PlayerPrefs.Reload();
        Load(LEVEL.GAMEPLAY);
        Manage.Instance.DoPause();
        Click("PopUpSound");
        Assert.Empty(SoundManager.Instance.audioSource.played);
        Assert.Equal(1, PlayerPrefs.GetInt("sound_on"));
    }

    [Fact]
    public void ToggleSettingsEasesInAndSlidesBackIgnoringTogglesMidSlide()
    {
        Run(1f);
        Settings s = Settings.Instance;
        GameObject fb = FBActionHandler.Instance.fbButton;
        fb.SetActive(true);
        var calls = new List<bool>();
        // Opening hides the FB button at once. The toggle at 0.3 s, while the panel is still
        // easing in, is ignored, so calls gets only one true.
        s.ToggleSettings(calls.Add);
        Assert.False(fb.activeSelf);
        Assert.True(s.settingPanel.activeSelf && s.settingPopup.activeSelf);
        Run(0.3f);
        s.ToggleSettings(calls.Add);
        Run(0.5f);
        Assert.Equal(Vector3.zero, s.settingPopup.transform.localPosition);
        // Closing shows the FB button at once and slides the popup out to x = -800 before hiding
        // both panels. The close adds false to calls.
        s.ToggleSettings(calls.Add);
        Assert.True(fb.activeSelf);
        Run(0.1f);
        Assert.True(s.settingPopup.activeSelf && s.settingPopup.transform.localPosition.x < 0);
        Run(0.3f);
        Assert.False(s.settingPanel.activeSelf || s.settingPopup.activeSelf);
        Assert.Equal(new[] { true, false }, calls);
        Assert.Equal(-800f, s.settingPopup.transform.localPosition.x);
    }

    [Fact]
    public void CloseSettingClosesOnlyInTheFirstScene()
    {
        // CloseSetting closes settings in GAMEPLAY and leaves them open on STAT.
        foreach (var (level, closes) in new[] { (LEVEL.STAT, false), (LEVEL.GAMEPLAY, true) })
        {
            Load(level);
            Settings.Instance.ToggleSettings(on => { });
            Run(1f);
            Settings.Instance.CloseSetting();
            Assert.Equal(!closes, Settings.isSetting);
        }
    }
}
