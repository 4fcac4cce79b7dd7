using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace MergeDragons.Tests
{
    /// The developer console's board and level commands (ConsoleCommands' public static methods, as the engine's
    /// console calls them): spawning objects by name, by part of a name, from a list and all at once after a confirm
    /// dialog, destroying the board's objects, winning a level, the star and goal cheats, the world map's unlocks and
    /// the debug switches (time scale, UI, autonomy, matching, dragon power, camera shake).
    public class ConsoleBoardCommandsTests
    {
        /// What the console put in the camp since the start: the new objects, and those inside new loot orbs.
        static List<string> SpawnedSince(HashSet<DrawnObject> before)
        {
            var added = DrawnObject.GetAllDrawnObjects().Union(LevelPlayTests.OnBoard()).Where(o => !before.Contains(o) && !o.IsIcon).ToList();
            return added.Select(o => o.Definition.PrefabName)
                .Concat(added.Where(o => o.CustomLootBundle != null).SelectMany(o => o.CustomLootBundle.InstanceLoot.Select(s => s.m_prefabName))).ToList();
        }

        [Fact]
        public void TheConsoleSpawnsObjectsByNameByPartOfANameAndFromAList()
        {
            CampShopTests.InCamp(() =>
            {
                int chests = LevelPlayTests.Count("Chest_Coin_1"), stones = LevelPlayTests.Count("Stone_1"), coins = LevelPlayTests.Count("Coin_2");

                ConsoleCommands.SpawnObjectType("Chest_Coin_1");
                Assert.Equal(chests + 1, LevelPlayTests.Count("Chest_Coin_1"));
                ConsoleCommands.SpawnObjectType("Stone", 2);            // no such object: every object named so
                Assert.Equal(stones + 2, LevelPlayTests.Count("Stone_1"));
                ConsoleCommands.SpawnMass("Chest_Coin");
                Assert.Equal(chests + 2, LevelPlayTests.Count("Chest_Coin_1"));
                ConsoleCommands.SpawnFromList("Coin_2,Stone_1", "1,1");
                Assert.Equal(coins + 1, LevelPlayTests.Count("Coin_2"));
                Assert.Equal(stones + 3, LevelPlayTests.Count("Stone_1"));
            });
        }

        [Fact]
        public void SpawningAllObjectsOrAllDragonsAsksFirstAndThenSpawnsEach()
        {
            CampShopTests.InCamp(() =>
            {
                var before = new HashSet<DrawnObject>(DrawnObject.GetAllDrawnObjects().Union(LevelPlayTests.OnBoard()));
                try
                {
                    ConsoleCommands.SpawnAllDragons();
                    var confirm = PopupModalsTests.Open<Component_NGUI_ModalDialog2ButtonPlain>(null);
                    Assert.Equal("Spawn All Dragons?", confirm.Header.text);
                    Assert.Empty(SpawnedSince(before));
                    confirm.MainButtonPressed();
                    Assert.Equal(new[] { "Dragon_Fire_1", "Dragon_Fire_2", "Egg_Fire" }, SpawnedSince(before).OrderBy(n => n));
                    PopupManager.SceneExitCleanup();
                    FrameDriver.Run(2);
                    before.UnionWith(DrawnObject.GetAllDrawnObjects().Union(LevelPlayTests.OnBoard()));

                    ConsoleCommands.SpawnAllObjects();
                    confirm = PopupModalsTests.Open<Component_NGUI_ModalDialog2ButtonPlain>(null);
                    Assert.Equal("Spawn All?", confirm.Header.text);
                    confirm.MainButtonPressed();

                    List<string> spawned = SpawnedSince(before);
                    foreach (KeyValuePair<string, MatchObjectDefinition> def in MatchObjectDefinition.Definitions)
                        if (DrawnObject.CanCreateObjectPrefab(def.Key)) Assert.True(def.Value.CanSpawnDirectly == spawned.Contains(def.Key), def.Key);
                    Assert.DoesNotContain("ProgressionDupe_Case_1x1", spawned);     // a dupe case comes only with its loot
                }
                finally
                {
                    foreach (DrawnObject o in DrawnObject.GetAllDrawnObjects().Union(LevelPlayTests.OnBoard()).ToArray()) if (!before.Contains(o)) o.DestroyDrawnObject_Immediate();
                }
            });
        }
    
        [Fact]
        public void AZomblinSpawnedByNameGoesAboutItsBusinessAndDestroyAllObjectsClearsTheLevel()
        {
            try
            {
                LevelPlayTests.Enter(EnemyTests.k_Level);
                FrameDriver.Run(6);                 // the level's enemy director set up
                ConsoleCommands.SpawnObjectType("Zomblin_1");
                FrameDriver.Frame();
                Enemy zomblin = Enemy.Enemies.Single();
                Vector2 at = zomblin.Position2D;
                Assert.True(TestGame.Until(() => zomblin.Position2D != at, 0.25f));     // out of its spawning time
                Assert.NotEmpty(LevelPlayTests.OnBoard());

                ConsoleCommands.DestroyAllObjects();

                Assert.True(TestGame.Until(() => LevelPlayTests.OnBoard().Length == 0 && Enemy.Enemies.Count == 0));
            }
            finally
            {
                LevelPlayTests.Leave();
                Level.DeleteSaveFileAndBackup(EnemyTests.k_Level);
            }
        }

        [Fact]
        public void WinEndsTheLevelHealedAndWinNextLevelMarksTheMapsChosenLevelWon()
        {
            LevelData[] levels = { LevelDataManager.LevelData[LevelPlayTests.k_Level], LevelDataManager.LevelData[EnemyTests.k_Level] };
            SaveData_LevelStats[] kept = levels.Select(l => l.GetSaveDataObject()).ToArray();
            string firstWon = Game.Instance.m_levelIDJustCompletedForFirstTime;
            try
            {
                Level level = LevelPlayTests.Enter(LevelPlayTests.k_Level);
                ConsoleCommands.SetTimesWonSinceLastReward(2);
                Assert.Equal(2, level.Data.TimesWonSinceLastReward);

                ConsoleCommands.Win();

                Assert.Equal(LevelStateID.Complete, level.State);
                Assert.Empty(Board.Instance.DeadCells);
                LevelPlayTests.Leave();

                TestGame.Boot();
                WorldMapManager.Instance.OnWorldFinishedLoading();
                Component_NGUI_LevelInfoPanel panel = WorldMap_UIEventHandler.Instance.LevelInfoPanelScript;
                panel.ShowForLevel(EnemyTests.k_Level);
                levels[1].TimesWon = 0;

                ConsoleCommands.WinNextLevel();

                Assert.Equal(1, levels[1].TimesWon);
                Assert.Equal(1, levels[1].MaxStarsAchieved);
                Assert.Equal(1, GGSaveLoad.LoadLevelStats(EnemyTests.k_Level).m_timesWon);
                Assert.True(TestGame.Until(() => Game.GameState == GameStateID.WorldMap));
            }
            finally
            {
                if (Game.GameState == GameStateID.InLevel) LevelPlayTests.Leave();
                for (int i = 0; i < levels.Length; i++) { GGSaveLoad.SaveLevelStats(kept[i], levels[i].LevelID); levels[i].LoadSaveFileData(); }
                Game.Instance.m_levelIDJustCompletedForFirstTime = firstWon;
                TestGame.ResetScene();
            }
        }

        [Fact]
        public void TheStarCommandsSetTheLevelStarsAndCompleteCampGoals()
        {
            int stars = LevelDataManager.TotalLevelStarsEarned;
            LevelData camp = LevelDataManager.LevelData[HomeCampTests.k_Camp];
            Goal[] goals = GoalManager.AllGoals.Where(g => g.LevelID == HomeCampTests.k_Camp && g.ChainID == GoalChainID.A).ToArray();
            bool[] complete = goals.Select(g => g.Complete).ToArray();
            try
            {
                ConsoleCommands.SetStars(7);
                Assert.Equal(7, LevelDataManager.TotalLevelStarsEarned);
            }
            finally { LevelDataManager.TotalLevelStarsEarned = stars; }
            CampShopTests.InCamp(() =>
            {
                try
                {
                    foreach (Goal g in goals) g.Reset();
                    ConsoleCommands.AddCampStars(1);
                    Assert.Equal(new[] { true, false }, goals.Select(g => g.Complete));
                    ConsoleCommands.AddCampStars_ForChain("A", 5);
                    Assert.All(goals, g => Assert.True(g.Complete));
                    Assert.Equal(camp.GoalsCompleteInAllChains.ToString(), InLevel_UIEventHandler.Instance.HomeStarTally_Label.text);
                }
                finally
                {
                    // the camp is saved with its goals as they were
                    for (int i = 0; i < goals.Length; i++) { goals[i].Reset(); if (complete[i]) goals[i].ForceComplete(); }
                    camp.TryUpdateActiveGoalSetIfChainsExist();
                }
            });
        }

        [Fact]
        public void GoalProgressIsHeldWhileDisabledFromTheConsole()
        {
            Goal goal = GoalManager.AllGoals.Single(g => g.LocalID == "Grasslands_1_Have_Coin_1");
            goal.Reset();
            bool held = false;
            try
            {
                LevelPlayTests.Enter(LevelPlayTests.k_Level);
                ConsoleCommands.DisableGoalProgress();
                held = true;
                DrawnObject coin = DrawnObject.CreateInFreeCell("Coin_1");
                Assert.False(goal.Complete);
                coin.DestroyDrawnObject_Immediate();

                ConsoleCommands.EnableGoalProgress();
                held = false;
                DrawnObject.CreateInFreeCell("Coin_1");
                Assert.True(goal.Complete);
            }
            finally
            {
                if (held) ConsoleCommands.EnableGoalProgress();
                goal.Reset();
                LevelPlayTests.Leave();
            }
        }

        [Fact]
        public void TheConsoleSwitchesTimeUIAutonomyMatchingPowerCameraAndLevelUnlocks()
        {
            int power = DrawnObject.GetCampDragonPower();
            try
            {
                LevelPlayTests.Enter(LevelPlayTests.k_Level);
                ConsoleCommands.TimeScale(2f);
                FrameDriver.Frame(0.25f);
                Assert.Equal(0.5f, Time.deltaTime);
                ConsoleCommands.ToggleUI();
                Assert.False(GuiManager.UIRoot.activeSelf);
                ConsoleCommands.ToggleAutonomy();
                Assert.False(Monster.Cheat_AllAutonomyOn);
                ConsoleCommands.SetDragonPower(42);
                Assert.Equal(42, DrawnObject.GetCampDragonPower());

                ConsoleCommands.ToggleMatching();
                Cell free = Board.Instance.LivingCells.First(c => !c.Occupied);
                LevelPlayTests.DragOnto(DrawnObject.Create("LifeFlower_1"), free);   // beside the two Sprouts
                Assert.Equal(3, LevelPlayTests.Count("LifeFlower_1"));

                Transform camera = CameraManager.Instance.transform;
                Vector3 still = camera.localPosition;
                ConsoleCommands.ShakeCamera(0.5f, 1f);
                FrameDriver.Frame(0.1f);
                Assert.NotEqual(still, camera.localPosition);
                FrameDriver.Run(10, 0.25f);
                Assert.Equal(still, camera.localPosition);
            }
            finally
            {
                Time.timeScale = 1f;
                GuiManager.UIRoot.SetActive(true);
                Monster.Cheat_AllAutonomyOn = true;
                DEBUG.DisableMatching = false;
                DrawnObject.CheatDragonPowerTo(power);
                LevelPlayTests.Leave();
            }

            var kept = new SaveData_PlayerData();
            GGDailyChestsManager.OnSave(kept);
            try
            {
                TestGame.Boot();
                WorldMapManager.Instance.OnWorldFinishedLoading();
                WorldMapLocation location = WorldMapManager.Instance.GetLocationForLevelID("Level_Grasslands_3");   // not visible from the start
                Assert.False(location.Unlocked);
                ConsoleCommands.ToggleLevelUnlocks();
                Assert.True(location.Unlocked);
                ConsoleCommands.ToggleLevelUnlocks();
                Assert.False(location.Unlocked);

                ConsoleCommands.SpawnNextDailyChest();
                Assert.True(System.Threading.SpinWait.SpinUntil(GGDailyChestsManager.IsDailyChestUnlocked, 1000));
            }
            finally
            {
                WorldMap_UIEventHandler.AllLevelsUnlocked = false;
                GGDailyChestsManager.OnLoad(kept);
            }
        }
    }
}
