using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.ralvetro.services.AdManager
{
    public sealed class AdPriorities : MonoBehaviour
    {

        [SerializeField] private AdPriority android;
        [SerializeField] private AdPriority ios;

        private static List<AdNetworkName> _allNetworkNames = new List<AdNetworkName>();
        private static bool _init = false;

        //Based on ios/android
        public AdNetworkName[] GetNetworkNamesByAdType(AdType type)
        {
            AdPriority adPriority = android;
#if UNITY_ANDROID
            adPriority = android;
#elif UNITY_IOS
            adPriority = ios;
#endif
            return adPriority.GetNetworksByAdType(type);
        }

        //Based on ios/android
        public AdPriority GetAdPriority()
        {
            AdPriority adPriority = android;
#if UNITY_ANDROID
            adPriority = android;
#elif UNITY_IOS
            adPriority = ios;
#endif
            return adPriority;
        }

        public List<AdNetworkName> GetAllAdNetworkNames()
        {
            return GetAdPriority().GetAllNetworks();
        }


        public bool IsNetworkNameAvailable(AdNetworkName adNetworkName)
        {
            List<AdNetworkName> list = GetAllAdNetworkNames();

            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Equals(adNetworkName))
                    return true;

            }

            return false;
        }


    }

    [Serializable]
    public class AdPriority
    {
        [SerializeField] private AdNetworkName[] banner;
        [SerializeField] private AdNetworkName[] interstitial;
        [SerializeField] private AdNetworkName[] rewardVideo;
        private List<AdNetworkName> _allNetworkNames = new List<AdNetworkName>();

        public AdNetworkName[] GetNetworksByAdType(AdType type)
        {
            switch (type)
            {
                case AdType.Banner:
                    return banner;
                case AdType.Interstitial:
                    return interstitial;
                case AdType.RewardVideo:
                    return rewardVideo;
                default:
                    return null;
            }
        }

        public List<AdNetworkName> GetAllNetworks()
        {
            if (_allNetworkNames == null || _allNetworkNames.Count <= 0)
            {
                _allNetworkNames.AddRange(banner);
                _allNetworkNames.AddRange(interstitial);
                _allNetworkNames.AddRange(rewardVideo);
            }

            return _allNetworkNames;
        }

        public void CheckNetworkAvailability(out bool isBannerNetworkAvailable, out bool isInterstitialNetworkAvailable, out bool isRewardNetworkAvailable, AdNetworkName networkName)
        {
            isBannerNetworkAvailable = false;
            isInterstitialNetworkAvailable = false;
            isRewardNetworkAvailable = false;

            for (int i = 0; i < banner.Length; i++)
            {
                if (banner[i] == networkName)
                    isBannerNetworkAvailable = true;
            }

            for (int i = 0; i < interstitial.Length; i++)
            {
                if (interstitial[i] == networkName)
                    isInterstitialNetworkAvailable = true;
            }

            for (int i = 0; i < rewardVideo.Length; i++)
            {
                if (rewardVideo[i] == networkName)
                    isRewardNetworkAvailable = true;
            }
        }

        public bool IsNetworkAvailable(AdType type, AdNetworkName name)
        {
            AdNetworkName[] arr = GetNetworksByAdType(type);

            foreach (AdNetworkName adNetwork in arr)
            {
                if (adNetwork == name)
                    return true;
            }

            return false;
        }
    }

}
