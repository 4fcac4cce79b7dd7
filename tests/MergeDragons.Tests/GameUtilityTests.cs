using System;
using System.IO;
using BrataRen.Framework.Core;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    public class GameUtilityTests
    {
        [Fact]
        public void IntToStringGivesTheDecimalTextInAndOutOfItsCache()
        {
            Assert.Equal("0", IntToString.Get(0));
            Assert.Equal("99", IntToString.Get(99));
            Assert.Equal("100", IntToString.Get(100));
            Assert.Equal("-1", IntToString.Get(-1));
        }

        [Fact]
        public void AppVersionsCompareByNumberNotByText()
        {
            Assert.Equal(1, GGUtils.CompareAppVersions("1.10.0", "1.9.3"));
            Assert.Equal(-1, GGUtils.CompareAppVersions("1.2", "1.2.1"));
            Assert.Equal(0, GGUtils.CompareAppVersions("2.0.1", "2.0.1"));
        }

        [Fact]
        public void RandomPlayerNameIsADragonNameWithAUniqueSuffixOfAtMostTwentyCharacters()
        {
            string a = GGUtils.GenerateRandomPlayerName();
            string b = GGUtils.GenerateRandomPlayerName();
            Assert.InRange(a.Length, 9, 20);
            Assert.DoesNotContain("\"", a);
            Assert.NotEqual(a, b);
        }

        [Fact]
        public void ProfanityCheckSeesThroughLeetspeakButKeepsSafeNames()
        {
            Assert.True(ProfanityCheck.IsProfane("Sm@rt A55"));
            Assert.True(ProfanityCheck.IsProfane("5h1t happens"));
            Assert.False(ProfanityCheck.IsProfane("Butterfly"));
            Assert.False(ProfanityCheck.IsProfane("Ember Wing"));
            Assert.False(ProfanityCheck.IsProfane("as"));
        }

        [Fact]
        public void FileHandlerWritesReadsMovesAndDeletesAndReportsFailures()
        {
            string folder = Path.Combine(Path.GetTempPath(), "t4_files_" + Path.GetRandomFileName());
            GGFileHandler.CreateFolder(folder);
            string path = Path.Combine(folder, GGFileUtilities.AddExtension("save_BACKUP", "dat"));
            try
            {
                Assert.True(GGFileHandler.Write(path, new byte[] { 1, 2, 3 }));
                Assert.Equal(new byte[] { 1, 2, 3 }, GGFileHandler.Read(path));
                Assert.True(GGFileUtilities.HasExtension(path, "dat"));
                Assert.True(GGFileUtilities.HasSuffix(path, "_BACKUP"));
                Assert.Equal("save_BACKUP", GGFileUtilities.GetFilename(path));

                string moved = Path.Combine(folder, "moved.dat");
                Assert.True(GGFileHandler.Move(path, moved));
                Assert.False(GGFileHandler.Exists(path));
                Assert.Single(GGFileHandler.GetAllFiles(folder));
                Assert.True(GGFileHandler.Delete(moved));

                Assert.Null(GGFileHandler.Read(path));
                Assert.False(GGFileHandler.Move(path, moved));
            }
            finally
            {
                GGFileHandler.DeleteFolder(folder, true);
            }
            Assert.False(GGFileHandler.ExistsFolder(folder));
        }

        [Fact]
        public void Md5IsTheLowercaseHexDigestAndEpochSecondsRoundTrip()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Tool.CalculateMD5Hash("abc"));
            var when = new DateTime(2026, 12, 10, 18, 50, 21, DateTimeKind.Utc);
            Assert.Equal(1796928621L, TimeUtils.ToEpochSeconds(when));
            Assert.Equal(when, TimeUtils.FromEpochSeconds(1796928621L));
        }

        [Fact]
        public void TimeDownMeterShowsTheTimeLeftThenItsExpiredState()
        {
            // the meter over a progression dupe's case (GGProgressionDupeController)
            var meter = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("NGUI_InWorld_TimedownMeter_Dupe")).GetComponentInChildren<ProgressMeter_TimeDown>();
            meter.m_sprite_skull.SetActive(false);
            meter.m_duration = 100f;
            meter.m_secondsLeft = 25f;

            FrameDriver.Frame();
            Assert.Equal(0.25f, meter.m_meter.value);
            Assert.Equal(Timer.GetDisplayString(25f, false), meter.m_label_timer.text);

            meter.m_secondsLeft = -1f;
            FrameDriver.Frame();
            Assert.Equal(0f, meter.m_meter.value);
            Assert.Equal(I2.Loc.ScriptLocalization.Script.Expired, meter.m_label_header.text);
            Assert.True(meter.m_sprite_skull.activeSelf);
            Assert.False(meter.m_sprite_clock.activeSelf);
            UnityEngine.Object.Destroy(meter.transform.root.gameObject);
        }
    }
}
