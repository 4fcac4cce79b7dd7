// Stand-in for Facebook.MiniJSON (the JSON helper shipped with the Facebook SDK for Unity): Json.Deserialize gives
// Dictionary<string, object>, List<object>, string, long, double, bool or null; Json.Serialize writes any of them.
// The parsing and writing are handed on to Newtonsoft.Json. The same helper serves the MiniJSON copies of other SDKs.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json) { return MiniJson.Deserialize(json); }
        public static string Serialize(object obj) { return MiniJson.Serialize(obj); }
    }

    /// <summary>The shared MiniJSON behaviour, handed on to Newtonsoft.Json.</summary>
    internal static class MiniJson
    {
        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
        };

        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None })
                {
                    return ToPlain(JToken.ReadFrom(reader));
                }
            }
            catch (JsonException)
            {
                return null; // MiniJSON answers null for text that is not JSON
            }
        }

        public static string Serialize(object obj)
        {
            try
            {
                return JsonConvert.SerializeObject(obj, s_Settings);
            }
            catch (Exception)
            {
                return JsonConvert.SerializeObject(obj == null ? null : obj.ToString());
            }
        }

        public static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JProperty p in ((JObject)token).Properties()) dict[p.Name] = ToPlain(p.Value);
                    return dict;
                case JTokenType.Array:
                    var list = new List<object>();
                    foreach (JToken t in (JArray)token) list.Add(ToPlain(t));
                    return list;
                case JTokenType.Integer:
                    object n = ((JValue)token).Value;
                    return n is System.Numerics.BigInteger ? (object)(double)(System.Numerics.BigInteger)n : Convert.ToInt64(n);
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return token.ToString();
            }
        }
    }
}
