using System;
using System.Collections.Generic;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>Retention chests: the daily loyalty chest (GGDailyChestsManager, 23 h apart, ladder of
    /// DailyChestDefinition) and the three-slot victory chest inventory (VictoryChestManager), with chest
    /// definitions made through MatchObjectDefinition.</summary>
    public class RetentionChestsTests : IDisposable
    {
        const string Chest = "T2_Chest_Victory";
        readonly List<DailyChestDefinition> m_GameChests = DailyChestDefinition.Definitions;     // the game's sheet's

        public RetentionChestsTests()
        {
            TestGame.Boot();
            MatchObjectDefinition.Definitions[Chest] = new MatchObjectDefinition { PrefabName = Chest, TimedUnlockSeconds = 3600 };
            VictoryChestManager.DeleteChestsInventory();
        }

        public void Dispose()
        {
            MatchObjectDefinition.Definitions.Remove(Chest);
            VictoryChestManager.DeleteChestsInventory();
            DailyChestDefinition.Definitions = m_GameChests;
        }

        [Fact]
        public void TheDailyChestIsClaimedOnceEvery23HoursAndFollowsTheLadder()
        {
            DailyChestDefinition.Definitions = new List<DailyChestDefinition> { new DailyChestDefinition(0, "Chest_Day0"), new DailyChestDefinition(1, "Chest_Day1") };
            var start = new SaveData_PlayerData { timeOfLastDailyChest = DateTime.UtcNow.AddDays(-2).ToFileTimeUtc(), totalDailyChestsReceived = 0 };
            GGDailyChestsManager.OnLoad(start);

            Assert.True(GGDailyChestsManager.IsDailyChestUnlocked());
            Assert.Equal("Chest_Day0", GGDailyChestsManager.TryClaimChest());
            Assert.False(GGDailyChestsManager.IsDailyChestUnlocked());
            Assert.Null(GGDailyChestsManager.TryClaimChest());
            Assert.InRange(GGDailyChestsManager.GetTimeUntilDailyChestUnlocked().TotalHours, 22.9, 23.0);

            GGDailyChestsManager.FastForwardToNextChest();
            Assert.True(System.Threading.SpinWait.SpinUntil(GGDailyChestsManager.IsDailyChestUnlocked, 1000));
            Assert.Equal("Chest_Day1", GGDailyChestsManager.TryClaimChest());

            var saved = new SaveData_PlayerData();
            GGDailyChestsManager.OnSave(saved);
            Assert.Equal(2, saved.totalDailyChestsReceived);
        }

        [Fact]
        public void AVictoryChestFillsAFreeSlotUnlocksInTimeAndIsCollected()
        {
            VictoryChestManager.AddNewChestToInventory(Chest);
            VictoryChestVO chest = VictoryChestManager.chestsInventory[0];
            Assert.Equal(VictoryChestState.Locked, chest.GetState());
            Assert.Equal(1, VictoryChestManager.NumberOfOccupiedSlots());

            VictoryChestManager.StartUnlocking(0);
            Assert.Equal(VictoryChestState.Unlocking, chest.GetState());
            Assert.False(VictoryChestManager.CanStartUnlocking());
            Assert.InRange(chest.TimeToUnlockInSeconds(), 3590, 3600);

            chest.m_timeUnlockStarted = DateTime.UtcNow.AddHours(-2);
            Assert.Equal(VictoryChestState.Ready, chest.GetState());
            Assert.True(VictoryChestManager.CanStartUnlocking());

            VictoryChestManager.CollectChest(0);
            Assert.Equal(VictoryChestState.Empty, chest.GetState());
        }

        [Fact]
        public void AFourthVictoryChestFindsNoSlotAndTheInventorySurvivesSaving()
        {
            for (int i = 0; i < 4; i++) VictoryChestManager.AddNewChestToInventory(Chest);
            Assert.Equal(3, VictoryChestManager.NumberOfOccupiedSlots());
            Assert.False(VictoryChestManager.IsThereFreeSpace());

            var saved = new SaveData_PlayerData();
            VictoryChestManager.OnSave(saved);
            VictoryChestManager.DeleteChestsInventory();
            VictoryChestManager.OnLoad(saved);
            Assert.Equal(3, VictoryChestManager.NumberOfOccupiedSlots());
        }

        [Fact]
        public void TimeLeftIsShownWithHoursMinutesAndSeconds()
        {
            Assert.Equal("25h 1m 2s", VictoryChestManager.FormatTimeSpanWithUnits(new TimeSpan(1, 1, 1, 2)));
            Assert.Equal("3m 4s", VictoryChestManager.FormatTimeSpanWithUnits(new TimeSpan(0, 3, 4)));
            Assert.Equal("0s", VictoryChestManager.FormatTimeSpanWithUnits(TimeSpan.FromSeconds(-1)));
        }
    }
}
