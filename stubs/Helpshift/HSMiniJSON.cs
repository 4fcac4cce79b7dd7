// Stand-in for HSMiniJSON (the JSON helper shipped with the Helpshift SDK); same behaviour as Facebook.MiniJSON,
// handed on to Newtonsoft.Json.
namespace HSMiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json) { return Facebook.MiniJSON.MiniJson.Deserialize(json); }
        public static string Serialize(object obj) { return Facebook.MiniJSON.MiniJson.Serialize(obj); }
    }
}
