// Stand-in for the Facebook SDK for Unity's MiniJSON: Json.Deserialize through System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

namespace Facebook.MiniJSON {
    public static class Json {
        // Objects -> Dictionary<string, object>, arrays -> List<object>, numbers -> long or double; null on bad JSON.
        public static object Deserialize(string json) {
            if (json == null) return null;
            try {
                using var doc = JsonDocument.Parse(json);
                return Read(doc.RootElement);
            } catch (JsonException) {
                return null;
            }
        }

        static object Read(JsonElement e) {
            switch (e.ValueKind) {
                case JsonValueKind.Object:
                    var d = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject()) d[p.Name] = Read(p.Value);
                    return d;
                case JsonValueKind.Array:
                    var l = new List<object>();
                    foreach (var i in e.EnumerateArray()) l.Add(Read(i));
                    return l;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long n) ? (object)n : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
