using System;
using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// The live event that the EOS stand-in serves (Data/eos.json: Spring Festival on Level_Grasslands_1, teased now, from
    /// 1 March 2029 to 2030, five reward tiers at 100..500 points, 5 points for each object a merge creates, one for each
    /// of its coins tapped): its teaser in the camp, its bar and coins in the event's level, and the end-of-event
    /// offers on the first screen after the event ended.
    public class LiveEventTests
    {
        /// A day into the event.
        static readonly DateTimeOffset k_EventDay = DateTimeOffset.FromUnixTimeSeconds(1867017600).AddDays(1);

        /// The player's event save with the given points for the test; all put back after.
        static void WithEventSave(int points, Action<SaveData_Event> test)
        {
            Wallet wallet = Wallet.Take();
            TestGame.Boot();
            Assert.True(TestGame.Until(() => GGEventManager.IsEventLoaded()));
            SaveData_Event save = GGEventManager.GetEventSaveDataForCurrentEvent();
            int keptPoints = save.m_eventProgress;
            bool keptTeased = save.m_hasTeaserBeenShown;
            save.m_eventProgress = points;
            try { test(save); }
            finally
            {
                save.m_eventProgress = keptPoints;
                save.m_hasUserSeenEventUpSellPopup = save.m_hasUserSeenDoubleOffer = false;
                save.m_hasTeaserBeenShown = keptTeased;
                PopupManager.SceneExitCleanup();
                LevelPlayTests.Leave();
                PopupManager.SceneExitCleanup();
                wallet.Put();
                GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
            }
        }

        /// The time passed to the given one: the game's backend's clock, which the game reads as it starts
        /// (TimerService.UpdateRemoteTime); the clock put back after.
        internal static void At(DateTimeOffset time, Action test)
        {
            SetClock(time - DateTimeOffset.UtcNow);
            try { test(); }
            finally { SetClock(TimeSpan.Zero); }
        }

        static void SetClock(TimeSpan ahead)
        {
            GameSparks.Core.GSInProcessBackend.ClockAhead = ahead;
            GGServices.GetTimerService().UpdateRemoteTime();
            Assert.True(TestGame.Until(() => Math.Abs(GGServices.GetTimerService().RemoteLocalTimeDelta - ahead.TotalSeconds) < 60));
        }

        [Fact]
        public void TheComingEventsTeaserShowsAsTheCampOfSevenDragonPowerLoadsAndItsButtonClosesIt()
        {
            ulong[] dragons = { };
            WithEventSave(0, save =>
            {
                Assert.Equal(GGEventDefinition.EventState.Countdown, GGEventManager.GetCurrentEvent().GetEventState());
                Assert.True(TestGame.Until(() => GGEventManager.GetCurrentEvent().GetEventTeaserTexture() != null));  // from the CDN
                try
                {
                    LevelPlayTests.Enter(HomeCampTests.k_Camp);
                    dragons = new[] { DrawnObject.CreateInFreeCell("Dragon_Fire_2").GUID, DrawnObject.CreateInFreeCell("Dragon_Fire_1").GUID };
                    save.m_hasTeaserBeenShown = false;
                    HomeCampTests.ReturnToTheCamp();            // loaded as the game's start loads it (Request_LoadHome)

                    Modal_EventEntry teaser = null;
                    Assert.True(TestGame.Until(() => (teaser = UnityEngine.Object.FindObjectOfType<Modal_EventEntry>()) != null && teaser.Transitioner.IsShowing));
                    Assert.Equal("Starts in", teaser.TimePrefix.text);
                    Assert.True(save.m_hasTeaserBeenShown);
                    LevelPlayTests.Click(teaser, "CancelButton");
                    Assert.False(teaser.Transitioner.IsShowing);
                }
                finally
                {
                    foreach (ulong dragon in dragons) if (DrawnObject.GuidMap.TryGetValue(dragon, out DrawnObject left) && left != null) left.DestroyDrawnObject_Immediate();
                }
            });
        }

        [Fact]
        public void TheEventsCoinTappedInItsLevelAddsItsPoint()
        {
            WithEventSave(150, save => At(k_EventDay, () =>
            {
                try
                {
                    PlayerInputTests.EnterWithNothingShowing(GGEventManager.GetCurrentEvent().GetLevelId());
                    DrawnObject coin = DrawnObject.Create(GGEventManager.GetCurrentEvent().GetEventResourceId());
                    LevelPlayTests.DragOnto(coin, Board.Instance.LivingCells.First(c => c.EmptyAndAlive && PlayerInputTests.Visible(c)));
                    FrameDriver.Run(2);

                    PlayerInputTests.Tap(PlayerInputTests.OnScreen(coin.Position2D));

                    Assert.Equal(151, save.m_eventProgress);
                }
                finally { PlayerInputTests.LetGo(); }
            }));
        }

        [Fact]
        public void TheEventLevelsBarShowsThePlayersPointsAndTheyRiseAsAMergeEarnsMore()
        {
            WithEventSave(150, save => At(k_EventDay, () =>
            {
                LevelPlayTests.Enter(GGEventManager.GetCurrentEvent().GetLevelId());
                Component_NGUI_EventBar bar = InLevel_UIEventHandler.Instance.EventBar;
                Assert.True(bar.gameObject.activeInHierarchy);
                Assert.Equal("50/100", bar.progressLabel.text);         // the second tier runs from 100 to 200
                Assert.Equal(new[] { "event_pip_full", "event_pip_empty", "event_pip_empty", "event_pip_empty", "event_star_empty" }, bar.progressIndicators.Select(p => p.spriteName));
                Assert.True(bar.nextReward.gameObject.activeSelf);

                // A third Life Flower dropped beside the level's two: they merge into a bigger one.
                Cell free = Board.Instance.LivingCells.First(c => !c.Occupied && LevelPlayTests.Neighbors(c).Any(n => n != null && n.Occupied && n.Occupant.Definition.PrefabName == "LifeFlower_1"));
                LevelPlayTests.DragOnto(DrawnObject.Create("LifeFlower_1"), free);
                Assert.True(save.m_eventProgress > 150);
                Assert.True(TestGame.Until(() => bar.progressLabel.text == (save.m_eventProgress - 100) + "/100"));
            }));
        }

        [Fact]
        public void ANewRunOfTheEventOnItsLevelStartsFromNoPoints()
        {
            WithEventSave(300, save =>
            {
                long end = save.m_timeOfEventEnd;
                bool started = save.m_hasUserStartedEvent, promoted = save.m_hasEventStartedBeenShown;
                save.m_timeOfEventEnd = end - 365L * 24 * 3600;        // the points were of last year's run
                GGEventManager.LoadEvent();
                Assert.True(TestGame.Until(() => GGEventManager.IsEventLoaded() && save.m_timeOfEventEnd == end));
                Assert.Equal(0, save.m_eventProgress);
                save.m_hasUserStartedEvent = started;
                save.m_hasEventStartedBeenShown = promoted;
            });
        }

        [Fact]
        public void AfterTheEventTheWorldMapOffersTheNextTierThenDoubleItemsForTheEventsTiers()
        {
            WithEventSave(450, save => At(DateTimeOffset.FromUnixTimeSeconds(save.m_timeOfEventEnd).AddMinutes(1), () =>
            {
                LevelPlayTests.Enter(GGEventManager.GetCurrentEvent().GetLevelId());
                Game.Instance.Request_LoadWorldMap();

                Component_NGUI_ModalLiveEvent_Upsell upsell = null;
                Assert.True(TestGame.Until(() => (upsell = UnityEngine.Object.FindObjectOfType<Component_NGUI_ModalLiveEvent_Upsell>()) != null && upsell.transitioner.IsShowing));
                Assert.Equal("Spring Festival Is Ending", upsell.titleLabel.text);
                Assert.Equal(5, upsell.rewardsContainer.GetComponentsInChildren<Component_NGUI_LiveEvent_RewardDisc>().Length);
                Assert.Equal("50/100", upsell.progressLabel.text);
                Assert.Contains("Fire Dragon Egg", upsell.EventOverItemDescription.text);
                Assert.Equal("8", upsell.ButtonDescription.text);       // 15% of the 50 points missing to the last tier
                Assert.True(save.m_hasUserSeenEventUpSellPopup);
                upsell.Hide();

                // Four tiers reached: four slots spin, for 170 gems, then a respin costs 20, 40, ...
                Component_NGUI_ModalLiveEvent_DoubleItems slots = null;
                Assert.True(TestGame.Until(() => (slots = UnityEngine.Object.FindObjectOfType<Component_NGUI_ModalLiveEvent_DoubleItems>()) != null && slots.transitioner.IsShowing));
                Assert.Equal("Last Chance Offer", slots.titleLabel.text);
                Assert.Equal(4, slots.rewardsContainer.GetComponentsInChildren<Component_NGUI_LiveEvent_RewardDisc_Slot>().Length);
                Assert.Equal("170", slots.ButtonDescription.text);
                Assert.True(save.m_hasUserSeenDoubleOffer);

                Currencies.CurrencyAmounts[CurrencyID.Premium] = 200;
                GameObject spin = slots.transform.Find("PurchaseButtonTransform").gameObject;
                UICamera.Notify(spin, "OnClick", null);
                Assert.Equal(30, Currencies.GetCurrencyAmount(CurrencyID.Premium));
                Assert.Equal("20", slots.ButtonDescription.text);
                Assert.True(slots.CollectButton.activeSelf);
                UICamera.Notify(spin, "OnClick", null);                 // the slots still spin: no respin yet
                Assert.Equal(30, Currencies.GetCurrencyAmount(CurrencyID.Premium));
                FrameDriver.Run(120);
                UICamera.Notify(spin, "OnClick", null);
                Assert.Equal(10, Currencies.GetCurrencyAmount(CurrencyID.Premium));
                Assert.Equal("40", slots.ButtonDescription.text);
                FrameDriver.Run(120);
                UICamera.Notify(spin, "OnClick", null);                 // 40 gems wanted, 10 there
                Assert.Equal(10, Currencies.GetCurrencyAmount(CurrencyID.Premium));
                slots.Hide();

                // The upsell again, in the camp: bought by its button for 8 gems, its reward's popup closed by
                // its button, the upsell doesn't come back (with the progress past the last tier now).
                save.m_hasUserSeenEventUpSellPopup = false;
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                Assert.True(TestGame.Until(() => (upsell = UnityEngine.Object.FindObjectOfType<Component_NGUI_ModalLiveEvent_Upsell>()) != null && upsell.transitioner.IsShowing));
                using var errors = new LoggedErrors();
                Currencies.CurrencyAmounts[CurrencyID.Premium] = 8;
                LevelPlayTests.Click(upsell, "PurchaseButton");
                Assert.Equal(0, Currencies.GetCurrencyAmount(CurrencyID.Premium));
                Component_NGUI_ModalDialog1ButtonPlain reward = null;
                Assert.True(TestGame.Until(() => (reward = UnityEngine.Object.FindObjectOfType<Component_NGUI_ModalDialog1ButtonPlain>()) != null && reward.m_uiTransitioner.IsShowing));
                LevelPlayTests.Click(reward, "MainButton");
                FrameDriver.Run(120);
                Assert.Null(UnityEngine.Object.FindObjectOfType<Component_NGUI_ModalLiveEvent_Upsell>());
                Assert.Empty(errors.Messages);
                UnityEngine.Object.FindObjectsOfType<LootOrb>().Single(o => o.HasCustomLoot && o.CustomLootBundle.InstanceLoot.Any(l => l.m_prefabName == "Egg_Fire")).DestroyDrawnObject();
            }));
        }
    }
}
