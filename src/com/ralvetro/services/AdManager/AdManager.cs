/*
 * Declares the rewarded-video kinds and AdManager, a scene singleton. On Awake it collects the
 * AdPriorities component and every AdNetwork component on its GameObject. On Start it initializes
 * each network, registers its events and preloads the ad types the priorities allow. The static
 * Show methods walk the networks in the order AdPriorities gives for the ad type and stop at the
 * first one that shows. Networks report back through static callbacks, which log and, for rewarded
 * videos, revive the player or grant currency.
 */
using UnityEngine;

namespace com.ralvetro.services.AdManager
{
    /// <summary>
    /// The kind of rewarded video asked for: a revival or a currency bonus.
    /// </summary>
    public enum VideoType
    {
        Revival,
        Bonus
    }

    /// <summary>
    /// Starts the AdNetwork components beside it and shows ads through them in the order
    /// AdPriorities gives; the networks report back through the static callbacks.
    /// </summary>
    public class AdManager : MonoBehaviour
    {
        public static AdManager Instance;
        public static bool debugMode;
        public static AdType currentRequestedAd;
        public static VideoType videoType;

        /// <summary>
        /// This is the amount of "vc" given per bonus video through IAPStore.Give.
        /// </summary>
        private const int BONUS_AMOUNT = 25;

        private AdPriorities adPriorities;
        private AdNetwork[] adNetworks;

        private void Awake()
        {
            // The last Awake wins: a second AdManager replaces Instance, and only the one still
            // held there clears it in OnDestroy.
            Instance = this;
            adPriorities = GetComponent<AdPriorities>();
            // This array is in component order; the show order comes from AdPriorities, not from
            // it.
            adNetworks = GetComponents<AdNetwork>();
        }

        /// <summary>
        /// Each network loads only the ad types the priorities list it for.
        /// </summary>
        private void Start()
        {
            foreach (AdNetwork adNetwork in adNetworks)
            {
                adNetwork.InitializeSdk();
                adNetwork.RegisterEvents();

                bool banner, interstitial, rewardVideo;
                adPriorities.GetAdPriority().CheckNetworkAvailability(out banner, out interstitial, out rewardVideo, adNetwork.NetworkName);

                // A network that is listed but does not implement the interface is skipped without
                // error.
                if (interstitial && adNetwork is IInterstitialAd interstitialAd)
                    interstitialAd.FetchInterstitial();
                if (rewardVideo && adNetwork is IRewardVideoAd rewardVideoAd)
                    rewardVideoAd.InitializeRewardVideo();
            }
        }

        private void OnDestroy()
        {
            foreach (AdNetwork adNetwork in adNetworks)
            {
                // Unity's overloaded == makes a destroyed component compare equal to null, so
                // networks already destroyed are skipped.
                if (adNetwork != null)
                    adNetwork.DeregisterEvents();
            }

            if (Instance == this)
                Instance = null;
        }

        #region Show

        /// <summary>
        /// Shows through the first network, in priority order, that has an interstitial; each
        /// network without one starts a load.
        /// </summary>
        public static bool ShowInterstitial()
        {
            // This is set before showing, even when no network ends up showing anything.
            currentRequestedAd = AdType.Interstitial;
            return Show(AdType.Interstitial, adNetwork => adNetwork is IInterstitialAd interstitialAd && interstitialAd.ShowInterstitial());
        }

        public static bool ShowRewardVideo(VideoType type)
        {
            currentRequestedAd = AdType.RewardVideo;
            videoType = type;
            return Show(AdType.RewardVideo, adNetwork => adNetwork is IRewardVideoAd rewardVideoAd && rewardVideoAd.ShowRewardVideo());
        }

        private static bool Show(AdType adType, System.Func<AdNetwork, bool> show)
        {
            // Before any Awake, or after the manager is destroyed, nothing is shown and false is
            // returned.
            if (Instance == null)
                return false;

            // The outer loop follows priority order, so with [Applovin, X] Applovin is tried
            // first, and a false from it lets X be tried. A name with no matching component is
            // skipped.
            foreach (AdNetworkName networkName in Instance.adPriorities.GetNetworkNamesByAdType(adType))
            {
                foreach (AdNetwork adNetwork in Instance.adNetworks)
                {
                    if (adNetwork.NetworkName == networkName && show(adNetwork))
                        return true;
                }
            }

            return false;
        }

        #endregion

        #region Network Callbacks

        public static void OnShowAd(AdNetwork adNetwork, AdType adType)
        {
            DebugLog.Print(adNetwork.NetworkName, adType, "Ad displayed.");
        }

        public static void OnCloseAd(AdNetwork adNetwork, AdType adType)
        {
            DebugLog.Print(adNetwork.NetworkName, adType, "Ad closed.");
        }

        public static void OnAdFailedToLoad(AdNetwork adNetwork, AdType adType)
        {
            DebugLog.Print(adNetwork.NetworkName, adType, "Ad failed to load.");
        }

        public static void OnRewarded(AdNetwork adNetwork, VideoType type)
        {
            if (type == VideoType.Revival)
            {
                DebugLog.Print(adNetwork.NetworkName, AdType.RewardVideo, DebugLog.REVIVAL_ACCEPTED);
                Manage.Instance.DoRevive();
            }
            else
            {
                DebugLog.Print(adNetwork.NetworkName, AdType.RewardVideo, "Bonus accepted.");
                IAPStore.Give("vc", BONUS_AMOUNT);
            }
        }

        /// <summary>
        /// A video closed early or rejected gives nothing and tells the player so.
        /// </summary>
        public static void OnWatchedEntireVideo(bool watched, VideoType type)
        {
            // Only an incomplete video reaches the popup below; this method grants nothing in
            // either case.
            if (watched)
                return;

            string message = type == VideoType.Revival
                ? Localize.GetMemberName<string>(() => Messages.video_stopped_by_user)
                : Localize.GetMemberName<string>(() => Messages.video_stopped_by_user_in_incentive_bonus);
            Notification.Instance.OpenPopUp(Localize.Instance.GetTextValue(Localize.GetMemberName<string>(() => Messages.oops)), Localize.Instance.GetTextValue(message), Notification.TYPE.ERROR);
        }

        #endregion
    }
}
