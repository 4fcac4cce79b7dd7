using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using Facebook.Unity;
using UnityEngine;
using Xunit;
using Script = I2.Loc.ScriptLocalization.Script;
using Object = UnityEngine.Object;
using static MergeDragons.Tests.SettingsScreenTests;

namespace MergeDragons.Tests
{
    /// Cloud save turned on from the world map's cloud button: connect (a Facebook login) uploads this game; on a second
    /// device (a program of its own, or here: the same server, the local save replaced and cloud save off) connect finds
    /// the cloud save, which the player retrieves or replaces with the local save; disconnect turns cloud save off.
    public class CloudSaveConnectTests : IDisposable
    {
        readonly int m_Gems;
        readonly IDisposable m_Files;

        public CloudSaveConnectTests()
        {
            TestGame.Boot();
            m_Gems = Currencies.GetCurrencyAmount(CurrencyID.Premium);
            m_Files = TestGame.KeepSaveFiles();
            FBStandIn.Reset();
            ClearCloud();
            FBStandIn.SetUser("2020", "Cloud Player");
        }

        public void Dispose()
        {
            Disconnect();
            ClearCloud();
            Currencies.CurrencyAmounts[CurrencyID.Premium] = m_Gems;
            // the save as it was (a retrieve writes every file anew from the cloud's copy)
            m_Files.Dispose();
            FBStandIn.Reset();
            TestGame.Until(() => Game.GameState == GameStateID.WorldMap);
            PopupManager.SceneExitCleanup();
            TestGame.ResetScene();
        }

        /// No cloud save on the server and none pending; cloud save off.
        static void ClearCloud()
        {
            GameSparks.Core.GSInProcessBackend.GameDataOf(GGServices.GetUserService().GetUserID()).Clear();
            Game.Instance.CloudSaveManager.ClearPendingAll();
            GGServices.GetDB().Remove("is_cloud_sync_enabled");
        }

        /// The world map's cloud button (the cloud save settings), connect: the Facebook login turns cloud save on.
        static void Connect()
        {
            Click(HUD_Button_CloudSettings.Instance.gameObject);
            Click(Shown<Modal_CloudSaveSettings>().transform.Find("Container_NotConnected/ConnectButton").gameObject);
        }

        /// The other device: signed out of Facebook, cloud save off.
        static void Disconnect()
        {
            GGServices.GetFacebookAdapter().Logout();
            GGServices.GetDB().Remove("is_cloud_sync_enabled");
        }

        static void SaveGems(int gems)
        {
            Currencies.CurrencyAmounts[CurrencyID.Premium] = gems;
            GGSaveLoad.SaveEssentials();
        }

        /// The camp's save file (null while the player has no camp).
        static string Camp()
        {
            return Array.IndexOf(GGSyncManager.Instance.GetFilenames(), "Level_Home") < 0 ? null : GGSyncManager.Instance.GetGameState("Level_Home").WriteToJson();
        }

        static string CloudFile(string fileId)
        {
            string files = null;
            GameBackend.PersistencyModule.GetData("save_data", (k, v) => files = v, ex => { });
            return GGSaveLoad.Decompress(Convert.FromBase64String(GGJson.Deserialize<Dictionary<string, string>>(files)[fileId]));
        }

        static int CloudGems()
        {
            var restored = new SaveData_PlayerData();
            restored.Import(new GGSyncObject(CloudFile("_playerData")));
            return restored.m_premium;
        }

        static bool Uploaded()
        {
            GGCloudSaveManager cloud = Game.Instance.CloudSaveManager;
            return cloud.isActive && !cloud.isSyncing && !cloud.HasPending() && cloud.lastSuccessfullSync.HasValue;
        }

        static void ConfirmDialog(string header)
        {
            Component_NGUI_ModalDialog2ButtonPlain dialog = null;
            Assert.True(TestGame.Until(() => (dialog = Object.FindObjectOfType<Component_NGUI_ModalDialog2ButtonPlain>()) != null
                && dialog.gameObject.activeInHierarchy && dialog.Header.text == header), header + " not asked");
            Click(dialog.transform.Find("ActionButton").gameObject);
        }

        /// The first device connects (its game goes up), the second, with other gems and a camp of its own, connects and
        /// finds it.
        Modal_CloudSaveFound FoundOnSecondDevice(int secondDeviceGems)
        {
            SaveGems(m_Gems + 100);
            Connect();
            Assert.True(TestGame.Until(Uploaded), "the game was not uploaded");
            Assert.Equal(m_Gems + 100, CloudGems());

            Disconnect();
            SaveGems(secondDeviceGems);
            var camp = new GGSyncObject();
            camp.SetValue("seenOn", "second device");
            GGSyncManager.Instance.ApplyActionToGameState(SyncType.Offline, new SyncAction_PatchFile("Level_Home", camp));
            Connect();
            return Shown<Modal_CloudSaveFound>();
        }

        /// Inside a fresh context, the game started again on its save folder (to its camp or the world map): whether cloud save is on.
        static string[] Restarts(string persistentDataPath, int unused)
        {
            Application.SetPersistentDataPath(persistentDataPath);
            Object.Instantiate(Resources.Load<GameObject>("Game")).name = "Game";
            FrameDriver.RunUntil(() => Game.GameState == GameStateID.WorldMap || Game.GameState == GameStateID.InLevel, 200000, 0.25f);
            string[] result = { Game.Instance.CloudSaveManager.isActive.ToString() };
            return BootTests.Quit(result);
        }

