using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Saving;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // Kala's daily quest: once the feature is open, entering the camp draws a quest, lands Kala's ship and stocks
    // Kala's shop; tapping the ship shows the quest, the requested objects are handed in from the camp and the
    // reward drops in the camp.
    public class DailyQuestTests
    {
        /// The camp entered by a player who has entered it often enough for Kala to come, and has no quest yet; the
        /// quest, Kala's shop and its stock are put back after the test.
        internal static void InCampWithKala(System.Action test)
        {
            DailyQuestManager kept = Game.Instance.DailyQuestManager;
            List<SaveData_TimedShopEntry> keptEntries = ShopSaveManager.SmartTimedShopEntries;
            List<TimedShopMenu_ItemDefinition> keptStock = Component_NGUI_TimedShopMenu.smartTimedShopIds;
            bool keptSeen = GGServices.GetDB().GetBool("have_new_timed_shop_items_been_seen", true);
            try
            {
                Game.Instance.DailyQuestManager = new DailyQuestManager(new ExcelTextDatabase("_Data_DailyQuests"),
                    new SaveData_DailyQuest { hasFeature = true, isEnabled = true, numOfTimesPlayerEnteredCamp = DailyQuestManager.k_campEntriesToEnable });
                Component_NGUI_TimedShopMenu.smartTimedShopIds = new List<TimedShopMenu_ItemDefinition>();
                // no ship left in the camp by an earlier test (one saved on a cell since fogged stands off the board)
                SaveData_Level camp = GGSaveLoad.LoadLevelData(HomeCampTests.k_Camp);
                if (camp != null && camp.m_drawnObjectsData.RemoveAll(o => o.m_prefabName == "Kala_Ship") > 0) GGSaveLoad.SaveLevelData(camp, HomeCampTests.k_Camp);
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                test();
            }
            finally
            {
                LevelPlayTests.Leave();
                Game.Instance.DailyQuestManager = kept;
                ShopSaveManager.SmartTimedShopEntries = keptEntries;
                Component_NGUI_TimedShopMenu.smartTimedShopIds = keptStock;
                GGServices.GetDB().SetBool("have_new_timed_shop_items_been_seen", keptSeen);
            }
        }

        [Fact]
        public void EnteringTheCampDrawsAQuestThatIsHandedInAndRewarded()
        {
            InCampWithKala(() =>
            {
                DailyQuestManager quest = Game.Instance.DailyQuestManager;

                Assert.True(quest.HasQuest());
                Assert.Equal("LifeFlower_2", quest.GetRequestItemPrefab());
                Assert.Equal(4, Component_NGUI_TimedShopMenu.smartTimedShopIds.Count);
                DrawnObject[] before = LevelPlayTests.OnBoard();
                DrawnObject ship = before.Single(o => o.Definition.PrefabName == "Kala_Ship");

                ship.Tapped();
                var modal = Object.FindObjectOfType<Modal_DailyQuest>();
                Assert.True(modal.transition.IsShowing);
                Assert.Equal("0/" + quest.GetRequestItemCount(), modal.requestedItemProgressLabel.text);
                Assert.False(modal.giveNowButton.gameObject.activeSelf);
                UICamera.Notify(modal.transform.Find("CloseButton").gameObject, "OnClick", null);
                Assert.True(TestGame.Until(() => !modal.gameObject.activeInHierarchy));

                for (int i = 0; i < quest.GetRequestItemCount(); i++) DrawnObject.CreateInFreeCell("LifeFlower_2");
                Assert.True(TestGame.Until(() => quest.GetCountOfRequestedItemAvailableInCamp() >= quest.GetRequestItemCount()));
                int coins = LevelPlayTests.Count("Coin_2"), helped = quest.GetNumOfHelp();
                ship.Tapped();                                              // the closed quest opens again, each tap
                Assert.True(modal.transition.IsShowing);
                UICamera.Notify(modal.giveNowButton.gameObject, "OnClick", null);
                Assert.True(quest.IsCompleted());
                UICamera.Notify(modal.transform.Find("CloseButton").gameObject, "OnClick", null);
                Assert.True(TestGame.Until(() => !modal.gameObject.activeInHierarchy));
                ship.Tapped();
                UICamera.Notify(modal.collectRewardButton.gameObject, "OnClick", null);

                Assert.False(quest.HasQuest());
                Assert.Equal(helped + 1, quest.GetNumOfHelp());
                Assert.True(LevelPlayTests.Count("Coin_2") > coins);
                ship.DestroyDrawnObject();
                LevelPlayTests.TakeDownNew(before);                         // (the flowers and the rewards)
            });
        }

        [Fact]
        public void ACompletedQuestIsNotDrawnAgainTheSameDay()
        {
            InCampWithKala(() =>
            {
                DailyQuestManager quest = Game.Instance.DailyQuestManager;
                DrawnObject[] before = LevelPlayTests.OnBoard();
                for (int i = 0; i < quest.GetRequestItemCount(); i++) DrawnObject.CreateInFreeCell("LifeFlower_2");
                Assert.True(TestGame.Until(() => quest.GetCountOfRequestedItemAvailableInCamp() >= quest.GetRequestItemCount()));
                quest.CollectAvailableItemsFromCamp();
                quest.CompleteQuest();

                quest.OnEnterCamp(false);                                   // the camp entered again the same day

                Assert.False(quest.HasQuest());
                before.Single(o => o.Definition.PrefabName == "Kala_Ship").DestroyDrawnObject();
                LevelPlayTests.TakeDownNew(before);
            });
        }
    }
}
