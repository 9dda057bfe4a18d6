/*
 * Holds the tunables for the featured ad popup: the chance to show, skipping repeat gameplays,
 * fade timing, overlay tint and alpha, and show delay.
 */
using UnityEngine;

namespace UnityApp.HouseAd
{
    [System.Serializable]
    public class FeaturedAdSettings
    {
        public int frequency = 50;
        public bool skipSameGameplay = true;
        public bool openTransition = true;
        public float fadeSpeed = 0.2f;
        public Color overlayColor = Color.black;

        [Range(0, 1)]
        public float alpha = 0.5f;

        public int loadDelay;
        public bool closeTransition = false;

        /// <summary>
        /// Divisor for each ad's featurePriority in the weighted pick of FeaturedAdUi.
        /// </summary>
        int totalPriority;
        public void SetTotalPriority(int priority)
        {
            totalPriority = priority;
        }

        public int GetTotalPriority()
        {
            return totalPriority;
        }

    }
}
