using System;
using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// The save-sync engine (GGSyncManager over the SQLite store "md_db"), its sync actions and the GGSaveLoad facade.
    public class SaveSyncTests : IDisposable
    {
        readonly S3Host host;

        public SaveSyncTests()
        {
            TestGame.ResetScene();
            TestGame.Boot();
            // The game's own store writes what it still holds before this test's store takes md_db over (a write after
            // the file is deleted under its connection fails as a read-only database and shuts the save store down).
            bool? written = null;
            GGSyncManager.Instance.Flush(ok => written = ok);
            TestGame.Until(() => written.HasValue);
            host = new GameObject("sync host").AddComponent<S3Host>();
            GGSyncManager.SetEnabled(true);
            GGSyncManager.CreateInstance(new GGSyncManagerSQLite(), host);
            GGSyncManager.Instance.ClearAllData();
            GGSaveLoad.cloudManager = new GGCloudSaveManager();
            Fabric.Crashlytics.Crashlytics.Keys.Clear();
        }

        public void Dispose()
        {
            GGSyncManager.Instance.ClearAllData();
            GGSaveLoad.cloudManager = null;
            GGSyncManager.SetEnabled(false);
            TestGame.ResetScene();
        }

        static GGSyncObject File(string key, object value)
        {
            var file = new GGSyncObject();
            file.SetValue(key, value);
            return file;
        }

        static GGSyncObject OwnedMonstersWithOne()
        {
            var monsters = new GGSyncObject();
            monsters.SetValue(7, File("0", "Dragon"));
            var file = new SyncData_OwnedMonsters();
            file.SetValue((int)SyncData_OwnedMonsters.Keys.Monsters, monsters);
            return file;
        }

        /// The game restarts: a new manager over the same database loads the saved state.
        static void Restart(S3Host host)
        {
            GGSyncManager.CreateInstance(new GGSyncManagerSQLite(), host);
            bool? loaded = null;
            GGSyncManager.Instance.LoadGameState(ok => loaded = ok);
            Assert.True(FrameDriver.RunUntil(() => loaded.HasValue, 100));
            Assert.True(loaded.Value);
        }

        [Fact]
        public void SavedPlayerDataIsInTheDatabaseAfterARestart()
        {
            GGSaveLoad.SavePlayerData(new SaveData_PlayerData { m_premium = 77, m_energy = 12 });
            FrameDriver.Run(3);

            Restart(host);

            var loaded = GGSaveLoad.LoadPlayerData();
            Assert.Equal(77, loaded.m_premium);
            Assert.Equal(12, loaded.m_energy);
        }

        [Fact]
        public void SavesMadeJustAfterAnUpdateWaitASecondForTheNextBatch()
        {
            var store = (GGSyncManagerSQLite)GGSyncManager.Instance;
            store.ApplyActionToGameState(SyncType.Asynchronous, new SyncAction_ReplaceFile("Tutorial", File("step", 1)));
            Assert.True(FrameDriver.RunUntil(() => !store.IsEmpty(), 100));
            store.ClearAllData();
            store.ApplyActionToGameState(SyncType.Asynchronous, new SyncAction_ReplaceFile("Tutorial", File("step", 2)));

            FrameDriver.Run(30);
            Assert.True(store.IsEmpty());
            FrameDriver.Run(40);
            Assert.False(store.IsEmpty());
        }

        [Fact]
        public void ASaveAndAClearFlushedTogetherReachTheStoreInOrder()
        {
            var manager = GGSyncManager.Instance;
            manager.ApplyActionToGameState(SyncType.Asynchronous, new SyncAction_ReplaceFile("Tutorial", File("step", 3)));
            manager.ApplyActionToGameState(SyncType.Asynchronous, new SyncAction_ReplaceFile("EggBank", File("eggs", 2)));
            manager.ApplyActionToGameState(SyncType.Asynchronous, new SyncAction_ClearFile("EggBank"));
            bool? flushed = null;
            manager.Flush(ok => flushed = ok);
            Assert.True(flushed);

            Restart(host);

            Assert.Equal(3, GGSyncManager.Instance.GetGameState("Tutorial").GetInt("step"));
            Assert.True(GGSyncManager.Instance.GetGameState("EggBank").IsEmpty());
        }

        [Fact]
        public void EmptyDataIsNotSavedOverAProtectedFileThatHasData()
        {
            var manager = GGSyncManager.Instance;
            Assert.True(manager.ApplyActionToGameState(SyncType.Asynchronous, new SyncAction_ReplaceFile("_ownedMonsters", OwnedMonstersWithOne())));

            var wipe = new SyncAction_ReplaceFile("_ownedMonsters", new GGSyncObject());

            Assert.Equal("_ownedMonsters", Fabric.Crashlytics.Crashlytics.Keys["ploss_key"]);
            Assert.False(manager.ApplyActionToGameState(SyncType.Asynchronous, wipe));
            Assert.True(manager.GameStateHasData("_ownedMonsters"));
            Assert.Equal("ACTION_FAILED", manager.ErrorCode);
        }

        [Fact]
        public void ClearingAProtectedFileIsDeniedByTheStoreAndRaisesTheSyncError()
        {
            var manager = GGSyncManager.Instance;
            string error = null;
            manager.OnSyncErrorEvent += (code, message) => error = code;
            manager.ApplyActionToGameState(SyncType.Asynchronous, new SyncAction_ReplaceFile("Tutorial", File("step", 3)));
            manager.Flush(ok => { });
            manager.ApplyActionToGameState(SyncType.Asynchronous, new SyncAction_ClearFile("Level_Home"));

            bool? flushed = null;
            manager.Flush(ok => flushed = ok);
            var logs = new System.Collections.Generic.List<string>();
            Application.LogCallback onLog = (m, st, t) => { if (t != LogType.Log) logs.Add(m + st); };
            Application.logMessageReceived += onLog;
            FrameDriver.RunUntil(() => error != null, 600); // the update task raises the error at its next step
            Application.logMessageReceived -= onLog;

            Assert.False(flushed);
            Assert.True("CLEARFILE_DENIED" == error, "sync error: " + error + "; logged while waiting:\n" + string.Join("\n", logs));
            Assert.False(manager.IsConnected());
        }

        [Fact]
        public void OldBinarySavesAreKeptWhenTheStoreFailsToWriteTheirMigration()
        {
            using (new TempLocalSaves())
            {
                GGSyncManager.SetEnabled(false); // saved as binary files, before the store
                GGSaveLoad.SaveSettings(new SaveData_Settings { m_playerName = "Ember" });
                GGSyncManager.SetEnabled(true);
                var database = (BrataRen.Framework.Services.SQLite.SqliteDatabase)typeof(GGSyncManagerSQLite).GetField("_database", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GGSyncManager.Instance);
                database.CloseConnectionImmediately(); // the store's write fails

                bool? migrated = null;
                GGSaveLoad.MigrateAllSaveFilesToSyncManager(ok => migrated = ok);

                Assert.False(migrated);
                Assert.Equal(1, GGSaveLoad.localManager.GetBinaryFileCount());
            }
        }

        [Fact]
        public void OwnedMonstersCountAsDataOnlyWithAtLeastOneMonster()
        {
            Assert.False(SyncData_OwnedMonsters.HasData(new GGSyncObject()));
            Assert.False(SyncData_OwnedMonsters.HasData(File("other", 1)));
            var noMonsters = new GGSyncObject();
            noMonsters.SetValue((int)SyncData_OwnedMonsters.Keys.Monsters, new GGSyncObject());
            Assert.False(SyncData_OwnedMonsters.HasData(noMonsters));
            Assert.True(SyncData_OwnedMonsters.HasData(OwnedMonstersWithOne()));
        }

        [Fact]
        public void AnActionIsAppliedOnceAndAnEmptyActionNotAtAll()
        {
            var state = new System.Collections.Generic.Dictionary<string, GGSyncObject>();
            var action = new GGSyncAction(SyncType.Asynchronous, new SyncAction_PatchFile("Tutorial", File("step", 1)));
            Assert.True(action.Execute(state));
            Assert.False(action.Execute(state));
            Assert.False(new GGSyncAction(SyncType.Asynchronous).Execute(state));
            Assert.Equal(1, state["Tutorial"].GetInt("step"));
        }

        [Fact]
        public void CloudSaveCompressionRoundTripsThroughGzipAndBase64()
        {
            string json = "{\"1\":\"" + new string('x', 5000) + "\"}";
            byte[] packed = Convert.FromBase64String(GGSaveLoad.Compress(json));

            Assert.True(GGSaveLoad.IsGZipped(packed));
            Assert.True(packed.Length < json.Length);
            Assert.Equal(json, GGSaveLoad.Decompress(packed));
            Assert.Null(GGSaveLoad.Decompress(new byte[] { 1, 2, 3 }));
        }
    }
}
