// Stand-in for UnityEngine.Purchasing.MiniJSON (the JSON helper shipped with Unity IAP); same behaviour as
// Facebook.MiniJSON, handed on to Newtonsoft.Json.
namespace UnityEngine.Purchasing.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json) { return Facebook.MiniJSON.MiniJson.Deserialize(json); }
        public static string Serialize(object obj) { return Facebook.MiniJSON.MiniJson.Serialize(obj); }
    }
}
