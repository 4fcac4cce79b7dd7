// Part of the Unity IAP stand-in (not a Unity API): the store behind IStoreController. A purchase answers unpaid
// (OnPurchaseFailed with PaymentDeclined); only a test's own call, ApproveNextPurchase, makes the next one pay,
// and then ProcessPurchase gets the product with a Google Play style receipt. Every purchase is recorded.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public static class StandInStore
    {
        public class PurchaseRecord
        {
            public string ProductId;
            public bool Paid;
            public string TransactionId;
            public PurchaseProcessingResult? Result;
        }

        public const string StoreName = "GooglePlay";

        static int s_ApprovedCount;
        static int s_TransactionCounter;
        public static readonly List<PurchaseRecord> Purchases = new List<PurchaseRecord>();
        public static Controller Current { get; internal set; }

        /// <summary>Makes the next purchase pay (for tests only).</summary>
        public static void ApproveNextPurchase() { s_ApprovedCount++; }

        internal static ProductMetadata MetadataFor(string productId)
        {
            return new ProductMetadata("", productId, "", "USD", 0m);
        }

        public static void Reset()
        {
            s_ApprovedCount = 0;
            Purchases.Clear();
            Current = null;
        }

        public class Controller : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener m_Listener;
            readonly HashSet<string> m_Pending = new HashSet<string>();

            internal Controller(IStoreListener listener, ProductCollection products)
            {
                m_Listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                var record = new PurchaseRecord { ProductId = product.definition.id };
                Purchases.Add(record);
                if (m_Pending.Contains(product.definition.id))
                {
                    Debug.Log("[IAP stand-in] purchase of " + product.definition.id + " still pending");
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                    return;
                }
                if (s_ApprovedCount == 0)
                {
                    Debug.Log("[IAP stand-in] purchase of " + product.definition.id + " not paid");
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                s_ApprovedCount--;
                record.Paid = true;
                record.TransactionId = "GPA.standin-" + (++s_TransactionCounter);
                product.transactionID = record.TransactionId;
                product.receipt = Receipt(product, record.TransactionId);
                Debug.Log("[IAP stand-in] purchase of " + product.definition.id + " paid, transaction " + record.TransactionId);
                record.Result = m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
                if (record.Result == PurchaseProcessingResult.Pending) m_Pending.Add(product.definition.id);
            }

            public T GetExtension<T>() where T : IStoreExtension { return this is T ? (T)(object)this : default(T); }

            /// <summary>Nothing bought is kept by the store between runs, so nothing is restored.</summary>
            public void RestoreTransactions(Action<bool> callback) { if (callback != null) callback(true); }
        }

        static string Receipt(Product product, string transactionId)
        {
            string json = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "orderId", transactionId },
                { "packageName", Application.identifier },
                { "productId", product.definition.storeSpecificId },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseState", 0 },
                { "purchaseToken", "standin-token-" + transactionId },
            });
            string payload = JsonConvert.SerializeObject(new Dictionary<string, object> { { "json", json }, { "signature", "" } });
            return JsonConvert.SerializeObject(new Dictionary<string, object> { { "Store", StoreName }, { "TransactionID", transactionId }, { "Payload", payload } });
        }
    }
}
