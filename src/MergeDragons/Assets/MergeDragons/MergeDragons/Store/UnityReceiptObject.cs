using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// Unity IAP's receipt of a purchase: {"Store", "TransactionID", "Payload"}; on Google Play the payload
    /// is itself JSON, read into androidReceipt by GGIAPStoreHelper.ResolveUnityReceiptObject.
    /// </summary>
    public class UnityReceiptObject
    {
        [JsonProperty(PropertyName = "Store")]
        public string Store;

        [JsonProperty(PropertyName = "TransactionID")]
        public string TransactionID;

        [JsonProperty(PropertyName = "Payload")]
        public string Payload;

        [JsonIgnore]
        public UnityAndroidReceiptPayloadObject androidReceipt;
    }
}
