using System;
using BrataRen.Framework.PushNotification;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Tools;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;
using Script = I2.Loc.ScriptLocalization.Script;
using Object = UnityEngine.Object;

namespace MergeDragons.Tests
{
    // The settings screen, opened by the HUD's settings button on the world map and in the camp: its switches, its
    // buttons, the child mode code entry, and the world map's cloud save button.
    public class SettingsScreenTests
    {
        internal static void Click(GameObject go) { UICamera.Notify(go, "OnClick", null); }

        internal static T Shown<T>() where T : Component
        {
            T found = null;
            Assert.True(TestGame.Until(() => (found = Object.FindObjectOfType<T>()) != null && found.gameObject.activeInHierarchy), typeof(T).Name + " not shown");
            return found;
        }

        static void Closed(Component screen)
        {
            Assert.True(TestGame.Until(() => !screen || !screen.gameObject.activeInHierarchy), screen.name + " still open");
        }

        internal static Modal_Settings OpenFromWorldMap()
        {
            TestGame.Boot();
            Click(WorldMap_UIEventHandler.Instance.transform.Find("SettingsButton").gameObject);
            return Shown<Modal_Settings>();
        }

        static bool[] Switches()
        {
            return new[] { AudioManager.Instance.IsSoundOn, MusicManager.Instance.IsMusicOn, Game.TutorialOn, Game.TapConfirmSettingOn, Game.CampAutonomyOn,
                Game.CampMergeRequiresOverlapToInitiate, Game.CampAllowChainReactions, Game.PreferDragonMerge5 };
        }

        static void Put(bool[] s)
        {
            AudioManager.Instance.IsSoundOn = s[0]; MusicManager.Instance.IsMusicOn = s[1]; Game.TutorialOn = s[2]; Game.TapConfirmSettingOn = s[3];
            Game.CampAutonomyOn = s[4]; Game.CampMergeRequiresOverlapToInitiate = s[5]; Game.CampAllowChainReactions = s[6]; Game.PreferDragonMerge5 = s[7];
        }

        [Fact]
        public void EachSwitchChangesItsSettingWhichIsKeptAfterARestart()
        {
            bool[] before = Switches();
            bool notifications = Game.Instance.Notifications.isLocalNotificationsOn;
            try
            {
                Modal_Settings settings = OpenFromWorldMap();
                Assert.StartsWith("v", settings.m_versionLabel.text);
                Assert.Equal(GGServices.GetUserService().GetUserID(), settings.m_userID.text);
                Assert.True(TestGame.Until(() => settings.m_Zid.text.Length > 0)); // the ZID service's answer
                foreach (ToggleButton toggle in new[] { settings.m_soundToggle, settings.m_musicToggle, settings.m_tutorialToggle, settings.m_tapConfirmToggle,
                    settings.m_campAutonomyToggle, settings.m_preferMerge5 })
                    Click(toggle.gameObject);
                bool[] flipped = Array.ConvertAll(before, b => !b);
                flipped[5] = before[5]; flipped[6] = before[6]; // the camp's own switches: see the camp test
                Assert.Equal(flipped, Switches());
                Click(settings.m_notificationsToggle.gameObject);
                Assert.NotEqual(notifications, Game.Instance.Notifications.isLocalNotificationsOn);

                Click(settings.transform.Find("DoneButton").gameObject);
                Closed(settings);

                // A restart: the load steps read the settings from the saves.
                Put(before);
                GGSaveLoad.LoadSettings().InitSettingsFromSaveData();
                SaveData_Settings saved = GGSaveLoad.LoadSettings();
                AudioManager.Instance.IsSoundOn = saved.m_soundOn;
                MusicManager.Instance.IsMusicOn = saved.m_musicOn;
                Assert.Equal(flipped, Switches());
            }
            finally
            {
                Put(before);
                Game.Instance.Notifications.isLocalNotificationsOn = notifications;
                GGSaveLoad.SaveSettings(SaveData_Settings.GetSaveDataObject());
                PopupManager.SceneExitCleanup();
                TestGame.ResetScene();
            }
        }

