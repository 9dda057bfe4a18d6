/*
 * Wraps the Facebook Unity SDK in one persistent component that handles init, login, profile
 * fetch, sharing, invites, gift and challenge requests, and friend and score queries. Each public
 * call starts an SDK request, and a private callback sorts the result into an FB_EVENTS value sent
 * through FBActionHandler.FireFBEvent. Fetched data such as ProfileName, ID, AppLinkURL,
 * scoresList and friendList is stored on the instance. InitFB must run before the other calls, and
 * GetProfile refreshes AppLinkURL, which Share and Invite read. SendGift, RequestChallenge and
 * InviteNonAppUsers first probe the Graph API through CheckFBNet and fire a failure event when the
 * probe fails.
 */
using UnityEngine;
using Facebook.Unity;
using System.Collections.Generic;
using System.Linq;

public class FBManager : MonoBehaviour {

	/// <summary>
	/// Assigned only in Awake, so whichever FBManager woke most recently is the one Instance
	/// returns.
	/// </summary>
	static FBManager _instance;

	private const string DEFAULT_APP_LINK = "https://fb.me/APP_LINK_ID";

	public static bool fbInitCalled = false;
	public bool IsLoggedIn { get; set; }
	public string ProfileName { get; set; }
	public string ID { get; set; }
	public string Score { get; set; }
	public Sprite ProfilePic { get; set; }
	public string AppLinkURL { get; set; } = DEFAULT_APP_LINK;
	public List<object> scoresList { get; set; }
	public List<object> friendList { get; set; } //List of my friends playing this game
	public List<object> invitableFriendList { get; set; }
	/// <summary>
	/// True while a CheckFBNet probe is pending. A second CheckFBNet call made during that time
	/// returns without ever invoking its callback.
	/// </summary>
	private bool isFBChecking;

	public static FBManager Instance
	{
		get
		{
			// AddComponent runs Awake immediately, and Awake assigns _instance, so the new
			// component is returned on this same call.
			if (_instance == null) {
				GameObject go = new GameObject ("FBManager");
				go.AddComponent<FBManager> ();
			}
			return _instance;
		}
	}

	void Awake() {
		// Keeps the manager, and its cached login and profile state, alive across scene loads.
		DontDestroyOnLoad (gameObject);
		_instance = this;
	}

	/// <summary>
	/// If the SDK is already initialized, this only copies the current login state and logs an app
	/// activation; it does not call FB.Init again.
	/// </summary>
	public void InitFB (string appID = "") {
		if (!FB.IsInitialized) {
			// Initialize the Facebook SDK
			if (appID == string.Empty) {
				FB.Init (SetInit, OnHideUnity);
			} 
			else {
				// In this overload the hide callback comes before the init callback, which is the
				// reverse of the short overload above.
				FB.Init (appID, true, true, true, false, false, null, "en_US", OnHideUnity, SetInit);
			}
		} else {
			IsLoggedIn = FB.IsLoggedIn;
			FB.ActivateApp ();
		}
	}

	/// <summary>
	/// Sends a minimal Graph request as a connectivity and session probe. The callback gets true
	/// only when the request was neither cancelled nor returned a non-empty error.
	/// </summary>
	public void CheckFBNet(System.Action<bool> success)
	{
		if (isFBChecking)
			return;
		isFBChecking = true;
		FB.API ("/me?fields=first_name", HttpMethod.GET, delegate(IGraphResult result) {
			isFBChecking = false;
			if (result.Cancelled || !string.IsNullOrEmpty(result.Error)) {
				success(false);
			} else {
				success(true);
			}
		});
	}

	public void LogInFB () {
		var perms = new List<string>(){"public_profile", "user_friends"};
		FB.LogInWithReadPermissions(perms, AuthCallBack);
	}

