using System;
using System.Collections.Generic;
using System.Reflection;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.User;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// Cloud save: GGCloudSaveManager (made and initialised as Game.postGGServicesInitAwake does, after the contexts of
    /// GGServices.Init) over GGCloudHandler and the game backend's persistency module.
    public class CloudSaveTests : IDisposable
    {
        readonly GGCloudSaveManager manager = new GGCloudSaveManager();

        public CloudSaveTests()
        {
            TestGame.ResetScene();
            TestGame.Boot();
            ClearRemote();
            bool initialised = false;
            manager.Initialize(() => initialised = true);
            Assert.True(FrameDriver.RunUntil(() => initialised, 600));
        }

        public void Dispose()
        {
            ClearRemote();
            TestGame.ResetScene();
        }

        /// The player's saved data on the backend's stand-in and the cloud save switch: none and off before each test.
        static void ClearRemote()
        {
            GameSparks.Core.GSInProcessBackend.GameDataOf(GGServices.GetUserService().GetUserID()).Clear();
            GGServices.GetDB().Remove("is_cloud_sync_enabled");
        }

        static string Remote(string key)
        {
            string value = null;
            GameBackend.PersistencyModule.GetData(key, (k, v) => value = v, ex => { });
            return value;
        }

        GGCloudSaveManager.Result Activate()
        {
            GGCloudSaveManager.Result? activated = null;
            manager.Activate("fb-token", (result, mismatch) => activated = result);
            Assert.True(FrameDriver.RunUntil(() => activated.HasValue, 600));
            return activated.Value;
        }

        [Fact]
        public void ActivatedCloudSaveUploadsTheFilesAndTheirMetadata()
        {
            Assert.Equal(GGCloudSaveManager.Result.Success, Activate());

            manager.SetPending(new[] { "_playerData" });
            bool? saved = null;
            manager.Save(new Dictionary<string, string> { { "_playerData", "H4sI" } }, false, ok => saved = ok);
            Assert.True(FrameDriver.RunUntil(() => saved.HasValue, 600));

            Assert.True(saved);
            Assert.False(manager.HasPending());
            Assert.Contains("_playerData", Remote("save_data"));
            Assert.Contains("appVersion", Remote("save_metadata"));
        }

        [Fact]
        public void SavingWhileNotActivatedDoesNothing()
        {
            bool? saved = null;
            manager.Save(new Dictionary<string, string> { { "_playerData", "H4sI" } }, false, ok => saved = ok);
            Assert.False(saved);
            Assert.Null(Remote("save_data"));
        }

        [Fact]
        public void DeactivatingErrorsAreTheOnesThatMeanThePlayerIsGone()
        {
            Assert.True(GGCloudHandler.ShouldDeactivatePlayer(new GameBackendServiceException("x", "{\"result\":{\"status\":\"error\",\"type\":\"ERROR_PLAYER_NOT_FOUND\"}}")));
            Assert.False(GGCloudHandler.ShouldDeactivatePlayer(new GameBackendServiceException("x", "{\"result\":{\"status\":\"error\",\"type\":\"ERROR_TIMEOUT\"}}")));
            Assert.False(GGCloudHandler.ShouldDeactivatePlayer(new GameBackendServiceException("x")));
            Assert.True(GGCloudHandler.HasRemoteSaveData(new Dictionary<string, string> { { "save_data", "" }, { "save_metadata", "" } }));
            Assert.False(GGCloudHandler.HasRemoteSaveData(new Dictionary<string, string> { { "save_data", "" } }));
        }

        [Fact]
        public void ASavedFileGoesToTheCloudWhenCloudSaveIsOn()
        {
            Assert.Equal(GGCloudSaveManager.Result.Success, Activate());
            GGSyncManager.SetEnabled(true);
            GGSyncManager.CreateInstance(new GGSyncManagerSQLite(), new GameObject("sync host").AddComponent<S3Host>());
            GGSyncManager.Instance.ClearAllData();
            GGSaveLoad.cloudManager = manager;
            try
            {
                GGSaveLoad.SavePlayerData(new SaveData_PlayerData { m_premium = 321 });
                Assert.True(FrameDriver.RunUntil(() => Remote("save_data") != null, 600));

                var files = GGJson.Deserialize<Dictionary<string, string>>(Remote("save_data"));
                string player = GGSaveLoad.Decompress(Convert.FromBase64String(files["_playerData"]));
                var restored = new SaveData_PlayerData();
                restored.Import(new GGSyncObject(player));
                Assert.Equal(321, restored.m_premium);
                Assert.False(manager.HasPending());
            }
            finally
            {
                GGSyncManager.Instance.ClearAllData();
                GGSaveLoad.cloudManager = null;
                GGSyncManager.SetEnabled(false);
            }
        }
    }
}
