/*
 * Verifies Unity IAP purchases through a verifier service and filters products by tags. Init must
 * run first, creating the "android" verifier; until it succeeds VerifyPurchase reports failure.
 * VerifyPurchase parses the Unity receipt and its nested Google Play payload, builds a parameter
 * dictionary with app, user and product ids, purchase token and signature, base64-encodes an
 * analytics revenue event, and hands both to the verifier with a callback. IsValidTag compares
 * product tags with the iap_tags value of the active A/B test variant.
 */
using BrataRen.Framework;
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.Context;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Services.Verification;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using I2.Loc;
using System.Text;
using UnityEngine;
using UnityEngine.Purchasing;

namespace BrataRen.MergeDragons
{
    public static class GGIAPStoreHelper
    {

        private static IVerifier iapVerifier = null;

        private static bool initialized = false;

        public static void Init()
        {
            // initialized is set only when the factory returns a verifier.
            iapVerifier = VerifierFactory.create("android", new CoroutineContollerImpl());
            if (iapVerifier != null)
                initialized = true;
        }

        /// <summary>
        /// Null or empty tags are always valid. If the active A/B variant has iap_tags, a product
        /// is valid only when one of its comma-separated values is in the list, e.g. "sale,vip"
        /// accepts ["vip"] and rejects ["default"]; otherwise only tags containing "default" pass.
        /// Split does not trim, so "sale, vip" yields " vip".
        /// </summary>
        public static bool IsValidTag(List<string> providedTags)
        {
            if (providedTags == null || providedTags.Count < 1)
                return true;

            bool validTag = providedTags.Contains("default");

            JObject data = GGServices.GetABTestService().GetRegisteredTest() == null ? null : GGServices.GetABTestService().GetRegisteredTest().VariantData;
            JToken tags = null;

            if (data != null && data.TryGetValue("iap_tags", out tags))
            {
                string[] split = tags.ToString().Split(',');

                foreach (string tag in split)
                {
                    if (providedTags.Contains(tag))
                    {
                        return true;
                    }
                }

                return false;
            }

            return validTag;
        }

        public static bool VerifyPurchase(PurchaseEventArgs i_args)
        {
            return VerifyPurchase(i_args, null, null);
        }

        public static bool VerifyPurchase(PurchaseEventArgs i_args, Action<string, PurchaseEventArgs> onSuccess, Action<string, PurchaseEventArgs> onFailed)
        {
            // Set only inside the Verify callback, so the returned value is true only when Verify
            // invokes that callback with success before it returns; otherwise the outcome reaches
            // the caller only through onSuccess or onFailed.
            bool verified = false;
            if (initialized && i_args != null && i_args.purchasedProduct != null)
            {
                UnityReceiptObject receipt = ResolveUnityReceiptObject(i_args.purchasedProduct.receipt);

                if (receipt != null)
                {
                    string purchaseToken = string.Empty;
                    string signature = string.Empty;

                    // A missing Android receipt or inner purchase JSON gives an empty token or
                    // signature instead of an exception.
                    purchaseToken = receipt.androidReceipt == null || receipt.androidReceipt.jsonObject == null ? string.Empty : receipt.androidReceipt.jsonObject.purchaseToken;
                    signature = receipt.androidReceipt == null ? string.Empty : receipt.androidReceipt.Signature;

                    var param = new Dictionary<string, string>() {
                                {"appId", Context.GetInstance().GetData("AnalyticsService", "ApplicationId").ToString()},
								{"bundleId", Application.identifier},
								{"appVersion", GGApp.AppVersion},
								{"userId", GGServices.GetUserService().GetUserID()},
								{"productId", i_args.purchasedProduct.definition.storeSpecificId},
								{"receipt", purchaseToken},
								{"signature", signature}
								};

                    IReceipt receiptObject = iapVerifier.createReceiptFromDictionary(param);

                    string purchaseId = i_args.purchasedProduct.definition.id;
                    // purchaseId must be a key of PremiumCurrencyPackDefinition.DefinitionMap; the
                    // revenue event is UTF-8 encoded to base64 and sent as the verifier's extra
                    // argument.
                    string loot = GGAnalyticsHelper.CreateServerRevenueEvent(PremiumCurrencyPackDefinition.DefinitionMap[purchaseId], i_args.purchasedProduct);
                    byte[] bytesToEncode = Encoding.UTF8.GetBytes(loot);
                    string encodedProductLootString = Convert.ToBase64String(bytesToEncode);


                    iapVerifier.Verify(receiptObject, delegate (bool isVerified, VerificationError error) {
                        if (isVerified)
                        {
                            if (onSuccess != null)
                                onSuccess(string.Empty, i_args);

                            verified = true;
                        }
                        else
                        {
                            // Logs the error type and message before passing the message to
                            // onFailed.
                            Debug.LogError("[IappVerifier]  " + error.type + " " + error.message);
                            if (onFailed != null)
                                onFailed(error.message, i_args);

                            verified = false;
                        }

                    }, encodedProductLootString);
                }
                else
                {
                    if (onFailed != null)
                        onFailed("[IappVerifier]  Verifier cannot resolve UnityReceiptObject from payload", i_args);

                    verified = false;
                }
            }
            else
            {
                if (onFailed != null)
                    onFailed("[IappVerifier]  Verifier is not initialized or product passed is null", i_args);

                verified = false;
            }

            return verified;
        }


        /// <summary>
        /// Parses in three steps: the receipt JSON, its Payload string holding the Android payload
        /// JSON, and that payload's Json string holding the purchase data with purchaseToken. A
        /// null inner Json leaves jsonObject unset.
        /// </summary>
        public static UnityReceiptObject ResolveUnityReceiptObject(string i_unityStoreReceiptData)
        {
            UnityReceiptObject receipt = JsonConvert.DeserializeObject<UnityReceiptObject>(i_unityStoreReceiptData);

            if (receipt != null)
            {
                receipt.androidReceipt = JsonConvert.DeserializeObject<UnityAndroidReceiptPayloadObject>(receipt.Payload);
                if (receipt.androidReceipt.Json != null)
                    receipt.androidReceipt.jsonObject = JsonConvert.DeserializeObject<UnityAndroidReceiptJsonObject>(receipt.androidReceipt.Json);
            }

            return receipt;
        }
    }
}
