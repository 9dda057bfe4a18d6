/*
 * Supplies house ads for the more-games list and the featured ad, from a remote feed once it has
 * loaded and from bundled JSON until then. Initialize, called once, may wait loadDelay seconds
 * through HouseAdMonoHelper before fetching JSON for the build id; FetchRemoteJsonCallback parses
 * it and passes the lists to HouseAdDownloader, and RemoteDownloadCallback sorts the more-games
 * list, sets the ready flag and may override the featured frequency. Before that, the getters load
 * and sort the bundled ads on demand. All state is static and shared by every caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityApp.HouseAd
{
    public sealed class HouseAd
    {
        #region Members

        /// <summary>
        /// Set only by RemoteDownloadCallback; while false every getter serves the bundled ads.
        /// </summary>
        private static bool _isReady = false;
        private static bool initCalled = false;
        /// <summary>
        /// Frequency read from the remote JSON; -1 leaves the settings value in place.
        /// </summary>
        private static int featuredAdfrequency = -1;
        private static List<HouseAdData> allDownloadedGamesAdList = new List<HouseAdData>();
        private static List<HouseAdData> allPreloadedGamesAdList = new List<HouseAdData>();
        private static List<HouseAdData> downloadedMoreGamesAdList = new List<HouseAdData>();
        private static List<HouseAdData> downloadedFeaturedAdList = new List<HouseAdData>();
        private static List<HouseAdData> preloadedMoreGamesAdList = new List<HouseAdData>();
        private static List<HouseAdData> preloadFeaturedAdList = new List<HouseAdData>();

        private static HouseAdMonoHelper mono;

        private static HouseAdSettings settings;

        #endregion

        #region Public properties
        public static bool isReady
        {
            get
            {
                return _isReady;
            }
        }

        #endregion

        #region Public events

        /// <summary>
        /// Later calls do nothing. With loadDelay above 0 the fetch is scheduled only when
        /// externalStorageWritePermission is true; with no delay it runs at once whatever that flag
        /// says.
        /// </summary>
        public static void Initialize(GameObject obj, bool externalStorageWritePermission = true)
        {

            if (!initCalled)
            {
                initCalled = true;

                _isReady = false;
                settings = HouseAdSettings.GetInstance();
                // The helper is passed to the fetch and download calls and runs the delayed start,
                // so obj must outlive the loading.
                mono = obj.GetComponent<HouseAdMonoHelper>();
                if (mono == null)
                {
                    mono = obj.AddComponent<HouseAdMonoHelper>();
                }

                if (settings.loadDelay > 0)
                {
                    if (externalStorageWritePermission)
                        mono.HouseAdInitInvoke(InternalInitialize, settings.loadDelay);
                }
                else
                {
                    InternalInitialize();
                }
                
            }
        }

        /// <summary>
        /// Makes one item per ad from the prefab under holder; scale is set to one after SetParent,
        /// which by default keeps world scale and can change local scale.
        /// </summary>
        public static void PrepareMoreGamesAd(Transform holder,MoreGameUiItem itemPrefab)
        {
            List<HouseAdData> allMoreGamesAd = GetMoreGamesAd();

            int length = allMoreGamesAd.Count;
            for (int counter = 0; counter < length; counter++)
            {
                MoreGameUiItem moreGameUiItem = MonoBehaviour.Instantiate(itemPrefab);

                moreGameUiItem.transform.SetParent(holder);
                moreGameUiItem.transform.localScale = Vector3.one;
                moreGameUiItem.name = allMoreGamesAd[counter].buildId;

                moreGameUiItem.SetInfo(allMoreGamesAd[counter].moreTexture, allMoreGamesAd[counter].GetPlatformBasedUrl());
            }

        }

        /// <summary>
        /// Items past the ad count are left untouched.
        /// </summary>
        public static void PrepareMoreGamesAd(Transform holder, List<MoreGameUiItem> items)
        {
            List<HouseAdData> allMoreGamesAd = GetMoreGamesAd();

            int itemLength = items.Count;
            int adLength = allMoreGamesAd.Count;

            // One entry per ad: the given items first, then copies of the last one.
            for (int counter = 0; counter < adLength; counter++)
            {
                MoreGameUiItem moreGameUiItem;

                if (counter < itemLength)
                {
                    moreGameUiItem = items[counter];
                }
                else
                {
                    moreGameUiItem = MonoBehaviour.Instantiate(items[itemLength - 1]);
                    moreGameUiItem.transform.SetParent(holder);
                    moreGameUiItem.transform.localScale = Vector3.one;
                }

                moreGameUiItem.name = allMoreGamesAd[counter].buildId;
                moreGameUiItem.SetInfo(allMoreGamesAd[counter].moreTexture, allMoreGamesAd[counter].GetPlatformBasedUrl());
            }

        }

        #endregion

        #region Getter method

        /// <summary>
        /// Before the remote feed is ready, bundled ads are loaded whenever the preload list is
        /// empty, so an empty bundled list is reloaded on each call.
        /// </summary>
        public static List<HouseAdData> GetMoreGamesAd()
        {
            if (_isReady)
            {
                DebugLog("Remote MoreGames Ad.");
                return downloadedMoreGamesAdList;
            }

            if (preloadedMoreGamesAdList == null || preloadedMoreGamesAdList.Count <= 0)
            {
                LoadPreloadedAd();
            }

            DebugLog("Preload MoreGames Ad.");
            return preloadedMoreGamesAdList;
        }


        /// <summary>
        /// Same rule as GetMoreGamesAd; a load from either getter fills both preload lists.
        /// </summary>
        public static List<HouseAdData> GetFeaturedAd()
        {
            if (_isReady)
            {
                DebugLog("Remote Featured Ad.");
                return downloadedFeaturedAdList;
            }

            if (preloadFeaturedAdList == null || preloadFeaturedAdList.Count <= 0)
            {
                LoadPreloadedAd();
            }

            DebugLog("Preload Featured Ad.");
            return preloadFeaturedAdList;
        }


        #endregion

        #region Private methods

        /// <summary>
        /// The request url is the settings base plus the build id; with an empty build id nothing
        /// is fetched and the bundled ads stay in use.
        /// </summary>
        private static void InternalInitialize()
        {
            if (!string.IsNullOrEmpty(settings.buildId))
            {
                HouseAdJson.FetchRemoteJson(mono, settings.GetJsonRequestUrl()+settings.buildId, FetchRemoteJsonCallback);
            }
            else
            {
                DebugLog("BuildId can not be empty.");
            }
        }

        private static void FetchRemoteJsonCallback(bool success, string json)
        {
            DebugLog("Json fetched success : " + success);

            // A failed fetch never reaches RemoteDownloadCallback, so _isReady stays false.
            if (success)
            {
                // Parse also gives out the feed's frequency, kept for RemoteDownloadCallback.
                allDownloadedGamesAdList = HouseAdJson.Parse(json, out featuredAdfrequency);
                HouseAdDownloader.RemoteDownload(mono, allDownloadedGamesAdList, downloadedMoreGamesAdList, downloadedFeaturedAdList, RemoteDownloadCallback);
            }

        }

        private static void RemoteDownloadCallback(bool success)
        {
            // Sorted before _isReady is set, so no getter returns the remote list unsorted; any
            // other order leaves it as downloaded.
            if (settings.GetMoreGameSortOrder() == HouseAdSettings.SortOrder.ASC)
            {
                SortByIncreasingOrder(downloadedMoreGamesAdList);
            }
            else if (settings.GetMoreGameSortOrder() == HouseAdSettings.SortOrder.DESC)
            {
                SortByDecreasingOrder(downloadedMoreGamesAdList);
            }

            // A failed download sets the flag false, so the bundled ads stay in use.
            _isReady = success;

            // Changes the settings in memory, which FeaturedAdUi.Show reads on its next roll.
            if (featuredAdfrequency != -1)
            {
                settings.featuredAdSettings.frequency = featuredAdfrequency;
            }

            DebugLog("Remote load complete");
        }

        /// <summary>
        /// Bubble sort on moreOrder: n-1 passes, each swapping neighbours that are out of order.
        /// [3,1,2] becomes [1,3,2] then [1,2,3] in the first pass. Equal values are never swapped,
        /// and with 0 or 1 items no loop runs.
        /// </summary>
        private static void SortByIncreasingOrder(List<HouseAdData> a)
        {
            {
                int n = a.Count;
                HouseAdData temp = null;
                for (int i = 0; i <= n - 2; i++)
                {
                    for (int j = 0; j <= n - 2; j++)
                    {
                        if (a[j].moreOrder > a[j + 1].moreOrder)
                        {
                            temp = a[j + 1];
                            a[j + 1] = a[j];
                            a[j] = temp;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same sort with the comparison reversed, largest moreOrder first.
        /// </summary>
        private static void SortByDecreasingOrder(List<HouseAdData> a)
        {
            {
                int n = a.Count;
                HouseAdData temp = null;
                for (int i = 0; i <= n - 2; i++)
                {
                    for (int j = 0; j <= n - 2; j++)
                    {
                        if (a[j].moreOrder < a[j + 1].moreOrder)
                        {
                            temp = a[j + 1];
                            a[j + 1] = a[j];
                            a[j] = temp;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses the bundled JSON, splits it into the more-games and featured preload lists, and
        /// sorts the more-games one by the same rule as the remote one.
        /// </summary>
        private static void LoadPreloadedAd()
        {
            string json = HouseAdJson.FetchPreloadJson();

            // The bundled frequency is not kept, so it never replaces the remote one.
            allPreloadedGamesAdList = HouseAdJson.Parse(json, out _);
            HouseAdDownloader.LoadPreloadedAd(allPreloadedGamesAdList, preloadedMoreGamesAdList, preloadFeaturedAdList);

            if (settings.GetMoreGameSortOrder() == HouseAdSettings.SortOrder.ASC)
            {
                SortByIncreasingOrder(preloadedMoreGamesAdList);
            }
            else if (settings.GetMoreGameSortOrder() == HouseAdSettings.SortOrder.DESC)
            {
                SortByDecreasingOrder(preloadedMoreGamesAdList);
            }
        }

        #endregion

        #region Debug methods

        /// <summary>
        /// Silent until Initialize has loaded settings, and then only when debug is on.
        /// </summary>
        public static void DebugLog(string text)
        {
            if (settings != null && settings.debug)
            {
                Debug.Log(text);
            }
        }

        #endregion
    }
}
