using System;
using System.Collections.Generic;
using System.IO;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.User;
using BrataRen.MergeDragons;
using Stubs.Servers;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace MergeDragons.Tests
{
    /// In-app purchases: Billing (initialised as the load script does) over the store stand-in, with the receipt
    /// checked by GGIAPStoreHelper against the verification server.
    public class StorePurchaseTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "t3-store-" + Path.GetRandomFileName());
        readonly string savedRoot = Resources.RootPath;
        // The booted game's billing and packs, put back for the tests that follow.
        object[] m_BootBilling;
        List<PremiumCurrencyPackDefinition> m_BootPacks;
        Dictionary<string, PremiumCurrencyPackDefinition> m_BootPackMap;

        static System.Reflection.FieldInfo BillingField(string name)
        {
            return typeof(Billing).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
        }

        static readonly string[] k_BillingFields = { "Instance", "State", "m_StoreController", "m_StoreExtensionProvider" };

        public StorePurchaseTests()
        {
            TestGame.ResetScene();
            TestGame.Boot();
            // Billing and the packs as before the load script sets them up: from this test's sheet.
            m_BootBilling = Array.ConvertAll(k_BillingFields, f => BillingField(f).GetValue(null));
            m_BootPacks = new List<PremiumCurrencyPackDefinition>(PremiumCurrencyPackDefinition.Definitions);
            m_BootPackMap = new Dictionary<string, PremiumCurrencyPackDefinition>(PremiumCurrencyPackDefinition.DefinitionMap);
            ResetBilling();
            Directory.CreateDirectory(root);
            File.WriteAllText(Path.Combine(root, PremiumCurrencyPackDefinition.k_DataResourceFileName + ".txt"),
                "Unity ID\tKind\tCost\tGems\tSave ID\n" +
                "timedbundlechest_3\tTimedBundle\t4.99\t0\ttimedbundlechest_3\n");
            Resources.RootPath = root;
            StandInStore.Reset();
            // what GGServices' init callback reads
            GGABTestUtils.ReadPersistedABTestConfigToContext();
            InnerMetrics.Init(new SaveData_InnerMetrics());
            GGIAPStoreHelper.Init();
            Billing.Initialize();
        }

        public void Dispose()
        {
            Resources.RootPath = savedRoot;
            Directory.Delete(root, true);
            StandInStore.Reset();
            ResetBilling();
            for (int i = 0; i < k_BillingFields.Length; i++) BillingField(k_BillingFields[i]).SetValue(null, m_BootBilling[i]);
            PremiumCurrencyPackDefinition.Definitions.AddRange(m_BootPacks);
            foreach (var pack in m_BootPackMap) PremiumCurrencyPackDefinition.DefinitionMap[pack.Key] = pack.Value;
            GGServices.GetBundleService().StopBundleTimer("timedbundlechest_3");
            TestGame.DB.Remove("timedbundlechest_3");
            TestGame.DB.Remove("sttg/iapvpolicy");
            GGABTestUtils.ReadPersistedABTestConfigToContext();
            TestGame.ResetScene();
        }

        static void ResetBilling()
        {
            Billing.Instance = null;
            Billing.State = default(BillingStateID);
            foreach (string field in new[] { "m_StoreController", "m_StoreExtensionProvider" })
            {
                BillingField(field).SetValue(null, null);
            }
            PremiumCurrencyPackDefinition.Definitions.Clear();
            PremiumCurrencyPackDefinition.DefinitionMap.Clear();
        }

        [Fact]
        public void AnUnpaidPurchaseAwardsNothing()
        {
            Assert.Equal(BillingStateID.Ready, Billing.State);
            Billing.Instance.TryMakePurchase(PremiumCurrencyPackDefinition.DefinitionMap["timedbundlechest_3"]);
            Assert.True(TestGame.Until(() => StandInStore.Purchases.Count > 0));     // after the OFAC check

            Assert.False(StandInStore.Purchases[0].Paid);
            Assert.NotEqual(2, TestGame.DB.GetInt("timedbundlechest_3", 0));
        }

        [Fact]
        public void APaidTimedBundleIsVerifiedAndMarkedPurchased()
        {
            GGServices.GetBundleService().StartBundleTimer("timedbundlechest_3");
            StandInStore.ApproveNextPurchase();

            Billing.Instance.TryMakePurchase(PremiumCurrencyPackDefinition.DefinitionMap["timedbundlechest_3"]);
            Assert.True(TestGame.Until(() => StandInStore.Purchases.Count > 0));     // after the OFAC check

            Assert.True(StandInStore.Purchases[0].Paid);
            Assert.Equal(2, TestGame.DB.GetInt("timedbundlechest_3", 0));
            Assert.NotEqual(EnumTimerStatus.STARTED, GGServices.GetTimerService().GetTimer("timedbundlechest_3").Status);
            Assert.Equal(1, InnerMetrics.NumPurchasesMade);
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (InnerMetrics.DollarsSpentVerified == 0 && clock.Elapsed.TotalSeconds < 10) FrameDriver.Frame();
            Assert.Equal(499, InnerMetrics.DollarsSpentVerified);
        }

        [Fact]
        public void UnderTheVerifyFirstPolicyARejectedReceiptAwardsNothing()
        {
            TestGame.DB.SetInt("sttg/iapvpolicy", 1);
            GGABTestUtils.ReadPersistedABTestConfigToContext();
            GGServices.GetBundleService().StartBundleTimer("timedbundlechest_3");
            StandInStore.ApproveNextPurchase();
            string bundleId = Application.identifier;
            Application.identifier = "com.other.app";
            try
            {
                Billing.Instance.TryMakePurchase(PremiumCurrencyPackDefinition.DefinitionMap["timedbundlechest_3"]);
                Assert.True(TestGame.Until(() => StandInStore.Purchases.Count > 0));     // after the OFAC check
                var clock = System.Diagnostics.Stopwatch.StartNew();
                while (!InnerMetrics.HasEverFailedIapVerification && clock.Elapsed.TotalSeconds < 10) FrameDriver.Frame();
            }
            finally
            {
                Application.identifier = bundleId;
            }

            Assert.True(StandInStore.Purchases[0].Paid);
            Assert.True(InnerMetrics.HasEverFailedIapVerification);
            Assert.NotEqual(2, TestGame.DB.GetInt("timedbundlechest_3", 0));
        }
    }
}
