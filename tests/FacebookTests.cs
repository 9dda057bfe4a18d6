/*
 * Drives the Facebook flow through the game's UI and the FBActionHandler and FBManager singletons,
 * while FacebookHost records the posts, app requests, scores and permissions on the other side.
 * Each test collects the FB_EVENTS the handler raises, in order, and checks them together with
 * Analytics.Sent, the shared error popup and the leaderboard rows built under FBScrollViewList.
 * Most tests call LogIn first. A successful login raises three events, so later checks often skip
 * the first three. Switching FacebookHost.NetworkUp or CancelDialogs turns the next calls into the
 * failure or cancel cases.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;
using static FB_EVENTS;

public class FacebookTests : GameTest
{
    /// <summary>
    /// Gathers every FB_EVENTS raised while this test runs, in the order they arrive.
    /// </summary>
    readonly List<FB_EVENTS> events = new List<FB_EVENTS>();
    FBActionHandler Fb => FBActionHandler.Instance;

    /// <summary>
    /// fbEventHandler is static. Subscribing here and removing the same delegate in Dispose keeps a
    /// finished test's list from collecting events raised by the tests after it.
    /// </summary>
    public FacebookTests() { FBActionHandler.fbEventHandler += events.Add; }

    public override void Dispose() { FBActionHandler.fbEventHandler -= events.Add; base.Dispose(); }

    /// <summary>
    /// The first second lets the scene start before Connect is clicked. The second lets the login
    /// and the score and friend loads it triggers complete.
    /// </summary>
    static void LogIn() { Run(1f); Click("Connect"); Run(1f); }

    /// <summary>
    /// The rows are found as DataFB components under the scroll view, so the arrays follow the
    /// order the rows have in the hierarchy.
    /// </summary>
    DataFB[] Rows() => Fb.FBScrollViewList.GetComponentsInChildren<DataFB>();

    static bool ErrorShown => Notification.Instance.UIErrorImage.activeInHierarchy;

    // the first built row (the row template is live too)
    const string Row = "FBRow(Clone)/";

    /// <summary>
    /// Only requests sent by the player "p1" count. A request seeded toward p1, as in the gift
    /// test, is left out.
    /// </summary>
    static List<FacebookHost.Request> Sent => FacebookHost.Requests.Where(r => r.From == "p1").ToList();

    [Fact]
    public void ConnectLogsInReportsItLoadsScoresAndRequestsAndScoresHideConnect()
    {
        Run(1f);
        Click("Connect");
        // Connect is forced visible so that the final check shows the successful login hid it.
        Fb.connect.SetActive(true);
        Run(1f);
        Assert.Equal(("p1", "Player"), (FBManager.Instance.ID, FBManager.Instance.ProfileName));
        // A successful login raises these three events in this order. That is why later tests skip
        // three events.
        Assert.Equal(new[] { LOGIN_SUCCESS, FRIEND_SCORE_SUCCESS, FRIEND_LIST_SUCCESS }, events);
        Assert.Contains("Facebook_Logged_In", Analytics.Sent);
        // Login leaves no app request behind on the host.
        Assert.Empty(FacebookHost.Requests);
        Assert.False(Fb.connect.activeSelf);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void LoginWithNetworkDownShowsErrorAndConnectAgain()
    {
        Run(1f);
        FacebookHost.NetworkUp = false;
        Click("Connect");
        Run(0.5f);
        // With the network down, the connectivity failure comes before the login failure. Connect
        // stays up so the player can try again.
        Assert.Equal(new[] { CONNECTION_FAILURE, LOGIN_FAILED }, events);
        Assert.True(ErrorShown);
        Assert.True(Fb.connect.activeSelf);
    }

    [Fact]
    public void LogoutClearsRowsAndShowsConnect()
    {
        LogIn();
        Click("Logout");
        Run(0.5f);
        Assert.Empty(Rows());
        Assert.True(Fb.connect.activeSelf);
        Assert.False(FB.IsLoggedIn || FBManager.Instance.IsLoggedIn);
    }

    [Fact]
    public void LeaderboardListsScoresInOrderThenFriendsWithoutScoreAndMarksThePlayer()
    {
        LogIn();
        DataFB[] rows = Rows();
        Assert.Equal(new[] { "1", "2", "3", "4" }, rows.Select(r => r.rank.text));
        Assert.Equal(new[] { "Anna", "YOU", "Ben", "Cara" }, rows.Select(r => r.userName.text));
        // The fourth friend has no score, so its score label stays blank, and that row sorts after
        // every row that has a score.
        Assert.Equal(new[] { "SCORE    300", "SCORE    120", "SCORE    80", "" }, rows.Select(r => r.scoreText.text));
        // Child 0's sprite marks the player's own row with a separate bar texture.
        Assert.Equal(new[] { "profileBar", "userProfileBar", "profileBar", "profileBar" },
            rows.Select(r => r.transform.GetChild(0).GetComponent<Image>().sprite.texture.name));
        Assert.Equal(new[] { true, false, true, true }, rows.Select(r => r.challengeButton.activeSelf));
        // Only the player's row shows both the invite and the logout buttons, and that row has no
        // challenge button.
        Assert.Equal(new[] { false, true, false, false }, rows.Select(r => r.inviteButton.activeSelf && r.logoutButton.activeSelf));
        Assert.All(rows, r => Assert.NotNull(r.userPic.sprite));
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void FBButtonSlidesThePanelOpenAndShut()
    {
        Run(1f);
        Fb.fbButton.SetActive(true);
        RectTransform panel = Fb.friendList.GetComponent<RectTransform>();
        GameObject close = Fb.fbButton.transform.GetChild(1).gameObject;
        Click("FBButton");
        Run(0.5f);
        // One click slides the panel to x = -100 and shows the backdrop and the close icon (child
        // 1 of the button). A second click returns the panel to x = 1000 and hides both again.
        Assert.Equal(-100f, panel.anchoredPosition.x);
        Assert.True(Fb.backDrop.activeSelf && FBActionHandler.isFbOpen && close.activeSelf);
        Click("FBButton");
        Run(0.5f);
        Assert.Equal(1000f, panel.anchoredPosition.x);
        Assert.False(Fb.backDrop.activeSelf || FBActionHandler.isFbOpen || close.activeSelf);
    }

    [Fact]
    public void ScoreLocalizationFollowsALanguageChangeOnTheLanguagePage()
    {
        LogIn();
        Load(Navigation.LEVEL.LANGUAGE);
        Click("German");
        // Changing the language on its page rewrites the rows that already exist, including the
        // player's own label, without a reload.
        Assert.Equal(new[] { "Anna", "DU", "Ben", "Cara" }, Rows().Select(r => r.userName.text));
        Assert.Equal(new[] { "PUNKTE    300", "PUNKTE    120", "PUNKTE    80", "" }, Rows().Select(r => r.scoreText.text));
        Assert.Equal("VERBINDEN", Fb.connectText.text);
    }

    [Fact]
    public void SendScorePostsOnlyAboveTheStoredScoreThenReloadsTheBoard()
    {
        LogIn();
        // The host already stores 120 for p1. Sending 120 is not above it, so the score stays 120
        // and SCORE_SEND_FAILED is raised. Sending 500 is posted, and the reloaded board puts YOU
        // first with 500.
        Fb.SendScore(120);
        Run(0.5f);
        Assert.Equal(120, FacebookHost.Users["p1"].Score);
        Assert.Equal(SCORE_SEND_FAILED, events.Last());
        Fb.SendScore(500);
        Run(0.5f);
        Assert.Equal(500, FacebookHost.Users["p1"].Score);
        Assert.Equal(("YOU", "SCORE    500"), (Rows()[0].userName.text, Rows()[0].scoreText.text));
    }

    [Fact]
    public void SendScoreDoesNothingLoggedOutOrForZeroAndAsksForPublishPermissionFirst()
    {
        Run(1f);
        // This call happens before login, and the next call sends zero, so neither one changes the
        // stored 120.
        Fb.SendScore(500);
        LogIn();
        Fb.SendScore(0);
        Run(0.5f);
        Assert.Equal(120, FacebookHost.Users["p1"].Score);
        // With publish_actions removed, SendScore(600) must ask for the permission again before
        // posting. Afterwards the token holds it again and the score is 600.
        FacebookHost.Permissions.Remove("publish_actions");
        Fb.SendScore(600);
        Run(0.5f);
        Assert.Equal(600, FacebookHost.Users["p1"].Score);
        Assert.Contains("publish_actions", AccessToken.CurrentAccessToken.Permissions);
        Assert.Contains(SCORE_SEND_SUCCESS, events);
    }

    [Fact]
    public void ShareScorePostsTheScoreInPlaceOf100AndTheDownloadTextFor0()
    {
        // ShareHighScoreOnFB reads ScoreManager.highScore, so 420 appears in the posted text. A
        // score of 0 posts the localized download_this_amazing_game text instead.
        ScoreManager.highScore = 420;
        Fb.ShareHighScoreOnFB();
        Fb.ShareScoreOnFB(0);
        Run(0.2f);
        Assert.Equal(new[] { "Just managed a score in #Carpenter of 420! Download the game at https://game.example/download",
            Localize.Instance.GetTextValue("download_this_amazing_game") }, FacebookHost.Posts.Select(p => p.Text));
        Assert.All(FacebookHost.Posts, p => Assert.Equal(("link", "https://fb.me/APP_LINK_ID"), (p.Kind, p.Link)));
        Assert.Equal(new[] { SHARE_SUCCESS, SHARE_SUCCESS }, events);
    }

    [Fact]
    public void CancelledShareFiresCancelledAndFailedShareOpensTheErrorPopup()
    {
        Run(1f);
        // A cancelled dialog raises SHARE_CANCELLED without the error popup. A network failure
        // raises SHARE_FAILED and opens the popup.
        FacebookHost.CancelDialogs = true;
        Fb.ShareScoreOnFB(5);
        Run(0.2f);
        Assert.Equal(new[] { SHARE_CANCELLED }, events);
        Assert.False(ErrorShown);
        FacebookHost.NetworkUp = false;
        Fb.ShareScoreOnFB(5);
        Run(0.2f);
        Assert.Equal(new[] { SHARE_CANCELLED, SHARE_FAILED }, events);
        Assert.True(ErrorShown);
    }

    [Fact]
    public void ShareAndInviteUseTheAppLinkOrTheDefaultOne()
    {
        // Before login no app link has been read, so the share uses the default link.
        FBManager.Instance.Share(); // before login: the default link
        LogIn();
        FBManager.Instance.Share();
        // GetProfile fetches the host's new app link. The invite that follows uses it, while the
        // two earlier shares kept the default.
        FacebookHost.AppLink = "https://fb.me/carpenter";
        FBManager.Instance.GetProfile();
        Run(0.2f);
        FBManager.Instance.Invite();
        Run(0.2f);
        Assert.Equal(new[] { ("feed", "https://fb.me/APP_LINK_ID"), ("feed", "https://fb.me/APP_LINK_ID"), ("invite", "https://fb.me/carpenter") },
            FacebookHost.Posts.Select(p => (p.Kind, p.Link)));
        // Index 0 is the share made before login. Indexes 1 to 3 are the login events, so index 4
        // is the share made after login.
        Assert.Equal((SHARE_SUCCESS, SHARE_SUCCESS, INVITE_SUCCESS), (events[0], events[4], events.Last()));
        Assert.Contains("Facebook_Invited", Analytics.Sent);
    }

    [Fact]
    public void FeedShareAndAppInviteReportCancelsAndFailuresWithTheErrorPopup()
    {
        LogIn();
        FacebookHost.CancelDialogs = true;
        FBManager.Instance.Share();
        FBManager.Instance.Invite();
        Run(0.2f);
        Assert.False(ErrorShown);
        FacebookHost.NetworkUp = false;
        FBManager.Instance.Share();
        FBManager.Instance.Invite();
        Run(0.2f);
        // Skip(3) drops the login events. The cancels come first and the failures after, each pair
        // in call order.
        Assert.Equal(new[] { SHARE_CANCELLED, INVITE_CANCELLED, SHARE_FAILED, INVITE_FAILED }, events.Skip(3));
        Assert.True(ErrorShown);
    }

    [Fact]
    public void ChallengeButtonChallengesItsRowsFriendAndChallengesAllFriends()
    {
        LogIn();
        // Row is the first built row, so this challenges that row's friend, f1, with a zero
        // challenge score.
        Click(Row + "Challenge");
        Run(0.2f);
        FacebookHost.Request r = Assert.Single(Sent);
        Assert.Equal(("f1", "CHALLENGE", "{\"challenge_score\":0}"), (r.To, r.Title, r.Data));
        Assert.Contains("Facebook_Challenged", Analytics.Sent);
        // Challenges() sends to all four friends, so f1 now appears twice among the five requests.
        // Ordering the recipients makes the check independent of the order they were sent in.
        Fb.Challenges();
        Run(0.2f);
        Assert.Equal(new[] { "f1", "f1", "f2", "f3", "f4" }, Sent.Select(q => q.To).OrderBy(t => t));
        FacebookHost.CancelDialogs = true;
        Fb.Challenges();
        Run(0.2f);
        Assert.Equal(new[] { CHALLENGE_SUCCESS, CHALLENGE_SUCCESS, CHALLENGE_CANCELLED }, events.Skip(3));
    }

    [Fact]
    public void GiftGoesOutWith25RubiesAndCostsThemOnSuccessOtherwiseTheCounterShakes()
    {
        LogIn();
        // Gift costs 25. The balance stays 30 until the request succeeds and then drops to 5. The
        // second gift finds 5 < 25, so it sends nothing, plays notEnoughRuby and triggers the ruby
        // counter's animator once.
        IAPStore.Give("vc", 30);
        Click(Row + "Gift");
        Assert.Equal(30, IAPStore.GetBalance("vc"));
        Run(0.2f);
        FacebookHost.Request r = Assert.Single(Sent);
        Assert.Equal(("f1", "send", "25 RUBY"), (r.To, r.ObjectType, r.Message));
        Assert.Equal(5, IAPStore.GetBalance("vc"));
        Click(Row + "Gift");
        Run(0.2f);
        Assert.Single(Sent);
        Assert.Equal("notEnoughRuby", SoundManager.Instance.audioSource.played.Last().name);
        Assert.Equal(new[] { "isTrigger" }, ContextMenu.Instance.rubyInfo.GetComponent<Animator>().triggers);
    }

    [Fact]
    public void RowInviteAsksAtMost30FriendsWhoDoNotPlay()
    {
        // Adds 34 friends who do not play. The invite stops at 30 of them, and every recipient is
        // a non-player.
        for (int i = 0; i < 34; i++) FacebookHost.MakeFriends("p1", FacebookHost.AddUser("n" + i, "N", false).Id);
        LogIn();
        Click("Invite");
        Run(0.2f);
        Assert.Equal(30, Sent.Count);
        Assert.All(Sent, q => Assert.False(FacebookHost.Users[q.To].Plays));
        Assert.Equal(INVITE_SUCCESS, events.Last());
        Assert.Contains("Facebook_Invited", Analytics.Sent);
    }

    [Fact]
    public void InviteAndInviteAppUsersAskFriendsWhoPlay()
    {
        LogIn();
        Fb.Invite();
        Fb.InviteAppUsers();
        Run(0.2f);
        // Invite and InviteAppUsers each ask the three friends who play, so each of f1 to f3
        // appears twice.
        Assert.Equal(new[] { "f1", "f1", "f2", "f2", "f3", "f3" }, Sent.Select(q => q.To).OrderBy(t => t));
    }

    [Fact]
    public void FailedConnectivityCheckFiresTheMatchingFailureAndTheErrorPopup()
    {
        LogIn();
        // 25 rubies is exactly one gift. An unchanged balance at the end shows that the failed
        // check spent nothing.
        IAPStore.Give("vc", 25);
        FacebookHost.NetworkUp = false;
        // With the network down, each button raises its own failure event, in click order.
        foreach (string button in new[] { "Gift", "Challenge", "Invite" }) { Click(Row + button); Run(0.2f); }
        Assert.Equal(new[] { GIFT_SEND_FAILED, CHALLENGE_FAILED, INVITE_FAILED }, events.Skip(3));
        Assert.True(ErrorShown);
        Assert.Equal(25, IAPStore.GetBalance("vc"));
    }

    [Fact]
    public void ReceivedGiftShowsAfterItsDelayAndGivesRubiesAllRequestsDeleted()
    {
        // A pending gift request from f2 to p1. Login consumes it, deletes every request, and
        // keeps its popup hidden until the 3-second delay has passed. The popup then shows the
        // sender and 25 rubies, and credits them.
        FacebookHost.AddRequest("f2", "p1");
        LogIn();
        Assert.Empty(FacebookHost.Requests);
        Transform gifts = GiftNotification.Instance.transform;
        GiftPopup popup = Assert.Single(gifts.GetComponentsInChildren<GiftPopup>(true));
        Assert.False(popup.gameObject.activeSelf);
        Run(3f);
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal(("Anna", "25", 25), (popup.userName.text, popup.giftStar.text, IAPStore.GetBalance("vc")));
        Assert.NotNull(popup.userPic.sprite);
        Click("CloseGift");
        Run(0.1f);
        // Closing the gift destroys its popup rather than only hiding it.
        Assert.Empty(gifts.GetComponentsInChildren<GiftPopup>(true));
    }

    [Fact]
    public void ConnectionCheckFiresHostFoundOrUnknownHostGetFriendsStoresFriendsAndInvitables()
    {
        LogIn();
        // Both lists are cleared so the checks below show that GetFriends filled them again.
        // Friends who play go to friendList and Dan goes to invitableFriendList.
        FBManager.Instance.friendList = FBManager.Instance.invitableFriendList = null;
        Fb.GetFriends();
        Fb.CheckFBConnection();
        Run(0.2f);
        Assert.Equal(new[] { "Anna", "Ben", "Cara" }, FBManager.Instance.friendList.Select(f => ((Dictionary<string, object>)f)["name"]));
        Assert.Equal("Dan", ((Dictionary<string, object>)Assert.Single(FBManager.Instance.invitableFriendList))["name"]);
        FacebookHost.NetworkUp = false;
        Fb.CheckFBConnection();
        Run(0.2f);
        // One check with the network up raises HOST_FOUND, and one with it down raises
        // UNKNOWN_HOST.
        Assert.Equal(new[] { HOST_FOUND, UNKNOWN_HOST }, events.Skip(3));
    }
}
