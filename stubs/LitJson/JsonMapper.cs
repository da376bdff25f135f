// Stand-in for LitJson (JsonMapper, JsonData): a plain stand-in on System.Text.Json, with only
// what the game's scripts call: JsonMapper.ToObject(text), data[key] and (string)data.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace LitJson
{
    public static class JsonMapper
    {
        public static JsonData ToObject(string json)
        {
            UnityEngine.Debug.Log("LitJson: ToObject (" + (json == null ? 0 : json.Length) + " chars)");
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return new JsonData(document.RootElement.Clone());
            }
        }
    }

    public class JsonData
    {
        private readonly JsonElement element;

        internal JsonData(JsonElement element)
        {
            this.element = element;
        }

        // A member of a JSON object; KeyNotFoundException when the object has no such key.
        public JsonData this[string key]
        {
            get
            {
                if (element.ValueKind != JsonValueKind.Object)
                {
                    throw new InvalidOperationException("JsonData is a " + element.ValueKind + ", not an object");
                }
                JsonElement value;
                if (!element.TryGetProperty(key, out value))
                {
                    throw new KeyNotFoundException("The given key '" + key + "' was not present in the JsonData.");
                }
                return new JsonData(value);
            }
        }

        // A string's value; a number or a bool as its JSON text; null for JSON null.
        public static explicit operator string(JsonData data)
        {
            if (data == null)
            {
                return null;
            }
            switch (data.element.ValueKind)
            {
                case JsonValueKind.String:
                    return data.element.GetString();
                case JsonValueKind.Number:
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return data.element.GetRawText();
                case JsonValueKind.Null:
                    return null;
                default:
                    throw new InvalidCastException("JsonData is a " + data.element.ValueKind + ", not a string");
            }
        }

        public override string ToString()
        {
            return element.GetRawText();
        }
    }
}
