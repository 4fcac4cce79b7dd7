using System;
using System.Collections.Generic;
using BrataRen.Framework.Context;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.GameBackend.Authentication;
using BrataRen.Framework.Services.GameBackend.Common;
using BrataRen.Framework.Services.GameBackend.Persistency;
using BrataRen.Framework.Services.GameBackend.PushNotification;
using BrataRen.Framework.Services.User;
using BrataRen.MergeDragons;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>The game backend core (GameBackendService and its modules, as GGServices registers it) and the push
    /// registration module, answered by the GameSparks stand-in; the in-memory game stats service.</summary>
    public class GameBackendCoreTests
    {
        static IGameBackendService BootBackend()
        {
            TestGame.Boot();
            return GGServices.GetGameBackendService();
        }

        [Fact]
        public void BackendStartsItsCoreModulesAndAuthenticates()
        {
            IGameBackendService backend = BootBackend();
            UnityEngine.FrameDriver.RunUntil(() => backend.IsAuthenticated, 60);

            Assert.True(backend.IsAvailable);
            Assert.True(backend.IsAuthenticated);
            Assert.Equal(EnumModuleStatus.STARTED, backend.GetModule<AuthenticationGBSModule>().Status);
            Assert.NotNull(backend.GetModule<CommonGBSModule>());
        }

        [Fact]
        public void PushModuleRegistersTheClientOnceAuthenticatedAndRemovesCleanly()
        {
            IGameBackendService backend = BootBackend();
            // A module of its own in place of the booted one, which the tests that follow keep using.
            backend.RemoveModule<PushNotificationGBSModule>();
            backend.AddModule<PushNotificationGBSModule>();
            PushNotificationGBSModule push = backend.GetModule<PushNotificationGBSModule>();
            Assert.Equal(EnumModuleStatus.STARTED, push.Status);
            Assert.True(UnityEngine.FrameDriver.RunUntil(() => GameBackend.AuthenticationModule.IsAuthenticated, 60));

            string registration = null;
            GameBackendServiceException error = null;
            push.RegisterClient("token-1", id => registration = id, e => error = e);
            UnityEngine.FrameDriver.RunUntil(() => registration != null || error != null, 60);
            Assert.Null(error);
            Assert.Equal("standin-android-token-1", registration);

            push.Destroy();
            push.RegisterClient("token-2", id => registration = id, e => error = e);
            Assert.Contains("adapter is not set", error.Message);
            backend.RemoveModule<PushNotificationGBSModule>();
            Assert.Null(backend.GetModule<PushNotificationGBSModule>());
            backend.AddModule<PushNotificationGBSModule>();
        }

        [Fact]
        public void FacebookSyncAnswersEveryValueSavedForThePlayer()
        {
            IGameBackendService backend = BootBackend();
            Assert.True(UnityEngine.FrameDriver.RunUntil(() => backend.IsAuthenticated, 60));
            // The adapter that the Persistency module gets for the GameSparks backend.
            IPersistencyRemoteAdapter remote = PersistencyRemoteAdapterFactory.GetPersistencyAdapter("Gamesparks");
            Action<GameBackendServiceException> fail = e => throw e;
            remote.SetData("t1_camp", "{\"stars\":12}", "md", () => { }, fail);

            Dictionary<string, string> all = null;
            remote.SyncDataWithFacebookAuth("fb-token", d => all = d, fail);
            UnityEngine.FrameDriver.RunUntil(() => all != null, 60);
            Assert.Equal("{\"stars\":12}", all["md_t1_camp"]);
        }

        [Fact]
        public void GameStatsCallTheirListenersWithTheNewValue()
        {
            var stats = new GameStatsService();
            var heard = new List<object>();
            stats.TrackStat("hometotalstar", (key, value) => heard.Add(value));
            stats.TrackStat("hometotalstar", null);
            stats.TrackStat("", (key, value) => heard.Add("wrong"));

            stats.Update("hometotalstar", 5);
            stats.Increment("hometotalstar", 2);
            stats.Increment("other", 1);
            stats.Update(null, 1);

            Assert.Equal(new List<object> { 5, 7 }, heard);
        }
    }
}
