/*
 * Gets the house-ad list JSON either from a URL in a coroutine, handing the text or a failure to a
 * callback, or from a text asset in Resources. It then turns that text into HouseAdData objects
 * plus a frequency. Missing keys are tolerated: absent strings become null, numbers become 0,
 * isFeatured becomes false and frequency becomes -1. A value of the wrong JSON type throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace UnityApp.HouseAd
{
    /// <summary>
    /// Fetches and parses the house-ad list: {"frequency": n, "ads": [{...}]}.
    /// </summary>
    public static class HouseAdJson
    {
        public static void FetchRemoteJson(MonoBehaviour mono, string url, Action<bool, string> callback)
        {
            mono.StartCoroutine(FetchRemote(url, callback));
        }

        private static IEnumerator FetchRemote(string url, Action<bool, string> callback)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();

                if (request.isNetworkError || request.isHttpError)
                {
                    HouseAd.DebugLog("Json fetch error : " + request.error);
                    // The callback gets null text on failure, so callers must check the flag
                    // before using the text.
                    callback(false, null);
                }
                else
                {
                    callback(true, request.downloadHandler.text);
                }
            }
        }

        public static string FetchPreloadJson()
        {
            // If no asset exists at that path, Resources.Load gives null and reading .text throws.
            return ((TextAsset)Resources.Load("HouseAd/HouseAdList")).text;
        }

        public static List<HouseAdData> Parse(string json, out int frequency)
        {
            List<HouseAdData> list = new List<HouseAdData>();
            frequency = -1;

            using (JsonDocument document = JsonDocument.Parse(json))
            {
                JsonElement root = document.RootElement;
                JsonElement value;

                if (root.TryGetProperty("frequency", out value))
                {
                    frequency = value.GetInt32();
                }

                if (root.TryGetProperty("ads", out value))
                {
                    // EnumerateArray throws if "ads" is not an array; an ad object with no keys
                    // still yields an entry with default values.
                    foreach (JsonElement ad in value.EnumerateArray())
                    {
                        HouseAdData data = new HouseAdData();
                        data.buildId = GetString(ad, "buildId");
                        data.iOSUrl = GetString(ad, "iOSUrl");
                        data.androidUrl = GetString(ad, "androidUrl");
                        data.moreImageDownloadLink = GetString(ad, "moreImage");
                        data.featuredImageDownloadLink = GetString(ad, "featuredImage");
                        data.featurePriority = GetInt(ad, "featurePriority");
                        data.moreOrder = GetInt(ad, "moreOrder");
                        data.isFeatured = ad.TryGetProperty("isFeatured", out value) && value.GetBoolean();
                        data.updatedEpoch = GetInt(ad, "updatedEpoch");
                        list.Add(data);
                    }
                }
            }

            return list;
        }

        private static string GetString(JsonElement element, string name)
        {
            JsonElement value;
            // A JSON null also gives null, while a number or boolean makes GetString throw.
            return element.TryGetProperty(name, out value) ? value.GetString() : null;
        }

        private static int GetInt(JsonElement element, string name)
        {
            JsonElement value;
            // A missing key gives 0; a value outside the Int32 range, one with a fraction, or one
            // that is not a number makes GetInt32 throw.
            return element.TryGetProperty(name, out value) ? value.GetInt32() : 0;
        }
    }
}
