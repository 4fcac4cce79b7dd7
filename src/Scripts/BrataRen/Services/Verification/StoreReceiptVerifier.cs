using System;
using System.Collections.Generic;
using System.Text;
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.Http;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.Framework.Services.Verification
{
    /// <summary>
    /// Verifies a store receipt with the IAP verifier API: POST &lt;endpoint&gt;/&lt;platform&gt; with the receipt
    /// fields, the SDK version and the payload; the answer {"verified": bool, "error": "...", "message": "..."}
    /// says whether the purchase is real. The endpoint is VerifierConsts' production host, or the
    /// environment variable MD_IAP_VERIFIER_URL (to point at a local server).
    /// Receipts whose bundle id is not this app's, or with no product or no receipt, fail before any call.
    /// </summary>
    public class StoreReceiptVerifier : IVerifier
    {
        private readonly string platform;
        private readonly IHttpAdapter httpAdapter;

        private class VerifyResponse
        {
            [JsonProperty(PropertyName = "verified")] public bool Verified;
            [JsonProperty(PropertyName = "error")] public string Error;
            [JsonProperty(PropertyName = "message")] public string Message;
        }

        public StoreReceiptVerifier(string i_platform, ICoroutineController i_coroutineController)
        {
            platform = i_platform;
            httpAdapter = new HttpAdapterUnityImpl(i_coroutineController, 15f);
        }

        public IReceipt createReceiptFromDictionary(Dictionary<string, string> i_dict)
        {
            return Receipt.FromDictionary(i_dict);
        }

        public string GetApiUrl()
        {
            string root = Environment.GetEnvironmentVariable("MD_IAP_VERIFIER_URL");
            if (string.IsNullOrEmpty(root))
                return platform == VerifierConsts.PLATFORM_ANDROID ? VerifierConsts.API_ENDPOINT : VerifierConsts.API_ENDPOINT.Replace("/android", "/" + platform);
            return root.TrimEnd('/') + "/" + platform;
        }

        public void Verify(IReceipt i_receipt, VerificationHandler i_callback, string i_payload = null)
        {
            if (i_receipt == null || string.IsNullOrEmpty(i_receipt.receipt))
            {
                i_callback?.Invoke(false, new VerificationError(VerificationErrorType.InvalidReceipt, "The receipt is empty"));
                return;
            }
            if (string.IsNullOrEmpty(i_receipt.productId))
            {
                i_callback?.Invoke(false, new VerificationError(VerificationErrorType.WrongProductId, "The receipt names no product"));
                return;
            }
            if (!string.IsNullOrEmpty(Application.identifier) && i_receipt.bundleId != Application.identifier)
            {
                i_callback?.Invoke(false, new VerificationError(VerificationErrorType.WrongBundleId, "The receipt is for " + i_receipt.bundleId));
                return;
            }

            Dictionary<string, string> body = new Dictionary<string, string>
            {
                { VerifierConsts.RECEIPT_KEY_APPID, i_receipt.appId },
                { VerifierConsts.RECEIPT_KEY_BUNDLEID, i_receipt.bundleId },
                { VerifierConsts.RECEIPT_KEY_APPVERSION, i_receipt.appVersion },
                { VerifierConsts.RECEIPT_KEY_USERID, i_receipt.userId },
                { VerifierConsts.RECEIPT_KEY_PRODUCTID, i_receipt.productId },
                { VerifierConsts.RECEIPT_KEY_RECEIPT, i_receipt.receipt },
                { VerifierConsts.RECEIPT_KEY_SIGNATURE, i_receipt.signature },
                { "sdkVersion", VerifierConsts.SDK_VERSION },
                { "payload", i_payload }
            };
            byte[] data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));

            httpAdapter.Post(GetApiUrl(), data, (string i_responseAsText, HttpError i_httpError, byte[] i_responseAsBytes, string i_errorPayload, Dictionary<string, string> i_responseHTTPHeader) =>
            {
                if (i_httpError != HttpError.NONE)
                {
                    VerificationErrorType type = i_httpError == HttpError.TIMEOUT ? VerificationErrorType.Timeout : VerificationErrorType.Http;
                    i_callback?.Invoke(false, new VerificationError(type, VerifierConsts.LOG_PREFIX + i_httpError + " " + i_errorPayload));
                    return;
                }

                VerifyResponse response = null;
                try
                {
                    response = JsonConvert.DeserializeObject<VerifyResponse>(i_responseAsText);
                }
                catch (JsonException)
                {
                }

                if (response == null)
                {
                    i_callback?.Invoke(false, new VerificationError(VerificationErrorType.Service, "The verifier's answer could not be read"));
                }
                else if (response.Verified)
                {
                    i_callback?.Invoke(true, new VerificationError(VerificationErrorType.None, null));
                }
                else
                {
                    VerificationErrorType type;
                    if (!Enum.TryParse(response.Error, true, out type))
                        type = VerificationErrorType.InvalidReceipt;
                    i_callback?.Invoke(false, new VerificationError(type, response.Message));
                }
            }, false);
        }
    }
}
