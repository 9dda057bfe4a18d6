using System.Collections.Generic;
using Facebook.MiniJSON;

namespace FBIntegration {
    /// <summary>
    /// Helpers for reading graph responses and building graph paths.
    /// </summary>
    public class Util {

        /// <summary>
        /// The whole response as a dictionary, or null when it is not a JSON object.
        /// </summary>
        public static Dictionary<string, object> DeserializeJSONRequest(string raw) {
            return Json.Deserialize(raw) as Dictionary<string, object>;
        }

        /// <summary>
        /// The response's "data" list; an empty list when there is none.
        /// </summary>
        public static List<object> DeserializeScores(string raw) {
            Dictionary<string, object> response = DeserializeJSONRequest(raw);
            object data;
            if (response != null && response.TryGetValue("data", out data) && data is List<object>) {
                return (List<object>)data;
            }
            return new List<object>();
        }

        /// <summary>
        /// The graph path of a user's picture at the given size, answered with a texture.
        /// </summary>
        public static string GetPictureURL(string id, int width, int height) {
            return "/" + id + "/picture?width=" + width + "&height=" + height;
        }
    }
}
