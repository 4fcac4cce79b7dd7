using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// Google Play payload of a Unity IAP receipt: the purchase JSON and its signature.
    /// </summary>
    public class UnityAndroidReceiptPayloadObject
    {
        [JsonProperty(PropertyName = "json")]
        public string Json;

        [JsonProperty(PropertyName = "signature")]
        public string Signature;

        [JsonIgnore]
        public UnityAndroidReceiptJsonObject jsonObject;
    }
}
