// Stand-in for the Facebook Unity SDK's namespace Facebook: the Graph API's HTTP method and the
// SDK's JSON reader (Json.Deserialize gives Dictionary<string, object>, List<object>, double,
// string, bool or null; it reads through the global MiniJSON stand-in).
using System.Collections;
using System.Collections.Generic;

namespace Facebook
{
    public enum HttpMethod { GET }
}

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json) { return Convert(global::MiniJSON.jsonDecode(json)); }

        private static object Convert(object value)
        {
            if (value is Hashtable table)
            {
                var dictionary = new Dictionary<string, object>();
                foreach (DictionaryEntry entry in table) dictionary[(string)entry.Key] = Convert(entry.Value);
                return dictionary;
            }
            if (value is ArrayList array)
            {
                var list = new List<object>();
                foreach (object item in array) list.Add(Convert(item));
                return list;
            }
            return value;
        }
    }
}
