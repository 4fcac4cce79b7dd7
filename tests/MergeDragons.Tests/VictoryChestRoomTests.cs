using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // The victory chest room: a won level's chest, kept in one of three slots (VictoryChestManager), is shown in the
    // room that the camp HUD's chest button opens; pressing a locked chest starts its unlock (its Timed Unlock Seconds),
    // and the room then offers to open it now for its Tap Gem Cost (Component_NGUI_ModalVictoryChest_PurchaseConfirmationItem).
    public class VictoryChestRoomTests
    {
        [Fact]
        public void PressingALockedChestInTheRoomStartsItsUnlock()
        {
            // The chests come once the player has won the level that unlocks the rewards.
            LevelData unlocking = LevelDataManager.LevelData[LevelDataManager.LevelIDThatRewardsUnlockOn];
            int won = unlocking.TimesWon;
            unlocking.TimesWon = 1;
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                VictoryChestManager.AddNewChestToInventory("Chest_Victory_T1");     // as the bring-home menu collects it

                LevelPlayTests.Click(InLevel_UIEventHandler.Instance, "VictoryChestsEntryButton");
                var room = PopupModalsTests.Open<Component_NGUI_ModalVictoryChestRoom>(null);
                Component_NGUI_VictoryChestRoom_ChestItem chest = room.chestItems[0];
                Assert.Equal(MatchObjectDefinition.Definitions["Chest_Victory_T1"].Name, chest.labelName.text);
                Assert.True(chest.buttonStartUnlocking.gameObject.activeSelf);

                LevelPlayTests.Click(chest, "buttonStartUnlocking");

                Assert.Equal(VictoryChestState.Unlocking, VictoryChestManager.chestsInventory[0].GetState());
                Assert.True(chest.buttonBuy.gameObject.activeSelf);
                Assert.Equal("10", chest.labelGemCost.text);
            }
            finally
            {
                VictoryChestManager.DeleteChestsInventory();
                unlocking.TimesWon = won;
                PopupManager.SceneExitCleanup();
                LevelPlayTests.Leave();
            }
        }
    
        [Fact]
        public void AnUnlockingChestOpensNowOnlyForItsGems()
        {
            LevelData unlocking = LevelDataManager.LevelData[LevelDataManager.LevelIDThatRewardsUnlockOn];
            int won = unlocking.TimesWon, gems = Currencies.CurrencyAmounts[CurrencyID.Premium];
            unlocking.TimesWon = 1;
            DrawnObject[] before = null;
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                before = LevelPlayTests.OnBoard();
                VictoryChestManager.AddNewChestToInventory("Chest_Victory_T1");
                LevelPlayTests.Click(InLevel_UIEventHandler.Instance, "VictoryChestsEntryButton");
                Component_NGUI_VictoryChestRoom_ChestItem chest = PopupModalsTests.Open<Component_NGUI_ModalVictoryChestRoom>(null).chestItems[0];
                LevelPlayTests.Click(chest, "buttonStartUnlocking");

                Currencies.CurrencyAmounts[CurrencyID.Premium] = 9;
                LevelPlayTests.Click(chest, "buttonBuy");
                var confirm = PopupModalsTests.Open<Component_NGUI_ModalVictoryChest_PurchaseConfirmationItem>(null);
                Assert.Equal("10", confirm.labelGemCost.text);
                LevelPlayTests.Click(confirm, "buttonBuy");
                Assert.Equal(VictoryChestState.Unlocking, VictoryChestManager.chestsInventory[0].GetState());
                Assert.Equal(9, Currencies.CurrencyAmounts[CurrencyID.Premium]);

                Currencies.CurrencyAmounts[CurrencyID.Premium] = 10;
                PopupManager.Show(new PurchaseConfirmationDefinition(0));
                FrameDriver.RunUntil(() => confirm == null, 60);
                LevelPlayTests.Click(PopupModalsTests.Open<Component_NGUI_ModalVictoryChest_PurchaseConfirmationItem>(null), "buttonBuy");
                Assert.Equal(0, Currencies.CurrencyAmounts[CurrencyID.Premium]);
                Assert.Equal(VictoryChestState.Empty, VictoryChestManager.chestsInventory[0].GetState());
                // It stands where it lands (not back on the cell it first swooped to): a tap there (Input) opens it, a coin of its loot out.
                DrawnObject opened = LevelPlayTests.OnBoard().Except(before).Single(o => o.Definition.PrefabName == "Chest_Victory_T1");
                int coins = LevelPlayTests.Count("Coin_1") + LevelPlayTests.Count("Coin_2");
                // The player first puts away what the 9 gems brought: the notice, then the gem store it opens.
                LevelPlayTests.Click(PopupModalsTests.Open<Component_NGUI_ModalDialog1ButtonPlain>(null), "CloseBox");
                Assert.True(TestGame.Until(() => InLevel_UIEventHandler.Instance.PremiumMenu_Menu.activeInHierarchy));
                LevelPlayTests.Click(InLevel_UIEventHandler.Instance.PremiumMenu_Menu.transform, "CloseButton");
                FrameDriver.Run(30);
                Assert.False(Game.IsModalShowingInLevel, string.Join(", ", Game.Instance.CurrentLevel.ActivePausers.Select(p => p.name)));
                PlayerInputTests.Tap(CameraManager.Camera.WorldToScreenPoint(opened.transform.position));
                Assert.Equal(coins + 1, LevelPlayTests.Count("Coin_1") + LevelPlayTests.Count("Coin_2"));
                Assert.Equal(2, opened.m_tapsLeft);
            }
            finally
            {
                VictoryChestManager.DeleteChestsInventory();
                unlocking.TimesWon = won;
                Currencies.CurrencyAmounts[CurrencyID.Premium] = gems;
                PopupManager.SceneExitCleanup();
                if (before != null) LevelPlayTests.TakeDownNew(before);
                LevelPlayTests.Leave();
            }
        }
}
}
