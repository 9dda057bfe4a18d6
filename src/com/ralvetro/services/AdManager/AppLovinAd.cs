/*
 * Wraps the AppLovin plugin as an ad network for interstitial and reward video ads. Every action
 * checks the enable flag, and asking whether an ad is available also requests one when none is
 * ready, so a Show on a miss starts a load. RegisterEvents points the plugin's listener at this
 * object's name, and the string events it sends to onAppLovinEventReceived become AdManager
 * callbacks, with a new ad requested after each one closes.
 */
using System;
using System.Linq;
using UnityEngine;

namespace com.ralvetro.services.AdManager
{
    public class AppLovinAd : AdNetwork, IInterstitialAd, IRewardVideoAd
    {
        [SerializeField] private bool enable = true;
        [SerializeField] private AdNetworkName networkName = AdNetworkName.Applovin;
        [SerializeField] private Id id;

        [SerializeField] private float _interstitialRequestDelay;
        [SerializeField] private float _rewardVideoRequestDelay;

        /// <summary>
        /// Keeps the listener from being registered twice.
        /// </summary>
        bool isRegisteredEvents;
        private bool isInitialized;

        #region Public Properties

        public override AdNetworkName NetworkName => networkName;
        /// <summary>
        /// When no rewarded ad is ready this requests one and returns false; a disabled network
        /// always returns false.
        /// </summary>
        public bool IsAvailableRewardVideo
        {
            get
            {
                if (enable && AppLovin.IsIncentInterstitialReady()) return true;
                InitializeRewardVideo();
                return false;
            }
        }
        /// <summary>
        /// Same as the reward video check, preloading an interstitial on a miss.
        /// </summary>
        public bool IsAvailableInterstitial
        {
            get
            {
                if (enable && AppLovin.HasPreloadedInterstitial()) return true;
                FetchInterstitial();
                return false;
            }
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Sets the key for the current platform and starts the SDK only on the first enabled call;
        /// later calls only log.
        /// </summary>
        public override void InitializeSdk()
        {
            if (enable)
            {
                if (!isInitialized)
                {
                    isInitialized = true;
                    AppLovin.SetSdkKey(id.GetPlatformBasedId());
                    AppLovin.InitializeSdk();
                }
                else
                {
                    DebugLog.Print("Another applovin initialize attempt. Ignoring..");
                }
               
            }
            else
            {
                DebugLog.Print("Applovin is disabled.");
            }
            
        }

        public void InitializeRewardVideo()
        {
            if (enable)
            {
                AppLovin.LoadRewardedInterstitial();
                DebugLog.Print("Applovin reward video requesting..");
            }
            
        }

        /// <summary>
        /// Returns true once the plugin is asked to show; the reward itself arrives later through
        /// the events.
        /// </summary>
        public bool ShowRewardVideo()
        {
            if (IsAvailableRewardVideo)
            {
                AppLovin.ShowRewardedInterstitial();
                DebugLog.Print(networkName, AdType.RewardVideo, DebugLog.VIDEO_SHOWN);
                return true;
            }
            DebugLog.Print(networkName, AdType.RewardVideo, DebugLog.VIDEO_NOT_AVAILABLE);
            return false;
        }

        public void FetchInterstitial()
        {
            if (enable)
            {
                AppLovin.PreloadInterstitial();
                DebugLog.Print("Applovin interstitial requesting..");
            }
           
        }

        public bool ShowInterstitial()
        {
            if (IsAvailableInterstitial)
            {
                DebugLog.Print(networkName, AdType.Interstitial, DebugLog.INTERSTITIAL_SHOWN);
                AppLovin.ShowInterstitial();
                return true;
            }
            DebugLog.Print(networkName, AdType.Interstitial, DebugLog.INTERSTITIAL_NOT_AVAILABLE);
            return false;
        }

        #endregion


        #region Public EventHandling Methods

        /// <summary>
        /// The plugin addresses its events to the GameObject with this name, so renaming the object
        /// stops their delivery.
        /// </summary>
        public override void RegisterEvents()
        {
            if (!isRegisteredEvents)
            {
                isRegisteredEvents = true;
                AppLovin.SetUnityAdListener(gameObject.name);
                DebugLog.Print("Applovin registering events..");
            }
            else
            {
                DebugLog.Print("Duplicate event register call for Applovin. Ignoring..");
            }
            
        }

        public override void DeregisterEvents()
        {
        }

        #endregion

        #region Applovin Event

        /// <summary>
        /// Checked by substring in this order, so a string holding several markers takes the first
        /// match; only the interstitial load failure needs an exact match.
        /// </summary>
        private void onAppLovinEventReceived(string events)
        {
            if (events.Contains("DISPLAYED"))
            {
                // Reports the ad type AdManager last asked for, since the event does not say which
                // ad was displayed.
                AdManager.OnShowAd(this, AdManager.currentRequestedAd);
            }
            else if (events.Contains("HIDDENINTER"))
            {
                AdManager.OnCloseAd(this, AdType.Interstitial);

                // Preloads the next interstitial right after one closes so a later show finds one
                // ready.
                FetchInterstitial();

            }
            else if (string.Equals(events, "LOADINTERFAILED"))
            {
                AdManager.OnAdFailedToLoad(this, AdType.Interstitial);
                DebugLog.Print("Applovin interstitial failed to load.");
            }
            else if (events.Contains("REWARDREJECTED"))
            {

                // A rejection and an early close both count as not watched, using the video type
                // AdManager holds.
                AdManager.OnWatchedEntireVideo(false,AdManager.videoType);
            }
            else if (events.Contains("USERCLOSEDEARLY"))
            {

                AdManager.OnWatchedEntireVideo(false, AdManager.videoType);
            }
            else if (events.Contains("REWARDAPPROVEDINFO"))
            {

                // The reward is reported before the watched flag.
                AdManager.OnRewarded(this,AdManager.videoType);
                AdManager.OnWatchedEntireVideo(true, AdManager.videoType);

            }
            else if (events.Contains("LOADREWARDEDFAILED"))
            {
                AdManager.OnAdFailedToLoad(this, AdType.RewardVideo);
                DebugLog.Print("Applovin reward video failed to load.");
            }
            else if (events.Contains("HIDDENREWARDED"))
            {
                AdManager.OnCloseAd(this, AdType.RewardVideo);
                // Requests the next reward video after one closes.
                InitializeRewardVideo();
            }

        }

        #endregion

    }
}
