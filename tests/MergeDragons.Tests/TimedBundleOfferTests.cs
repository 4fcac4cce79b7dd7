using System;
using System.Linq;
using BrataRen.Framework.Services;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // The timed bundle offer: at a camp star count a bundle chest falls into the camp (BundleService, for the players
    // whom the A/B test gives gem-priced timed bundles) and its offer runs for a limited time; tapping the chest opens
    // the offer (Modal_TimedBundle) while it runs.
    public class TimedBundleOfferTests : IDisposable
    {
        const string k_Bundle = "timedbundlechest_1";
        readonly Level m_Camp;
        readonly DrawnObject m_Chest;
        readonly TimerData m_Timer;
        readonly int m_State = GGServices.GetDB().GetInt("premium_timed_bundle_chests_state", 0);

        public TimedBundleOfferTests()
        {
            GGServices.GetDB().SetInt("premium_timed_bundle_chests_state", 1);
            GGABTestUtils.ReadPersistedABTestConfigToContext();
            m_Camp = LevelPlayTests.Enter(HomeCampTests.k_Camp);
            GGServices.GetGameStatsService().Update("hometotalstar", 10);     // as a goal met in the camp does
            m_Chest = LevelPlayTests.OnBoard().SingleOrDefault(o => o.Definition.PrefabName == "TimedBundleChest_1");
            m_Timer = GGServices.GetTimerService().GetTimer(k_Bundle);
            FrameDriver.Run(2);
        }

        public void Dispose()
        {
            GGServices.GetGameStatsService().Update("hometotalstar", m_Camp.Data.GoalsCompleteInAllChains);
            if (m_Chest) m_Chest.DestroyDrawnObject();
            GGServices.GetBundleService().StopBundleTimer(k_Bundle);
            // (TestGame.DB would boot, putting the game state back to the world map while the camp is open)
            GGServices.GetDB().Remove(k_Bundle);
            GGServices.GetDB().SetInt("premium_timed_bundle_chests_state", m_State);
            GGABTestUtils.ReadPersistedABTestConfigToContext();
            LevelPlayTests.Leave();
        }

        [Fact]
        public void AtTenCampStarsAChestFallsWhoseTapOpensItsTimedOffer()
        {
            Assert.NotNull(m_Chest);
            Assert.Equal(EnumTimerStatus.STARTED, m_Timer.Status);
            Assert.Equal(20 * 60, m_Timer.Duration);

            m_Chest.Tapped();

            Modal_TimedBundle offer = InLevel_UIEventHandler.Instance.ModalTimedBundle;
            Assert.True(offer.transitioner.IsShowing);
            Assert.Equal("100", offer.buttonLabel.text);        // its price in gems
            FrameDriver.Run(1);
            Assert.StartsWith("19m", offer.timer.text);
            offer.Hide();
        }

        [Fact]
        public void TheOfferNamesItsItemsAndTheChestBoughtWithGemsGivesThem()
        {
            m_Chest.Tapped();
            Modal_TimedBundle offer = InLevel_UIEventHandler.Instance.ModalTimedBundle;
            Assert.Equal(new[] { "Dream Flower", "Grass Dragon Nest x4", "Butterfly Dragon Whelp", "Dragon Mansion" }, offer.names.Select(n => n.text));
            Currencies.Credit(CurrencyID.Premium, 100);

            UICamera.Notify(offer.transform.Find("PurchaseButton").gameObject, "OnClick", null);
            Assert.False(offer.transitioner.IsShowing);
            m_Chest.Tapped();

            Assert.True(TestGame.Until(() => !m_Chest));
            LootOrb orb = UnityEngine.Object.FindObjectsOfType<LootOrb>().Single(o => o.HasCustomLoot && o.CustomLootBundle.PrefabLoot.Contains("Dreamflower_5"));
            Assert.Equal(new[] { "Dragon_Butterfly_1_Root", "Dragon_Grass_Nest", "Dragon_Grass_Nest", "Dragon_Grass_Nest", "Dragon_Grass_Nest", "Dreamflower_5", "MonsterHouse_4" },
                orb.CustomLootBundle.PrefabLoot.OrderBy(p => p, StringComparer.Ordinal));
            orb.DestroyDrawnObject();
            ShopSaveManager.PurchasedTimedBundleChests.Remove(k_Bundle);
        }

        [Fact]
        public void OnceItsTimeRanOutTheChestGivesTheConsolationItemsInsteadOfTheOffer()
        {
            m_Timer.ActivationTime = m_Timer.ActivationTime.AddSeconds(-m_Timer.Duration);    // its 20 minutes have passed
            Assert.True(TestGame.Until(() => GGServices.GetDB().GetInt(k_Bundle, 0) == (int)BundleStatus.EXPIRED));

            m_Chest.Tapped();

            Assert.False(InLevel_UIEventHandler.Instance.ModalTimedBundle.transitioner.IsShowing);
            Assert.True(TestGame.Until(() => !m_Chest));
            LootOrb orb = UnityEngine.Object.FindObjectsOfType<LootOrb>().Single(o => o.HasCustomLoot && o.CustomLootBundle.PrefabLoot.Contains("NullSkull1"));
            Assert.Equal(new[] { "Bones 1", "Bones 1", "Bones 1", "Bones 1", "NullSkull1", "NullSkull2" }, orb.CustomLootBundle.PrefabLoot.OrderBy(p => p, StringComparer.Ordinal));
            orb.DestroyDrawnObject();
        }
    }
}
