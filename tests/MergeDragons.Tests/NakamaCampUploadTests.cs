using System;
using System.Collections.Generic;
using System.Diagnostics;
using BrataRen.Framework.Services;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Friends;
using Stubs.Servers;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// The camp and dragons uploaded to the Nakama cloud storage (GGNakamaCloudSave over GGNakamaCloudService), as
    /// GGSaveLoad.SaveCamp does once the remote setting upload_camp_to_nakama_enabled is on.
    public class NakamaCampUploadTests : IDisposable
    {
        readonly GGNakamaSessionApi session;
        readonly GGNakamaCloudService cloud;
        readonly IDisposable m_Swap;

        public NakamaCampUploadTests()
        {
            TestGame.ResetScene();
            TestGame.Boot();
            // A session of its own (not the booted game's, which may be signed in), pointed at the Nakama stand-in.
            session = new GGNakamaSessionApi(new GGNakamaSessionApi.ServerProfile { host = "game-server.example", port = 443, isSecure = true, serverKey = "x" });
            cloud = new GGNakamaCloudService(session);
            TestGame.DB.SetBool("upload_camp_to_nakama_enabled", true); // (TestGame.DB boots, which puts the booted services back)
            m_Swap = TestGame.Use(typeof(ICloudService), cloud);
            PlayerPrefs.DeleteKey("nakama_cloud_dirty");

            GGSyncManager.SetEnabled(true);
            GGSyncManager.CreateInstance(new GGSyncManagerSQLite(), new GameObject("sync host").AddComponent<S3Host>());
            GGSyncManager.Instance.ClearAllData();
        }

        public void Dispose()
        {
            GGSyncManager.Instance.ClearAllData();
            PlayerPrefs.DeleteKey("nakama_cloud_dirty");
            GGSyncManager.SetEnabled(false);
            TestGame.DB.Remove("upload_camp_to_nakama_enabled");
            m_Swap.Dispose();
            TestGame.ResetScene();
        }

        static bool Wait(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.Elapsed.TotalSeconds < 10) FrameDriver.Frame();
            return condition();
        }

        void PutFile(string fileId, string key, object value)
        {
            var file = new GGSyncObject();
            file.SetValue(key, value);
            GGSyncManager.Instance.ApplyActionToGameState(SyncType.Offline, new SyncAction_ReplaceFile(fileId, file));
        }

        [Fact]
        public void CampAndDragonsAreUploadedAndTheDirtyFlagCleared()
        {
            System.Threading.Tasks.Task<bool> signIn = session.Authenticate();
            Assert.True(Wait(() => signIn.IsCompleted) && session.isAuthenticated);
            PutFile("Level_Home", "camp", "tiles");
            PutFile("_ownedMonsters", "dragons", 3);

            GGNakamaCloudSave.UploadCampAndDragons();

            Assert.True(Wait(() => !GGNakamaCloudSave.IsDirty()));
            var download = cloud.Download("Level_Home", "_ownedMonsters");
            Assert.True(Wait(() => download.IsCompleted));
            string camp = GGSaveLoad.Decompress(Convert.FromBase64String(download.Result["Level_Home"]));
            Assert.Contains("tiles", camp);
            Assert.True(download.Result.ContainsKey("_ownedMonsters"));
        }

        [Fact]
        public void WithoutASignedInSessionTheCampStaysDirtyForTheNextSignIn()
        {
            PutFile("Level_Home", "camp", "tiles");
            PutFile("_ownedMonsters", "dragons", 3);

            GGNakamaCloudSave.UploadCampAndDragons();
            FrameDriver.Run(5);

            Assert.True(GGNakamaCloudSave.IsDirty());
        }
    }
}
