/*
 * Shows a reward popup for a push notification that carries virtual currency. At Start everything
 * is hidden, and half a second later the code checks whether PushNotificationHandler has left a
 * pending notification and the game state allows showing it. Showing grants the amount, copies the
 * handler's static title and message into the UI, scales the panel in with an overshoot and fades
 * in the overlay images. Hiding reverses the animation and clears the handler's statics. The
 * static isNotificationPopUpOpen is true from show until hide.
 */
namespace com.ralvetro.services.PushNotificationService {
    using UnityEngine;
    using UnityEngine.UI;
    using System;

    public class PushNotification : MonoBehaviour {

        public static PushNotification Instance;
        public static bool isNotificationPopUpOpen;
        [SerializeField] private Text UITitle, UIMessage;
        [SerializeField] private GameObject components, giftBox, background;
        [SerializeField] private RectTransform componentRect;
        [SerializeField] private Image blackLayerRend, lightRend;

        private Color invisibleColor = new Color(0, 0, 0, 0), visibleColor = new Color(1, 1, 1, 1);
        private Vector3 zeroScale = PV.V_0_0_0, oneScale = PV.V_1_1_1;

        // ---------------------------------------------------------------------------------------------------

        void Awake() {
            // The first instance to wake is kept and later ones do not replace it.
            Instance = Instance != null ? Instance : this;
        }

        private void Start() {
            DisableComponent();

            // CheckToShow is called by name after a 0.5 second delay, so renaming that method
            // silently stops the delayed check.
            Invoke("CheckToShow", 0.5f);
        }

        void DisableComponent() {
            components.SetActive(false);
            giftBox.SetActive(false);

            componentRect.transform.localScale = PV.V_0_0_0;

            background.SetActive(false);

            blackLayerRend.color = invisibleColor;
            lightRend.color = invisibleColor;
        }

        void CheckToShow() {
            if (PushNotificationHandler.isPushNotificationPending && PushNotificationHandler.IsToShowNow()) {
                // The pending flag is cleared before showing, so a later check cannot show the
                // same notification again.
                PushNotificationHandler.isPushNotificationPending = false;

                ShowNotification();
            }
        }

        public void ShowNotification() {
            components.SetActive(true);
            giftBox.SetActive(false);
            background.SetActive(true);
            giftBox.SetActive(true);

            // The currency is granted as soon as the popup opens, not when it is closed.
            GiveVirtualCurrency();

            UITitle.text = PushNotificationHandler.title;
            UIMessage.text = PushNotificationHandler.message;
            OpenPopUpBox();

            isNotificationPopUpOpen = true;
        }

        public void HideNotification() {
            ClosePopUpBox();
            // The handler's values are cleared right away while the close animation is still
            // running. The UI text already set stays visible until the panel shrinks.
            PushNotificationHandler.ResetVariables();

            isNotificationPopUpOpen = false;
        }

        private void OpenPopUpBox() {
            // The panel grows from scale 0 to 1.2 in 0.2 s and then settles to 1 in 0.1 s. The 0.3
            // s fade matches that total.
            DoPopUp(componentRect, zeroScale, oneScale * 1.2f, 0.2f, () => {
                DoPopUp(componentRect, oneScale * 1.2f, oneScale, 0.1f);
            });
            DoFade(invisibleColor, visibleColor, 0.3f);
        }

        private void ClosePopUpBox() {
            // Closing runs in reverse: from 1 to 1.2 in 0.1 s, then down to 0 in 0.2 s. The panel
            // objects and the background are deactivated only after their own animations finish.
            DoPopUp(componentRect, oneScale, oneScale * 1.2f, 0.1f, () => {
                DoPopUp(componentRect, oneScale * 1.2f, zeroScale, 0.2f, () => {
                    components.SetActive(false);
                    giftBox.SetActive(false);
                });
            });
            DoFade(visibleColor, invisibleColor, 0.3f, () => {
                background.SetActive(false);
            });
        }

        private void DoPopUp(RectTransform rect, Vector3 from, Vector3 to, float time, Action callback = null) {
            StartCoroutine(DoingPopUp(rect, from, to, time, callback));
        }

        private System.Collections.IEnumerator DoingPopUp(RectTransform rect, Vector3 from, Vector3 to, float time, Action callback = null) {
            rect.transform.localScale = from;

            // t grows by each frame's duration, so the loop can end short of the full time. The
            // line after the loop sets the exact target scale.
            for (float t = 0; t <= time; t += Time.deltaTime) {
                float percentage = t / time;
                rect.transform.localScale = Vector3.Lerp(from, to, percentage);

                yield return null;
            }

            rect.transform.localScale = to;

            if (callback != null) callback();
        }

        private void DoFade(Color startColor, Color endColor, float time, Action callback = null) {
            StartCoroutine(DoingFade(startColor, endColor, time, callback));
        }

        private System.Collections.IEnumerator DoingFade(Color startColor, Color endColor, float time, Action callback = null) {
            // Both overlay images get the same lerped colour each frame, so they fade together.
            for (float t = 0; t <= time; t += Time.deltaTime) {
                float percentage = t / time;
                blackLayerRend.color = Color.Lerp(startColor, endColor, percentage);
                lightRend.color = Color.Lerp(startColor, endColor, percentage);

                yield return null;
            }

            blackLayerRend.color = endColor;
            lightRend.color = endColor;

            if (callback != null) callback();
        }

        void GiveVirtualCurrency() {
            // Zero or negative amounts grant nothing, and ResetVariables sets the amount to zero
            // after a popup is hidden.
            if (PushNotificationHandler.amount > 0) {
                IAPStore.Give("vc", PushNotificationHandler.amount);
            }
        }

    } 
} // com.ralvetro.services.PushNotificationService
