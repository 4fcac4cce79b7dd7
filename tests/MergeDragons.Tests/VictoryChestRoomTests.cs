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
    // and the room then offers to open it now for its Tap Gem Cost.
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

                Object.FindObjectOfType<Component_NGUI_VictoryChestsEntryButton>().Event_Pressed();
                var room = PopupModalsTests.Open<Component_NGUI_ModalVictoryChestRoom>(null);
                Component_NGUI_VictoryChestRoom_ChestItem chest = room.chestItems[0];
                Assert.Equal(MatchObjectDefinition.Definitions["Chest_Victory_T1"].Name, chest.labelName.text);
                Assert.True(chest.buttonStartUnlocking.gameObject.activeSelf);

                chest.ChestPressed();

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
    }
}
