using System;
using System.IO;
using System.Reflection;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.MergeDragons;
using Stubs.Servers;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace MergeDragons.Tests
{
    /// <summary>The jobs of the boot object (Game) once the services run: remote application settings, contact
    /// support, the sync error screen and saving when the app is paused.</summary>
    public class GameSessionS2Tests
    {
        static readonly MethodInfo s_UpdateRemoteSettings = typeof(Game).GetMethod("updateRemoteApplicationSettings", BindingFlags.NonPublic | BindingFlags.Static);

        public GameSessionS2Tests()
        {
            TestGame.Boot();
        }

        [Fact]
        public void RemoteApplicationSettingsAreWrittenIntoTheDatabase()
        {
            GGServices.GetDB().SetInt("autoSaveInterval", 1);
            GGServices.GetDB().SetString("friends_invite_url", "old");

            s_UpdateRemoteSettings.Invoke(null, null);

            Assert.Equal(300, GGServices.GetDB().GetInt("autoSaveInterval", 0));
            Assert.Equal("http://game.example/invite", GGServices.GetDB().GetString("friends_invite_url", null));
            Assert.True(GGServices.GetDB().GetBool("use_eos_for_events", false));
            Assert.Equal("1.23.3", GGServices.GetDB().GetString("liveAppVersion", null));
        }

        [Fact]
        public void RemoteApplicationSettingsAreAskedAgainAfterAnError()
        {
            string empty = Path.Combine(Path.GetTempPath(), "t2_no_settings.json");
            File.WriteAllText(empty, "{}");
            GGServices.GetDB().SetInt("autoSaveInterval", 1);
            Environment.SetEnvironmentVariable("GAMESPARKS_SETTINGS_FILE", empty);
            try
            {
                s_UpdateRemoteSettings.Invoke(null, null);
                Assert.Equal(1, GGServices.GetDB().GetInt("autoSaveInterval", 0));
                Assert.True(Game.Instance.IsInvoking("CallUpdateRemoteApplicationSettings"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAMESPARKS_SETTINGS_FILE", null);
                File.Delete(empty);
            }

            FrameDriver.RunUntil(() => !Game.Instance.IsInvoking("CallUpdateRemoteApplicationSettings"), 300);
            Assert.Equal(300, GGServices.GetDB().GetInt("autoSaveInterval", 0));
        }

        [Fact]
        public void UnreadableRemoteValuesKeepTheLocalOnesAndAMissingCrmFlagTurnsServerAttributesOff()
        {
            string file = Path.Combine(Path.GetTempPath(), "t2_odd_settings.json");
            File.WriteAllText(file, "{\"mergedragonsa\": {\"CurrentVersion\": \"9.9.9\", \"DataMap\": {\"use_eos_for_events\": \"maybe\", \"autoSaveInterval\": \"soon\", \"hypePopupMaxShowCount\": \"7\"}}}");
            GGServices.GetDB().SetBool("use_eos_for_events", true);
            GGServices.GetDB().SetInt("autoSaveInterval", 300);
            MDConsts.crmUseServerAttributes = true;
            Environment.SetEnvironmentVariable("GAMESPARKS_SETTINGS_FILE", file);
            try
            {
                s_UpdateRemoteSettings.Invoke(null, null);

                Assert.True(GGServices.GetDB().GetBool("use_eos_for_events", false));
                Assert.Equal(300, GGServices.GetDB().GetInt("autoSaveInterval", 0));
                Assert.Equal(7, GGServices.GetDB().GetInt("hypePopupMaxShowCount", 0));
                Assert.Equal("9.9.9", GGServices.GetDB().GetString("liveAppVersion", null));
                Assert.False(MDConsts.crmUseServerAttributes);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAMESPARKS_SETTINGS_FILE", null);
                File.Delete(file);
                s_UpdateRemoteSettings.Invoke(null, null);
            }
        }

        [Fact]
        public void ContactUsOpensTheHelpshiftFaqsWithContactUsEnabled()
        {
            int before = Helpshift.HelpshiftSdk.getInstance().ShownFAQs.Count;

            Game.Instance.Event_ContactUsTapped();

            Assert.Equal(before + 1, Helpshift.HelpshiftSdk.getInstance().ShownFAQs.Count);
            Assert.Equal("always", Helpshift.HelpshiftSdk.getInstance().ShownFAQs[before]["enableContactUs"]);
        }

        [Fact]
        public void PausingWhileLoadingSavesNothingButSchedulesNotificationsWhichResumingClears()
        {
            SceneID scene = Game.Instance.m_currentScene;
            Game.Instance.SetScene(SceneID.GAME_LOADER);
            Game.Instance.Notifications.isLocalNotificationsOn = true;
            GGSyncManager.Instance.ApplyActionToGameState(new GGSyncAction(SyncType.Asynchronous, new SyncAction_ReplaceFile(GGSaveLoad.PLAYER, new GGSyncObject())));
            try
            {
                FrameDriver.Pause(true);

                Assert.Contains(Area730.Notifications.AndroidNotifications.Scheduled, n => n.Id == 1001);
                Assert.True(GGSyncManager.Instance.GetGameState(GGSaveLoad.PLAYER).IsEmpty());

                FrameDriver.Pause(false);
                Assert.Empty(Area730.Notifications.AndroidNotifications.Scheduled);
            }
            finally
            {
                Game.Instance.SetScene(scene);
                Game.Instance.Notifications.isLocalNotificationsOn = false;
            }
        }

        [Fact]
        public void SyncErrorStopsTheGameAndLoadsTheErrorScene()
        {
            GameStateID state = Game.GameState;
            SceneID scene = Game.Instance.m_currentScene;
            try
            {
                GGSyncManager.Instance.OnSyncErrorEvent("DB_FAIL", "test");

                Assert.False(Game.Instance.enabled);
                Assert.Equal(GameStateID.Error, Game.GameState);
                Assert.Equal("Scene__Error", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            }
            finally
            {
                Game.Instance.enabled = true;
                Game.GameState = state;
                Game.Instance.SetScene(scene);
            }
        }
    }

    internal static class ServicesS2
    {
        /// <summary>Runs frames until the condition holds, for at most the given real seconds (answers from the
        /// servers' stand-ins arrive over real HTTP, between frames).</summary>
        public static bool RunFramesUntil(Func<bool> condition, double seconds = 10)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            FrameDriver.RunUntil(() => condition() || clock.Elapsed.TotalSeconds > seconds, int.MaxValue);
            return condition();
        }
    }
}