        [Fact]
        public void TheCampsSettingsButtonOpensTheScreenWhoseCampSwitchesAreKeptWithTheCamp()
        {
            bool[] before = Switches();
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                Click(InLevel_UIEventHandler.Instance.transform.Find("SettingsButton").gameObject);
                Modal_Settings settings = Shown<Modal_Settings>();
                Click(settings.m_campMergeRequiresOverlapToggle.gameObject);
                Click(settings.m_campAllowChainReactionsToggle.gameObject);
                Assert.NotEqual(before[5], Game.CampMergeRequiresOverlapToInitiate);
                Assert.NotEqual(before[6], Game.CampAllowChainReactions);
                Click(settings.transform.Find("DoneButton").gameObject);
                Closed(settings);
                FrameDriver.Pause(true); // the player leaves the game: the camp saves
                FrameDriver.Pause(false);

                SaveData_PlayerData player = GGSaveLoad.LoadPlayerData();
                Assert.NotEqual(before[5], player.m_campMergeRequiresOverlap);
                Assert.NotEqual(before[6], player.m_campAllowChainReactions);
            }
            finally
            {
                Put(before);
                PopupManager.SceneExitCleanup();
                LevelPlayTests.Leave();
            }
        }

        static void Opens(string button, Func<bool> shown)
        {
            Modal_Settings settings = OpenFromWorldMap();
            try
            {
                Click(settings.transform.Find(button).gameObject);
                Assert.True(TestGame.Until(shown), button + " opened nothing");
            }
            finally
            {
                PopupManager.SceneExitCleanup();
                TestGame.ResetScene();
            }
        }

        static Func<bool> Dialog(string header)
        {
            return () => Object.FindObjectOfType<Component_NGUI_ModalDialog1ButtonPlain>() is Component_NGUI_ModalDialog1ButtonPlain d && d.gameObject.activeInHierarchy && d.Header.text == header;
        }

        static Func<bool> Open<T>() where T : Component
        {
            return () => Object.FindObjectOfType<T>() is T t && t.gameObject.activeInHierarchy;
        }

        [Fact]
        public void TurningNotificationsOnRegistersThisDevicesPushIdWithTheBackend()
        {
            bool notifications = Game.Instance.Notifications.isLocalNotificationsOn;
            Modal_Settings settings = OpenFromWorldMap();
            TestGame.DB.Remove("sttg/pushnotification/permission");
            // A player not asked yet, as GGServices registers the service; the backend holds an older push id.
            IDisposable push = TestGame.Use(typeof(IPushNotification), PushNotificationService.GetPlatformService());
            try
            {
                Game.Instance.Notifications.isLocalNotificationsOn = false;
                GameBackend.PushNotificationModule.RegisterClient("old", id => { }, e => throw e);
                Click(settings.m_notificationsToggle.gameObject);
                Assert.StartsWith("gcm-", GameSparks.Core.GSInProcessBackend.PushIdOf(GGServices.GetUserService().GetUserID()));
            }
            finally
            {
                push.Dispose();
                Game.Instance.Notifications.isLocalNotificationsOn = notifications;
                PopupManager.SceneExitCleanup();
                TestGame.ResetScene();
            }
        }

