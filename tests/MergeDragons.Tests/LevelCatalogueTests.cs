using System;
using System.IO;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Friends;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// LevelDataManager: the level catalogue from the sheet "_Data_Levels", star tallies and the rewards they unlock.
    public class LevelCatalogueTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "t3-levels-" + Path.GetRandomFileName());
        readonly string savedRoot = Resources.RootPath;
        // The booted game's catalogue (with its goals), put back for the tests that play its levels.
        readonly System.Collections.Generic.List<LevelData> savedLevels = new System.Collections.Generic.List<LevelData>(LevelDataManager.LevelData.Values);
        readonly System.Collections.Generic.List<LevelData> savedTowerLevels = new System.Collections.Generic.List<LevelData>(LevelDataManager.LevelsThatDestroyZomblinTowers);
        readonly int savedLevelStars = LevelDataManager.TotalLevelStarsEarned, savedHomeStars = LevelDataManager.TotalHomeStarsEarned;

        public LevelCatalogueTests()
        {
            TestGame.ResetScene();
            TestGame.Boot();
            Directory.CreateDirectory(root);
            File.WriteAllText(Path.Combine(root, "_Data_Levels.txt"),
                "Level ID\tIs a Home Area\tLevel Complete Sound Index\n" +
                "Level_Grasslands_3\tfalse\t1\n" +
                "Level_Grasslands_4\tfalse\t1\n" +
                "Level_Home\ttrue\t1\n");
            Resources.RootPath = root;
            Reset();
            GGSyncManager.SetEnabled(true);
            GGSyncManager.CreateInstance(new GGSyncManagerSQLite(), new GameObject("sync host").AddComponent<S3Host>());
            GGSyncManager.Instance.ClearAllData();
            GGSaveLoad.cloudManager = new GGCloudSaveManager();
        }

        public void Dispose()
        {
            Resources.RootPath = savedRoot;
            Directory.Delete(root, true);
            Reset();
            foreach (LevelData level in savedLevels) LevelDataManager.LevelData[level.LevelID] = level;
            LevelDataManager.LevelsThatDestroyZomblinTowers.AddRange(savedTowerLevels);
            LevelDataManager.TotalLevelStarsEarned = savedLevelStars;
            LevelDataManager.TotalHomeStarsEarned = savedHomeStars;
            GGSyncManager.Instance.ClearAllData();
            GGSaveLoad.cloudManager = null;
            GGSyncManager.SetEnabled(false);
            TestGame.ResetScene();
        }

        static void Reset()
        {
            LevelDataManager.LevelData.Clear();
            LevelDataManager.LevelsThatDestroyZomblinTowers.Clear();
            LevelDataManager.TotalLevelStarsEarned = 0;
            LevelDataManager.TotalHomeStarsEarned = 0;
        }

        [Fact]
        public void CatalogueLoadsEveryLevelOfTheSheetAndTalliesTheSavedStars()
        {
            GGSaveLoad.SaveLevelStats(new SaveData_LevelStats { m_timesWon = 1, m_maxStarsAchieved = 3 }, "Level_Grasslands_3");
            GGSaveLoad.SaveHomeStats("Level_Home", new SaveData_HomeStats { m_starsEarned = 5 });
            FrameDriver.Run(3);

            LevelDataManager.LoadLevelData();

            Assert.Equal(3, LevelDataManager.LevelData.Count);
            Assert.True(LevelDataManager.LevelData["Level_Home"].IsAHomeArea);
            Assert.Equal(3, LevelDataManager.TotalLevelStarsEarned);
            Assert.Equal(5, LevelDataManager.TotalHomeStarsEarned);
            Assert.True(LevelDataManager.UnlockedRewardsYet());
            Assert.Equal(1, LevelDataManager.GetNumLevelsWon());
        }

        [Fact]
        public void PickAndChooseRewardsGrowWithTheStarsEarned()
        {
            var allowed = new System.Collections.Generic.List<int>();
            foreach (int stars in new[] { 0, 1, 24, 25, 99, 100, 299, 300 })
            {
                LevelDataManager.TotalLevelStarsEarned = stars;
                allowed.Add(LevelDataManager.GetNumPickAndChooseRewardsAllowed());
            }
            Assert.Equal(new System.Collections.Generic.List<int> { 2, 3, 3, 4, 6, 7, 9, 10 }, allowed);
        }
    }
}