	/// <summary>
	/// Login success fires no event here. LOGIN_SUCCESS comes later from DisplayUsername, once
	/// GetProfile's request has returned.
	/// </summary>
	void AuthCallBack(IResult result) {
		if (result.Error != null) {
			// A network error fires CONNECTION_FAILURE first and then LOGIN_FAILED as well.
			if(result.Error.Contains("CONNECTION_FAILURE") || result.Error.Contains("ERR_NAME_NOT_RESOLVED") || result.Error.Contains("ERR_INTERNET_DISCONNECTED"))
			{
				FBActionHandler.FireFBEvent(FB_EVENTS.CONNECTION_FAILURE);
			}
			FBActionHandler.FireFBEvent(FB_EVENTS.LOGIN_FAILED);
			Instance.IsLoggedIn = false;
		} else {
			if (FB.IsLoggedIn) {
				IsLoggedIn = true;
				GetProfile ();

				// Asks for publish_actions in a second login step when the token lacks it. The
				// result of that step is ignored.
				if (!AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions")) {
					var perms = new List<string>(){"publish_actions"};
					FB.LogInWithPublishPermissions(perms,lresult => {
					});
				}
			} else {
				Instance.IsLoggedIn = false;
				FBActionHandler.FireFBEvent(FB_EVENTS.LOGIN_FAILED);
			}
		}
	}

	/// <summary>
	/// Runs once FB.Init completes; an existing session is picked up by fetching the profile, which
	/// in turn fires the login events.
	/// </summary>
	void SetInit() {
		
		if (FB.IsLoggedIn) {
			GetProfile ();
			FB.ActivateApp();
		}
		IsLoggedIn = FB.IsLoggedIn;
	}

	/// <summary>
	/// Stops game time while the SDK hides the game. When the game is shown again, timeScale is set
	/// back to 1, not to whatever value it had before.
	/// </summary>
	void OnHideUnity(bool isGameShown) {
		if (!isGameShown) {
			Time.timeScale = 0;
		} else {
			Time.timeScale = 1;
		}
	}

	public void FetchUserID(){
		FB.API ("/me?fields=first_name", HttpMethod.GET, InstertUserID);
	}

	/// <summary>
	/// Fills the same fields as DisplayUsername but fires no event. On error, the previous values
	/// are kept.
	/// </summary>
	public void InstertUserID (IResult result) {
		if (result.Error == null) {
			ProfileName = "" + result.ResultDictionary ["first_name"];
			ID = "" + result.ResultDictionary ["id"];
		}
	}

	/// <summary>
	/// Sends two independent requests, and they can complete in either order.
	/// </summary>
	public void GetProfile () {
		FB.API ("/me?fields=first_name", HttpMethod.GET, DisplayUsername);
		FB.GetAppLink(DealWithAppLink);
	}


	public void CheckNetConnection() {
		FB.API ("/me?fields=first_name", HttpMethod.GET, GetUserInfo);
	}
	
	/// <summary>
	/// Only an UnknownHostException error raises an event. Other errors fire nothing.
	/// </summary>
	void GetUserInfo (IResult result) {
		if (result.Error == null) {
			FBActionHandler.FireFBEvent(FB_EVENTS.HOST_FOUND);
		}else if (result.Error.Contains("UnknownHostException")) {
			FBActionHandler.FireFBEvent(FB_EVENTS.UNKNOWN_HOST);
			return;
		}
	}

	/// <summary>
	/// AppLinkURL holds the default link until this runs. Share and Invite build a Uri from it.
	/// </summary>
	void DealWithAppLink(IAppLinkResult result)
	{
		// A null or empty URL falls back to the default link, so this method never leaves
		// AppLinkURL empty.
		if (!System.String.IsNullOrEmpty(result.Url)) {
			AppLinkURL = result.Url;
		}
		else {
			AppLinkURL = DEFAULT_APP_LINK;
		}
	}

	/// <summary>
	/// This is where LOGIN_SUCCESS fires, for both a new login and a restored session.
	/// </summary>
	void DisplayUsername (IResult result) {
		if (result.Error == null) {
			ProfileName = "" + result.ResultDictionary ["first_name"];
			ID = "" + result.ResultDictionary ["id"];
			FBActionHandler.FireFBEvent(FB_EVENTS.LOGIN_SUCCESS);
		} else {
			Instance.IsLoggedIn = false;
			FBActionHandler.FireFBEvent(FB_EVENTS.LOGIN_FAILED);
		}
	}

	void DisplayProfilePic (IGraphResult result) {
		if (result.Texture != null) {
			// Cuts a 128 by 128 region from the bottom-left corner of the texture, with the pivot
			// at that corner, so the texture needs to be at least that size.
			ProfilePic = Sprite.Create (result.Texture, new Rect(0,0,128,128), new Vector2(0,0));

		}
	}

