using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Verification
{
    /// <summary>
    /// A store receipt to verify, built from the dictionary keys of VerifierConsts.RECEIPT_KEY_*.
    /// </summary>
    public class Receipt : IReceipt
    {
        [JsonProperty(PropertyName = VerifierConsts.RECEIPT_KEY_APPID)] public string appId { get; private set; }
        [JsonProperty(PropertyName = VerifierConsts.RECEIPT_KEY_USERID)] public string userId { get; private set; }
        [JsonProperty(PropertyName = VerifierConsts.RECEIPT_KEY_BUNDLEID)] public string bundleId { get; private set; }
        [JsonProperty(PropertyName = VerifierConsts.RECEIPT_KEY_APPVERSION)] public string appVersion { get; private set; }
        [JsonProperty(PropertyName = VerifierConsts.RECEIPT_KEY_PRODUCTID)] public string productId { get; private set; }
        [JsonProperty(PropertyName = VerifierConsts.RECEIPT_KEY_RECEIPT)] public string receipt { get; private set; }
        [JsonProperty(PropertyName = VerifierConsts.RECEIPT_KEY_SIGNATURE)] public string signature { get; private set; }

        public static Receipt FromDictionary(Dictionary<string, string> i_dict)
        {
            if (i_dict == null)
                return null;
            string value;
            return new Receipt
            {
                appId = i_dict.TryGetValue(VerifierConsts.RECEIPT_KEY_APPID, out value) ? value : null,
                userId = i_dict.TryGetValue(VerifierConsts.RECEIPT_KEY_USERID, out value) ? value : null,
                bundleId = i_dict.TryGetValue(VerifierConsts.RECEIPT_KEY_BUNDLEID, out value) ? value : null,
                appVersion = i_dict.TryGetValue(VerifierConsts.RECEIPT_KEY_APPVERSION, out value) ? value : null,
                productId = i_dict.TryGetValue(VerifierConsts.RECEIPT_KEY_PRODUCTID, out value) ? value : null,
                receipt = i_dict.TryGetValue(VerifierConsts.RECEIPT_KEY_RECEIPT, out value) ? value : null,
                signature = i_dict.TryGetValue(VerifierConsts.RECEIPT_KEY_SIGNATURE, out value) ? value : null
            };
        }
    }
}
