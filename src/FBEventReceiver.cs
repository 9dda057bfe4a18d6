/*
 * Turns Facebook events raised by FBActionHandler into follow-up work. After login it reloads
 * scores and requests, after a login failure or logout it shows the connect prompt, and it moves
 * the "vc" balance on gifts. It also reports some events to analytics and shows a shared network
 * error popup for failures. Events with empty cases are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class FBEventReceiver : MonoBehaviour {
    void OnEnable() {
        // Subscribing only while enabled, and unsubscribing in OnDisable, keeps the static event
        // from calling a disabled or destroyed receiver.
        FBActionHandler.fbEventHandler += FBEventReceived;
    }

    void OnDisable() {
        FBActionHandler.fbEventHandler -= FBEventReceived;
    }

    void FBEventReceived(FB_EVENTS events) {
        switch (events) {
            case FB_EVENTS.LOGIN_SUCCESS:
                com.ralvetro.services.Analytics.AnalyticsService.Report("Facebook_Logged_In");
                FBActionHandler.Instance.LoadScore();
                FBActionHandler.Instance.GetRequests();
                break;

            case FB_EVENTS.LOGIN_FAILED:
                FBActionHandler.Instance.DeleteInfo();
                FBActionHandler.Instance.connect.SetActive(true);
                break;
            case FB_EVENTS.LOGOUT:
                FBActionHandler.Instance.DeleteInfo();
                FBActionHandler.Instance.connect.SetActive(true);
                break;
            case FB_EVENTS.GIFT_SEND_SUCCESS:
                // The 25 "vc" are taken only after the send succeeds; DataFB.SendGiftToThisUser
                // checks that the balance is at least 25 before sending.
                IAPStore.Take("vc", 25);
                com.ralvetro.services.Analytics.AnalyticsService.Report("Facebook_Gift_Given");
                break;
            case FB_EVENTS.GIFT_SEND_FAILED:
                ShowError();
                break;
            case FB_EVENTS.CHALLENGE_SUCCESS:
                com.ralvetro.services.Analytics.AnalyticsService.Report("Facebook_Challenged");
                break;
            case FB_EVENTS.CHALLENGE_FAILED:
                ShowError();
                break;
            case FB_EVENTS.FRIEND_SCORE_SUCCESS:
                FBActionHandler.Instance.connect.SetActive(false);
                break;
            case FB_EVENTS.FRIEND_SCORE_FAILED:
                break;
            case FB_EVENTS.FRIEND_LIST_SUCCESS:
                break;
            case FB_EVENTS.FRIEND_LIST_FAILED:
                break;
            case FB_EVENTS.SCORE_SEND_SUCCESS:
                // Reloading after a successful post refreshes the leaderboard with the new score.
                FBActionHandler.Instance.LoadScore();
                break;
            case FB_EVENTS.SCORE_SEND_FAILED:
                break;
            case FB_EVENTS.CONNECTION_FAILURE:
                ShowError();
            break;
            case FB_EVENTS.SHARE_FAILED:
                ShowError();
                break;
            case FB_EVENTS.INVITE_SUCCESS:
                com.ralvetro.services.Analytics.AnalyticsService.Report("Facebook_Invited");
                break;
            case FB_EVENTS.INVITE_FAILED:
                ShowError();
                break;
            case FB_EVENTS.GIFT_RECEIVE_SUCCESS:
                // Credits 25 "vc", the same amount taken when a gift is sent.
                IAPStore.Give("vc", 25);
                break;
        }
    }
    /// <summary>
    /// One localized error popup is shared by every failure case above.
    /// </summary>
    private void ShowError(){
        Notification.Instance.OpenPopUp(Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.oops)), Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.there_was_a_problem_connection_to_the_network)), Notification.TYPE.ERROR);
    }
}
