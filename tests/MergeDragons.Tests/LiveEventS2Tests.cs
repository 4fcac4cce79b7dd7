using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.GameBackend.LiveEvent;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>Live events: the game's EOS lookup of the current event (GGEventManager, against the EOS stand-in) and
    /// the event definition model (GGEventDefinition over a LiveEventRO).</summary>
    public class LiveEventS2Tests
    {
        public LiveEventS2Tests()
        {
            TestGame.Boot();
        }

        [Fact]
        public void TheGameFetchesTheEventThatEOSAssignsAndKeepsItsKey()
        {
            Assert.True(TestGame.Until(() => !GGEventManager.IsEventLoadInProgress()));
            GGEventManager.LoadEvent();
            Assert.True(TestGame.Until(() => GGEventManager.IsEventLoaded()));

            Assert.Equal("event_spring_2026", GGEventManager.GetCurrentEvent().GetID());
            Assert.Equal("Spring Festival", GGEventManager.GetCurrentEvent().GetEventName());
            Assert.Equal("spring_event", GGEventManager.GetVariantInfo().eventVariant);
            Assert.Equal("event_spring_2026", PlayerPrefs.GetString("eos_md_main_event_event_id", null));
        }

        static GGEventDefinition Definition(double startFromNowHours, double endFromNowHours)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var ro = new LiveEventRO
            {
                ID = "evt1",
                Name = "Spring",
                StartDateTimestamp = now + (long)(startFromNowHours * 3600),
                EndDateTimestamp = now + (long)(endFromNowHours * 3600),
                CustomData = "{\"level_name\":\"Level_Event_1\",\"shop_unlock_threshold\":40}",
                RewardData = new LiveEventRewardRO("r", new List<LiveEventRewardTierRO> { new LiveEventRewardTierRO(100, "Gems_1"), new LiveEventRewardTierRO(500, "Gems_2") }),
                GachaData = new LiveEventGachaRO(),
            };
            return new GGEventDefinition(ro);
        }

        [Fact]
        public void CustomDataAndRewardTiersGiveTheEventsSettingsAndProgress()
        {
            GGEventDefinition ev = Definition(-1, 24);

            Assert.Equal("Level_Event_1", ev.GetLevelId());
            Assert.Equal(40, ev.GetShopUnlockThreshold());
            Assert.Equal(1100, ev.GetEventCurrency());
            Assert.Equal(new[] { 100, 400 }, ev.GetRewardTierSegments());

            GGEventProgress first = ev.GetEventProgress(50);
            Assert.Equal((0, 100, 50, "Gems_1"), (first.level, first.pointsInCurrentTier, first.progressInCurrentTier, first.rewardId));
            GGEventProgress second = ev.GetEventProgress(250);
            Assert.Equal((1, 400, 150, "Gems_2"), (second.level, second.pointsInCurrentTier, second.progressInCurrentTier, second.rewardId));
            GGEventProgress done = ev.GetEventProgress(900);
            Assert.Equal((2, 400), (done.level, done.progressInCurrentTier));
        }

        [Fact]
        public void TheEventStateFollowsItsStartAndEnd()
        {
            Assert.Equal(GGEventDefinition.EventState.Countdown, Definition(2, 24).GetEventState());
            Assert.Equal(GGEventDefinition.EventState.Live, Definition(-2, 24).GetEventState());
            Assert.Equal(GGEventDefinition.EventState.Finished, Definition(-48, -24).GetEventState());
        }

        [Fact]
        public void TimeWithUnitsCountsWholeDaysAsHours()
        {
            Assert.Equal("24h 30m", GGEventDefinition.FormatTimeSpanWithUnits(new TimeSpan(1, 0, 30, 0)));
            Assert.Equal("2h 5m", GGEventDefinition.FormatTimeSpanWithUnits(new TimeSpan(2, 5, 9)));
            Assert.Equal("5m 9s", GGEventDefinition.FormatTimeSpanWithUnits(new TimeSpan(0, 5, 9)));
            Assert.Equal("0s", GGEventDefinition.FormatTimeSpanWithUnits(TimeSpan.FromSeconds(-3)));
        }
    }
}
