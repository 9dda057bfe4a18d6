/*
 * Covers house ads: HouseAd fetching the game list from HouseAdServer, downloading and caching
 * images, sorting the more-games list, and filling more-games UI items. It also covers
 * FeaturedAdUi's rules for when and which featured ad opens and what closing it does. Show seeds
 * Unity's Random before each display so the roll and the pick can be repeated. NextRun clears
 * HouseAd's static flags and reloads prefs to act as a fresh launch on the same device, with the
 * downloaded files still on disk. Texture widths and names tell the bundled images apart from the
 * ones read back from disk.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HouseAdServerStub;
using UnityApp.HouseAd;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HouseAdTests : GameTest
{
    static HouseAdSettings S => HouseAdSettings.GetInstance();
    static FeaturedAdSettings F => S.featuredAdSettings;
    /// <summary>
    /// Child 0 of FeaturedAd is the visible ad body. The root stays active whether the ad is open
    /// or not.
    /// </summary>
    static bool Shown => Find("FeaturedAd").transform.GetChild(0).gameObject.activeSelf;
    static List<HouseAdData> More => HouseAd.GetMoreGamesAd();
    static List<HouseAdData> Feat => HouseAd.GetFeaturedAd();
    static void Ready() => Until(() => HouseAd.isReady);
    static bool FbShown => FBActionHandler.Instance.fbButton.activeSelf;
    static string Picked => Find("FeaturedImage").GetComponent<RawImage>().texture.name;
    /// <summary>
    /// Drops the first 12 characters, the length of "com.example.", so "com.example.stonemason"
    /// becomes "stonemason".
    /// </summary>
    static string[] Ids(List<HouseAdData> ads) => ads.Select(a => a.buildId.Substring(12)).ToArray();
    static int[] Widths(List<HouseAdData> ads) => ads.Select(a => a.moreTexture.width).ToArray();
    /// <summary>
    /// The server records requests into this list while the test reads it, so every read and clear
    /// happens under its lock.
    /// </summary>
    static int Images() { lock (HouseAdServer.Requests) return HouseAdServer.Requests.Count(p => p.StartsWith("/images/")); }


    /// <summary>
    /// Seeding before FeaturedAdUi.Show fixes both the frequency roll and the ad pick. gameplay is
    /// the play-session number that Show checks against the last one.
    /// </summary>
    static void Show(int seed, int frequency, int gameplay = 0) { F.frequency = frequency; Random.InitState(seed); FeaturedAdUi.Show(gameplay); }

    // A next run on this device: HouseAd's flags reset, prefs reread, GAMEPLAY anew.
    static void NextRun()
    {
        lock (HouseAdServer.Requests) HouseAdServer.Requests.Clear();
        // Without resetting these flags, the next Init would treat itself as already run and
        // already ready.
        SetStatic(typeof(HouseAd), "initCalled", false);
        SetStatic(typeof(HouseAd), "_isReady", false);
        PlayerPrefs.Reload();
        Load(Navigation.LEVEL.GAMEPLAY);
    }

    [Fact]
    public void InitFetchesListDownloadsImagesSortsAscAndSetsFrequency()
    {
        // Once downloads have started, the bundled list of three is already in use.
        Until(() => Images() > 0);
        Assert.Equal(3, More.Count); // the bundled list, read while the images download
        Ready();
        Assert.Equal("/com.example.carpenter", HouseAdServer.Requests[0]);
        // Three more-games images plus two featured images give the five downloads.
        Assert.Equal(5, Images());
        Assert.Equal(new[] { "woodcutter", "stonemason", "blacksmith" }, Ids(More));
        Assert.Equal(new[] { "woodcutter", "stonemason" }, Ids(Feat));
        // 16 is the width of a downloaded featured image. Bundled images are 4 wide (see
        // FailedFetch).
        Assert.Equal(16, Feat[1].featuredTexture.width);
        // The frequency comes from the fetched data.
        Assert.Equal(60, F.frequency);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void DescSortReversesMoreOrderAndNoneKeepsListOrder()
    {
        EngineHost.Set(S, "moreGameSortOrder", HouseAdSettings.SortOrder.DESC);
        Ready();
        Assert.Equal(new[] { "blacksmith", "stonemason", "woodcutter" }, Ids(More));
        EngineHost.Set(S, "moreGameSortOrder", HouseAdSettings.SortOrder.NONE);
        NextRun();
        Ready();
        // NONE keeps the order in which the list arrived. ASC and DESC give the order in the first
        // test and its reverse.
        Assert.Equal(new[] { "blacksmith", "woodcutter", "stonemason" }, Ids(More));
    }

    [Fact]
    public void NextRunReadsImagesBackUnlessEpochGrew()
    {
        Ready();
        NextRun();
        Ready();
        Assert.Equal(0, Images());
        // No image was requested on this run, and all three are 8 wide, so they were read back
        // from disk.
        Assert.Equal(new[] { 8, 8, 8 }, Widths(More));
        // A higher epoch from the server makes the next run download all five images again.
        HouseAdServer.EpochBump = 1;
        NextRun();
        Ready();
        Assert.Equal(5, Images());
    }

    [Fact]
    public void FailedFetchOrBrokenImageLeavesBundledListsInUse()
    {
        Ready();
        HouseAdServer.Fail = true;
        NextRun();
        // debug makes HouseAd log the fetch result that the wait below looks for.
        S.debug = true;
        Until(() => EngineHost.Logs.Contains("Json fetched success : False"));
        Assert.False(HouseAd.isReady);
        Assert.Equal(new[] { "stonemason", "woodcutter", "blacksmith" }, Ids(More));
        Assert.Equal(new[] { 4, 4, 4 }, Widths(More));
        Assert.Equal("stonemason_featured", Feat[1].featuredTexture.name);
        HouseAdServer.Fail = false;
        // A broken cached file lets loading finish but leaves HouseAd not ready, and the bundled
        // 4-wide image stays in use.
        File.WriteAllText(Application.persistentDataPath + "/HouseAd/com.example.stonemason_more.png", "broken");
        NextRun();
        Until(() => EngineHost.Logs.Contains("Remote load complete"));
        Assert.False(HouseAd.isReady);
        Assert.Equal(4, More[0].moreTexture.width);
    }

    [Fact]
    public void LoadDelayPostponesLoadAndWithoutWritePermissionNoneRuns()
    {
        Ready();
        S.loadDelay = 2;
        // With no permission granted, nothing is requested even well past the 2-second delay. Once
        // WRITE_EXTERNAL_STORAGE is granted, readiness comes only after about 2 seconds.
        AndroidDevice.Granted.Clear();
        NextRun();
        float t = Time.time + 3;
        Until(() => Time.time > t);
        Assert.False(HouseAd.isReady);
        Assert.Empty(HouseAdServer.Requests);
        AndroidDevice.Granted.Add("android.permission.WRITE_EXTERNAL_STORAGE");
        NextRun();
        t = Time.time + 1.9f;
        Ready();
        Assert.True(Time.time > t);
    }

    [Fact]
    public void MoreGamesLevelListsAdsByBuildIdAndClickOpensTheirUrl()
    {
        Ready();
        Load(Navigation.LEVEL.MORE_GAMES);
        var holder = Find("MoreGamesHolder").transform;
        // The holder's children are named by buildId, so Substring(12) gives the game ids in list
        // order.
        Assert.Equal(new[] { "woodcutter", "stonemason", "blacksmith" }, Enumerable.Range(0, 3).Select(i => holder.GetChild(i).name.Substring(12)));
        Click("com.example.stonemason");
        Assert.EndsWith("=com.example.stonemason", EngineHost.OpenedUrls.Single());
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void ListFormReusesGivenItemsAndAddsCopiesBeyondThem()
    {
        var holder = Scenes.Go("Holder");
        var items = new[] { "A", "B" }.Select(n => Scenes.Go(n, holder).AddComponent<MoreGameUiItem>()).ToList();
        foreach (var i in items)
        {
            // image is set through EngineHost.Set, and the button is wired to OnClick here,
            // because these items are built in code.
            EngineHost.Set(i, "image", i.gameObject.AddComponent<RawImage>());
            i.gameObject.AddComponent<Button>().onClick.AddListener(i.OnClick);
        }
        // HouseAd is not ready here, so the bundled order is used. The two given items take the
        // first two ads, and one copy is added for the third.
        HouseAd.PrepareMoreGamesAd(holder.transform, items);
        Assert.Equal(new[] { "stonemason", "woodcutter" }, items.Select(i => i.name.Substring(12)));
        Assert.Equal(3, holder.transform.childCount);
        Assert.Equal("blacksmith_more", holder.transform.GetChild(2).GetComponent<RawImage>().texture.name);
        Click("com.example.blacksmith");
        Assert.EndsWith("=com.example.blacksmith", EngineHost.OpenedUrls.Single());
        // Extra keeps its name, and the holder keeps three children, because no ad is left for it.
        var extra = Scenes.Go("Extra").AddComponent<MoreGameUiItem>(); // one item more than there are ads is left alone
        HouseAd.PrepareMoreGamesAd(holder.transform, holder.GetComponentsInChildren<MoreGameUiItem>().Append(extra).ToList());
        Assert.Equal(("Extra", 3), (extra.name, holder.transform.childCount));
    }

    [Fact]
    public void FeaturedShowsOnlyForRollFromOneUpToFrequency()
    {
        Show(146, 100); // rolls 0; seed 1 rolls 24
        Assert.False(Shown);
        // Seed 1 rolls 24. The ad shows only when the roll lies from 1 up to frequency, so 23
        // hides it and 24 shows it.
        Show(1, 23);
        Assert.False(Shown);
        Show(1, 24);
        Assert.True(Shown);
    }

    [Fact]
    public void V2PicksByPriorityAndV1_5_0Uniformly()
    {
        Show(7, 100, 1); // 0.871 picks stonemason (1 of 4); seed 3: 0.698
        Assert.Equal("stonemason_featured", Picked);
        // Under v2, seed 3 picks woodcutter by priority. Under v1_5_0, the same seed picks
        // stonemason uniformly.
        Show(3, 100, 2);
        Assert.Equal("woodcutter_featured", Picked);
        EngineHost.Set(S, "apiVersion", HouseAdSettings.ApiVersion.v1_5_0);
        Show(3, 100, 3);
        Assert.Equal("stonemason_featured", Picked);
    }

    [Fact]
    public void SameGameplayIsSkippedAndLoadDelayPostponesShow()
    {
        // A second Show with the same gameplay number 5 is skipped. Number 6 with a 2-second
        // loadDelay is still hidden at 1.9 s and shown at 2.1 s.
        Show(1, 100, 5);
        Click("CloseFeatured");
        Show(1, 100, 5);
        Assert.False(Shown);
        F.loadDelay = 2;
        Show(1, 100, 6);
        Run(1.9f);
        Assert.False(Shown);
        Run(0.2f);
        Assert.True(Shown);
    }

    [Fact]
    public void FeaturedFadesInOrShowsAtOnceAndImageActsOnlyOnceOpen()
    {
        Show(1, 100, 1);
        Image overlay = Find("Overlay").GetComponent<Image>();
        Run(0.1f);
        Assert.InRange(overlay.color.a, 0.1f, 0.4f);
        // During the fade-in, which is partway at 0.1 s, clicking the image does nothing. The
        // overlay settles at 0.5 alpha. With openTransition off it appears at once at full alpha.
        Click("FeaturedImage");
        Assert.True(Shown);
        Run(0.2f);
        Assert.Equal(0.5f, overlay.color.a);
        Assert.True(FeaturedAdUi.isOpen());
        F.openTransition = false;
        Show(1, 100, 2);
        Assert.Equal(1f, overlay.color.a);
    }

    [Fact]
    public void CloseAndImageHideAdAndGiveBackFbButtonOutsidePlayAndTutorial()
    {
        F.openTransition = false;
        Show(1, 100, 1);
        // The FB button is hidden while the ad is shown.
        Assert.False(FbShown);
        string picked = Picked.Split('_')[0];
        Click("FeaturedImage");
        Assert.False(Shown);
        Assert.True(FbShown);
        Assert.EndsWith("=com.example." + picked, EngineHost.OpenedUrls.Single());
        // Each pass uses a different gameplay number so the same-session skip cannot hide the ad.
        // Closing during a tutorial (2) or in play (3) leaves the FB button hidden.
        foreach (int k in new[] { 2, 3 })
        {
            GlobalData.isInTutorial = k == 2;
            GlobalData.isInGamePlay = k == 3;
            Show(1, 100, k);
            Click("CloseFeatured");
            Assert.False(Shown || FbShown);
        }
    }
}
