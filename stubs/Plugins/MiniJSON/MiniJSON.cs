// Stand-in for the global MiniJSON helper: decoding gives Hashtable, ArrayList, int (whole numbers; the game unboxes them as int), double, string,
// bool or null (bad JSON gives null); parsing and writing are handed to System.Text.Json.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

public static class MiniJSON
{
    private static bool lastDecode = true;

    public static bool lastDecodeSuccessful() { return lastDecode; }

    public static object jsonDecode(string json)
    {
        try
        {
            using (JsonDocument document = JsonDocument.Parse(json ?? ""))
            {
                lastDecode = true;
                return Convert(document.RootElement);
            }
        }
        catch (JsonException)
        {
            lastDecode = false;
            return null;
        }
    }

    private static object Convert(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                var table = new Hashtable();
                foreach (JsonProperty property in element.EnumerateObject()) table[property.Name] = Convert(property.Value);
                return table;
            case JsonValueKind.Array:
                var list = new ArrayList();
                foreach (JsonElement item in element.EnumerateArray()) list.Add(Convert(item));
                return list;
            case JsonValueKind.String: return element.GetString();
            // A whole number outside int range, such as 3000000000, fails TryGetInt32 and comes
            // back as a double, so code that unboxes it as int would throw.
            case JsonValueKind.Number: return element.TryGetInt32(out int whole) ? (object)whole : element.GetDouble();
            case JsonValueKind.True: return true;
            case JsonValueKind.False: return false;
            default: return null;
        }
    }

    public static string jsonEncode(object json)
    {
        using (var stream = new MemoryStream())
        {
            using (var writer = new Utf8JsonWriter(stream)) Write(writer, json);
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    private static void Write(Utf8JsonWriter writer, object value)
    {
        switch (value)
        {
            case null: writer.WriteNullValue(); break;
            case string s: writer.WriteStringValue(s); break;
            case bool b: writer.WriteBooleanValue(b); break;
            case IDictionary dictionary:
                writer.WriteStartObject();
                foreach (DictionaryEntry entry in dictionary)
                {
                    writer.WritePropertyName(entry.Key.ToString());
                    Write(writer, entry.Value);
                }
                writer.WriteEndObject();
                break;
            case IEnumerable list:
                writer.WriteStartArray();
                foreach (object item in list) Write(writer, item);
                writer.WriteEndArray();
                break;
            case Enum e: writer.WriteStringValue(e.ToString()); break;
            case IConvertible number when !(value is char) && !(value is DateTime):
                writer.WriteNumberValue(number.ToDecimal(CultureInfo.InvariantCulture)); break;
            default: writer.WriteStringValue(value.ToString()); break;
        }
    }
}
