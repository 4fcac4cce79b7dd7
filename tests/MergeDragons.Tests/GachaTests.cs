using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// The live event's gacha (GGGachaManager), opened by the event level's HUD button with the tiers of the event
    /// that the EOS stand-in serves (Data/eos.json): the small pull is free once per unlock period, then counts down;
    /// a paid pull is confirmed and charged in gems, one the player lacks the gems for shows the not-enough dialog;
    /// each pull drops its tier's chest holding the event points and the drawn items; a tier's drop rates button
    /// lists them.
    public class GachaTests
    {
        /// In the event's level with room on its board and the free pull's time as given; the player's gems, the
        /// event's free pull time and the level put back after.
        static void InEventLevel(long lastFreePull, System.Action test)
        {
            Wallet wallet = Wallet.Take();
            TestGame.Boot();
            // The event fetched as the game fetches it (a test's own event definition may have replaced its gacha).
            Assert.True(TestGame.Until(() => !GGEventManager.IsEventLoadInProgress()));
            GGEventManager.LoadEvent();
            Assert.True(TestGame.Until(() => GGEventManager.IsEventLoaded()));
            SaveData_Event saved = GGEventManager.GetEventSaveDataForCurrentEvent();
            long kept = saved.m_timeOfLastFreeGacha;
            try
            {
                LevelPlayTests.Enter(GGEventManager.GetCurrentEvent().GetLevelId());
                foreach (DrawnObject o in LevelPlayTests.OnBoard()) o.DestroyDrawnObject_Immediate();
                saved.m_timeOfLastFreeGacha = lastFreePull;
                test();
            }
            finally
            {
                saved.m_timeOfLastFreeGacha = kept;
                PopupManager.SceneExitCleanup();
                LevelPlayTests.Leave();
                wallet.Put();
                GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
            }
        }

        static Component_NGUI_Gacha Open()
        {
            LevelPlayTests.Click(InLevel_UIEventHandler.Instance, "GachaButton");
            Component_NGUI_Gacha gacha = null;
            Assert.True(TestGame.Until(() => (gacha = Object.FindObjectOfType<Component_NGUI_Gacha>()) != null));
            FrameDriver.Run(2);
            return gacha;
        }

        static DrawnObject[] Chests()
        {
            return LevelPlayTests.OnBoard().Where(o => o.Definition.PrefabName == "Chest_Coin_1").ToArray();
        }

        [Fact]
        public void TheHudButtonOpensTheEventsGachaAndTheFreePullDropsItsChestThenCountsDown()
        {
            InEventLevel(0, () =>
            {
                int gems = Currencies.GetCurrencyAmount(CurrencyID.Premium);
                Component_NGUI_Gacha gacha = Open();
                Assert.Equal("Spring Festival Gacha", gacha.TitlePopup.text);
                Assert.Equal("0", gacha.costLabel_Small.text);
                Assert.Equal("15", gacha.costLabel_Medium.text);
                Assert.Equal("8-12", gacha.resourceRewardCountLabel_Large.text);
                Assert.True(gacha.GetComponentInChildren<Component_NGUI_GachaFree>().GachaFreeUIContainer.activeSelf);

                LevelPlayTests.Click(gacha, "SmallGachaButton");

                // The small tier's chest: 2 event points (the event's currency) and one draw of its items.
                LootBundle loot = Assert.Single(Chests()).CustomLootBundle;
                Assert.Equal(new[] { "Spring_Coin_1", "Spring_Coin_1" }, loot.PrefabLoot.Take(2));
                Assert.Contains(string.Join(",", loot.PrefabLoot.Skip(2)), new[] { "Coin_1,Coin_1", "Egg_Fire" });
                Assert.Equal(gems, Currencies.GetCurrencyAmount(CurrencyID.Premium));

                PopupManager.SceneExitCleanup();
                FrameDriver.Run(2);
                gacha = Open();
                Assert.Equal("5", gacha.costLabel_Small.text);
                Assert.False(gacha.GetComponentInChildren<Component_NGUI_GachaFree>().GachaFreeUIContainer.activeSelf);
                Assert.StartsWith("Free in 2 hours", gacha.GetComponentInChildren<Component_NGUI_GachaCountdown>().CountdownText.text);
                LevelPlayTests.Click(gacha, "CloseButton");
                Assert.False(gacha.GetComponent<Component_NGUI_UITransition>().IsShowing);
            });
        }

        [Fact]
        public void APaidPullIsConfirmedAndChargedInGemsAndLackingGemsShowsTheDialog()
        {
            InEventLevel(System.DateTime.UtcNow.ToFileTimeUtc(), () =>
            {
                Currencies.CurrencyAmounts[CurrencyID.Premium] = 4;
                LevelPlayTests.Click(Open(), "SmallGachaButton");
                var notEnough = PopupModalsTests.Open<Component_NGUI_ModalDialog1ButtonPlain>(null);
                Assert.Equal("Not Enough Gems", notEnough.Header.text);
                Assert.Empty(Chests());
                PopupManager.SceneExitCleanup();
                FrameDriver.Run(2);

                Currencies.CurrencyAmounts[CurrencyID.Premium] = 20;
                Component_NGUI_Gacha gacha = Open();
                LevelPlayTests.Click(gacha, "MediumGachaButton");
                var confirm = PopupModalsTests.Open<Component_NGUI_ModalConfirmPurchase>(null);
                Assert.Empty(Chests());
                LevelPlayTests.Click(confirm, "m_confirmButton");
                Assert.Single(Chests());
                Assert.True(!gacha || !gacha.GetComponent<Component_NGUI_UITransition>().IsShowing);
                Assert.Equal(5, Currencies.GetCurrencyAmount(CurrencyID.Premium));
            });
        }

        [Fact]
        public void ATiersDropRatesButtonListsItsEventPointsAndEachItemsChance()
        {
            InEventLevel(0, () =>
            {
                LevelPlayTests.Click(Open(), "LootInfo_Medium");
                Component_NGUI_ModalDialog1ButtonPlain info = null;
                Assert.True(TestGame.Until(() => (info = Object.FindObjectOfType<Component_NGUI_ModalDialog1ButtonPlain>()) != null));
                Assert.Equal("Coin Chest", info.Header.text);
                Assert.Contains("Event points: 4-6", info.Body.text);
                Assert.Contains("93.8% Coin", info.Body.text);
                Assert.Contains("43.8% Fire Dragon Egg", info.Body.text);
            });
        }
    }
}
