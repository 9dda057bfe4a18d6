/*
 * Holds the house-ad configuration as a lazily created singleton, read with System.Text.Json from
 * a Resources text asset. Private fields marked JsonInclude are filled from the JSON and are only
 * read through getters.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace UnityApp.HouseAd
{
    /// <summary>
    /// House-ad settings, read once from Resources/HouseAd/HouseAdSettings.json.
    /// </summary>
    public class HouseAdSettings
    {
        public enum SortOrder
        {
            NONE,
            ASC,
            DESC
        }

        public enum ApiVersion
        {
            v1_5_0,
            v2
        }

        [JsonInclude] private string jsonRequestUrl;
        public string buildId;
        public int loadDelay;
        public bool debug;
        /// <summary>
        /// The initializers supply the defaults when the JSON omits a key, since the deserializer
        /// first builds the object with the parameterless constructor.
        /// </summary>
        [JsonInclude] private SortOrder moreGameSortOrder = SortOrder.ASC;
        [JsonInclude] private ApiVersion apiVersion = ApiVersion.v2;
        public FeaturedAdSettings featuredAdSettings = new FeaturedAdSettings();

        private static HouseAdSettings instance;

        public static HouseAdSettings GetInstance()
        {
            if (instance == null)
            {
                TextAsset asset = (TextAsset)Resources.Load("HouseAd/HouseAdSettings");
                JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
                // Enums are written as names in the JSON, such as "DESC" or "v1_5_0", and numbers
                // are still accepted.
                options.Converters.Add(new JsonStringEnumConverter());
                instance = JsonSerializer.Deserialize<HouseAdSettings>(asset.text, options);
            }
            return instance;
        }

        public string GetJsonRequestUrl()
        {
            return jsonRequestUrl;
        }

        public SortOrder GetMoreGameSortOrder()
        {
            return moreGameSortOrder;
        }

        public ApiVersion GetApiVersion()
        {
            return apiVersion;
        }
    }
}
