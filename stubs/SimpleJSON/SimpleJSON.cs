// Stand-in for SimpleJSON: read-only JSON nodes over System.Text.Json.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly JsonNode node;

        internal JSONNode(JsonNode node)
        {
            this.node = node;
        }

        // A missing key gives an empty node, never an exception.
        public JSONNode this[string key]
        {
            get { return new JSONNode(node is JsonObject o && o.TryGetPropertyValue(key, out JsonNode child) ? child : null); }
        }

        /// <summary>
        /// Private here, while SimpleJSON exposes Value publicly with a setter.
        /// </summary>
        string Value
        {
            get
            {
                if (node is JsonValue v)
                {
                    return v.TryGetValue(out string s) ? s : v.ToJsonString();
                }
                return node == null ? "" : node.ToJsonString();
            }
        }

        public int AsInt
        {
            get
            {
                double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d);
                return (int)d;
            }
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            try
            {
                return new JSONNode(JsonNode.Parse(aJSON));
            }
            catch (JsonException)
            {
                return new JSONNode(null);
            }
        }
    }
}
