// Stand-in for UnityEngine.Analytics: keeps the custom events it is sent instead of uploading them.
using System.Collections.Generic;

namespace UnityEngine.Analytics {
    public static class Analytics {
        /// <summary>Names of the events sent, oldest first (host side).</summary>
        public static readonly List<string> Sent = new List<string>();

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData = null) {
            Sent.Add(customEventName);
        }

        public static void Reset() {
            Sent.Clear();
        }
    }
}
