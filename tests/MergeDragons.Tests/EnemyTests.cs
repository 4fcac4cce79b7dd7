using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// Enemies and dead land in a level: the level's EnemyDirector spawns the Zomblins of its enemy scenario (sheet
    /// "_Data_Enemy Scenarios", named in the level's "Enemy Scenario ID") at its Zomblin cave over time and keeps them
    /// with the level's save, a Zomblin deadens living land, merges and neighbour healers heal dead land, a spawner
    /// drops loot, and the developer console's enemy and land commands (ConsoleCommands).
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
        public void TheDirectorSpawnsNoZomblinWhileMoreThanTheScenariosMostAreAbout()
        {
            try
            {
                Enter();
                for (int i = 0; i < 3; i++) ConsoleCommands.ForceAnEnemy();     // the scenario's most at once is 2
                FrameDriver.Run(3);
                ConsoleCommands.SpawnNextEnemy();
                Seconds(1.5f);

                Assert.Equal(0, EnemyDirector.Instance.GetSaveDataObject().m_totalSpawned_Normal);
                Assert.Equal(3, Enemy.Enemies.Count);
            }
            finally { Leave(); }
        }

        [Fact]
        public void TheDirectorAndItsZomblinsAreKeptWithTheLevelsSave()
        {
            try
            {
                Enter();
                ConsoleCommands.SpawnNextEnemy();
                Seconds(1.5f);
                Game.Instance.Request_LoadWorldMap();
                Assert.True(TestGame.Until(() => Game.GameState == GameStateID.WorldMap));

                Enter();

                SaveData_EnemyDirector director = EnemyDirector.Instance.GetSaveDataObject();
                Assert.Equal(1, director.m_totalSpawned_Normal);
                Assert.Equal(EnemyDirectorSpawnStateID.InSpawnZone, director.m_spawnState);
                Enemy zomblin = Enemy.Enemies.Single();
                Vector2 at = zomblin.Position2D;
                Assert.True(TestGame.Until(() => zomblin.Position2D != at, 0.25f));     // it goes on about its business
            }
            finally { Leave(); }
        }

        [Fact]
        public void ALevelLeftBeforeItsDirectorIsSetUpIsSavedAndPlaysOnWhenEnteredAgain()
        {
            try
            {
                LevelPlayTests.Enter(k_Level);                          // left in its first frames
                Game.Instance.Request_LoadWorldMap();
                Assert.True(TestGame.Until(() => Game.GameState == GameStateID.WorldMap));
                Assert.True(Level.LevelSaveFileExists(k_Level));

                Enter();
                ConsoleCommands.SpawnNextEnemy();
                Seconds(1.5f);
                Assert.Equal(1, EnemyDirector.Instance.GetSaveDataObject().m_totalSpawned_Normal);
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

        [Fact]
        public void MergingOnDeadLandHealsIt()
        {
            try
            {
                LevelPlayTests.Enter(LevelPlayTests.k_Level);
                // A third Life Flower Sprout stands beside the two (as a map puts it there), and the land under it dies.
                Cell cell = Board.Instance.LivingCells.Single(c => !c.Occupied);
                DrawnObject sprout = DrawnObject.Create("LifeFlower_1");
                sprout.OccupyMetaCell(Board.Instance.GetMetaCell_CenteredOn(cell.Center.x, cell.Center.y, 1, 1, false));
                cell.MakeDead(1);

                LevelPlayTests.DragOnto(sprout, cell);                  // picked up and put back down: the three merge

                Assert.False(cell.Dead);
                Assert.Equal("LifeFlower_2", cell.Occupant.Definition.PrefabName);
            }
            finally { LevelPlayTests.Leave(); }
        }

        [Fact]
        public void ATappedNeighborHealerHealsTheDeadLandAroundIt()
        {
            try
            {
                LevelPlayTests.Enter(LevelPlayTests.k_Level);
                Cell cell = Board.Instance.LivingCells.Single(c => !c.Occupied);
                DrawnObject healer = DrawnObject.Create("NeighborHealer_1");
                LevelPlayTests.DragOnto(healer, cell);
                FrameDriver.Run(2);
                Cell[] around = (from x in Enumerable.Range(-1, 3) from y in Enumerable.Range(-1, 3)
                                 select Board.Instance.GetCell(cell.XIndex + x, cell.YIndex + y, false, false)).ToArray();
                Assert.Contains(around, c => c.Dead);

                healer.Tapped();
                Seconds(1.5f);                  // its pulse, then the heal (not its 10 s wait untapped)

                Assert.All(around, c => Assert.False(c.Dead));
                Assert.False(healer.Verify());
            }
            finally { LevelPlayTests.Leave(); }
        }

        [Fact]
        public void ASpawnerDropsItsLootNearbyForItsCharges()
        {
            try
            {
                Enter();
                DrawnObject spawner = DrawnObject.Create("Spawner_Coin_1");
                LevelPlayTests.DragOnto(spawner, Board.Instance.LivingCells.First(c => !c.Occupied));
                FrameDriver.Run(2);
                Assert.Equal(3, spawner.m_spawnChargesLeft);

                Seconds(2.5f);                  // a pulse every 2 s

                Assert.Equal(2, spawner.m_spawnChargesLeft);
                Assert.Equal(1, LevelPlayTests.OnBoard().Count(o => o.Definition.PrefabName.StartsWith("Coin_")));
            }
            finally { Leave(); }
        }
    }
}
