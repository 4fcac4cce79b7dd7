using System.Collections.Generic;

namespace BrataRen.Framework.Services.Verification
{
    /// <summary>
    /// A store receipt to verify, read from the keys of VerifierConsts (RECEIPT_KEY_*).
    /// </summary>
    public class Receipt : IReceipt
    {
        public string appId { get; private set; }
        public string userId { get; private set; }
        public string bundleId { get; private set; }
        public string appVersion { get; private set; }
        public string productId { get; private set; }
        public string receipt { get; private set; }
        public string signature { get; private set; }

        public static Receipt FromDictionary(Dictionary<string, string> i_dict)
        {
            if (i_dict == null)
            {
                return null;
            }
            return new Receipt
            {
                appId = valueOf(i_dict, VerifierConsts.RECEIPT_KEY_APPID),
                userId = valueOf(i_dict, VerifierConsts.RECEIPT_KEY_USERID),
                bundleId = valueOf(i_dict, VerifierConsts.RECEIPT_KEY_BUNDLEID),
                appVersion = valueOf(i_dict, VerifierConsts.RECEIPT_KEY_APPVERSION),
                productId = valueOf(i_dict, VerifierConsts.RECEIPT_KEY_PRODUCTID),
                receipt = valueOf(i_dict, VerifierConsts.RECEIPT_KEY_RECEIPT),
                signature = valueOf(i_dict, VerifierConsts.RECEIPT_KEY_SIGNATURE)
            };
        }

        private static string valueOf(Dictionary<string, string> i_dict, string i_key)
        {
            string value;
            return i_dict.TryGetValue(i_key, out value) ? value : null;
        }
    }
}