        /// Inside a fresh context (BootTests.StartProgram), as a second device runs: a save folder of its own, the test
        /// process's servers and their kept state; boots, connects the same Facebook user and retrieves the cloud save found,
        /// reloaded once it holds the given gems; answers the camp, whether cloud save is on and the gems saved.
        static string[] SecondDeviceRetrieves(string persistentDataPath, int gems)
        {
            Application.SetPersistentDataPath(persistentDataPath);
            FBStandIn.SetUser("2020", "Cloud Player");
            Object.Instantiate(Resources.Load<GameObject>("Game")).name = "Game";
            FrameDriver.RunUntil(() => Game.GameState == GameStateID.WorldMap, 200000, 0.25f);
            Connect();
            Click(Shown<Modal_CloudSaveFound>().transform.Find("RetrieveButton").gameObject);
            ConfirmDialog(Script.RetrieveCloudSave_Header);
            ConfirmDialog(Script.RetrieveCloudSave_Confirmed_Header);
            Assert.True(TestGame.Until(() => Game.GameState == GameStateID.WorldMap && Currencies.GetCurrencyAmount(CurrencyID.Premium) == gems), "not reloaded on the cloud save");
            string[] result = { Camp(), Game.Instance.CloudSaveManager.isActive.ToString(), GGSaveLoad.LoadPlayerData().m_premium.ToString() };
            return BootTests.Quit(result);
        }

        [Fact]
        public void ASecondDeviceFindsTheCloudSaveAndRetrievesIt()
        {
            SaveGems(m_Gems + 100);
            var camp = new GGSyncObject();
            camp.SetValue("seenOn", "first device");
            GGSyncManager.Instance.ApplyActionToGameState(SyncType.Offline, new SyncAction_PatchFile("Level_Home", camp));
            Connect();
            Assert.True(TestGame.Until(Uploaded), "the game was not uploaded");

            string secondFolder = BootTests.FreshFolder();
            string[] second = BootTests.StartProgram(nameof(SecondDeviceRetrieves), secondFolder, m_Gems + 100, typeof(CloudSaveConnectTests));

            Assert.Equal(Camp(), second[0]);
            Assert.Contains("first device", second[0]);
            Assert.Equal("True", second[1]);
            Assert.Equal((m_Gems + 100).ToString(), second[2]);
            // started again, the second device keeps cloud save on
            Assert.Equal("True", BootTests.StartProgram(nameof(Restarts), secondFolder, 0, typeof(CloudSaveConnectTests))[0]);
        }

        [Fact]
        public void KeepLocalKeepsThisGameAndUploadsIt()
        {
            Modal_CloudSaveFound found = FoundOnSecondDevice(m_Gems + 7);
            Click(found.transform.Find("KeepLocalButton").gameObject);
            Click(Shown<Modal_CloudSaveUploadChoice>().transform.Find("UploadButton").gameObject);
            ConfirmDialog("Upload");

            Assert.True(TestGame.Until(() => Object.FindObjectOfType<Component_NGUI_ModalDialog1ButtonPlain>() is Component_NGUI_ModalDialog1ButtonPlain d
                && !(d is Component_NGUI_ModalDialog2ButtonPlain) && d.gameObject.activeInHierarchy && d.Header.text == "Success!"), "no upload success");
            Assert.Equal(m_Gems + 7, Currencies.GetCurrencyAmount(CurrencyID.Premium));
            Assert.Equal(m_Gems + 7, CloudGems());
            Assert.Contains("second device", Camp());
            Assert.Contains("second device", CloudFile("Level_Home"));
            Assert.True(Game.Instance.CloudSaveManager.isActive);
        }

        [Fact]
        public void DisconnectInTheCampTurnsCloudSaveOff()
        {
            LevelPlayTests.Enter(HomeCampTests.k_Camp);
            try
            {
                HUD_Button_CloudSettings button = HUD_Button_CloudSettings.Instance;
                Assert.True(button.Icon_NotConnected.activeSelf && !button.Icon_Connected.activeSelf);
                Connect();
                Assert.True(TestGame.Until(Uploaded), "the game was not uploaded");
                Assert.True(button.Icon_Connected.activeSelf && !button.Icon_NotConnected.activeSelf);

                Click(button.gameObject);
                Modal_CloudSaveSettings settings = null;
                Assert.True(TestGame.Until(() => (settings = Object.FindObjectOfType<Modal_CloudSaveSettings>()) != null && settings.Container_Connected_Facebook.activeInHierarchy));
                Click(settings.Container_Connected_Facebook.transform.Find("DisconnectButton").gameObject);

                Assert.False(Game.Instance.CloudSaveManager.isActive);
                Assert.False(GGServices.GetFacebookAdapter().IsLoggedIn());
                Assert.True(button.Icon_NotConnected.activeSelf && !button.Icon_Connected.activeSelf);
            }
            finally
            {
                LevelPlayTests.Leave();
            }
        }
    }
}
