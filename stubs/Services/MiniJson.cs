// Stand-in for the JSON helper bundled with the social SDK (Facebook.MiniJSON.Json): plain .NET values in and
// out — objects as Dictionary<string, object>, arrays as List<object>, integers as long, other numbers as double,
// strings and booleans — with the parsing and writing handed on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        // Null when the text is null or not valid JSON.
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                JsonTextReader reader = new JsonTextReader(new StringReader(json));
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Double;
                return ValueGet(JToken.ReadFrom(reader));
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static string Serialize(object obj)
        {
            return TokenGet(obj).ToString(Formatting.None);
        }

        private static object ValueGet(JToken a_token)
        {
            switch (a_token.Type)
            {
                case JTokenType.Object:
                    Dictionary<string, object> dictionary = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject)a_token).Properties())
                    {
                        dictionary[property.Name] = ValueGet(property.Value);
                    }
                    return dictionary;
                case JTokenType.Array:
                    List<object> list = new List<object>();
                    foreach (JToken item in (JArray)a_token)
                    {
                        list.Add(ValueGet(item));
                    }
                    return list;
                case JTokenType.Integer:
                    object integer = ((JValue)a_token).Value;
                    // An integer too large for a long becomes a double here, while the SDK's own
                    // parser reads integers with Int64.TryParse and so gives 0 for one.
                    return integer is BigInteger ? (object)(double)(BigInteger)integer : Convert.ToInt64(integer);
                case JTokenType.Float: return a_token.Value<double>();
                case JTokenType.Boolean: return a_token.Value<bool>();
                case JTokenType.Null:
                case JTokenType.Undefined: return null;
                default: return a_token.ToString();
            }
        }

        private static JToken TokenGet(object a_value)
        {
            if (a_value == null)
            {
                return JValue.CreateNull();
            }
            if (a_value is string || a_value is bool || a_value is decimal || (a_value.GetType().IsPrimitive && !(a_value is IntPtr || a_value is UIntPtr)))
            {
                return a_value is char ? new JValue(a_value.ToString()) : new JValue(a_value);
            }
            if (a_value is IDictionary)
            {
                JObject obj = new JObject();
                foreach (DictionaryEntry entry in (IDictionary)a_value)
                {
                    obj[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = TokenGet(entry.Value);
                }
                return obj;
            }
            if (a_value is IEnumerable)
            {
                JArray array = new JArray();
                foreach (object item in (IEnumerable)a_value)
                {
                    array.Add(TokenGet(item));
                }
                return array;
            }
            return new JValue(Convert.ToString(a_value, CultureInfo.InvariantCulture));
        }
    }
}
