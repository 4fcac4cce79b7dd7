using System;
using System.Collections.Generic;
using System.IO;
using BrataRen.MergeDragons;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>Points GGSaveLoad's binary saves at a fresh folder, as Game.postGGServicesInitAwake does with the
    /// current save directory, and puts the previous manager back afterwards.</summary>
    internal sealed class TempLocalSaves : IDisposable
    {
        readonly GGLocalSaveManager m_Previous = GGSaveLoad.localManager;
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "t4_saves_" + Path.GetRandomFileName());

        public TempLocalSaves()
        {
            Directory.CreateDirectory(Folder);
            GGSaveLoad.localManager = new GGLocalSaveManager(Folder);
        }

        public void Dispose()
        {
            GGSaveLoad.localManager = m_Previous;
            Directory.Delete(Folder, true);
        }
    }

    public class SettingsAndLevelStatsSaveTests
    {
        [Fact]
        public void SettingsSavedThroughGGSaveLoadLoadBackUnchanged()
        {
            using (new TempLocalSaves())
            {
                var settings = new SaveData_Settings
                {
                    m_soundOn = true, m_musicOn = false, m_tutorialOn = true, m_noPurchaseModeOn = true,
                    m_performanceVsBatteryRatio = 0.25f, m_tapConfirmOn = true, m_campAutonomyOn = false,
                    m_playerName = "Ember", m_rvChaliceWatchCount = 3, m_rvChaliceWatchTime = 1796928700L,
                    m_rvDragonSleepWatchCount = 2, m_rvDragonSleepWatchTime = 1796928800L, m_isPeppeEnabled = true,
                };

                GGSaveLoad.SaveSettings(settings);
                SaveData_Settings loaded = GGSaveLoad.LoadSettings();

                Assert.NotNull(loaded);
                Assert.Equal(settings.m_playerName, loaded.m_playerName);
                Assert.Equal(settings.m_performanceVsBatteryRatio, loaded.m_performanceVsBatteryRatio);
                Assert.Equal(settings.m_rvDragonSleepWatchTime, loaded.m_rvDragonSleepWatchTime);
                Assert.True(loaded.m_noPurchaseModeOn && loaded.m_isPeppeEnabled && !loaded.m_campAutonomyOn && !loaded.m_musicOn);
            }
        }

        [Fact]
        public void SettingsExportedForSyncImportUnchanged()
        {
            var settings = new SaveData_Settings { m_playerName = "Ember", m_rvChaliceWatchTime = 1796928700L, m_tapConfirmOn = true, m_performanceVsBatteryRatio = 0.5f };
            var imported = new SaveData_Settings();

            imported.Import(settings.Export());

            Assert.Equal("Ember", imported.m_playerName);
            Assert.Equal(1796928700L, imported.m_rvChaliceWatchTime);
            Assert.True(imported.m_tapConfirmOn);
            Assert.Equal(0.5f, imported.m_performanceVsBatteryRatio);
        }

        [Fact]
        public void SettingsOfTheFirstFormatGetTheLaterFieldsDefaults()
        {
            var stream = new MemoryStream();
            var writer = new GGBinaryWriter(new BinaryWriter(stream));
            writer.Write(1);
            writer.Write(true); writer.Write(true); writer.Write(false); writer.Write(false);
            writer.Save(true);

            var settings = new SaveData_Settings(new GGBinaryReader(stream.ToArray()));

            Assert.True(settings.m_soundOn);
            Assert.Equal(1f, settings.m_performanceVsBatteryRatio);
            Assert.False(settings.m_tapConfirmOn);
            Assert.True(settings.m_campAutonomyOn);
        }

        static ExcelRow LevelRow(string id)
        {
            string[] names = { "Level ID", "Ver", "Level Completion: Prefab Needed", "Level Completion: Prefab Count", "Level Complete Sound Index",
                "Good Mins", "Good Secs", "Great Mins", "Epic Mins", "Good Score", "Max Free Loot", "Level Unlocks", "Progress Reward 1" };
            string[] cells = { id, "2", "Dragon_Life_3", "1", "3", "5", "30", "4", "3", "1000", "4", "t4_level_2,t4_level_3", "" };
            var columns = new Dictionary<string, int>();
            for (int i = 0; i < names.Length; i++) columns[names[i]] = i;
            return new ExcelRow(columns, cells);
        }

        [Fact]
        public void LevelDataReadsItsRowAndItsSavedStats()
        {
            TestGame.Boot();
            using (new TempLocalSaves())
            {
                var level = new LevelData(LevelRow("t4_level_1"));
                Assert.Equal("t4_level_1", level.LevelID);
                Assert.Equal(330f, level.TimeTarget_Good);
                Assert.Equal(1000, level.ScoreTarget_Good);
                Assert.Equal(0, level.TimesWon);
                Assert.Equal(660f, level.BestTime);         // no stats yet: twice its good time (the globals' default best time)

                level.TimesWon = 2;
                level.HighScore = 1500;
                GGSaveLoad.SaveLevelStats(level.GetSaveDataObject(), level.LevelID);
                var reloaded = new LevelData(LevelRow("t4_level_1"));

                Assert.Equal(2, reloaded.TimesWon);
                Assert.Equal(1500, reloaded.HighScore);
            }
        }
    }
}
