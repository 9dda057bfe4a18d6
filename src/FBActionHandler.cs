/*
 * Drives the Facebook side of the game's UI. A single persistent instance starts the SDK and
 * handles login, logout, likes, invites, score posting and incoming gift requests, and it builds
 * the friends leaderboard as a horizontal list of rows. Most calls go through FBManager, and
 * results come back either as Graph API callbacks here or as FB_EVENTS raised through FireFBEvent,
 * which listeners such as FBEventReceiver turn into further calls like LoadScore. LoadFriends
 * relies on the userCount, scorePresent and userRank left by LoadScorePanel, so friend rows are
 * numbered on after the score rows and skip anyone already listed. Profile pictures are fetched
 * once per user ID and cached in spriteList.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using Facebook.Unity;

public class FBActionHandler : MonoBehaviour
{
    /// <summary>
    /// Raised through FireFBEvent; FBEventReceiver subscribes to it while it is enabled.
    /// </summary>
    public delegate void FBEventHandler(FB_EVENTS events);
    public static event FBEventHandler fbEventHandler;

    /// <summary>
    /// Raised by StartPlay for any subscribers.
    /// </summary>
    public delegate void TapInFightUI();
    public static event TapInFightUI tapInFightUI;

    /// <summary>
    /// FBScrollRow is the row prefab cloned for each leaderboard entry. FBScrollViewList is the
    /// content transform those rows are parented to, and it is shifted horizontally to centre a
    /// rank.
    /// </summary>
    public GameObject FBScrollRow;
    public GameObject FBScrollViewList;

    public GameObject friendList;
    public GameObject connect;
    public GameObject backDrop;
    public GameObject fbButton;
    public ScrollRect friendListScrollRect;

    public Sprite profileBar, userProfileBar;

    public Text connectText;

    /// <summary>
    /// User IDs that already have a row in the current list. LoadScorePanel clears it, and
    /// LoadFriends uses it to skip users who already appear with a score.
    /// </summary>
    private Dictionary<string, bool> scorePresent = new Dictionary<string, bool>();
    public static FBActionHandler Instance;
 
    /// <summary>
    /// Reads through to FBManager, so the two never disagree.
    /// </summary>
    public bool IsLoggedIn { get{ return FBManager.Instance.IsLoggedIn; } }
 
    /// <summary>
    /// Profile picture cache keyed by user ID. It is kept across rebuilds, so a list refresh does
    /// not fetch the same picture again.
    /// </summary>
    public Dictionary<string, Sprite> spriteList = new Dictionary<string, Sprite>();
    /// <summary>
    /// 1-based rank of the logged-in player's row. It is set only in LoadScorePanel when the
    /// player's ID is found, and otherwise keeps its last value.
    /// </summary>
    int userRank;
    int myScore;
    /// <summary>
    /// True while the friend bar is slid open; set by ToggleFBBar.
    /// </summary>
    public static bool isFbOpen = false;
    public int UserCount {
        get { return userCount; }
    }
    /// <summary>
    /// Number of rows built. LoadScorePanel resets it, and it is incremented for each score row and
    /// each new friend row, so it is also the rank shown on the newest row.
    /// </summary>
    int userCount;
    int friendLoadedCount = 0;
    /// <summary>
    /// Closed anchored position of the friend bar, captured in Start from its layout position and
    /// used by ToggleFBBar to slide back.
    /// </summary>
    Vector3 initPos;

    void Start() {
        initPos = friendList.GetComponent<RectTransform>().anchoredPosition;
        isFbOpen = false;
    }

    public static void FireFBEvent(FB_EVENTS events) {
        // The null check covers the case with no subscribers, when the event field is null.
        if (fbEventHandler != null)
            fbEventHandler(events);
    }

    void Awake(){
        // Singleton: the first instance keeps itself across scene loads and starts the SDK once,
        // and any later copy destroys itself.
        if(Instance == null){
            Instance = this;
            DontDestroyOnLoad(gameObject);
            FBManager.Instance.InitFB("YOUR_FACEBOOK_APP_ID");
        }else{
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Slides a RectTransform's anchoredPosition from its current value to position over duration
    /// seconds. t grows by the frame's share of duration: 0.3 s at 60 fps adds about 0.056 per
    /// frame and reaches 1 after about 18 frames. The last step may pass 1, which Vector3.Lerp
    /// clamps, so the object ends exactly on position.
    /// </summary>
    public static IEnumerator MoveTo(GameObject go,Vector3 position, float duration) {
        Vector3 startPosition = go.GetComponent<RectTransform>().anchoredPosition;
        float t = 0f;
        while (t < 1f) {
            t += Time.deltaTime / duration;
            go.GetComponent<RectTransform>().anchoredPosition = Vector3.Lerp(startPosition, position, t);
            yield return null;
        }
    }

    public void ToggleFBBar(Transform fbButton){
        //toggle the scoreboard on and off
        Vector2 positionInfriendListvalue = friendList.GetComponent<RectTransform>().anchoredPosition;
        // An x above 600 means the bar is in its closed spot, so it opens to x = -100. Any x from
        // -100 up to 600, including mid-slide, closes it back to initPos, and below -100 nothing
        // happens. The button's first and second children are swapped on each change.
        if (positionInfriendListvalue.x > 600) {
            isFbOpen = true;
            // The list is recentred on the player's rank before it slides in.
            RepositionFriendList();
            backDrop.SetActive(true);
            fbButton.GetChild(0).gameObject.SetActive(false);
            fbButton.GetChild(1).gameObject.SetActive(true);
            StartCoroutine(MoveTo(friendList, new Vector3(-100,initPos.y,0), 0.3f));

        } else if (friendList.GetComponent<RectTransform>().anchoredPosition.x >= -100) {
            backDrop.SetActive(false);
            fbButton.GetChild(0).gameObject.SetActive(true);
            fbButton.GetChild(1).gameObject.SetActive(false);
            StartCoroutine(MoveTo(friendList, initPos, 0.3f));
            isFbOpen = false;
        }
    }


    public void StartPlay() {
        if (tapInFightUI != null)
            tapInFightUI();
    }

    public void GetFriends() {
        FBManager.Instance.GetFriends();
        GetInvitableFriends();
    }

    public void GetRequests() {
        // Lists the player's pending app requests; each one is handled in RequestResponse.
        FB.API("/me/apprequests?fields=data,from,to,id,object", HttpMethod.GET, RequestResponse);
        
    }

    public void CheckFBConnection() {
        FBManager.Instance.CheckNetConnection();
    }

    /// <summary>
    /// Fetches the object and sender of each pending request. A request whose object has a type is
    /// handled as a gift: it is deleted, then the sender's 128x128 picture is fetched and a gift
    /// notification of 25 is shown with the sender's name. A request with no object is only
    /// deleted. A Graph error at a step ends handling of that request with nothing shown. The
    /// loop's locals are declared per iteration, so each nested callback sees its own request's
    /// values.
    /// </summary>
    public void RequestResponse(IGraphResult result) {
        if (result.Error == null) {
            Dictionary<string, object> response = FBIntegration.Util.DeserializeJSONRequest(result.RawResult);
            List<object> data = response["data"] as List<object>;
            for (int i = 0; i < data.Count; i++) {
                Dictionary<string, object> request = data[i] as Dictionary<string, object>;
                Dictionary<string, object> from = request["from"] as Dictionary<string, object>;
                Dictionary<string, object> to = request["to"] as Dictionary<string, object>;
                string fromName = from["name"] as string;
                string fromID = from["id"] as string;
                string obID = request["id"] as string;
                string toName = to["name"] as string;
                string toID = to["id"] as string;
                FB.API(obID + "?fields=object,from", HttpMethod.GET, (IGraphResult graphResult) => {
                    if (graphResult.Error != null) {}
                    else if (graphResult.ResultDictionary.ContainsKey("object")) {
                        Dictionary<string, object> check = graphResult.ResultDictionary["object"] as Dictionary<string, object>;
                        if (check.ContainsKey("type")) {

                            int starCount = 25;
                            if (check["id"].ToString() == "") {
                                starCount = 25;
                            }

                            // The picture fetch, and so the notification, runs inside the delete's
                            // callback, whether or not the delete succeeded.
                            FB.API(obID, HttpMethod.DELETE, (IGraphResult myGraphresult) => {
                                FB.API(FBIntegration.Util.GetPictureURL(fromID.ToString(), 128, 128), HttpMethod.GET, (IGraphResult pictureResult) => {
                                    if (pictureResult.Error != null) {} 
                                    else {
                                        // The 128x128 rect matches the size requested from
                                        // GetPictureURL; pivot (0,0) is the bottom-left corner.
                                        Sprite spriteData = Sprite.Create(pictureResult.Texture, new Rect(0, 0, 128, 128), new Vector2(0, 0));
                                        GiftNotification.Instance.ShowGiftNotif(fromName, spriteData, starCount);
                                    }
                                });
                            });
                        }
                    }else {
                        FB.API(obID, HttpMethod.DELETE,(IGraphResult myGraphresult) => { });
                    }
                });
            }
        }
    }

    public static void GetInvitableFriends()
    {
        string query = "/me/invitable_friends?fields=id,first_name";
        FB.API(query, HttpMethod.GET, GetInvitableFriendsCallback);
    }

    /// <summary>
    /// On error the previous invitable list in FBManager is left unchanged; on success the raw
    /// "data" list replaces it.
    /// </summary>
    static void GetInvitableFriendsCallback(IGraphResult result)
    {
        if (result.Error != null)
        {
            return;
        }
        object data;
        if (result.ResultDictionary.TryGetValue("data", out data))
        {
            FBManager.Instance.invitableFriendList = (List<object>)data;
        }
    }

    public void FBLogin() {
        // Hides the connect prompt before login; FBEventReceiver shows it again on LOGIN_FAILED.
        // The PlayerPrefs flag records that the login button was pressed.
        connect.SetActive(false);
        PlayerPrefs.SetInt("FBLoginPressed", 1);
        FBManager.Instance.LogInFB();
    }

    // This is a logout function when the user log outs of his facebook account
    public void FBLogout() {
        // Clears the SDK session and FBManager's flag before firing LOGOUT, so listeners see
        // IsLoggedIn as false. FBEventReceiver then hides the rows and shows the connect prompt.
        FB.LogOut();
        FBManager.Instance.IsLoggedIn = false;
        FireFBEvent(FB_EVENTS.LOGOUT);
    }

    /// <summary>
    /// Uses Android's PackageManager through JNI to walk the installed package list and reports
    /// whether any entry has the given package name.
    /// </summary>
    private bool checkPackageAppIsPresent(string package) {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject pm = currentActivity.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject installed = pm.Call<AndroidJavaObject>("getInstalledPackages", 0);
        int numInstalledPackages = installed.Call<int>("size");
        for (int i = 0; i < numInstalledPackages; i++) {
            AndroidJavaObject cur = installed.Call<AndroidJavaObject>("get", i);
            string next = cur.Get<string>("packageName");
            if (next.CompareTo(package) == 0) {
                return true;
            }
        }
        return false;
    }

    public void FBLike() {

        bool isFB = checkPackageAppIsPresent("com.facebook.katana");
        
        if (isFB) {   
            Application.OpenURL("fb://page/YOUR_FACEBOOK_PAGE_ID");
        } else {
            Application.OpenURL("https://www.facebook.com/YOUR_FACEBOOK_PAGE");
        }

    }

    public void ShareHighScoreOnFB(){
        ShareScoreOnFB(ScoreManager.highScore);
    }

    public void ShareScoreOnFB (int score){
        FBManager.Instance.ShareScoreOnFB(delegate(bool success) {
            if (success){}
        }, score);
    }

    public void Invite() {
        FBManager.Instance.InviteAppUsers();
    }

    public void InviteAppUsers() {
        FBManager.Instance.InviteAppUsers();
    }

    /// <summary>
    /// Both lists are set to null so WaitForLoadScorePanel, which polls scoresList, waits for the
    /// fresh query instead of building from old data.
    /// </summary>
    public void LoadScore() {
        FBManager.Instance.scoresList = null;
        FBManager.Instance.friendList = null;
        FBManager.Instance.QueryScores();
        GetInvitableFriends();
    }

    public void SendScore(int score) {
        // Posting goes through the login and permission checks in PublishPermission.
        PublishPermission(score);
    }

    /// <summary>
    /// Polls once per frame until QueryScores fills scoresList, then rebuilds the panel. If the
    /// list never arrives, the coroutine keeps waiting.
    /// </summary>
    IEnumerator WaitForLoadScorePanel(){
        // Wait till scorelist is updated
        while (FBManager.Instance.scoresList == null){
            yield return null;
        }
        LoadScorePanel();
    }

    public void DeleteInfo() {
        // Rows are only deactivated, not destroyed; LoadScorePanel destroys them on the next
        // rebuild.
        for (int i = 0; i < FBScrollViewList.transform.childCount; ++i) {
            FBScrollViewList.transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    public void UpdateScoreLocalization() {
        // Rewrites the text on existing rows after a language change. Score text is rebuilt only
        // on rows that already show a score, so rows left blank for a zero score stay blank, and
        // the player's own row gets the localized "you" label.
        connectText.text = Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.connect));
        for (int i = 0; i < FBScrollViewList.transform.childCount; ++i) {
            DataFB dta = FBScrollViewList.transform.GetChild(i).GetComponent<DataFB>();
            if(dta.scoreText.text.ToString() != string.Empty)
                dta.scoreText.text = Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.score))+"    "+ dta.score;

            if (dta.ID == FBManager.Instance.ID) {
                dta.userName.text = Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.you));
            }
        }
    }

    /// <summary>
    /// Offsets the list so the player's row lands at the content's origin: position = ((userCount -
    /// 1) / 2 - (userRank - 1)) * 492. With 5 rows, rank 1 gives 984, rank 3 gives 0 and rank 5
    /// gives -984, so each rank step moves the list by 492 units.
    /// </summary>
    public void RepositionFriendList() {
        float num = (userCount-1)/2.0f;
        float position = (num - (userRank - 1)) * 492;
        
        FBScrollViewList.transform.localPosition = new Vector3(position, FBScrollViewList.transform.localPosition.y, 0);
    }

    /// <summary>
    /// Appends a row for each friend in FBManager.friendList whose ID is not yet listed, numbering
    /// on from the score rows. These friends get score 0 and a blank score text. friendList must be
    /// non-null, and scorePresent must hold the IDs from the last LoadScorePanel.
    /// </summary>
    public void LoadFriends() {

        foreach (object friendFB in FBManager.Instance.friendList) {
            Dictionary<string, object> friend_list = (Dictionary<string, object>)friendFB;
            int score = 0;
            string localName = string.Empty;
            string myID = string.Empty;

            // Retreive the data for both name and ID
            localName = friend_list["name"].ToString();
            myID = friend_list["id"].ToString();
          


            if (scorePresent.ContainsKey(myID)) continue;
            scorePresent[myID] = true;
            userCount++;
            // This is called if one learderboard data for a user is queried. 
            // First instatiate the whole Data Object
            GameObject ObjData = Instantiate(FBScrollRow);
            ObjData.transform.SetParent(FBScrollViewList.transform);

            // Correct the position of the Data Object, required when using the perspective camera
            // as the z axis of the camera changes the scale vector of the Object
            ObjData.transform.localScale = UnityEngine.Vector3.one;
            ObjData.transform.localRotation = Quaternion.identity;
            ObjData.transform.localPosition = UnityEngine.Vector3.zero;

            ObjData.transform.GetChild(0).GetComponent<Image>().sprite = profileBar;

            // Then put the acquired data into the respective TextUI Component
            DataFB userData = ObjData.GetComponent<DataFB>();
            userData.userName.text = localName;

            userData.rank.text = userCount.ToString();
            userData.scoreText.text = Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.score))+"    " + score;
            userData.scoreText.text = string.Empty;
            // We also store the ID for future use at different contexts
            userData.ID = myID;
            userData.score = score.ToString();

            // This will be the component we want to set the profile picture in
            Image UserAvatar = userData.userPic;

            // Recentring uses userRank from the last score build, while userCount grows with each
            // friend added; see RepositionFriendList.
            float num = (userCount-1)/2.0f;
            float position = (num - (userRank - 1)) * 492;
            // Elastic movement would pull the content back toward its bounds after the jump.
            // Switching to Unrestricted for 0.1 s lets the new position stand before MakeElastic
            // restores elastic movement.
            friendListScrollRect.GetComponent<ScrollRect>().movementType = ScrollRect.MovementType.Unrestricted;
            Invoke("MakeElastic", 0.1f);
            
            FBScrollViewList.transform.localPosition = new Vector3(position, FBScrollViewList.transform.localPosition.y, 0);
            if (!spriteList.ContainsKey(myID)) {
                // Only uncached IDs hit the Graph API. The check on UserAvatar matters because a
                // rebuild may destroy the row before the picture arrives, and a destroyed Unity
                // object tests false.
                FB.API(FBIntegration.Util.GetPictureURL(myID, 128, 128), HttpMethod.GET,
                    (IGraphResult pictureResult) => {
                        if (pictureResult.Error != null) {}
                        else {
                            Sprite spriteData = Sprite.Create(pictureResult.Texture, new Rect(0, 0, 128, 128),new Vector2(0, 0));
                            // The same ID may already have been set by an earlier request still
                            // in flight; the later picture replaces it.
                            spriteList[myID] = spriteData;
                            if (UserAvatar) {
                                UserAvatar.sprite = spriteList[myID];
                            }
                        }
                    });
            }else {

                UserAvatar.sprite = spriteList[myID];
            }
        }
    }

    /// <summary>
    /// Invoked with a delay after each recentring jump.
    /// </summary>
    public void MakeElastic() {
        friendListScrollRect.GetComponent<ScrollRect>().movementType = ScrollRect.MovementType.Elastic;
    }

    /// <summary>
    /// Rebuilds the leaderboard from FBManager.scoresList, which must be non-null. Old rows are
    /// destroyed, userCount and scorePresent are reset, and each entry becomes a row ranked by its
    /// position in the list. A score of "0" shows a blank score text. The player's own row gets
    /// userProfileBar, the "you" label, and invite and logout buttons instead of challenge, and the
    /// list is recentred on it.
    /// </summary>
    public void LoadScorePanel(){
        // If there were some data present in the Scroll View
        // Delete them
        foreach (Transform child in FBScrollViewList.transform) {
            // Destroy is deferred to the end of the frame, so these children still exist while the
            // new rows are added.
            GameObject.Destroy(child.gameObject);
        }

        userCount = 0;
        scorePresent.Clear();
        foreach (object sc in FBManager.Instance.scoresList) {
            userCount++;
            Dictionary<string, object> friend_score = (Dictionary<string, object>)sc;

            // Gather the required data
            string score = string.Empty;
            string query_username = string.Empty;
            string myID = string.Empty;

            Dictionary<string, object> getUser = (Dictionary<string, object>)friend_score["user"];
            score = friend_score["score"].ToString();
            query_username = getUser["name"].ToString();
            myID = getUser["id"].ToString();


            // This is called if one learderboard data for a user is queried. 
            // First instatiate the whole Data Object
            GameObject ObjData = Instantiate(FBScrollRow);
            ObjData.transform.SetParent(FBScrollViewList.transform);

            // Correct the position of the Data Object, required when using the perspective camera
            // as the z axis of the camera changes the scale vector of the Object
            ObjData.transform.localScale = UnityEngine.Vector3.one;
            ObjData.transform.localRotation = Quaternion.identity;
            ObjData.transform.localPosition = UnityEngine.Vector3.zero;
            
            ObjData.transform.GetChild(0).GetComponent<Image>().sprite = profileBar;
            // Then put the acquired data into the respective TextUI Component
            DataFB userData = ObjData.GetComponent<DataFB>();
            userData.userName.text = query_username;
            userData.rank.text = userCount.ToString();
            userData.ID = myID;
            userData.scoreText.text = Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.score)) +"    "+ score;
            if (int.Parse(score) == 0 || score == string.Empty)
                userData.scoreText.text = string.Empty;
            userData.score = score;

            // We also store the ID for future use at different contexts
            scorePresent[myID] = true;

            // This will be the component we want to set the profile picture in
            Image UserAvatar = userData.userPic;
            // If the ID is same as the ID of the one of the player who has logged in
            // then we highlight the bar with a different sprite.
            if (userData.ID == FBManager.Instance.ID) {
                ObjData.transform.GetChild(0).GetComponent<Image>().sprite = userProfileBar;
                userRank = userCount;

                userData.challengeButton.SetActive(false);
                userData.userName.text = Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.you));
                userData.inviteButton.SetActive(true);
                userData.logoutButton.SetActive(true);

				// Uses the full list count rather than userCount, which is still counting up, so
				// the offset matches the finished list: 4 entries with the player second give (1.5
				// - 1) * 492 = 246.
				float num = (FBManager.Instance.scoresList.Count-1)/2.0f;
                float position = (num - (userRank - 1)) * 492;
				friendListScrollRect.GetComponent<ScrollRect>().movementType = ScrollRect.MovementType.Unrestricted;
				Invoke("MakeElastic", 0.1f);
				
				FBScrollViewList.transform.localPosition = new Vector3(position, FBScrollViewList.transform.localPosition.y, 0);
            }
            
            if (!spriteList.ContainsKey(myID)) {
                FB.API(FBIntegration.Util.GetPictureURL(myID, 128, 128), HttpMethod.GET,
                    (IGraphResult pictureResult) =>{
                        if (pictureResult.Error != null) {}
                        else {
                            Sprite spriteData = Sprite.Create(pictureResult.Texture, new Rect(0, 0, 128, 128),new Vector2(0, 0));
                            spriteList[myID] = spriteData;
                            if (UserAvatar) {
                                UserAvatar.sprite = spriteList[myID];
                            }
                        }
                    });
            }else {
                UserAvatar.sprite = spriteList[myID];
            }

        }
    }

    public void Challenges() {
        // Passes no recipient list, unlike DataFB.ChallengeThisUser, which passes a single ID.
        FBManager.Instance.RequestChallenge(null, 0);
    }

    // The way to know if the permissions is granted or not
    public void PublishPermission(int score) {
        // Nothing is posted while logged out or for a zero score.
        if(!Instance.IsLoggedIn || score == 0) return;
        // Kept for PublishAuthCallBack, which runs after the permission dialog and receives no
        // score argument.
        myScore = score;
        // The score is posted at once if the current token already has publish_actions; otherwise
        // publish_actions is asked for first.
        if (AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions")) {
            FBManager.Instance.SendScore(score);
        } else {
            FB.LogInWithPublishPermissions(new List<string>(){"publish_actions"}, PublishAuthCallBack);
        }
    }

    void PublishAuthCallBack(ILoginResult result) {
        // A login error posts nothing; otherwise the score saved by PublishPermission is sent.
        if (result.Error != null) {
        } else {
            FBManager.Instance.SendScore(myScore);
        }
    }
}
