using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>The local save files (GGLocalSaveManager), the save folder switch (GGSaveDirectory), the PlayerPrefs
    /// JSON store (GGPersistance) and the in-memory sync snapshot (GGMutableSnapshot).</summary>
    public class LocalSaveFilesTests : IDisposable
    {
        readonly string m_Dir = "t1_save_" + Guid.NewGuid().ToString("N");

        string SavePath { get { return Path.Combine(Application.persistentDataPath, m_Dir); } }

        public void Dispose()
        {
            if (Directory.Exists(SavePath)) Directory.Delete(SavePath, true);
        }

        [Fact]
        public void SavedBinaryDataLoadsBackAndIsListedWithoutTheTempFile()
        {
            var manager = new GGLocalSaveManager(m_Dir);
            Assert.True(manager.SaveBinaryData(new byte[] { 1, 2, 3 }, "PlayerData"));
            Assert.True(manager.SaveBinaryData(new byte[] { 4, 5 }, "PlayerData"));

            Assert.Equal(new byte[] { 4, 5 }, manager.LoadBinaryData("PlayerData"));
            Assert.False(File.Exists(Path.Combine(SavePath, "PlayerData_TEMP.txt")));
            Assert.Equal(new List<string> { "PlayerData" }, manager.LoadAllFilenames());
            Assert.Equal(new byte[] { 4, 5 }, manager.LoadAllBinaryData()["PlayerData"]);
        }

        [Fact]
        public void ATempFileLeftWithoutItsSaveFileIsLoadedAndMovedIntoPlace()
        {
            var manager = new GGLocalSaveManager(m_Dir);
            Directory.CreateDirectory(SavePath);
            File.WriteAllBytes(Path.Combine(SavePath, "Level_Home_TEMP.txt"), new byte[] { 9 });

            Assert.True(manager.HasBinaryFile("Level_Home"));
            Assert.Equal(new List<string> { "Level_Home" }, manager.LoadAllFilenames());
            Assert.Equal(new byte[] { 9 }, manager.LoadAllBinaryData()["Level_Home"]);

            Assert.Equal(new byte[] { 9 }, manager.LoadBinaryData("Level_Home"));
            Assert.True(File.Exists(Path.Combine(SavePath, "Level_Home.txt")));
            Assert.False(File.Exists(Path.Combine(SavePath, "Level_Home_TEMP.txt")));
            Assert.Null(manager.LoadBinaryData("Missing"));
        }

        [Fact]
        public void DeleteAndBackupTouchOnlyTheSaveFiles()
        {
            var manager = new GGLocalSaveManager(m_Dir);
            manager.SaveBinaryData(new byte[] { 1 }, "A");
            manager.SaveBinaryData(new byte[] { 2 }, "B");
            File.WriteAllText(Path.Combine(SavePath, "notes.log"), "x");
            string backup = Path.Combine(SavePath, "backup");
            Directory.CreateDirectory(backup);

            manager.BackupAllSaveFiles(backup);
            Assert.Equal(new[] { "A.txt", "B.txt" }, Directory.GetFiles(backup).Select(Path.GetFileName).OrderBy(n => n));

            manager.DeleteBinaryFile("A");
            Assert.False(manager.HasBinaryFile("A"));
            Assert.Equal(1, manager.GetBinaryFileCount());
            manager.DeleteAllBinaryFiles();
            Assert.Equal(0, manager.GetBinaryFileCount());
            Assert.True(File.Exists(Path.Combine(SavePath, "notes.log")));
            Assert.True(manager.DeleteFolder(true));
            Assert.False(Directory.Exists(SavePath));
        }

        [Fact]
        public void SaveDirectoryChangeKeepsThePreviousFolderAndFixesFullPathsToNames()
        {
            IPersistencyService db = TestGame.DB;
            string current = db.GetString("gg_save_folder_path", null), previous = db.GetString("gg_save_previous_folder_path", null);
            GGSaveDirectory.Clear();
            Assert.Equal(string.Empty, GGSaveDirectory.current);

            string first = GGSaveDirectory.GetNewName();
            Assert.StartsWith("save_", first);
            GGSaveDirectory.Change(Path.Combine(Application.persistentDataPath, first) + Path.DirectorySeparatorChar);
            Assert.Equal(first, GGSaveDirectory.current);

            GGSaveDirectory.Change("save_2");
            Assert.Equal("save_2", GGSaveDirectory.current);
            GGSaveDirectory.FixPersistedSaveDirectoryFullPaths();
            Assert.Equal(first, GGSaveDirectory.previous);

            db.SetString("gg_save_folder_path", Path.Combine(Application.persistentDataPath, "save_3"));
            GGSaveDirectory.FixPersistedSaveDirectoryFullPaths();
            Assert.Equal("save_3", GGSaveDirectory.current);

            GGSaveDirectory.DeletePrevious();
            Assert.Null(GGSaveDirectory.previous);
            GGSaveDirectory.Clear();
            Assert.Equal(string.Empty, GGSaveDirectory.current);
            if (current != null) db.SetString("gg_save_folder_path", current);
            if (previous != null) db.SetString("gg_save_previous_folder_path", previous);
        }

        class Profile { public string name; public int level; }

        [Fact]
        public void PersistanceStoresAnObjectAsJsonAndAnswersDefaultForMissingOrBrokenData()
        {
            string key = "t1_profile";
            GGPersistance.SetObject(key, new Profile { name = "Ezra", level = 4 });
            Assert.True(GGPersistance.Has(key));
            Profile back = GGPersistance.GetObject<Profile>(key);
            Assert.Equal("Ezra", back.name);
            Assert.Equal(4, back.level);

            PlayerPrefs.SetString(key, "{not json");
            Assert.Null(GGPersistance.GetObject<Profile>(key));

            GGPersistance.Delete(key);
            Assert.False(GGPersistance.Has(key));
            Assert.Null(GGPersistance.GetObject<Profile>(key));
        }

        [Fact]
        public void SnapshotTakesPatchesAndClearsFiles()
        {
            var snapshot = new GGMutableSnapshot();
            Assert.True(snapshot.IsEmpty());
            var patch = new GGSyncObject();
            patch.SetValue(1, 250);
            Assert.True(snapshot.ConsumeAction(new GGSyncAction(SyncType.Offline, new SyncAction_PatchFile("Wallet", patch))));

            Assert.True(snapshot.HasFile("Wallet"));
            Assert.Equal(250, snapshot.GetFile("Wallet").GetInt(1));
            Assert.True(snapshot.GetFile("Other").IsEmpty());

            Assert.True(snapshot.ConsumeAction(new GGSyncAction(SyncType.Offline, new SyncAction_ClearFile("Wallet"))));
            Assert.True(snapshot.GetFile("Wallet").IsEmpty());
            snapshot.Clear();
            Assert.True(snapshot.IsEmpty());
        }
    }
}
