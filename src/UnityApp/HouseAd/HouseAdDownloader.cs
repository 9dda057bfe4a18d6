/*
 * Rebuilds the more-games and featured lists from the full ad list and attaches each ad's
 * textures. The textures come either from bundled Resources or, in a coroutine, from image files
 * cached under persistentDataPath/HouseAd, which are downloaded again when the ad is updated or
 * the file is missing. Every ad goes to the more list, and featured ones also go to the featured
 * list. The featurePriority values of the featured ads are summed into the featured settings'
 * total. The remote path reports through its callback whether every image loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace UnityApp.HouseAd
{
    /// <summary>
    /// Loads the ads' images: downloaded and kept under persistentDataPath when an ad is updated,
    /// read back from there otherwise; or the bundled ones from Resources.
    /// </summary>
    public static class HouseAdDownloader
    {
        public static void RemoteDownload(MonoBehaviour mono, List<HouseAdData> all, List<HouseAdData> moreList, List<HouseAdData> featuredList, Action<bool> callback)
        {
            // If the MonoBehaviour's GameObject is deactivated or destroyed before the loop ends,
            // the coroutine stops and the callback never runs.
            mono.StartCoroutine(Download(all, moreList, featuredList, callback));
        }

        public static void LoadPreloadedAd(List<HouseAdData> all, List<HouseAdData> moreList, List<HouseAdData> featuredList)
        {
            moreList.Clear();
            featuredList.Clear();
            int totalPriority = 0;

            foreach (HouseAdData ad in all)
            {
                // The link is used as a Resources path, so a missing asset gives a null texture
                // while the ad is still listed.
                ad.moreTexture = Resources.Load<Texture2D>(ad.moreImageDownloadLink);
                moreList.Add(ad);

                if (ad.isFeatured)
                {
                    ad.featuredTexture = Resources.Load<Texture2D>(ad.featuredImageDownloadLink);
                    featuredList.Add(ad);
                    totalPriority += ad.featurePriority;
                }
            }

            HouseAdSettings.GetInstance().featuredAdSettings.SetTotalPriority(totalPriority);
        }

        private static IEnumerator Download(List<HouseAdData> all, List<HouseAdData> moreList, List<HouseAdData> featuredList, Action<bool> callback)
        {
            moreList.Clear();
            featuredList.Clear();
            bool success = true;
            int totalPriority = 0;
            // This one-slot array serves as the out parameter that an iterator method cannot
            // declare; LoadImage fills it before each yield returns.
            Texture2D[] texture = new Texture2D[1];

            foreach (HouseAdData ad in all)
            {
                bool updated = ad.isUpdated();

                yield return LoadImage(ad.moreImageDownloadLink, ad.buildId + "_more.png", updated, texture);
                ad.moreTexture = texture[0];
                bool adLoaded = texture[0] != null;
                moreList.Add(ad);

                if (ad.isFeatured)
                {
                    yield return LoadImage(ad.featuredImageDownloadLink, ad.buildId + "_featured.png", updated, texture);
                    ad.featuredTexture = texture[0];
                    adLoaded = adLoaded && texture[0] != null;
                    featuredList.Add(ad);
                    totalPriority += ad.featurePriority;
                }

                // The epoch is recorded only if every image of this ad loaded.
                if (adLoaded && updated)
                {
                    ad.SetUpdatedEpoch();
                }
                success = success && adLoaded;
            }

            // One failed image keeps the old total priority, although the lists were already
            // rebuilt.
            if (success)
            {
                HouseAdSettings.GetInstance().featuredAdSettings.SetTotalPriority(totalPriority);
            }
            callback(success);
        }

        /// <summary>
        /// Puts the texture in result[0], null when it could not be had.
        /// </summary>
        private static IEnumerator LoadImage(string url, string fileName, bool updated, Texture2D[] result)
        {
            // For example, buildId "abc" caches its more image as HouseAd/abc_more.png.
            string path = Path.Combine(Application.persistentDataPath, "HouseAd", fileName);
            result[0] = null;

            if (updated || !File.Exists(path))
            {
                using (UnityWebRequest request = UnityWebRequest.Get(url))
                {
                    yield return request.SendWebRequest();

                    if (request.isNetworkError || request.isHttpError)
                    {
                        HouseAd.DebugLog("Image download error : " + url + " " + request.error);
                        // result[0] stays null, and any cached file is kept unchanged.
                        yield break;
                    }

                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, request.downloadHandler.data);
                }
            }

            // LoadImage resizes the 2x2 texture to the image's size; bytes that are not a PNG or
            // JPG make it return false, and result stays null.
            Texture2D texture = new Texture2D(2, 2);
            if (texture.LoadImage(File.ReadAllBytes(path)))
            {
                result[0] = texture;
            }
        }
    }
}
