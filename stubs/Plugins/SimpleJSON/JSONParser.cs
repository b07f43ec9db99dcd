// Stand-in for the SimpleJSON plug-in's parser: reads JSON text through System.Text.Json into JSONNode trees.
using System.Text.Json;

namespace SimpleJSON
{
    internal static class JSONParser
    {
        private static readonly JsonDocumentOptions Options = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };

        public static JSONNode Parse(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            int bracket = json.IndexOfAny(new[] { '{', '[' });
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json.TrimStart('\uFEFF'), Options))
                {
                    return Convert(doc.RootElement);
                }
            }
            catch (JsonException) when (bracket > 0)
            {
                // As the plug-in's parser does, text before the first bracket (e.g. a native "code|" prefix) is skipped.
                return Parse(json.Substring(bracket));
            }
        }

        private static JSONNode Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass obj = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        obj.Add(p.Name, Convert(p.Value));
                    }
                    return obj;
                case JsonValueKind.Array:
                    JSONArray arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        arr.Add(Convert(item));
                    }
                    return arr;
                case JsonValueKind.String:
                    return new JSONData(e.GetString());
                case JsonValueKind.Number:
                    return new JSONData(e.GetRawText(), JSONData.Kind.Number);
                case JsonValueKind.True:
                    return new JSONData("true", JSONData.Kind.Bool);
                case JsonValueKind.False:
                    return new JSONData("false", JSONData.Kind.Bool);
                default:
                    // A JSON null becomes a node that compares equal to null; the plug-in's parser
                    // keeps it as the text null, which does not.
                    return new JSONData("null", JSONData.Kind.Null);
            }
        }
    }
}
