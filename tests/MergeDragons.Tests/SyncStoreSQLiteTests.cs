using System.Collections.Generic;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // The local save store as the boot joins it: GGSyncManager.CreateInstance(new GGSyncManagerSQLite(), game),
    // files saved through GGSaveLoad, read back by LoadGameState on the next launch.
    public class SyncStoreSQLiteTests
    {
        class SyncHost : MonoBehaviour { }

        static SyncHost NewHost() { return new GameObject("SyncHost").AddComponent<SyncHost>(); }

        static GGSyncManagerSQLite StartStore(SyncHost host, bool clear)
        {
            TestGame.Boot(); // the boot makes the store after the services (file protection reads their settings)
            GGSyncManager.SetEnabled(true);
            var store = new GGSyncManagerSQLite();
            GGSyncManager.CreateInstance(store, host);
            if (clear) store.ClearAllData();
            return store;
        }

        static bool? Load(GGSyncManagerSQLite store)
        {
            bool? loaded = null;
            store.LoadGameState(r => loaded = r);
            FrameDriver.RunUntil(() => loaded.HasValue, 600);
            return loaded;
        }

        [Fact]
        public void FilesSavedThroughGGSaveLoadAreThereAfterTheNextLaunch()
        {
            TestGame.ResetScene();
            SyncHost host = NewHost();
            StartStore(host, true);
            PurchaseHistoryManager.SetPurchaseCount("S5_gem_pack", 3);

            bool? saved = null;
            GGSaveLoad.SaveAllSyncObjects(new Dictionary<string, GGSyncObject> { { GGSaveLoad.PURCHASE_HISTORY, new SaveData_PurchaseHistory().Export() } }, r => saved = r);
            FrameDriver.RunUntil(() => saved.HasValue, 600);
            Assert.True(saved);

            PurchaseHistoryManager.SetPurchaseCount("S5_gem_pack", 0);
            GGSyncManagerSQLite relaunched = StartStore(host, false);
            Assert.True(Load(relaunched));
            GGSaveLoad.LoadPurchaseHistory();

            Assert.Equal(3, PurchaseHistoryManager.GetPurchaseCount("S5_gem_pack"));
            Assert.False(relaunched.IsEmpty());

            PurchaseHistoryManager.SetPurchaseCount("S5_gem_pack", 0);
            relaunched.ClearAllData();
            GGSyncManager.SetEnabled(false);
            TestGame.ResetScene();
        }

        [Fact]
        public void InnerMetricsSavedAtOneLaunchAreLoadedAtTheNext()
        {
            TestGame.ResetScene();
            SyncHost host = NewHost();
            GGSyncManagerSQLite store = StartStore(host, true);
            if (GGSaveLoad.cloudManager == null) GGSaveLoad.cloudManager = new GGCloudSaveManager(); // as Game.postGGServicesInitAwake
            InnerMetrics.Init(null);
            InnerMetrics.GemsSpent = 77;
            InnerMetrics.NumAdsWatched = 3;

            GGSaveLoad.SaveMetrics(InnerMetrics.GetSaveDataObject()); // written at once (no frames: the game's own store, still running, saves into the same file)
            InnerMetrics.Init(null);

            GGSyncManagerSQLite relaunched = StartStore(host, false);
            Assert.True(Load(relaunched));
            InnerMetrics.Init(GGSaveLoad.LoadMetrics());

            Assert.Equal(77, InnerMetrics.GemsSpent);
            Assert.Equal(3, InnerMetrics.NumAdsWatched);
            relaunched.ClearAllData();
            GGSyncManager.SetEnabled(false);
            TestGame.ResetScene();
        }

        [Fact]
        public void NewUserGetsTheDefaultWorldMapFile()
        {
            TestGame.ResetScene();
            GGSyncManagerSQLite store = StartStore(NewHost(), true);
            Assert.True(store.IsEmpty());

            Assert.True(Load(store));

            Assert.False(store.GetGameState("_WorldMap").IsEmpty());
            Assert.False(store.IsEmpty());
            store.ClearAllData();
            GGSyncManager.SetEnabled(false);
            TestGame.ResetScene();
        }

        [Fact]
        public void PatchCommandIsRefusedWithItsErrorCode()
        {
            TestGame.ResetScene();
            GGSyncManagerSQLite store = StartStore(NewHost(), true);
            var patch = new GGSyncObject();
            patch.SetValue("coins", 5);

            bool? flushed = null;
            store.ApplyActionToGameState(SyncType.Asynchronous, new SyncAction_PatchFile("S5_file", patch));
            store.Flush(SyncType.Synchronous, r => flushed = r);
            FrameDriver.RunUntil(() => flushed.HasValue, 600);

            Assert.False(flushed);
            Assert.Equal("PATCH_UNSUPPORTED", store.ErrorCode);
            store.ClearAllData();
            GGSyncManager.SetEnabled(false);
            TestGame.ResetScene();
        }
    }

    // The nested key/value document every SaveData_* exports and imports, and its JSON text in the store.
    public class SyncDocumentTests
    {
        [Fact]
        public void PlayerRecordSurvivesTheJsonOfTheStore()
        {
            var player = new SaveData_PlayerData
            {
                m_emblems = 120, m_premium = 45, m_cap_energy = 30, m_guidCounter = 9000000000UL,
                m_mostRecentHomeID = "Level_Home", m_unlockedAnyCamps = true,
                spawnedStarGoals = new List<int> { 3, 7 }, startedEvents = new List<string> { "ev1" },
            };

            var reloaded = new SaveData_PlayerData();
            reloaded.Import(new GGSyncObject(player.Export().WriteToJson()));

            Assert.Equal(120, reloaded.m_emblems);
            Assert.Equal(45, reloaded.m_premium);
            Assert.Equal(30, reloaded.m_cap_energy);
            Assert.Equal(9000000000UL, reloaded.m_guidCounter);
            Assert.Equal("Level_Home", reloaded.m_mostRecentHomeID);
            Assert.True(reloaded.m_unlockedAnyCamps);
            Assert.Equal(new List<int> { 3, 7 }, reloaded.spawnedStarGoals);
            Assert.Equal(new List<string> { "ev1" }, reloaded.startedEvents);
        }

        [Fact]
        public void PatchMergesNestedObjectsAndAnEmptyPatchClearsTheDocument()
        {
            var doc = new GGSyncObject("{\"camp\":{\"name\":\"A\",\"level\":2},\"coins\":1}");
            doc.ApplyPatch(new GGSyncObject("{\"camp\":{\"level\":3},\"gems\":4}"));

            GGSyncObject camp = doc.GetSyncObject("camp");
            Assert.Equal("A", camp.GetString("name"));
            Assert.Equal(3, camp.GetInt("level"));
            Assert.Equal(1, doc.GetInt("coins"));
            Assert.Equal(4, doc.GetInt("gems"));

            doc.ApplyPatch(new GGSyncObject());
            Assert.True(doc.IsEmpty());
        }

        [Fact]
        public void CopyIsDeepAndInsertValueBuildsThePath()
        {
            var doc = new GGSyncObject("{\"camp\":{\"level\":2}}");
            var copy = new GGSyncObject(doc);
            copy.InsertValue(9, 0, 1);
            GGSyncObject camp = copy.GetSyncObject("camp");
            camp.SetValue("level", 5);
            copy.SetValue("camp", camp);

            Assert.Equal(2, doc.GetSyncObject("camp").GetInt("level"));
            Assert.False(doc.ContainsKey(0));
            Assert.Equal(5, copy.GetSyncObject("camp").GetInt("level"));
            Assert.Equal(9, copy.GetSyncObject(0).GetInt(1));
        }

        [Fact]
        public void EnemyDirectorRecordSurvivesTheJsonOfTheStoreAndTheOldBinaryFile()
        {
            var director = new SaveData_EnemyDirector
            {
                m_spawnState = EnemyDirectorSpawnStateID.InSpawnZone, m_onslaughtState = OnslaughtStateID.Wave,
                m_normalSpawnIntervalSeconds = 12.5f, m_onslaughtWave = 3, m_totalSpawned_Normal = 7,
                m_onslaughtTimeRange = new SaveData_RangeF { m_min = 30f, m_max = 60f },
                m_spawnTimer = new SaveData_Timer { m_timeLeft = 4.25f, m_originalTime = 10f },
                m_onslaughtTimer = new SaveData_Timer(), m_onslaughtRapidSpawnTimer = new SaveData_Timer(),
            };

            var fromJson = new SaveData_EnemyDirector(new SyncData_EnemyDirector());
            fromJson.Import(new GGSyncObject(director.Export().WriteToJson()));
            var stream = new System.IO.MemoryStream();
            var writer = new GGBinaryWriter(new System.IO.BinaryWriter(stream));
            director.Write(writer);
            writer.Save(true);
            var fromBinary = new SaveData_EnemyDirector(new GGBinaryReader(stream.ToArray()));

            foreach (SaveData_EnemyDirector loaded in new[] { fromJson, fromBinary })
            {
                Assert.Equal(EnemyDirectorSpawnStateID.InSpawnZone, loaded.m_spawnState);
                Assert.Equal(OnslaughtStateID.Wave, loaded.m_onslaughtState);
                Assert.Equal(12.5f, loaded.m_normalSpawnIntervalSeconds);
                Assert.Equal(3, loaded.m_onslaughtWave);
                Assert.Equal(7, loaded.m_totalSpawned_Normal);
                Assert.Equal(60f, loaded.m_onslaughtTimeRange.m_max);
                Assert.Equal(4.25f, loaded.m_spawnTimer.m_timeLeft);
            }
        }
    }
}
