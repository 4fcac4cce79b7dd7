// Stand-in for the set-up side of Unity IAP (UnityEngine.Purchasing): ConfigurationBuilder, StandardPurchasingModule,
// UnityPurchasing.Initialize, IStoreController and the store extensions. No store is reached: the products are
// the ones the code configures, and a purchase answers unpaid (OnPurchaseFailed, PaymentDeclined) unless a test
// has approved it with StandInStore.ApproveNextPurchase.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance() { return s_Instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> m_Products = new List<Product>();

        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            m_Products.RemoveAll(p => p.definition.id == id);
            string storeId = (storeIDs == null ? null : storeIDs.For(StandInStore.StoreName)) ?? id;
            m_Products.Add(new Product(new ProductDefinition(id, storeId, type), StandInStore.MetadataFor(id)));
            return this;
        }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Debug.Log("[IAP stand-in] Initialize with " + builder.m_Products.Count + " products");
            if (builder.m_Products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            var controller = new StandInStore.Controller(listener, new ProductCollection(builder.m_Products));
            StandInStore.Current = controller;
            listener.OnInitialized(controller, controller);
        }
    }
}
