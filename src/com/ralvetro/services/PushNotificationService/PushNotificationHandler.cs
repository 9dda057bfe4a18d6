/*
 * Sets up OneSignal at Start and sends both received and opened notifications to one processor.
 * When a notification carries virtual currency, the processor stores its title, body and amount in
 * statics. It then either shows the popup at once or marks it pending for PushNotification's
 * delayed check. IsToShowNow gates showing on the active scene and on several global UI flags, and
 * SetPlayerExpertise tags the player by high score.
 */
namespace com.ralvetro.services.PushNotificationService {
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.SceneManagement;


    public class PushNotificationHandler : MonoBehaviour {

        public static PushNotificationHandler Instance;

        [SerializeField] private string oneSignalId_Android;
        [SerializeField] private string oneSignalId_Iphone;
        [SerializeField] private string googleAppId;
        [SerializeField] private string SCENE_TO_SHOW_PN;
        [SerializeField] private int averageScoreThreshold;
        [SerializeField] private int expertScoreThreshold;

        private const string 
            KEY_VIRTUAL_CURRENCY = "virtualCurrency",
            KEY_COME_BACK = "comeback",
            KEY_TITLE = "title",
            playerType = "playerType",
            beginner = "beginner",
            average = "average",
            expert = "expert";

        public const string defaultNotificationTitle = "CONGRATULATIONS !";

        public static string message = string.Empty, title = string.Empty;
        public static int amount;
        public static bool titleFromServerAvailable;

        Dictionary<string, System.Object> additionalData;

        public static bool isPushNotificationPending;

        // ---------------------------------------------------------------------------------------------------

        void Awake() {
            // IsToShowNow reads SCENE_TO_SHOW_PN through Instance, so an instance must have woken
            // before any show check runs.
            Instance = Instance != null ? Instance : this;
        }

        void Start() {
            Init();
        }

        void Init() {
            // The handlers and options are chained before EndInit. With in-focus display set to
            // None, OneSignal shows nothing itself while the app is in focus, and the popup is
            // drawn by this code instead.
            OneSignal.StartInit(oneSignalId_Android, googleAppId)
                .HandleNotificationOpened(HandleNotificationOpened)
                .HandleNotificationReceived(HandleNotificationReceived)
                .InFocusDisplaying(OneSignal.OSInFocusDisplayOption.None)
                .Settings(new Dictionary<string, bool>() {
                    { "kOSSettingsAutoPrompt", true }
                })
                .EndInit();
        }

        void HandleNotificationReceived(OSNotification notification) {
            OSNotificationPayload payload = notification.payload;
            ProcessNotification(payload);
        }

        void HandleNotificationOpened(OSNotificationOpenedResult result) {
            OSNotificationPayload payload = result.notification.payload;
            ProcessNotification(payload);
        }

        /* on notification received/opened */
		private void ProcessNotification(OSNotificationPayload payload) {            
            additionalData = payload.additionalData;

			if (additionalData != null && additionalData.ContainsKey(KEY_VIRTUAL_CURRENCY)) {
                // An empty or missing title falls back to the default congratulations text.
                title = string.IsNullOrEmpty(payload.title) ? defaultNotificationTitle : payload.title;
                message = payload.body;
                // The currency value must be a string holding an integer, for example "50" gives
                // 50. Any other value type or text throws here, before anything is shown or marked
                // pending.
                amount = int.Parse((string)additionalData[KEY_VIRTUAL_CURRENCY]);

                // If the popup is not shown now, the pending flag is set and
                // PushNotification.CheckToShow picks the notification up after its next Start.
                if (IsToShowNow() && PushNotification.Instance != null) {
                    PushNotification.Instance.ShowNotification();
                }
                else {
                    isPushNotificationPending = true;
                }
            }

            if (additionalData != null) {
                // The payload data is cleared once read, because the needed values have already
                // been copied into the statics.
                additionalData.Clear();
            }
        }

        public void SetPlayerExpertise(int highScore) {
            // The expert threshold is checked first, so a score passing both thresholds is tagged
            // expert. For example, with average at 100 and expert at 500, 250 is tagged average,
            // 600 expert and 50 beginner. The expert and average branches delete the old tag
            // before sending the new one, and the beginner branch only sends.
            if (highScore >= expertScoreThreshold) {
                OneSignal.DeleteTag(playerType);
                OneSignal.SendTag(playerType, expert);
            }
            else if (highScore >= averageScoreThreshold) {
                OneSignal.DeleteTag(playerType);
                OneSignal.SendTag(playerType, average);
            }
            else {
                OneSignal.SendTag(playerType, beginner);
            }
        }

        private void DebugForError() {
            OneSignal.SetLogLevel(OneSignal.LOG_LEVEL.DEBUG, OneSignal.LOG_LEVEL.DEBUG);
        }

        public static void ResetVariables() {
            message = string.Empty;
            title = string.Empty;
            amount = 0;
        }

        public static bool IsToShowNow() {
            // All five conditions must hold: the configured scene is active, and the player is not
            // in gameplay, not in the tutorial, not in the other notification popup and not in
            // settings. Both Instance and Notification.Instance are dereferenced.
            return SceneManager.GetActiveScene().name == Instance.SCENE_TO_SHOW_PN &&
                !GlobalData.isInGamePlay && !GlobalData.isInTutorial && !Notification.Instance.isOpened && !Settings.isSetting;
        }

    }
} // com.ralvetro.services.PushNotificationService
