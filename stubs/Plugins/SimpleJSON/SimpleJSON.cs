// Stand-in for SimpleJSON (namespace SimpleJSON): JSON.Parse, JSONNode's key indexer, Childs (the old spelling) and its
// conversion to string. A stand-in written from the game's calls in src/ (HomeAdsSettings), not a copy of the library:
// the parsing is System.Text.Json's (JsonDocument); a node reads the parsed element.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        static readonly JsonDocumentOptions options = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip,
        };

        /// <summary>Parses JSON text; null for empty text. Text that isn't JSON throws System.Text.Json.JsonException.</summary>
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON)) return null;
            using (JsonDocument document = JsonDocument.Parse(aJSON, options))
                return new JSONNode(document.RootElement.Clone());
        }
    }

    /// <summary>A JSON value. A key that an object lacks (or asking a non-object) gives a missing node, whose string is null.</summary>
    public class JSONNode
    {
        readonly JsonElement element;

        internal JSONNode(JsonElement element) => this.element = element;

        public JSONNode this[string aKey] =>
            element.ValueKind == JsonValueKind.Object && aKey != null && element.TryGetProperty(aKey, out JsonElement child)
                ? new JSONNode(child)
                : new JSONNode(default);

        /// <summary>An array's elements or an object's values, in order; nothing for any other value.</summary>
        public IEnumerable<JSONNode> Childs => element.ValueKind switch
        {
            JsonValueKind.Array => element.EnumerateArray().Select(e => new JSONNode(e)).ToArray(),
            JsonValueKind.Object => element.EnumerateObject().Select(p => new JSONNode(p.Value)).ToArray(),
            _ => new JSONNode[0],
        };

        /// <summary>A string's text; a number's, true's, false's or null's JSON text; "" for an object or array; null when missing.</summary>
        public static implicit operator string(JSONNode node)
        {
            if (ReferenceEquals(node, null)) return null;
            return node.element.ValueKind switch
            {
                JsonValueKind.Undefined => null,
                JsonValueKind.String => node.element.GetString(),
                JsonValueKind.Object or JsonValueKind.Array => "",
                _ => node.element.GetRawText(),
            };
        }

        /// <summary>The node as JSON text.</summary>
        public override string ToString() => element.ValueKind == JsonValueKind.Undefined ? "" : element.GetRawText();
    }
}
