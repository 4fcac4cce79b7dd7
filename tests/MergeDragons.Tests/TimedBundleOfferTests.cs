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
    public class TimedBundleOfferTests
    {
        const string k_Bundle = "timedbundlechest_1";

        [Fact]
        public void AtTenCampStarsAChestFallsWhoseTapOpensItsTimedOffer()
        {
            GGServices.GetDB().SetInt("premium_timed_bundle_chests_state", 1);
            GGABTestUtils.ReadPersistedABTestConfigToContext();
            DrawnObject chest = null;
            try
            {
                Level camp = LevelPlayTests.Enter(HomeCampTests.k_Camp);
                GGServices.GetGameStatsService().Update("hometotalstar", 10);     // as a goal met in the camp does

                chest = LevelPlayTests.OnBoard().Single(o => o.Definition.PrefabName == "TimedBundleChest_1");
                TimerData timer = GGServices.GetTimerService().GetTimer(k_Bundle);
                Assert.Equal(EnumTimerStatus.STARTED, timer.Status);
                Assert.Equal(20 * 60, timer.Duration);
                FrameDriver.Run(2);

                chest.Tapped();

                Modal_TimedBundle offer = InLevel_UIEventHandler.Instance.ModalTimedBundle;
                Assert.True(offer.transitioner.IsShowing);
                Assert.Equal("100", offer.buttonLabel.text);        // its price in gems
                FrameDriver.Run(1);
                Assert.StartsWith("19m", offer.timer.text);
                offer.Hide();
                GGServices.GetGameStatsService().Update("hometotalstar", camp.Data.GoalsCompleteInAllChains);
            }
            finally
            {
                if (chest) chest.DestroyDrawnObject();
                GGServices.GetBundleService().StopBundleTimer(k_Bundle);
                GGServices.GetDB().Remove(k_Bundle);
                GGServices.GetDB().Remove("premium_timed_bundle_chests_state");
                GGABTestUtils.ReadPersistedABTestConfigToContext();
                LevelPlayTests.Leave();
            }
        }
    }
}
