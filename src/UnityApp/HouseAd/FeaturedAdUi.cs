/*
 * Shows a full-screen featured house ad over a tinted overlay and hides it again, with optional
 * fades. Callers use the static Show, Close and isOpen, which forward to the instance saved in
 * Awake. Show rolls the chance and may delay InternalShow, which picks an ad from
 * HouseAd.GetFeaturedAd and fades it in. Closing, direct or after a click on the image, fades or
 * hides at once and then resets the open, click and busy flags. The fbButton of FBActionHandler is
 * hidden while the ad shows and restored on close outside gameplay and tutorial.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityApp.HouseAd
{
    public class FeaturedAdUi : MonoBehaviour
    {
        [SerializeField] private GameObject parent;
        [SerializeField] private Image overlay;
        [SerializeField] private RawImage featuredAd;
        [SerializeField] private Image closeImage;

        private Color transparentColor = new Color(0, 0, 0, 0);
        private Color whiteColor = new Color(1, 1, 1, 1);

        /// <summary>
        /// Static, so it is shared by all instances; it is true only from the end of the opening
        /// until a close finishes.
        /// </summary>
        private static bool enableImageClick;
        private bool busy;
        private HouseAdSettings settings;
        private HouseAdData randomFeaturedAd;
        /// <summary>
        /// Gameplay count at the last passing roll; -1 means none yet.
        /// </summary>
        private static int gameplayForFeaturedAd = -1;
        bool _isOpen = false;

        private static FeaturedAdUi self;

        /// <summary>
        /// Reads the instance saved in Awake, so an Awake must have run first.
        /// </summary>
        public static bool isOpen()
        {
            return self._isOpen;
        }

        #region Public Methods

        /// <summary>
        /// Only the first instance becomes self, and the static methods reach only that one; the
        /// panel starts hidden.
        /// </summary>
        private void Awake()
        {
            if (self == null)
            {
                self = this;
            }

            parent.SetActive(false);

        }

        public static void Close()
        {
            self.OnClickCloseButton();
        }


        /// <summary>
        /// With closeTransition off it hides at once; with it on it fades only when no fade is
        /// running, so clicks during a fade are ignored.
        /// </summary>
        private void OnClickCloseButton()
        {
            
            if (!settings.featuredAdSettings.closeTransition)
            {
                overlay.color = transparentColor;
                featuredAd.color = transparentColor;
                closeImage.color = transparentColor;
                parent.SetActive(false);

                _isOpen = false;
                enableImageClick = false;
                busy = false;
            }
            else if (settings.featuredAdSettings.closeTransition && !busy)
            {
                busy = true;
                // Overlay alpha goes from the alpha setting to 0 and the image and close button
                // from white to transparent; the flags clear only when the fade ends.
                StartCoroutine(Animator(settings.featuredAdSettings.fadeSpeed, (float value) =>
                {
                    Color overlayColor = new Color(settings.featuredAdSettings.overlayColor.r, settings.featuredAdSettings.overlayColor.g, settings.featuredAdSettings.overlayColor.b, Mathf.Lerp(settings.featuredAdSettings.alpha, 0, value));
                    overlay.color = overlayColor;

                    Color objectColor = Color.Lerp(whiteColor, transparentColor, value);
                    featuredAd.color = objectColor;
                    closeImage.color = objectColor;
                },
                () =>
                {
                    parent.SetActive(false);

                    _isOpen = false;
                    enableImageClick = false;
                    busy = false;
                }));
            }

            // Runs on both paths, so the button comes back before a close fade finishes.
            if (!GlobalData.isInGamePlay
                && !GlobalData.isInTutorial )
            {
                FBActionHandler.Instance.fbButton.SetActive(true);
            }
        }

        /// <summary>
        /// Returns without showing when an open ad is fading, when skipSameGameplay is on and
        /// totalGameplayed equals the count stored at the last passing roll, or when the roll
        /// fails.
        /// </summary>
        public static void Show(int totalGameplayed = 0)
        {
            if (self._isOpen && self.busy)
            {
                return;
            }

            if (self.settings == null)
            {
                self.settings = HouseAdSettings.GetInstance();
            }

            if (self.settings.featuredAdSettings.skipSameGameplay && totalGameplayed == gameplayForFeaturedAd)
            {
                return;
            }

            // Random.Range with ints gives 0 to 99 and the ad passes only for 1 to frequency, so
            // frequency 50 lets 50 of 100 values through and frequency 0 never shows.
            int random = UnityEngine.Random.Range(0, 100);
            if(random > self.settings.featuredAdSettings.frequency || random <= 0)
            {
                return;
            }
            
            // Stored before any delay, so the same count is skipped while a delayed show is still
            // pending.
            gameplayForFeaturedAd = totalGameplayed;

            {
                if (self.settings.featuredAdSettings.loadDelay > 0)
                {
                    // Invoke finds InternalShow by its name, so renaming that method breaks the
                    // delayed path; loadDelay is in seconds.
                    self.Invoke("InternalShow", self.settings.featuredAdSettings.loadDelay);
                }
                else
                {
                    self.InternalShow();
                }
            }
        }


        #endregion

        #region Private Methods


        /// <summary>
        /// Needs settings, which Show sets before calling or scheduling it.
        /// </summary>
        private void InternalShow()
        {
            FBActionHandler.Instance.fbButton.SetActive(false);

            parent.SetActive(true);

            List<HouseAdData> listAds = HouseAd.GetFeaturedAd();

            int listLength = listAds.Count;

            // Weighted pick: each ad's share is featurePriority over the total in the settings.
            // With priorities 3 and 1 and total 4 the rates are 0.75 and 0.25; a draw of 0.9
            // passes the first, drops to 0.15 and picks the second.
            if (settings.GetApiVersion() == HouseAdSettings.ApiVersion.v2)
            {
                int totalPriority = settings.featuredAdSettings.GetTotalPriority();
                float randomValue = UnityEngine.Random.Range(0.0f, 1.0f);

                for (int counter = 0; counter < listLength; counter++)
                {

                    float priorityRate = (float)listAds[counter].featurePriority / totalPriority;

                    if(randomValue <= priorityRate)
                    {
                        randomFeaturedAd = listAds[counter];
                        break;
                    }

                    randomValue = randomValue - priorityRate;
                }
            }
            else if (settings.GetApiVersion() == HouseAdSettings.ApiVersion.v1_5_0)
            {
                // Every featured ad has the same chance here.
                randomFeaturedAd = listAds[UnityEngine.Random.Range(0, listAds.Count)];
            }

            featuredAd.texture = randomFeaturedAd.featuredTexture;




            // The fade takes overlay alpha from 0 to the alpha setting and the image and close
            // button from transparent to white; the ad becomes open and clickable only when it
            // ends.
            if (settings.featuredAdSettings.openTransition)
            {
                StartCoroutine(Animator(settings.featuredAdSettings.fadeSpeed, (float value) =>
                {
                    Color overlayColor = new Color(settings.featuredAdSettings.overlayColor.r, settings.featuredAdSettings.overlayColor.g, settings.featuredAdSettings.overlayColor.b, Mathf.Lerp(0, settings.featuredAdSettings.alpha, value));
                    overlay.color = overlayColor;
                    Color objectColor = Color.Lerp(transparentColor, whiteColor, value);
                    featuredAd.color = objectColor;
                    closeImage.color = objectColor;
                },
                () =>
                {
                    _isOpen = true;
                    enableImageClick = true;
                    busy = false;
                }));
            }
            else
            {
                // Without the fade the overlay takes overlayColor as it is, its own alpha
                // included, not the alpha setting.
                overlay.color = settings.featuredAdSettings.overlayColor;
                featuredAd.color = whiteColor;
                closeImage.color = whiteColor;

                _isOpen = true;
                enableImageClick = true;
                busy = false;
            }
        }

        /// <summary>
        /// Opens the chosen ad's url for the current platform, then runs the normal close.
        /// </summary>
        public void OnClickAdImage()
        {
            if (enableImageClick)
            {
                Application.OpenURL(randomFeaturedAd.GetPlatformBasedUrl());
                OnClickCloseButton();
            }
        }

        /// <summary>
        /// Calls run each frame with a value rising by deltaTime over time, then once with exactly
        /// 1, then the callback. With time 0.2 at 60 frames per second the step is about 0.083, so
        /// the loop runs 13 frames before run(1).
        /// </summary>
        private IEnumerator Animator(float time, Action<float> run, Action callback = null)
        {
            float i = 0;
            while (i <= 1)
            {
                run(i);
                yield return null;
                i += Time.deltaTime / time;
            }
            run(1);
            if (callback != null)
                callback();
        }

        #endregion
    }
}
