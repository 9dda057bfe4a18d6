using System;
using UnityEngine;

namespace com.ralvetro.services.AdManager
{
    [Serializable]
    public class Id
    {
        [SerializeField] private string android;
        [SerializeField] private string ios;

        //Based on ios/android
        public string GetPlatformBasedId()
        {
            string platformId = android;
#if UNITY_ANDROID
            platformId = android;
#elif UNITY_IOS
            platformId = ios;
#endif
            return platformId;
        }
    }
}
