// Replacement for the Boomlagoon JSON library, which NuGet does not serve: only the members that the
// palace's code calls, with the parsing handed on to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace Boomlagoon.JSON
{
    /// <summary>
    /// A JSON object whose members enumerate in document order.
    /// </summary>
    public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
    {
        private readonly List<KeyValuePair<string, JSONValue>> values = new List<KeyValuePair<string, JSONValue>>();

        /// <summary>
        /// Returns null when the text's root is not an object.
        /// </summary>
        public static JSONObject Parse(string text)
        {
            using (JsonDocument document = JsonDocument.Parse(text))
            {
                return new JSONValue(document.RootElement).Obj;
            }
        }

        /// <summary>
        /// The member's value, or null when there is no member of that name.
        /// </summary>
        public JSONValue this[string key]
        {
            get
            {
                foreach (KeyValuePair<string, JSONValue> entry in values)
                {
                    if (entry.Key == key)
                    {
                        return entry.Value;
                    }
                }
                return null;
            }
        }

        internal void Add(string key, JSONValue value) { values.Add(new KeyValuePair<string, JSONValue>(key, value)); }

        public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator() { return values.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// Str is set for a JSON string and Obj for a JSON object; other kinds leave both null.
    /// </summary>
    public class JSONValue
    {
        public string Str;
        public JSONObject Obj;

        internal JSONValue(JsonElement element)
        {
            if (element.ValueKind == JsonValueKind.String)
            {
                Str = element.GetString();
            }
            else if (element.ValueKind == JsonValueKind.Object)
            {
                Obj = new JSONObject();
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    Obj.Add(property.Name, new JSONValue(property.Value));
                }
            }
        }
    }
}
