/*
 * Exercises Navigation's scene loading with its loadingPanel fade, the Escape and Back key
 * handling, application pause, and the OnGUI-drawn Fading overlay. The tests step simulated time
 * with Run and check the panel's alpha at set points. For Escape they check which of several
 * overlapping popups closes first, then that the exit prompt appears.
 */
using System;
using System.Linq;
using com.ralvetro.services.PushNotificationService;
using UnityApp.HouseAd;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Navigation;

public class NavigationTests : GameTest
{
    static string Scene => SceneManager.GetActiveScene().name;

    static void Escape()
    {
        EngineHost.PressKey(KeyCode.Escape);
        Run(1f);
    }

    [Fact]
    public void LoadLevelByNameByLevelAndWithAWaitFadesInLoadsOnceAndFadesTheNewSceneIn()
    {
        // Each case loads one level by name, by enum or after a wait, and then at once asks for
        // FORTUNE_WHEEL. Only the first request is carried out.
        var loads = new (Action<LEVEL> load, LEVEL level, float wait)[] {
            (l => Navigation.Instance.LoadLevel(l.ToString()), LEVEL.STAT, 0f), (l => Navigation.Instance.LoadLevel(l), LEVEL.LANGUAGE, 0f),
            (l => Navigation.Instance.LoadLevelWithWait(l, 0.5f), LEVEL.PURCHASE, 0.5f) };
        foreach (var (load, level, wait) in loads)
        {
            Run(1f);
            string from = Scene;
            Image panel = Navigation.Instance.loadingPanel;
            FBActionHandler.Instance.fbButton.SetActive(true);
            load(level);
            load(LEVEL.FORTUNE_WHEEL);
            // Timeline after the wait: the panel is at 0 alpha, by 0.2 s it is over 0.5 and the
            // scene is unchanged, by 0.35 s the new scene is active, the panel is still raised and
            // the FB button is hidden, and by 0.65 s the panel is back at 0.
            Run(wait);
            Assert.Equal(0f, panel.color.a);
            Run(0.2f);
            Assert.True(panel.color.a > 0.5f);
            Assert.Equal(from, Scene);
            Run(0.15f);
            Assert.Equal(level.ToString(), Scene);
            Assert.True(Navigation.Instance.loadingPanel.color.a > 0.5f);
            Assert.False(FBActionHandler.Instance.fbButton.activeSelf);
            Run(0.3f);
            Assert.Equal(0f, Navigation.Instance.loadingPanel.color.a);
        }
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void FadeInOutRaisesThePanelThenLowersIt()
    {
        Run(1f);
        Navigation.Instance.FadeInOut();
        Run(0.3f);
        // The panel is fully raised at 0.3 s and lowered again 0.35 s later.
        Assert.Equal(1f, Navigation.Instance.loadingPanel.color.a);
        Run(0.35f);
        Assert.Equal(0f, Navigation.Instance.loadingPanel.color.a);
    }

    [Fact]
    public void EscapeClosesTheTopmostThingFirstThenGoesBack()
    {
        Run(1f);
        Click("SettingsButton");
        // Opens five things at once: settings, the FB bar, an error popup, a push-notification
        // popup and a featured ad marked open through its private fields.
        FBActionHandler.Instance.ToggleFBBar(FBActionHandler.Instance.fbButton.transform);
        Notification.Instance.OpenPopUp("t", "d", Notification.TYPE.ERROR);
        PushNotification.Instance.ShowNotification();
        FeaturedAdUi ad = Find("FeaturedAd").GetComponent<FeaturedAdUi>();
        EngineHost.Set(ad, "settings", HouseAdSettings.GetInstance());
        EngineHost.Set(ad, "_isOpen", true);
        Run(1f);
        // Listed from topmost to bottommost. After Escape number i+1, only the entries after index
        // i are still open. For example, the first Escape closes only the push popup.
        Func<bool>[] open = { () => PushNotification.isNotificationPopUpOpen, FeaturedAdUi.isOpen,
            () => Notification.Instance.isOpened, () => Settings.isSetting, () => FBActionHandler.isFbOpen };
        for (int i = 0; i < open.Length; i++)
        {
            Escape();
            Assert.Equal(open.Select((o, j) => j > i), open.Select(o => o()));
        }
        // With nothing left open, Escape opens the EXIT prompt.
        Escape();
        Assert.Equal(Notification.TYPE.EXIT, Notification.Instance.CURRENT_ACTION);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void EscapeInPlayPausesThenClosesThePauseAndInATutorialCancelsItToTheMenu()
    {
        Run(1f);
        GlobalData.isInGamePlay = true;
        Escape();
        // In play, Escape pauses with timeScale 0 and the pause popup. A second Escape resumes
        // with timeScale 1.
        Assert.True(GlobalData.isInPause && Notification.Instance.isOpened);
        Assert.Equal(0f, Time.timeScale);
        Escape();
        Assert.False(GlobalData.isInPause || Notification.Instance.isOpened);
        Assert.Equal(1f, Time.timeScale);
        GlobalData.isInGamePlay = false;
        GlobalData.isInTutorial = true;
        Manage manage = Manage.Instance;
        Escape();
        // In a tutorial, Escape reloads. The destroyed Manage compares as false under Unity's
        // object truth test.
        Assert.False(GlobalData.isInTutorial || manage);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void BackInGameplayAsksToQuitAndElsewhereReturnsToGameplay()
    {
        Run(1f);
        Click("BackButton");
        Run(0.5f);
        Assert.Equal(Notification.TYPE.EXIT, Notification.Instance.CURRENT_ACTION);
        Assert.Contains("QUIT THE GAME?", Program.Screen());
        Load(LEVEL.STAT);
        // Outside gameplay, Back returns to GAMEPLAY and clears the game-over flag. In gameplay it
        // asks to quit.
        GlobalData.isInGameOver = true;
        Click("BackButton");
        Run(0.5f);
        Assert.Equal("GAMEPLAY", Scene);
        Assert.False(GlobalData.isInGameOver);
    }

    [Fact]
    public void ApplicationPausePausesOnlyAGameInPlay()
    {
        Run(1f);
        EngineHost.SendApplicationPause(true);
        // Pausing the application outside play opens nothing. In play it opens the PAUSE popup and
        // stops time.
        Assert.False(Notification.Instance.isOpened);
        GlobalData.isInGamePlay = true;
        EngineHost.SendApplicationPause(true);
        Assert.True(GlobalData.isInPause && Notification.Instance.isOpened);
        Assert.Equal(Notification.TYPE.PAUSE, Notification.Instance.CURRENT_ACTION);
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void FadingDrawsItsTextureWithFallingAlphaAfterALoadAndBeginFadeRaisesIt()
    {
        Load(LEVEL.STAT);
        Fading fading = Find("Fading").GetComponent<Fading>();
        // Reads the alpha of the fade texture that Fading draws through GUI in the current frame.
        Func<float> alpha = () => GUI.drawn.Single(d => d.texture == fading.fadeOutTexture).color.a;
        float start = alpha();
        Run(0.5f);
        Assert.True(alpha() < start - 0.3f);
        // BeginFade(1) returns 1.25 and turns the falling alpha into a rising one.
        Assert.Equal(1.25f, fading.BeginFade(1));
        float low = alpha();
        Run(0.25f);
        Assert.True(alpha() > low + 0.15f);
    }
}
