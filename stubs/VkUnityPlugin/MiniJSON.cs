// Stand-in for the VK plug-in's MiniJSON: the same object model (Dictionary<string,object>,
// List<object>, long, double, string, bool, null) read and written with System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace com.calroRix.VkUnityPlugin.MiniJSON
{
    public static class Json
    {
        static readonly JsonWriterOptions Options = new JsonWriterOptions
        {
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        // Returns null for null or malformed text, as MiniJSON does.
        public static object Deserialize(string json)
        {
            if (json == null)
                return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                {
                    return Read(doc.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                        dict[p.Name] = Read(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                        list.Add(Read(item));
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    if (e.TryGetInt64(out l))
                        return l;
                    return e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        public static string Serialize(object obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, Options))
                {
                    Write(writer, obj);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static void Write(Utf8JsonWriter w, object value)
        {
            if (value == null)
                w.WriteNullValue();
            else if (value is string)
                w.WriteStringValue((string)value);
            else if (value is bool)
                w.WriteBooleanValue((bool)value);
            else if (value is IDictionary)
            {
                w.WriteStartObject();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    w.WritePropertyName(entry.Key.ToString());
                    Write(w, entry.Value);
                }
                w.WriteEndObject();
            }
            else if (value is IEnumerable)
            {
                w.WriteStartArray();
                foreach (object item in (IEnumerable)value)
                    Write(w, item);
                w.WriteEndArray();
            }
            else if (value is char)
                w.WriteStringValue(value.ToString());
            else if (value is float || value is double || value is decimal)
                w.WriteNumberValue(System.Convert.ToDouble(value, CultureInfo.InvariantCulture));
            else if (value is sbyte || value is byte || value is short || value is ushort || value is int
                || value is uint || value is long || value is ulong || value is System.Enum)
                w.WriteNumberValue(System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
            else
                w.WriteStringValue(value.ToString());
        }
    }
}