        [Fact]
        public void EachButtonOpensItsScreen()
        {
            int helpshift = Helpshift.HelpshiftSdk.getInstance().ShownFAQs.Count;
            Opens("LanguageButton", Open<Modal_LanguageSelector>());
            Opens("RedeemCodeButton", Open<Modal_CRMCodeRedeemPopup>());
            Opens("PrivacyButton", Open<PrivacySettingsDialog>());
            Opens("ContactUsButton", () => Helpshift.HelpshiftSdk.getInstance().ShownFAQs.Count == helpshift + 1);
            Opens("EditProfileContainer/EditProfileButton", Open<Component_NGUI_EditCampProfile>());
            Opens("m_RestorePurchaseContainer/RestorePurchasesButton", Dialog(Script.Dialog_RestorePurchases_Header));
            Opens("BatteryButton", Open<Modal_Battery>());
            Opens("ResetTutorialButton", Dialog(Script.Button_ResetTutorialQuestion));
            Opens("EmailDeveloperButton", Dialog(Script.Dialog_EmailTheDev_Title));
            Opens("m_dataToggle", Dialog(Script.Label_Metrics));
        }

        [Fact]
        public void TheBatterySliderSetsTheFrameRateAndDoneSavesIt()
        {
            float before = Modal_Battery.GetPerformanceAsFloat();
            try
            {
                Modal_Settings settings = OpenFromWorldMap();
                Click(settings.transform.Find("BatteryButton").gameObject);
                Modal_Battery battery = Shown<Modal_Battery>();
                battery.Slider.value = 0f; // dragged to battery saving
                Assert.Equal(BatterySliderNotch.GetNotchForSliderValue(0f).FPS_Target, Application.targetFrameRate);

                Click(battery.transform.Find("DoneButton").gameObject);
                Closed(battery);
                Assert.Equal(0f, GGSaveLoad.LoadSettings().m_performanceVsBatteryRatio);
            }
            finally
            {
                Modal_Battery.InitPerformanceWithFloat(before);
                Modal_Battery.SetApplicationFrameRate();
                GGSaveLoad.SaveSettings(SaveData_Settings.GetSaveDataObject());
                PopupManager.SceneExitCleanup();
                TestGame.ResetScene();
            }
        }

        [Fact]
        public void ChildModeWithTheRightCodeTurnsOnAndShowsItsConfirmation()
        {
            try
            {
                Game.NoPurchaseModeOn = false;
                Modal_Settings settings = OpenFromWorldMap();
                Click(settings.m_noPurchaseModeToggle.gameObject);
                Modal_NoPurchaseModeEntry entry = Shown<Modal_NoPurchaseModeEntry>();
                Click(entry.transform.Find("ToggleButton").gameObject);
                Modal_NoPurchaseModeToggle toggle = Shown<Modal_NoPurchaseModeToggle>();

                string[] words = { Script.Number_0, Script.Number_1, Script.Number_2, Script.Number_3, Script.Number_4, Script.Number_5, Script.Number_6, Script.Number_7, Script.Number_8, Script.Number_9 };
                toggle.m_input.value = string.Concat(Array.ConvertAll(toggle.m_codeLabel.text.Split(' '), w => Array.IndexOf(words, w).ToString()));
                Click(toggle.transform.Find("EnterButton").gameObject);

                Assert.True(Game.NoPurchaseModeOn);
                Assert.True(TestGame.Until(Dialog(Script.Dialog_EnableNoPurchaseMode_Title)));
                Assert.True(Component_NGUI_PremiumPurchaseButton.Instance.m_purchaseLockIcon.activeSelf);
            }
            finally
            {
                Game.NoPurchaseModeOn = false;
                GGSaveLoad.SaveEssentials();
                PopupManager.SceneExitCleanup();
                TestGame.ResetScene();
            }
        }

        [Fact]
        public void TheWorldMapsCloudButtonOpensTheCloudSaveSettings()
        {
            try
            {
                TestGame.Boot();
                Click(HUD_Button_CloudSettings.Instance.gameObject);
                Modal_CloudSaveSettings cloud = Shown<Modal_CloudSaveSettings>();
                Assert.Equal(!Game.Instance.CloudSaveManager.isActive, cloud.Container_NotConnected.activeSelf);
                Click(cloud.transform.Find("CloseButton").gameObject);
                Closed(cloud);
            }
            finally
            {
                PopupManager.SceneExitCleanup();
                TestGame.ResetScene();
            }
        }
    }
}
