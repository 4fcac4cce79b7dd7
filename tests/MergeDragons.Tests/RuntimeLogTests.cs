using System.IO;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>The runtime log files (RuntimeLogger): the archived md_runtime_*.log files under the persistent data
    /// path are listed with the logs and removed by DeleteOldLogs, which keeps the current log and other files.
    /// (StartLogging's writer thread runs for the life of the process, so the tests leave it unstarted.)</summary>
    public class RuntimeLogTests
    {
        [Fact]
        public void ArchivedLogsAreListedAndDeletedButTheCurrentLogAndOtherFilesStay()
        {
            string dir = Application.persistentDataPath;
            Directory.CreateDirectory(dir);
            string archived = Path.Combine(dir, "md_runtime_260101_120000.log");
            string current = Path.Combine(dir, "md_runtime.log");
            string other = Path.Combine(dir, "t2_notes.log");
            File.WriteAllText(archived, "old session");
            File.WriteAllText(current, "this session");
            File.WriteAllText(other, "keep");
            try
            {
                Assert.Equal("old session", RuntimeLogger.GetLogFiles(RuntimeLogger.LogFileOption.All)["md_runtime_260101_120000.log"]);

                RuntimeLogger.DeleteOldLogs();

                Assert.False(File.Exists(archived));
                Assert.True(File.Exists(current));
                Assert.True(File.Exists(other));
            }
            finally
            {
                File.Delete(archived);
                File.Delete(current);
                File.Delete(other);
            }
        }
    }
}
