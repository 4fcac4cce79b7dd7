using System;
using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // A level as the player plays it: entered from the world map's level panel, its board built from the map, objects
    // created on it from their definitions, merged, tapped, and its goals met until the level ends.
    public class LevelPlayTests
    {
        internal const string k_Level = "Level_Grasslands_1";

        /// Entered from the world map: its place tapped, which opens its level panel, and the panel's play button pressed.
        internal static Level Enter(string levelID)
        {
            TestGame.Boot();
            // What the game does once its world map scene is loaded (Game.Update_FinishLoadingWorldMap): the map
            // gathers its level locations (the test process's world map may have been loaded again by TestGame.Boot).
            WorldMapManager.Instance.OnWorldFinishedLoading();
            Component_NGUI_LevelInfoPanel panel = WorldMap_UIEventHandler.Instance.LevelInfoPanelScript;
            UICamera.Notify(WorldMapManager.Instance.GetLocationForLevelID(levelID).gameObject, "OnClick", null);
            Assert.True(panel.IsShowingFor(levelID));
            Click(panel, "PlayButton");
            Assert.True(TestGame.Until(() => Game.GameState == GameStateID.InLevel && Game.Instance.CurrentLevel != null && Game.Instance.CurrentLevel.State == LevelStateID.Playing));
            FrameDriver.Run(2);
            return Game.Instance.CurrentLevel;
        }

        /// A click on the button of that path under the screen (its line's click list runs).
        internal static void Click(Component screen, string button)
        {
            UICamera.Notify(screen.transform.Find(button).gameObject, "OnClick", null);
        }

        /// Back to the world map as the game goes there; the next Boot puts the test process's world map back.
        internal static void Leave()
        {
            if (Game.GameState == GameStateID.InLevel) Game.Instance.Request_LoadWorldMap();
            TestGame.Until(() => Game.GameState == GameStateID.WorldMap);
            Level.DeleteSaveFileAndBackup(k_Level);
            // The levels' star goals to heal all land, met by a test that healed it, start again.
            foreach (Goal heal in GoalManager.AllGoals.Where(g => g.GoalType == BrataRen.MergeDragons.Goals.GameActionTypeID.HealAllLand)) heal.Reset();
            // The victory chest a won level gave goes.
            BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory.VictoryChestManager.DeleteChestsInventory();
            // The offers that entering the level or camp asked the CRM service for are answered before the next test.
            TestGame.Until(() => GGServices.GetDB().GetString("crm_request_queue", "[]") == "[]");
            TestGame.ResetScene();
        }

        /// The objects that stand on the board's cells.
        internal static DrawnObject[] OnBoard()
        {
            return Board.Instance.AllCells.Where(c => c.Occupied).Select(c => c.Occupant).Distinct().ToArray();
        }

        [Fact]
        public void ALockedLevelsPlaceOnTheMapOpensNoPanel()
        {
            TestGame.Boot();
            WorldMapManager.Instance.OnWorldFinishedLoading();
            WorldMapLocation locked = WorldMapManager.Instance.GetLocationForLevelID("Level_Grasslands_3");
            Assert.False(locked.Unlocked);

            UICamera.Notify(locked.gameObject, "OnClick", null);

            Assert.False(WorldMap_UIEventHandler.Instance.LevelInfoPanelScript.IsShowingFor("Level_Grasslands_3"));
        }

        /// Grasslands 2 won by play opens Grasslands 3 (its row's Level Unlocks), whose place then enters it for its energy.
        [Fact]
        public void WinningALevelOpensTheLevelItUnlocksForItsEnergy()
        {
            LevelData[] levels = { LevelDataManager.LevelData[EnemyTests.k_Level], LevelDataManager.LevelData["Level_Grasslands_3"] };
            SaveData_LevelStats[] kept = levels.Select(l => l.GetSaveDataObject()).ToArray();
            try
            {
                TestGame.Boot();
                WorldMapManager.Instance.OnWorldFinishedLoading();
                Assert.False(WorldMapManager.Instance.GetLocationForLevelID("Level_Grasslands_3").Unlocked);
                Level level = Enter(EnemyTests.k_Level);
                DEBUG.EnemiesOff = true;
                MergeThreeOnFreeCells("LifeFlower_2");                     // the Life Flower the level needs
                Assert.True(TestGame.Until(() => level.CompletedState == LevelCompleteStateID.PointsTally && InLevel_UIEventHandler.Instance.Win_Label_YourScore.text == level.Points.ToString(), 0.25f));
                FrameDriver.Run(60);
                Input.SetMouseButton(0, true);
                Assert.True(TestGame.Until(() => level.CompletedState == LevelCompleteStateID.BringHomeMenu));
                Input.SetMouseButton(0, false);
                Click(InLevel_UIEventHandler.Instance.BringHomeMenu_Container.transform, "DoneButton");
                Assert.True(TestGame.Until(() => Game.GameState == GameStateID.WorldMap));
                TestGame.Boot();                                            // (the player's wallet as the load left it)
                int energy = Currencies.GetCurrencyAmount(CurrencyID.Energy);

                Level next = Enter("Level_Grasslands_3");

                Assert.Equal("Level_Grasslands_3", next.ID);
                Assert.Equal(energy - next.Data.EnergyCost, Currencies.GetCurrencyAmount(CurrencyID.Energy));
            }
            finally
            {
                DEBUG.EnemiesOff = false;
                Leave();
                for (int i = 0; i < levels.Length; i++)                     // the levels' saves and stats as they were
                {
                    Level.DeleteSaveFileAndBackup(levels[i].LevelID);
                    GGSaveLoad.SaveLevelStats(kept[i], levels[i].LevelID);
                    levels[i].LoadSaveFileData();
                }
            }
        }

        /// A level that costs more energy than the player holds: its panel offers a rewarded video, which, watched,
        /// credits the energy (rv_chalice_reward) and counts the watch; with the energy the offer goes.
        [Fact]
        public void TheLevelPanelsVideoEarnsTheEnergyALevelCosts()
        {
            TestGame.Boot();
            WorldMapManager.Instance.OnWorldFinishedLoading();
            GGPlayer player = Game.Instance.player;
            int watched = player.rvChaliceWatchCount;
            long watchedAt = player.rvChaliceWatchTime;
            Wallet wallet = Wallet.Take();
            LevelData opening = LevelDataManager.LevelData[EnemyTests.k_Level];
            int openingWon = opening.TimesWon;
            try
            {
                Assert.True(ServiceBoot.RunUntil(GGAds.CanShowRewardedVideo));
                opening.TimesWon = 1;                                   // Grasslands 2 won opens Grasslands 3
                LevelData level = LevelDataManager.LevelData["Level_Grasslands_3"];
                Currencies.CurrencyAmounts[CurrencyID.Energy] = level.EnergyCost - 1;
                Component_NGUI_LevelInfoPanel panel = WorldMap_UIEventHandler.Instance.LevelInfoPanelScript;
                UICamera.Notify(WorldMapManager.Instance.GetLocationForLevelID(level.LevelID).gameObject, "OnClick", null);
                Assert.True(panel.rewardedVideoButton.activeSelf);
                int count = player.rvChaliceWatchCount;

                Click(panel, "rewardedVideoButton");

                Assert.True(ServiceBoot.RunUntil(() => player.rvChaliceWatchCount == count + 1));
                Assert.Equal(level.EnergyCost - 1 + MergeDragonsAppConfig.RV_CHALICE_REWARD, Currencies.GetCurrencyAmount(CurrencyID.Energy));
                FrameDriver.Run(2);
                Assert.False(panel.rewardedVideoButton.activeSelf);
            }
            finally
            {
                opening.TimesWon = openingWon;
                player.rvChaliceWatchCount = watched;
                player.rvChaliceWatchTime = watchedAt;
                wallet.Put();
            }
        }

        [Fact]
        public void EnteringALevelFromTheWorldMapBuildsItsBoardAndGoals()
        {
            try
            {
                Level level = Enter(k_Level);
                Assert.Equal(k_Level, level.ID);
                Assert.Equal(36, Board.Instance.AllCells.Count);
                Assert.Equal(4, Board.Instance.LivingCells.Count);
                Assert.Contains(level.Data.ActiveStarGoals, g => g.LocalID == "Grasslands_1_Heal_Land" && !g.Complete);
                Assert.Equal(new[] { "LifeFlower_1", "LifeFlower_1", "LifeFlower_2", "TomeTip_1" }, OnBoard().Select(o => o.Definition.PrefabName).OrderBy(n => n));
            }
            finally { Leave(); }
        }

        [Fact]
        public void AGoalToHaveObjectsCompletesOnceTheBoardHoldsThem()
        {
            Goal goal = GoalManager.AllGoals.Single(g => g.LocalID == "Grasslands_1_Have_Coin_1");
            goal.Reset();       // (a coin an earlier test made in the level)
            try
            {
                Enter(k_Level);
                Assert.False(goal.Complete);
                DrawnObject.CreateInFreeCell("Coin_1");
                Assert.True(goal.Complete);
            }
            finally
            {
                goal.Reset();
                Leave();
            }
        }

        /// The player drags the object onto the cell and lets go there (MasterObjectMover's drag and drop).
        internal static void DragOnto(DrawnObject obj, Cell cell)
        {
            obj.StartingDrag();
            obj.SetRootPosition(cell.Center.x, cell.Center.y);
            obj.PlayerDroppedFromDrag();
        }

        internal static Cell[] Neighbors(Cell c) { return new[] { c.m_left, c.m_right, c.m_up, c.m_down }; }

        /// Three of one kind dropped side by side on free living cells (the third makes the merge).
        internal static void MergeThreeOnFreeCells(string prefab)
        {
            Cell a = Board.Instance.LivingCells.First(c => c.EmptyAndAlive && Neighbors(c).Count(n => n != null && n.EmptyAndAlive) >= 2);
            Cell[] next = Neighbors(a).Where(n => n != null && n.EmptyAndAlive).Take(2).ToArray();
            DragOnto(DrawnObject.Create(prefab), next[0]);
            DragOnto(DrawnObject.Create(prefab), next[1]);
            DragOnto(DrawnObject.Create(prefab), a);
        }

        /// Takes the objects off the board that were not on it before (the camp is saved as the test leaves it).
        internal static void TakeDownNew(DrawnObject[] before)
        {
            foreach (DrawnObject o in OnBoard().Except(before)) o.DestroyDrawnObject_Immediate();
        }

        internal static int Count(string prefab) { return OnBoard().Count(o => o.Definition.PrefabName == prefab); }

        [Fact]
        public void ThreeAlikeDroppedSideBySideMergeIntoTheNextOfTheirChain()
        {
            try
            {
                Enter(k_Level);
                Cell free = Board.Instance.LivingCells.First(c => !c.Occupied && Neighbors(c).Any(n => n != null && n.Occupied && n.Occupant.Definition.PrefabName == "LifeFlower_1"));

                DragOnto(DrawnObject.Create("LifeFlower_1"), free);

                Assert.Equal(0, Count("LifeFlower_1"));
                Assert.Equal(2, Count("LifeFlower_2"));
                Assert.Equal("LifeFlower_2", free.Occupant.Definition.PrefabName);
            }
            finally { Leave(); }
        }

        [Fact]
        public void ThreeAlikeThatARecipeNamesMergeIntoItsResult()
        {
            DrawnObject[] before = null;
            try
            {
                Enter(HomeCampTests.k_Camp);
                before = OnBoard();
                int chests = Count("Chest_Coin_1");

                MergeThreeOnFreeCells("Coin_2");            // the last of the coins' chain: a recipe makes a coin chest of three

                Assert.Equal(chests + 1, Count("Chest_Coin_1"));
            }
            finally
            {
                if (before != null) TakeDownNew(before);
                Leave();
            }
        }

        [Fact]
        public void TappingAChestDropsItsLootOnAFreeCell()
        {
            DrawnObject[] before = null;
            try
            {
                Enter(HomeCampTests.k_Camp);
                before = OnBoard();
                DrawnObject chest = DrawnObject.CreateInFreeCell("Chest_Coin_1");
                FrameDriver.Run(2);
                int coins = Count("Coin_1") + Count("Coin_2"), taps = chest.m_tapsLeft;

                chest.Tapped();

                Assert.Equal(coins + 1, Count("Coin_1") + Count("Coin_2"));
                Assert.Equal(taps - 1, chest.m_tapsLeft);
            }
            finally
            {
                if (before != null) TakeDownNew(before);
                Leave();
            }
        }

        [Fact]
        public void MergingTheWinningObjectEndsTheLevelWithItsReward()
        {
            try
            {
                Level level = Enter(k_Level);
                using var errors = new LoggedErrors();
                int won = level.Data.TimesWon, rewards = level.Data.NumProgressRewardsCollected;
                level.Data.TimesWonSinceLastReward = level.Data.GetTotalWinsNeededForThisProgressReward() - 1;   // this win earns the reward
                Cell free = Board.Instance.LivingCells.First(c => !c.Occupied);
                DragOnto(DrawnObject.Create("LifeFlower_1"), free);        // two Life Flower Buds side by side
                com.adjust.sdk.Adjust.Events.Clear();
                free = Board.Instance.LivingCells.First(c => !c.Occupied && Neighbors(c).Any(n => n != null && n.Occupied && n.Occupant.Definition.PrefabName == "LifeFlower_2"));
                Assert.Equal(LevelStateID.Playing, level.State);

                DragOnto(DrawnObject.Create("LifeFlower_2"), free);        // the third makes the Life Flower the level needs

                Assert.Equal(LevelStateID.Complete, level.State);
                // The win reaches Adjust as the level complete event, under its token (GG_ADJUST_TOKEN_LEVEL_COMPLETE).
                Assert.Equal("YOUR_ADJUST_TOKEN_LEVEL_COMPLETE", com.adjust.sdk.Adjust.Events.Single().EventToken);
                Input.SetKey(KeyCode.Escape, false);        // the back key leaves no won level before its win is counted
                FrameDriver.Run(2);
                Assert.Same(level, Game.Instance.CurrentLevel);
                // The land heals, the stars, time and points are tallied; a tap goes on to the bring-home menu, and the
                // player leaves through it to the world map with the level won and its progress reward earned.
                Assert.True(TestGame.Until(() => level.CompletedState == LevelCompleteStateID.PointsTally && InLevel_UIEventHandler.Instance.Win_Label_YourScore.text == level.Points.ToString(), 0.25f));
                FrameDriver.Run(60);
                Input.SetMouseButton(0, true);
                Assert.True(TestGame.Until(() => level.CompletedState == LevelCompleteStateID.BringHomeMenu));
                Input.SetMouseButton(0, false);
                // The menu gives the level's victory chest (its Timed Chest Prefix, tier 1, basic or big).
                Assert.Contains(BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory.VictoryChestManager.chestsInventory, c => c.m_chestPrefabName.StartsWith("Chest_Victory_T1"));
                Click(InLevel_UIEventHandler.Instance.BringHomeMenu_Container.transform, "DoneButton");
                Assert.True(TestGame.Until(() => Game.GameState == GameStateID.WorldMap));
                Assert.Equal(won + 1, level.Data.TimesWon);
                Assert.True(level.Data.EverCompleted);
                Assert.Equal(rewards + 1, level.Data.NumProgressRewardsCollected);
                // Nothing on the way logs an error (a prefab or data row missing), the level complete offer shown on the map included.
                Assert.True(TestGame.Until(() => GGServices.GetDB().GetString("crm_request_queue", "[]") == "[]"));
                FrameDriver.Run(2);
                Assert.Empty(errors.Messages);
                // The world map's loot button shows what waits to go home.
                var loot = WorldMap_UIEventHandler.Instance.transform.Find("LevelLootWorldButton").GetComponent<Component_NGUI_LevelLootWorldButton>();
                Assert.True(loot.gameObject.activeSelf);
                Assert.Equal(GGSaveLoad.LoadBringHomeData().m_drawnObjectsData.Count.ToString(), loot.m_labelCount.text);
            }
            finally { Leave(); }
        }

        [Fact]
        public void ALevelWonWithAStarSlamsItAndReachesTheBringHomeMenu()
        {
            try
            {
                Level level = Enter(k_Level);
                ConsoleCommands.HealAllLand();                             // the level's star goal: all its land healed
                Assert.Equal(1, level.Data.GetNumStarGoalsComplete());
                DragOnto(DrawnObject.Create("LifeFlower_1"), Board.Instance.LivingCells.First(c => !c.Occupied));
                Cell free = Board.Instance.LivingCells.First(c => !c.Occupied && Neighbors(c).Any(n => n != null && n.Occupied && n.Occupant.Definition.PrefabName == "LifeFlower_2"));

                DragOnto(DrawnObject.Create("LifeFlower_2"), free);

                Assert.True(TestGame.Until(() => level.CompletedState == LevelCompleteStateID.PointsTally && InLevel_UIEventHandler.Instance.Win_Label_YourScore.text == level.Points.ToString(), 0.25f));
                Assert.True(InLevel_UIEventHandler.Instance.Win_Star1_Full.activeSelf);
                FrameDriver.Run(60);
                Input.SetMouseButton(0, true);
                Assert.True(TestGame.Until(() => level.CompletedState == LevelCompleteStateID.BringHomeMenu));
                Input.SetMouseButton(0, false);
            }
            finally { Leave(); }
        }

        [Fact]
        public void ALevelWhoseLandAllDiesIsLostAndGoesBackToTheMap()
        {
            try
            {
                Level level = Enter(k_Level);
                int lost = level.Data.TimesLost;

                ConsoleCommands.KillTiles(Board.Instance.LivingCells.Count);

                Assert.Equal(LevelStateID.Defeat, level.State);
                Assert.True(TestGame.Until(() => InLevel_UIEventHandler.Instance.Headline_Defeat.activeSelf, 0.25f));
                Assert.True(TestGame.Until(() => Game.GameState == GameStateID.WorldMap, 0.25f));
                Assert.Equal(lost + 1, level.Data.TimesLost);
            }
            finally { Leave(); }
        }

        [Fact]
        public void ADefeatedLevelLeftBeforeItsDefeatShowsItWhenEnteredAgain()
        {
            try
            {
                Level level = Enter(k_Level);
                int lost = level.Data.TimesLost;
                ConsoleCommands.KillTiles(Board.Instance.LivingCells.Count);
                Assert.Equal(LevelStateID.Defeat, level.State);
                Click(InLevel_UIEventHandler.Instance.transform, "LevelOptionsButton");      // left at once, its land saved dead
                FrameDriver.Run(2);
                Click(InLevel_UIEventHandler.Instance.transform, "LevelOptions/WorldButton");
                Assert.True(TestGame.Until(() => Game.GameState == GameStateID.WorldMap));
                Assert.Equal(lost, level.Data.TimesLost);

                WorldMapManager.Instance.OnWorldFinishedLoading();
                UICamera.Notify(WorldMapManager.Instance.GetLocationForLevelID(k_Level).gameObject, "OnClick", null);
                Click(WorldMap_UIEventHandler.Instance.LevelInfoPanelScript, "PlayButton");

                Assert.True(TestGame.Until(() => Game.GameState == GameStateID.InLevel && Game.Instance.CurrentLevel != null && Game.Instance.CurrentLevel.State == LevelStateID.Defeat));
                Assert.True(TestGame.Until(() => InLevel_UIEventHandler.Instance.Headline_Defeat.activeSelf, 0.25f));
                Assert.True(TestGame.Until(() => Game.GameState == GameStateID.WorldMap, 0.25f));
                Assert.Equal(lost + 1, level.Data.TimesLost);
                Assert.False(Level.LevelSaveFileExists(k_Level));
            }
            finally { Leave(); }
        }

        [Fact]
        public void AMergeNeedsThreeOfOneDefinition()
        {
            try
            {
                Enter(k_Level);
                // The free cell touches the two Life Flower Sprouts and a Life Flower Bud: a second Bud makes two of one
                // kind and four objects in all, and nothing merges.
                Cell free = Board.Instance.LivingCells.Single(c => !c.Occupied);

                DragOnto(DrawnObject.Create("LifeFlower_2"), free);

                Assert.Equal(2, Count("LifeFlower_1"));
                Assert.Equal(2, Count("LifeFlower_2"));
                Assert.Equal("LifeFlower_2", free.Occupant.Definition.PrefabName);
            }
            finally { Leave(); }
        }

        [Fact]
        public void ADroppedObjectTakesNeitherAnOccupiedNorADeadCell()
        {
            try
            {
                Enter(k_Level);
                Cell free = Board.Instance.LivingCells.Single(c => !c.Occupied);
                Cell taken = Board.Instance.LivingCells.First(c => c.Occupied);
                DrawnObject occupant = taken.Occupant, coin = DrawnObject.Create("Coin_1");

                DragOnto(coin, taken);
                Assert.Same(occupant, taken.Occupant);
                Assert.Same(coin, free.Occupant);           // it goes to a free cell instead

                Cell dead = Board.Instance.DeadCells.First(c => !c.Occupied);
                DragOnto(coin, dead);
                Assert.False(dead.Occupied);
                Assert.Same(coin, free.Occupant);           // back where it stood
            }
            finally { Leave(); }
        }
    }
}