	/// <summary>
	/// Shares AppLinkURL, so until GetProfile's app link request returns, the default link is used.
	/// </summary>
	public void Share(){
		FB.FeedShare (
			string.Empty,
			new System.Uri(AppLinkURL),
			"Hello this is the title",
			"This is the caption",
			"Check out this game",
			new System.Uri ("https://media.example/common/fb/carpenter.png"),
			string.Empty,
			ShareCallback
		);
		
	}

	/// <summary>
	/// Checks cancelled first, then error, then a non-empty raw result. A result that matches none
	/// of these fires no event.
	/// </summary>
	void ShareCallback (IResult result) {
		if (result.Cancelled) {
			FBActionHandler.FireFBEvent(FB_EVENTS.SHARE_CANCELLED);
		} else if (!string.IsNullOrEmpty (result.Error)) {
			FBActionHandler.FireFBEvent(FB_EVENTS.SHARE_FAILED);
		} else if (!string.IsNullOrEmpty (result.RawResult)) {
			FBActionHandler.FireFBEvent(FB_EVENTS.SHARE_SUCCESS);
		}
		
	}

	//Invite a user who hasn't played the game yet
	public void Invite () {
		FB.Mobile.AppInvite (new System.Uri (AppLinkURL), new System.Uri ("https://media.example/common/fb/carpenter.png"),InviteCallback);
	}

	/// <summary>
	/// The request message is "25 " followed by the localized currency text.
	/// </summary>
	public void SendGift(List<string> IDs = null)
	{
        Instance.CheckFBNet (success => {
            if (success) {
                FB.AppRequest ("25 " + Localize.Instance.GetTextValue (Localize.GetMemberName(() => Messages.currency)), OGActionType.SEND, string.Empty, IDs, string.Empty, Localize.Instance.GetTextValue (Localize.GetMemberName(() => Messages.send_gift)), SendGiftCallback);
            } else {
                FBActionHandler.FireFBEvent (FB_EVENTS.GIFT_SEND_FAILED);
            }
        });
	}

	void SendGiftCallback (IAppRequestResult result) {
		object obj;
		// Only the presence of a key matters, and keys are checked in the order cancelled, error,
		// request.
		if (result.ResultDictionary.TryGetValue("cancelled", out obj))
		{
			FBActionHandler.FireFBEvent(FB_EVENTS.GIFT_SEND_CANCELLED);
		}
		else if (result.ResultDictionary.TryGetValue("error", out obj))
		{
			FBActionHandler.FireFBEvent(FB_EVENTS.GIFT_SEND_FAILED);
		}
		else if (result.ResultDictionary.TryGetValue("request", out obj) )
		{
			FBActionHandler.FireFBEvent(FB_EVENTS.GIFT_SEND_SUCCESS);
		}
	}

	public string Replace100(string str, int index, int length, string replace) {
		return str.Remove(index, Mathf.Min(length, str.Length - index)).Insert(index, replace);
	}

