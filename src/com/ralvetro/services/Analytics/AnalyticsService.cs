namespace com.ralvetro.services.Analytics {

    public static class AnalyticsService {

        /// <summary>
        /// Reports a named event through the engine's analytics.
        /// </summary>
        public static void Report(string eventName) {
            UnityEngine.Analytics.Analytics.CustomEvent(eventName);
        }
    }
} // com.ralvetro.services.Analytics
