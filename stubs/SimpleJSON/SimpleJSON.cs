// Stand-in for SimpleJSON: JSON.Parse and the node reads the game uses; parsing by System.Text.Json.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON {
    public static class JSON {
        public static JSONNode Parse(string json) {
            try { return new JSONNode(JsonNode.Parse(json ?? "")); } catch (JsonException) { return new JSONNode(null); }
        }
    }

    // A missing key or index gives an empty node (Value "", AsInt 0), never null.
    public class JSONNode {
        readonly JsonNode node;
        internal JSONNode(JsonNode node) { this.node = node; }

        public JSONNode this[string key] =>
            new JSONNode(node is JsonObject o && o.TryGetPropertyValue(key, out var v) ? v : null);

        public JSONNode this[int index] =>
            new JSONNode(node is JsonArray a && index >= 0 && index < a.Count ? a[index] : null);

        public string Value {
            get {
                if (node == null) return "";
                if (node is JsonValue v && v.GetValueKind() == JsonValueKind.String) return v.GetValue<string>();
                return node.ToJsonString();
            }
        }

        public int AsInt {
            get {
                if (node is JsonValue v && v.GetValueKind() == JsonValueKind.Number) return (int)v.GetValue<double>();
                return int.TryParse(Value, out int i) ? i : 0;
            }
        }

        public override string ToString() => Value;
        public static implicit operator string(JSONNode n) => n?.Value;
    }
}