	public void ShareScoreOnFB(System.Action<bool> success, int score) {
		
		string message = Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.just_managed_a_score));
		// The first "100" in the localized template is replaced by the score. A score of 0
		// replaces the whole message with the download text below.
		message = Replace100(message, message.IndexOf ("100"), 3,score.ToString());

		if (score == 0) {
			message = Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.download_this_amazing_game));
		}

		// Links to the fixed default app link rather than AppLinkURL.
		FB.ShareLink (
			link: new System.Uri("https://fb.me/APP_LINK_ID"),
			linkName: Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.shared_title)),
			linkDescription: message,
			picture: new System.Uri ("https://media.example/common/fb/carpenter.png"),
			callback: delegate(IShareResult result) {
				// The cancel or fail event fires before the caller's callback. On success, the
				// callback runs before SHARE_SUCCESS fires.
				if (result.Cancelled) {
					FBActionHandler.FireFBEvent(FB_EVENTS.SHARE_CANCELLED);
				} else if (!string.IsNullOrEmpty (result.Error)) {
					FBActionHandler.FireFBEvent(FB_EVENTS.SHARE_FAILED);
				}

				if (result.Cancelled || !string.IsNullOrEmpty (result.Error)) {
					success(false);

				} else {
					success(true);
					FBActionHandler.FireFBEvent(FB_EVENTS.SHARE_SUCCESS);
				}
			});
	}	


	public void RequestChallenge(List<string> IDs = null, int highScore = 0)
	{
		string data = string.Empty;


		string message = Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.just_managed_a_score));
		message = Replace100(message, message.IndexOf ("100"), 3, highScore.ToString());
		if (highScore == 0) {
			message = Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.download_this_amazing_game));
		}

		string title = Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.challenge));
		// Attaches the score as JSON data, for example highScore 350 gives
		// {"challenge_score":350}.
		data = "{\"challenge_score\":" + highScore + "}";
		Instance.CheckFBNet (success => {
            if (success) {
                FB.AppRequest ( message:message,
                               to: IDs,
                               filters: null,
                               maxRecipients: null,
                               data: data,
                               title: title,
                               callback: AppRequestCallback
                              );
            } else {
                FBActionHandler.FireFBEvent(FB_EVENTS.CHALLENGE_FAILED);
            }
        });
	}

	void AppRequestCallback (IAppRequestResult result) {
		// The error is checked before the dictionary keys. A result with no cancelled or request
		// key and no error fires nothing.
		if (result.Error != null) {
			Debug.LogError (result.Error);
			FBActionHandler.FireFBEvent(FB_EVENTS.CHALLENGE_FAILED);
			return;
		}

		object obj;
		if (result.ResultDictionary.TryGetValue("cancelled", out obj))
		{
			FBActionHandler.FireFBEvent(FB_EVENTS.CHALLENGE_CANCELLED);
		}
		else if (result.ResultDictionary.TryGetValue("request", out obj) )
		{
			FBActionHandler.FireFBEvent(FB_EVENTS.CHALLENGE_SUCCESS);
		}
	}

	void InviteCallback (IResult result) {
		if (result.Cancelled) {
			FBActionHandler.FireFBEvent(FB_EVENTS.INVITE_CANCELLED);
		} else if (!string.IsNullOrEmpty (result.Error)) {
			FBActionHandler.FireFBEvent(FB_EVENTS.INVITE_FAILED);
		} else if (!string.IsNullOrEmpty (result.RawResult)) {
			FBActionHandler.FireFBEvent(FB_EVENTS.INVITE_SUCCESS);
		}
		
	}

	public void InviteNonAppUsers()
	{
        Instance.CheckFBNet (success => {
            if (success) {
                string message = Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.download_this_amazing_game));

                // Offers only friends who don't use the app, with at most 30 recipients per
                // request.
                var filters  = new List<object>(){ "app_non_users" };
                FB.AppRequest(message: message,
                              to: null,
                              filters: filters,
                              maxRecipients: 30,
                              data: null,
                              title: Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.invite_your_friends)),
                              callback: InviteAppUsersCallback);
            } else {
                FBActionHandler.FireFBEvent(FB_EVENTS.INVITE_FAILED);
            }
        });
	}

	//Uninstalled or newly joined friends who are playing this game
	public void InviteAppUsers()
	{
        // Unlike InviteNonAppUsers, this skips the CheckFBNet probe, sets no title, sets no
        // recipient limit and offers friends who already use the app.
        string message = Localize.Instance.GetTextValue(Localize.GetMemberName(() => Messages.invite_your_friends));

		var filters  = new List<object>(){ "app_users" };
		FB.AppRequest(message: message,
			              to: null,
			              filters: filters,
			              maxRecipients: null,
			              data: null,
			              title: null,
			              callback: InviteAppUsersCallback);
	}

	/// <summary>
	/// Shared by both invite methods; the precedence is cancelled, error, then non-empty raw
	/// result.
	/// </summary>
	void InviteAppUsersCallback (IAppRequestResult result) {
		if (result.Cancelled) {
			FBActionHandler.FireFBEvent(FB_EVENTS.INVITE_CANCELLED);
		} else if (!string.IsNullOrEmpty (result.Error)) {
			FBActionHandler.FireFBEvent(FB_EVENTS.INVITE_FAILED);
		} else if (!string.IsNullOrEmpty (result.RawResult)) {
			FBActionHandler.FireFBEvent(FB_EVENTS.INVITE_SUCCESS);
		}
		
	}

	/// <summary>
	/// Starts a chain in which the scores request, once it succeeds, triggers a /me/friends request
	/// in ScoresCallback.
	/// </summary>
	public void QueryScores()
	{
		FB.API("/app/scores?fields=score", HttpMethod.GET,ScoresCallback);
	}
	
	void ScoresCallback(IResult result) 
	{
		if(result.Error != null)
		{
			Debug.LogError(result.Error);
			FBActionHandler.FireFBEvent(FB_EVENTS.FRIEND_SCORE_FAILED);
			return;
		}

		// The score panel is loaded only after scoresList has been replaced.
		scoresList = FBIntegration.Util.DeserializeScores(result.RawResult);

		FBActionHandler.Instance.LoadScorePanel();
		FBActionHandler.FireFBEvent(FB_EVENTS.FRIEND_SCORE_SUCCESS);

		// This runs only when the scores request succeeded; a scores failure means the friend list
		// is never requested.
		FB.API ("/me/friends", HttpMethod.GET, FriendListCallback);
	}

	void FriendListCallback(IResult result) 
	{
		if(result.Error != null)
		{
			Debug.LogError(result.Error);
			FBActionHandler.FireFBEvent(FB_EVENTS.FRIEND_LIST_FAILED);
			return;
		}
		// FRIEND_LIST_SUCCESS fires before friendList is reassigned, so handlers of that event
		// still see the previous list. LoadFriends runs after the list is reassigned.
		FBActionHandler.FireFBEvent(FB_EVENTS.FRIEND_LIST_SUCCESS);
		friendList = FBIntegration.Util.DeserializeScores(result.RawResult);
		FBActionHandler.Instance.LoadFriends();
	}

	public void GetFriends()
	{
		// Returns only the first page of ten friends, with 128px pictures. The callback keeps
		// them in friendList.
		string queryString = "/me/friends?fields=id,first_name,picture.width(128).height(128)" + "&limit=10";
		FB.API(queryString,HttpMethod.GET,GetFriendsCallback);
	}
	
	/// <summary>
	/// Errors are only logged here; no event fires. This callback writes friendList, the same field
	/// FriendListCallback writes, so whichever response arrives last wins.
	/// </summary>
	void GetFriendsCallback(IGraphResult result) 
	{
		if(result.Error != null)
		{
			Debug.LogError(result.Error);
			return;
		}
		friendList = FBIntegration.Util.DeserializeScores(result.RawResult);
	}

	private void checkSendScorePermission() {
		if (AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions")) {
		}
	}

	public void SendScore(int score)
	{
		// Reads the stored score before posting a new one. Example: with a stored 120, sending 120
		// fires SCORE_SEND_FAILED without posting, while sending 150 posts "150".
		FB.API("/me/scores?fields=score", HttpMethod.GET, result =>
		       {
			if (result.Error != null) {
				FBActionHandler.FireFBEvent(FB_EVENTS.SCORE_SEND_FAILED);
				Debug.LogError (result.Error);
				return;
			}
			var parsed = SimpleJSON.JSON.Parse (result.RawResult);
			// Treats the first entry of the response as the current user and refreshes ProfileName
			// and ID from it.
			ProfileName = "" + parsed["data"][0]["user"]["name"];
			ID = "" + parsed["data"][0]["user"]["id"];
			if (parsed["data"][0]["score"].AsInt >= score) {
				FBActionHandler.FireFBEvent(FB_EVENTS.SCORE_SEND_FAILED);
				return;
			}
			
			var dict = new Dictionary<string, string> ();
			dict["score"] = "" + score;
			// Posts the score as form data. SCORE_SEND_SUCCESS fires only after this POST returns
			// without an error.
			FB.API("/me/scores", HttpMethod.POST,
			       result1 =>
			{
				if (result1.Error != null) {
					FBActionHandler.FireFBEvent(FB_EVENTS.SCORE_SEND_FAILED);
					Debug.LogError (result1.Error);
					return;
				} 
				FBActionHandler.FireFBEvent(FB_EVENTS.SCORE_SEND_SUCCESS);
			},
			dict
			);
		});
	}
}
