// Stand-in for SimpleJSON (the small JSON library often bundled with Unity projects): JSON.Parse and
// JSONNode's key lookup and Value, as IAPController reads a store receipt. The text is parsed for real (with
// System.Text.Json) into a tree of nodes. As in SimpleJSON, a missing key gives an empty node whose Value is "",
// and the Value of a number or a boolean is its text.
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly Dictionary<string, JSONNode> m_children;
        readonly string m_value;

        JSONNode(Dictionary<string, JSONNode> children, string value) { m_children = children; m_value = value; }

        public JSONNode this[string key]
        {
            get
            {
                JSONNode child;
                if (m_children != null && key != null && m_children.TryGetValue(key, out child)) return child;
                return new JSONNode(null, "");
            }
        }

        public string Value { get { return m_value ?? ""; } }

        public override string ToString() { return Value; }

        internal static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var children = new Dictionary<string, JSONNode>();
                    foreach (var p in e.EnumerateObject()) children[p.Name] = From(p.Value);
                    return new JSONNode(children, "");
                case JsonValueKind.String:
                    return new JSONNode(null, e.GetString());
                case JsonValueKind.Array:
                case JsonValueKind.Null:
                case JsonValueKind.Undefined:
                    return new JSONNode(null, "");
                default:
                    return new JSONNode(null, e.GetRawText());
            }
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;
            using (var doc = JsonDocument.Parse(text))
                return JSONNode.From(doc.RootElement);
        }
    }
}
