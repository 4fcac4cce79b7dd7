using System;
using System.IO;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.DragonBook;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>The loaders read data sheets (tab-separated text exported from Excel) through ExcelTextDatabase from
    /// Resources; each test writes its own small sheets to a folder of its own and reads them from there.</summary>
    public class DataLoaderTests
    {
        static void WithSheets(Action body, params (string name, string[] lines)[] sheets)
        {
            string folder = Path.Combine(Path.GetTempPath(), "s0-sheets-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (var sheet in sheets) File.WriteAllLines(Path.Combine(folder, sheet.name + ".txt"), sheet.lines);
            string root = Resources.RootPath;
            Resources.RootPath = folder;
            try { body(); }
            finally
            {
                Resources.RootPath = root;
                Directory.Delete(folder, true);
            }
        }

        static string Row(params string[] cells) { return string.Join("\t", cells); }

        [Fact]
        public void DragonBreedsAreReadFromTheMainAndEventSheets()
        {
            string header = Row("Breed Chain ID", "Type", "Rarity", "Sort Order", "Short Name Key");
            WithSheets(() =>
            {
                DragonBreed[] breeds = DragonBreedLoader.Load(DragonBreedLoader.FILE_MAIN, DragonBreedLoader.FILE_EVENT);

                Assert.Equal(new[] { "Dragon_Fire", "Dragon_Sky" }, Array.ConvertAll(breeds, b => b.id));
                Assert.Equal(MonsterTypeID.Harvester, breeds[0].type);
                Assert.Equal(RarityID.Rare, breeds[1].rarity);
                Assert.Equal(7, breeds[1].sortOrder);
                Assert.Equal("Breed/Sky", breeds[1].shortNameKey);
            },
            (DragonBreedLoader.FILE_MAIN, new[] { header, Row("Dragon_Fire", "Harvester", "Common", "1", "Breed/Fire"), Row("", "", "", "", "") }),
            (DragonBreedLoader.FILE_EVENT, new[] { header, Row("Dragon_Sky", "Builder", "Rare", "7", "Breed/Sky") }));
        }

        [Fact]
        public void TipsAreReadWithTheirFollowingPages()
        {
            string header = Row("Dialog ID", "Show In World Map After Level", "Speaker Prefab", "Focal Object Prefab", "Key - Header", "Key - Body",
                                "Cinematics ID", "Auto Win?", "Once Only?", "Lock Input?", "Delete on Done?", "Force?", "Arrow ID");
            TestGame.Boot();
            WithSheets(() =>
            {
                // The boot's load of the tips left the loader on its last row: this load starts at the first, as the
                // game's one load does.
                typeof(TomeTip).GetField("s_currentLoadRow", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 0);
                TomeTip.Init();
                DataLoadStateID state;
                float percent;
                do { TomeTip.LoadTips(out state, out percent); } while (state != DataLoadStateID.AllDataLoaded);
                TomeTip.CleanUpAfterLoad();

                TomeTip tip = TomeTip.Tips["S0_Tip_Welcome"];
                Assert.Equal("Level_Grasslands_1", tip.m_showInWorldMapAfterLevel);
                Assert.True(tip.AutoWin && tip.OnlyOnce);
                Assert.False(tip.LockInput);
                Assert.Equal(2, tip.NumPages);
                Assert.Equal("Tip/Welcome_2", tip.Steps[1].m_locKey_body);
                Assert.False(TomeTip.Tips.ContainsKey("S0_Tip_Untexted"));
            },
            ("_Data_Dialogs", new[] { header,
                Row("S0_Tip_Welcome", "Level_Grasslands_1", "Speaker_Owl", "", "Tip/Welcome_H", "Tip/Welcome_1", "", "TRUE", "yes", "FALSE", "0", "0", ""),
                Row("", "", "Speaker_Owl", "", "", "Tip/Welcome_2", "", "", "", "", "", "", ""),
                Row("S0_Tip_Untexted", "", "", "", "", "", "", "", "", "", "", "", "") }),
            ("_Data_Dialogs Peppe", new[] { header, Row("S0_Tip_Peppe", "", "", "", "", "Tip/Peppe", "", "", "", "", "", "", "") }));
        }

        [Fact]
        public void EnemiesAreReadWithTheEvilActionsTheirSheetGivesThem()
        {
            WithSheets(() =>
            {
                EnemyDefinition.LoadEnemyDefs();

                var zomblin = (EnemyDefinition)MatchObjectDefinition.Definitions["S0_Zomblin_1"];
                Assert.Equal(2f, zomblin.IdleTimeRange.Min);
                Assert.Equal(5f, zomblin.IdleTimeRange.Max);
                Assert.True(zomblin.Breaks);
                Assert.Equal(3, zomblin.Break_UpToLevel);
                Assert.False(zomblin.KillsTiles);
                Assert.False(zomblin.Steals);
                Assert.False(MatchObjectDefinition.Definitions.ContainsKey(""));
            },
            ("_Data_Enemy Definitions", new[] {
                Row("Prefab", "English Name", "Move Speed (Normal)", "Idle Time Range Seconds", "Break Obj: Weight", "Break Obj: Up to Level", "Kill Tile: Weight", "Steal: Weight"),
                Row("S0_Zomblin_1", "Test Zomblin", "1.5", "2-5", "10", "3", "", ""),
                Row("", "No prefab", "1", "1-2", "", "", "", "") }));
        }
    }
}
