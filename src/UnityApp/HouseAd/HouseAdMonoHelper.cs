/*
 * Runs one stored callback after a delay through Invoke; a later HouseAdInitInvoke call replaces
 * the callback that any pending invoke will run.
 */
using System;
using UnityEngine.Networking;
using UnityEngine;

namespace UnityApp.HouseAd
{
    public class HouseAdMonoHelper : MonoBehaviour
    {
        private Action initCallback;

        public void HouseAdInitInvoke(Action callback, float delay)
        {
            initCallback = callback;
            Invoke("RunCallback", delay);
        }

        private void RunCallback()
        {
            if (initCallback != null)
                initCallback();
        }
    }
}
