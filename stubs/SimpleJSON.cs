// Stand-in for the SimpleJSON parser, on Newtonsoft.Json: JSON.Parse, the string indexer, Value,
// AsBool and AsInt. A missing key gives an empty node (Value "", AsBool false, AsInt 0).
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
    public class JSONNode
    {
        private readonly JToken token;

        internal JSONNode(JToken token) { this.token = token; }

        public JSONNode this[string key]
        {
            get { return new JSONNode(token is JObject ? token[key] : null); }
        }

        public string Value
        {
            get
            {
                JValue v = token as JValue;
                if (v == null || v.Value == null)
                    return token == null || token.Type == JTokenType.Null ? string.Empty : token.ToString();
                return v.Type == JTokenType.Boolean ? ((bool)v.Value ? "true" : "false") : System.Convert.ToString(v.Value, CultureInfo.InvariantCulture);
            }
        }

        public bool AsBool
        {
            get
            {
                if (token != null && token.Type == JTokenType.Boolean)
                    return (bool)token;
                bool b;
                // A Value that is neither a boolean nor a number gives false here, through AsInt,
                // while SimpleJSON gives true for any non-empty Value.
                return bool.TryParse(Value, out b) ? b : AsInt != 0;
            }
        }

        public int AsInt
        {
            get { double d; return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0; }
        }

        public override string ToString() { return token == null ? string.Empty : token.ToString(); }
    }

    public static class JSON
    {
        public static JSONNode Parse(string json) { return new JSONNode(JToken.Parse(json)); }
    }
}
