using System.Linq;
using Facebook.Unity;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void GameplayWakesFillsLabelsFadesInAndStartsTheServices()
    {
        Run(1f);
        Assert.Equal("GAMEPLAY", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal("English", Localize.currentLanguage);
        Assert.Contains("BEST SCORE", Program.Screen());
        Assert.Equal(0f, Navigation.Instance.loadingPanel.color.a);
        Assert.True(FB.IsInitialized);
        // Expects one initialization with the configured ids.
        Assert.Equal((1, "onesignal-android-app-id", "google-project-number"), (OneSignalHost.Inits, OneSignalHost.AppId, OneSignalHost.GoogleProjectNumber));
        Assert.Equal(1, AppLovinHost.Inits);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void TheExampleAnswersItsLinesAndPrintsTheScreen()
    {
        // Handle takes text commands. Escape on a fresh start prompts exit, Yes quits, and an
        // unknown button is reported.
        Assert.Contains("EXIT", Program.Handle("key Escape"));
        Assert.Contains("[quit]", Program.Handle("click PopUpYes"));
        Assert.StartsWith("no button", Program.Handle("click Nothing"));
    }
}
