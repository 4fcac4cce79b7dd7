using System;
using System.Diagnostics;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Advertising;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    internal static class ServiceBoot
    {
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
            TestGame.Boot();

            Assert.True(GGServices.isReady);
            Assert.True(GGApp.IsInitCompleted);
            Assert.NotNull(GGSyncManager.Instance); // the boot's callback (Game.postGGServicesInitAwake) made the save store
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
            TestGame.Boot();
            PlayerPrefs.DeleteKey("child_mode_on");

            // A sign-in of the game's Nakama session (as the friends screens start one) asks the server again.
            bool? signedIn = null;
            GGServices.GetFriendService().Authenticate(ok => signedIn = ok);
            Assert.True(ServiceBoot.RunUntil(() => signedIn.HasValue && PlayerPrefs.HasKey("child_mode_on")));

            // The stand-in's child list does not hold this player's servogram id: status -3, child mode off.
            Assert.Equal(0, PlayerPrefs.GetInt("child_mode_on", -1));
        }

        [Fact]
        public void DeleteDataFromDeviceRemovesSavesPreferencesAndStoredValues()
        {
            TestGame.Boot();
            using (TestGame.KeepDeviceData()) // the booted game's, for the tests that follow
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
