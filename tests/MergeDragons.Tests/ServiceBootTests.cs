using System;
using System.Diagnostics;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Advertising;
using BrataRen.MergeDragons;
using Stubs.Servers;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>Boots the game's services once per test run, as Game.Awake does, against the servers' stand-ins.</summary>
    internal static class ServiceBoot
    {
        static bool s_Callback;

        public static bool CallbackRan { get { return s_Callback; } }

        /// <summary>PlayerPrefs "child_mode_on" as the Nakama sign-in of this boot left it (-1: not answered).</summary>
        public static int ChildModeAfterSignIn { get; private set; } = -1;

        public static void EnsureBooted()
        {
            if (!GGServices.isReady)
            {
                if (!GGApp.IsInitialized)
                {
                    StandInServers.StartAll();
                    PlayerPrefs.DeleteKey("child_mode_on");
                    GGServices.Init(() => s_Callback = true);
                    RunUntil(() => GGServices.isReady && PlayerPrefs.HasKey("child_mode_on"));
                    ChildModeAfterSignIn = PlayerPrefs.GetInt("child_mode_on", -1);
                }
                RunUntil(() => GGServices.isReady);
            }
        }

        /// <summary>Runs frames until the condition holds, for at most 20 s of wall time (the stand-in servers
        /// answer over real sockets).</summary>
        public static bool RunUntil(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 20000) FrameDriver.Frame();
            return condition();
        }
    }

    public class ServiceBootTests
    {
        [Fact]
        public void InitRegistersTheGamesServicesAndCallsBackWhenReady()
        {
            ServiceBoot.EnsureBooted();

            Assert.True(GGServices.isReady);
            Assert.True(ServiceBoot.CallbackRan || GGApp.IsInitCompleted);
            Assert.IsType<MoPubAdapter>(GGServices.GetAds());
            Assert.NotNull(GGServices.GetDB());
            Assert.NotNull(GGServices.GetCRMService());
            Assert.NotNull(GGServices.GetFriendService());
            Assert.NotNull(GGServices.GetOFACService());
            Assert.NotNull(GGServices.GetInstogramService());
            Assert.NotNull(GGServices.GetCRMOfferService());
        }

        [Fact]
        public void NakamaSignInAsksIsChildAndStoresTheAnswer()
        {
            ServiceBoot.EnsureBooted();

            // The stand-in's child list does not hold this player's servogram id: status -3, child mode off.
            int answer = ServiceBoot.ChildModeAfterSignIn >= 0 ? ServiceBoot.ChildModeAfterSignIn : PlayerPrefs.GetInt("child_mode_on", -1);
            Assert.Equal(0, answer);
        }

        [Fact]
        public void DeleteDataFromDeviceRemovesSavesPreferencesAndStoredValues()
        {
            ServiceBoot.EnsureBooted();
            using (new TempLocalSaves())
            {
                if (BrataRen.MergeDragons.GGSyncManager.Instance == null)
                    BrataRen.MergeDragons.GGSyncManager.CreateInstance(new BrataRen.MergeDragons.GGSyncManagerSQLite(), new GameObject("SyncHost").AddComponent<FPSCounterMB>());
                GGSaveLoad.SaveSettings(new SaveData_Settings { m_playerName = "Ember" });
                PlayerPrefs.SetInt("t4_marker", 1);
                GGServices.GetDB().SetString("t4_db_marker", "x", true);
                Assert.NotNull(GGSaveLoad.LoadSettings());

                // The GDPR service calls the callback that GGServices.Init gave GGApp once the server deleted the data.
                GGServices.OnDeleteDataFromDeviceCallback();

                Assert.Null(GGSaveLoad.LoadSettings());
                Assert.False(PlayerPrefs.HasKey("t4_marker"));
                Assert.False(GGServices.GetDB().HasKey("t4_db_marker"));
            }
        }
    }
}
