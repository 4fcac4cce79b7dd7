using System.IO;
using BrataRen.MergeDragons;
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
    }
}
