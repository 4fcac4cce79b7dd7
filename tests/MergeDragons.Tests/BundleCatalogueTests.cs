using System;
using System.Collections.Generic;
using BrataRen.Framework.Services;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// BundleService (registered in GGServices): the starter-pack and timed-bundle catalogue, bundle timers, chest loot.
    public class BundleCatalogueTests : IDisposable
    {
        public BundleCatalogueTests() { TestGame.ResetScene(); TestGame.Boot(); }

        public void Dispose() { TestGame.ResetScene(); }

        [Fact]
        public void CatalogueHoldsTheTimedChestsWithTheirCostsAndStarThresholds()
        {
            IBundleService bundles = GGServices.GetBundleService();
            bundles.RefreshBundleData();

            BundleData chest = bundles.GetBundle("TimedBundleChest_3");
            Assert.Equal(BundlePurchaseType.GEM, chest.Config.PurchaseType);
            Assert.Equal(150, chest.Config.GemCost);
            Assert.Equal(15 * 60, (int)chest.Config.ExpireSeconds);
            Assert.Equal("hometotalstar", chest.EnableConfig.StatKey);
            Assert.Equal(40, (int)chest.EnableConfig.StatValue);
            Assert.Equal(7, chest.BundleItems.Count);
            Assert.Equal(BundleType.STARTER_BUNDLE, bundles.GetBundle("starter_pack_bundle").Type);
            Assert.Null(bundles.GetBundle("no_such_bundle"));
        }

        [Fact]
        public void StarterPackTimerRunsForTenMinutesUntilStopped()
        {
            IBundleService bundles = GGServices.GetBundleService();
            bundles.StartBundleTimer("starter_pack_bundle", true);

            TimerData timer = GGServices.GetTimerService().GetTimer("starter_pack_bundle");
            Assert.Equal(600, timer.Duration);
            Assert.Equal(EnumTimerStatus.STARTED, timer.Status);

            bundles.StopBundleTimer("starter_pack_bundle");
            Assert.NotEqual(EnumTimerStatus.STARTED, GGServices.GetTimerService().GetTimer("starter_pack_bundle").Status);
        }

        [Fact]
        public void ChestGetsTheBundlesItemsButNotItsGems()
        {
            IBundleService bundles = GGServices.GetBundleService();
            var chest = new GameObject("chest").AddComponent<DrawnObject>();
            chest.CustomLootBundle = new LootBundle();
            chest.CustomLootBundle.AddLoot("Old_Item");

            bundles.CreateLootContentsFromBundle(bundles.GetBundle("starter_pack_bundle"), chest);

            Assert.Equal("starter_pack_bundle", chest.AssignedBundleID);
            Assert.Equal(6, chest.CustomLootBundle.Count);
            Assert.DoesNotContain("Old_Item", chest.CustomLootBundle.PrefabLoot);
            Assert.DoesNotContain("Premium_2_Root", chest.CustomLootBundle.PrefabLoot);
        }
    }
}
