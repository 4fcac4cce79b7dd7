using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// Enemies and dead land in a level: the level's EnemyDirector spawns the Zomblins of its enemy scenario (sheet
    /// "_Data_Enemy Scenarios", named in the level's "Enemy Scenario ID") at its Zomblin cave over time, a Zomblin
    /// deadens living land, and the developer console's enemy and land commands (ConsoleCommands).
    public class EnemyTests
    {
        internal const string k_Level = "Level_Grasslands_2";

        /// The level entered from the world map, its director set up from the scenario (after the level's first frames).
        static Level Enter(string levelID = k_Level)
        {
            Level level = LevelPlayTests.Enter(levelID);
            FrameDriver.Run(6);
            return level;
        }

        static void Leave()
        {
            DEBUG.EnemiesOff = false;
            LevelPlayTests.Leave();
            Level.DeleteSaveFileAndBackup(k_Level);
        }

        static void Seconds(float seconds)
        {
            FrameDriver.Run((int)(seconds / 0.25f), 0.25f);
        }

        [Fact]
        public void TheDirectorSpawnsTheScenariosZomblinsAtTheCaveOverTime()
        {
            try
            {
                Enter();
                DrawnObject cave = DrawnObject.CategoryObjects[CategoryID.ZomblinSpawner].Single();
                Assert.Empty(Enemy.Enemies);

                Assert.True(TestGame.Until(() => Enemy.Enemies.Count > 0, 0.25f));

                Enemy zomblin = Enemy.Enemies.Single();
                Assert.Equal("Zomblin_1", zomblin.Definition.PrefabName);
                Assert.Equal(cave.m_metaCell.Center, zomblin.Position2D);
                Assert.True(TestGame.Until(() => Enemy.Enemies.Count > 1, 0.25f));
            }
            finally { Leave(); }
        }

        [Fact]
        public void AZomblinDeadensALivingCell()
        {
            try
            {
                Enter();
                int living = Board.Instance.LivingCells.Count;
                ConsoleCommands.ForceAnEnemy();
                FrameDriver.Run(3);
                Assert.Single(Enemy.Enemies);

                Assert.True(TestGame.Until(() => Board.Instance.LivingCells.Count < living, 0.25f));

                Assert.Equal(36 - Board.Instance.LivingCells.Count, Board.Instance.DeadCells.Count);
                Assert.All(Board.Instance.DeadCells, c => Assert.True(c.Dead));
            }
            finally { Leave(); }
        }

        [Fact]
        public void TheConsoleSpawnsTheNextZomblinAndCallsTheNextOnslaughtAtOnce()
        {
            try
            {
                Enter();
                SaveData_EnemyDirector before = EnemyDirector.Instance.GetSaveDataObject();
                Assert.Equal(EnemyDirectorSpawnStateID.LeadInToSpawnZone, before.m_spawnState);
                Assert.Equal(OnslaughtStateID.BetweenWaves, before.m_onslaughtState);

                ConsoleCommands.SpawnNextEnemy();
                ConsoleCommands.NextOnslaught();
                Seconds(1.5f);                      // the scenario's lead-in and first wait are 6 s and more

                SaveData_EnemyDirector after = EnemyDirector.Instance.GetSaveDataObject();
                Assert.Equal(1, after.m_totalSpawned_Normal);
                Assert.Single(Enemy.Enemies);
                Assert.Equal(OnslaughtStateID.Wave, after.m_onslaughtState);
            }
            finally { Leave(); }
        }

        [Fact]
        public void EnemiesOffTakesTheZomblinsAndTheirSpawnsAwayUntilEnemiesOn()
        {
            try
            {
                Enter();
                ConsoleCommands.ForceAnEnemy();
                FrameDriver.Run(3);
                Assert.Single(Enemy.Enemies);

                ConsoleCommands.EnemiesOff();
                Assert.Empty(Enemy.Enemies);
                Seconds(30);                        // past the scenario's first spawns
                Assert.Empty(Enemy.Enemies);

                ConsoleCommands.EnemiesOn();
                Assert.True(TestGame.Until(() => Enemy.Enemies.Count > 0, 0.25f));
            }
            finally { Leave(); }
        }

        [Fact]
        public void ALevelWithoutAnEnemyScenarioHasNoDirectorAndNoZomblins()
        {
            try
            {
                Enter(LevelPlayTests.k_Level);
                Assert.False(EnemyDirector.Exists);

                ConsoleCommands.ForceAnEnemy();
                FrameDriver.Run(3);

                Assert.Empty(Enemy.Enemies);
            }
            finally { LevelPlayTests.Leave(); }
        }

        [Fact]
        public void TheConsoleKillsAndHealsLand()
        {
            try
            {
                Level level = LevelPlayTests.Enter(LevelPlayTests.k_Level);
                Board board = Board.Instance;
                int dead = board.DeadCells.Count, points = level.Points;

                ConsoleCommands.KillTiles(2);
                Assert.Equal(dead + 2, board.DeadCells.Count);
                ConsoleCommands.HealTiles(3);
                Assert.Equal(dead - 1, board.DeadCells.Count);
                ConsoleCommands.HealAllLand();

                Assert.Empty(board.DeadCells);
                Assert.Equal(36, board.LivingCells.Count);
                Assert.True(level.Points > points);         // the healed cells' revival points
            }
            finally { LevelPlayTests.Leave(); }
        }
    }
}
