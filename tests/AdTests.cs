/*
 * Tests for the ad code, which run the scene through GameTest and check the AppLovinHost fake. The
 * fake counts SDK inits, ad loads and shows, and records the events. Its flags script each test's
 * case: NoFill makes every load fail, WatchToEnd false closes a rewarded video early, and Rejected
 * refuses the reward. Results come back through the log, the AdManager return values, GlobalData,
 * the IAPStore balance and the notification popup's text.
 */
using com.ralvetro.services.AdManager;
using UnityEngine;
using Xunit;

public class AdTests : GameTest
{
    /// <summary>
    /// The AppLovinAd component on the object named Ads.
    /// </summary>
    static AppLovinAd Net => Find("Ads").GetComponent<AppLovinAd>();

    /// <summary>
    /// The text of the object named Description, where these tests read the message shown to the
    /// player.
    /// </summary>
    static string Popup => Find("Description").GetComponent<UnityEngine.UI.Text>().text;

    /// <summary>
    /// Passes only when a log line equals the text exactly, with the "AdManager : " prefix.
    /// </summary>
    static void Logged(string log) => Assert.Contains("AdManager : " + log, EngineHost.Logs);

    [Fact]
    public void StartInitializesTheNetworkOnceRegistersItsListenerAndLoadsBothAds()
    {
        Run(0.1f);
        // Start has already initialised the network during the first run, so this second call must
        // leave Inits at 1.
        Net.InitializeSdk();
        Assert.Equal(1, AppLovinHost.Inits);
        Assert.Equal("applovin-android-sdk-key", AppLovinHost.SdkKey);
        Assert.Equal("Ads", AppLovinHost.Listener);
        // The interstitial is loaded before the rewarded video.
        Assert.Equal(new[] { "LOADEDINTER", "LOADEDREWARDED" }, AppLovinHost.Events);
    }

    [Fact]
    public void ADisabledNetworkNeitherLoadsNorShows()
    {
        Run(0.1f);
        // Both counts stay at 1 after this, from the loads made at Start. So neither the show
        // calls nor the explicit fetches reach the network once enable is false.
        EngineHost.Set(Net, "enable", false);
        Assert.False(AdManager.ShowInterstitial());
        Assert.False(AdManager.ShowRewardVideo(VideoType.Bonus));
        Net.FetchInterstitial();
        Net.InitializeRewardVideo();
        Run(0.1f);
        Assert.Equal((1, 1), (AppLovinHost.InterstitialLoads, AppLovinHost.RewardedLoads));
        Assert.Equal((0, 0), (AppLovinHost.InterstitialShows, AppLovinHost.RewardedShows));
    }

    [Fact]
    public void ShowInterstitialShowsTheLoadedAdLogsItAndLoadsTheNextOnClose()
    {
        // Turns on debug mode. This test checks the network's messages in the log, and the test
        // that leaves debug mode off finds no AdManager lines.
        AdManager.debugMode = true;
        Run(0.1f);
        Assert.True(AdManager.ShowInterstitial());
        Run(0.1f);
        Logged("Applovin Interstitial : Ad displayed.");
        Logged("Applovin Interstitial : Ad closed.");
        Assert.Equal(1, AppLovinHost.InterstitialShows);
        // Two loads: one at Start and one after the closed ad.
        Assert.Equal(2, AppLovinHost.InterstitialLoads);
        Assert.True(AppLovinHost.InterstitialReady);
    }

    [Fact]
    public void AFailedLoadIsLoggedAndShowingWithNoAdReturnsFalseAndAsksForOne()
    {
        AdManager.debugMode = true;
        // Every load now fails. Each failed show asks for a new ad, so each count is 1 from Start
        // plus 1 from its show, giving 2.
        AppLovinHost.NoFill = true;
        Run(0.1f);
        Logged("Applovin Interstitial : Ad failed to load.");
        Logged("Applovin RewardVideo : Ad failed to load.");
        Assert.False(AdManager.ShowInterstitial());
        Assert.False(AdManager.ShowRewardVideo(VideoType.Revival));
        Assert.Equal(2, AppLovinHost.InterstitialLoads);
        Assert.Equal(2, AppLovinHost.RewardedLoads);
    }

    [Fact]
    public void ARewardedVideoWatchedToItsEndRevivesOrGivesTheBonus()
    {
        AdManager.debugMode = true;
        // A revival needs a game-over state to bring back; afterwards gameplay is on and game over
        // is off.
        GlobalData.isInGameOver = true;
        Run(0.1f);
        Assert.True(AdManager.ShowRewardVideo(VideoType.Revival));
        Run(0.1f);
        Assert.True(GlobalData.isInGamePlay);
        Assert.False(GlobalData.isInGameOver);
        Logged("Applovin RewardVideo : Ad displayed.");
        Assert.True(AdManager.ShowRewardVideo(VideoType.Bonus));
        Run(0.1f);
        // After the Bonus video, the store holds 25 of "vc" and no notification is left open.
        Assert.Equal(25, IAPStore.GetBalance("vc"));
        Assert.False(Notification.Instance.isOpened);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void AVideoClosedEarlyOrRejectedTellsThePlayerAndGivesNothing()
    {
        Run(0.1f);
        // The video is closed early; the half-second run lets the popup show its message.
        AppLovinHost.WatchToEnd = false;
        Assert.True(AdManager.ShowRewardVideo(VideoType.Revival));
        Run(0.5f);
        Assert.Equal(Messages.video_stopped_by_user, Popup);
        // The video is now watched but its reward is refused, which gives the incentive-bonus
        // message and no currency.
        AppLovinHost.Rejected = true;
        Assert.True(AdManager.ShowRewardVideo(VideoType.Bonus));
        Run(0.5f);
        Assert.Equal(Messages.video_stopped_by_user_in_incentive_bonus, Popup);
        Assert.False(GlobalData.isInGamePlay);
        Assert.Equal(0, IAPStore.GetBalance("vc"));
        Assert.DoesNotContain(EngineHost.Logs, l => l.StartsWith("AdManager"));
    }

    [Fact]
    public void AdPrioritiesAnswerByTypeListEveryNetworkAndTellWhereANetworkServes()
    {
        AdPriorities p = Find("Ads").GetComponent<AdPriorities>();
        var applovin = AdNetworkName.Applovin;
        // The Ads object sets up this network for interstitials and rewarded videos only. So
        // banner lists nothing, and listing every network gives one entry for each type it serves.
        Assert.Empty(p.GetNetworkNamesByAdType(AdType.Banner));
        Assert.Equal(new[] { applovin }, p.GetNetworkNamesByAdType(AdType.RewardVideo));
        Assert.Equal(new[] { applovin, applovin }, p.GetAllAdNetworkNames());
        p.GetAdPriority().CheckNetworkAvailability(out bool banner, out bool inter, out bool video, applovin);
        Assert.Equal((false, true, true), (banner, inter, video));
        Assert.False(p.GetAdPriority().IsNetworkAvailable(AdType.Banner, applovin));
        Assert.True(p.GetAdPriority().IsNetworkAvailable(AdType.Interstitial, applovin));
        Assert.True(p.IsNetworkNameAvailable(applovin));
        // A network value that the Ads object does not set up.
        Assert.False(p.IsNetworkNameAvailable((AdNetworkName)1));
    }
}
