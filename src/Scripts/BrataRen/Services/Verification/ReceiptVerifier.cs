using System;
using System.Collections.Generic;
using System.Text;
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.Http;
using BrataRen.Framework.Logger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrataRen.Framework.Services.Verification
{
    /// <summary>
    /// Asks the studio's receipt verification service whether a store receipt is genuine. The service's address is
    /// the MD_IAP_VERIFIER_URL setting followed by "/" and the store platform, else VerifierConsts.API_ENDPOINT. The
    /// receipt counts as verified only when the service answers {"status":"ok"}; any other answer or a failed call is
    /// a VerificationError, whose type is named by the error answer's errorMessage (GGRESTErrorResponse's shape).
    /// </summary>
    public class ReceiptVerifier : IVerifier
    {
        private const float TIMEOUT_SECONDS = 20f;

        private readonly string platform;
        private readonly IHttpAdapter httpAdapter;
        private readonly LogWriter logger = GGLogger.GetLogWriter(typeof(ReceiptVerifier));

        public ReceiptVerifier(string i_platform, ICoroutineController i_coroutineController)
        {
            platform = i_platform;
            httpAdapter = new HttpAdapterUnityImpl(i_coroutineController, TIMEOUT_SECONDS);
        }

        public string GetApiUrl()
        {
            string url = Environment.GetEnvironmentVariable("MD_IAP_VERIFIER_URL");
            return string.IsNullOrEmpty(url) ? VerifierConsts.API_ENDPOINT : url.TrimEnd('/') + "/" + platform;
        }

        public IReceipt createReceiptFromDictionary(Dictionary<string, string> i_dict)
        {
            return Receipt.FromDictionary(i_dict);
        }

        public void Verify(IReceipt i_receipt, VerificationHandler i_callback, string i_payload = null)
        {
            if (i_callback == null)
            {
                return;
            }
            if (i_receipt == null || string.IsNullOrEmpty(i_receipt.receipt) || string.IsNullOrEmpty(i_receipt.productId))
            {
                i_callback(false, new VerificationError(VerificationErrorType.InvalidReceipt, "Receipt is missing"));
                return;
            }

            Dictionary<string, string> body = toDictionary(i_receipt);
            body["platform"] = platform;
            body["sdkVersion"] = VerifierConsts.SDK_VERSION;
            if (i_payload != null)
            {
                body["payload"] = i_payload;
            }

            string url = GetApiUrl();
            logger.Info(VerifierConsts.LOG_PREFIX + "Verifying " + i_receipt.productId + " at " + url);
            httpAdapter.Post(url, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body)), (string i_responseAsText, HttpError i_httpError, byte[] i_responseAsBytes, string i_errorPayload, Dictionary<string, string> i_headers) =>
            {
                if (i_httpError == HttpError.TIMEOUT)
                {
                    i_callback(false, new VerificationError(VerificationErrorType.Timeout, "Verification service timed out"));
                    return;
                }
                if (i_httpError == HttpError.NETWORK_ERROR)
                {
                    i_callback(false, new VerificationError(VerificationErrorType.Http, i_responseAsText));
                    return;
                }

                JObject response = null;
                try
                {
                    response = string.IsNullOrEmpty(i_responseAsText) ? null : JObject.Parse(i_responseAsText);
                }
                catch (JsonException)
                {
                }

                if (response == null)
                {
                    i_callback(false, new VerificationError(i_httpError == HttpError.NONE ? VerificationErrorType.Service : VerificationErrorType.Server, i_responseAsText));
                }
                else if ((string)response["status"] == "ok" && i_httpError == HttpError.NONE)
                {
                    i_callback(true, null);
                }
                else
                {
                    i_callback(false, new VerificationError(errorTypeOf((string)response["errorMessage"]), (string)response["additionalPayload"] ?? i_responseAsText));
                }
            });
        }

        private static VerificationErrorType errorTypeOf(string i_error)
        {
            VerificationErrorType type;
            return Enum.TryParse(i_error, out type) ? type : VerificationErrorType.Unknown;
        }

        private static Dictionary<string, string> toDictionary(IReceipt i_receipt)
        {
            return new Dictionary<string, string>
            {
                { VerifierConsts.RECEIPT_KEY_APPID, i_receipt.appId },
                { VerifierConsts.RECEIPT_KEY_USERID, i_receipt.userId },
                { VerifierConsts.RECEIPT_KEY_BUNDLEID, i_receipt.bundleId },
                { VerifierConsts.RECEIPT_KEY_APPVERSION, i_receipt.appVersion },
                { VerifierConsts.RECEIPT_KEY_PRODUCTID, i_receipt.productId },
                { VerifierConsts.RECEIPT_KEY_RECEIPT, i_receipt.receipt },
                { VerifierConsts.RECEIPT_KEY_SIGNATURE, i_receipt.signature }
            };
        }
    }
}
