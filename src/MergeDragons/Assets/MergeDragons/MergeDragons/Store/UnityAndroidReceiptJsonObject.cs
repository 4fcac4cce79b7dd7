using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// Google Play purchase data inside a receipt; the purchase token is what the verifier checks.
    /// </summary>
    public class UnityAndroidReceiptJsonObject
    {
        [JsonProperty(PropertyName = "orderId")]
        public string orderId;

        [JsonProperty(PropertyName = "packageName")]
        public string packageName;

        [JsonProperty(PropertyName = "productId")]
        public string productId;

        [JsonProperty(PropertyName = "purchaseTime")]
        public long purchaseTime;

        [JsonProperty(PropertyName = "purchaseState")]
        public int purchaseState;

        [JsonProperty(PropertyName = "purchaseToken")]
        public string purchaseToken;
    }
}
