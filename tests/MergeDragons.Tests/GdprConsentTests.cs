using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.SceneAttach;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.MergeDragons;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Dialog = GDPRDialogController.DialogType;

namespace MergeDragons.Tests
{
    /// The data-policy jobs as the player does them: GDPRClientService started as the game starts it (its dialog
    /// canvas, the notice/consent queue), the dialogs' buttons pressed through their delegates, the answers synced to
    /// the GDPR stand-in and read back from the device and from the server's user data.
    public class GdprConsentTests : IDisposable
    {
        readonly IDisposable m_Device = TestGame.KeepDeviceData();
        readonly CultureInfo m_Culture = CultureInfo.CurrentCulture;
        readonly IPersistencyService m_DB;
        GDPRClientService m_Service;
        IDisposable m_Use;
        int m_DeletedFromDevice;

        public GdprConsentTests()
        {
            TestGame.Boot();
            m_DB = GGServices.GetDB();
            Translator.SwitchTranslation(SupportedLanguage.EN);
        }

        public void Dispose()
        {
            if (m_Service != null && Canvas) UnityEngine.Object.DestroyImmediate(Canvas.gameObject);      // kept across scene loads
            m_Use?.Dispose();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            CultureInfo.CurrentCulture = m_Culture;
            m_Device.Dispose();
            TestGame.ResetScene();
        }

        /// <summary>The device as a first launch finds it: no terms, no consent, no locale stored.</summary>
        void FirstLaunch()
        {
            foreach (string key in new[] { "data_policy_terms_of_services_status", "terms_of_services_status_synced", "data_policy_consent_status",
                "consent_status_synced", "data_policy_original_locale", "data_policy_last_locale", "data_policy_consent_showed_once",
                "consent_last_read_ad_network_list", "consent_last_controlled_app_version_network_list" })
                m_DB.Remove(key);
        }

        /// <summary>A returning player's device: terms synced, the consent answered (or not) and synced.</summary>
        void Returning(ConsentStatus consent)
        {
            FirstLaunch();
            m_DB.SetBool("terms_of_services_status_synced", true);
            m_DB.SetString("data_policy_original_locale", BrataRen.Framework.Core.AppSettings.CurrentLocale, false);
            m_DB.SetInt("data_policy_consent_status", (int)consent);
            m_DB.SetBool("consent_status_synced", true);
        }

        /// <summary>Starts the GDPR service as GGApp registers it (ServiceLocator wakes and starts it).</summary>
        void Launch()
        {
            m_Use?.Dispose();
            m_Use = TestGame.Use(typeof(IGDPRClientService), m_Service = new GDPRClientService(() => m_DeletedFromDevice++));
        }

        GDPRDialogController Canvas
        {
            get { return (GDPRDialogController)typeof(GDPRClientService).GetField("dialogController", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_Service); }
        }

        void Press(string button)
        {
            Canvas.transform.Find(button).GetComponent<Button>().onClick.Invoke();
        }

        void Enter(string field, string text)
        {
            Canvas.transform.Find(field).GetComponent<InputField>().text = text;
        }

        bool Shows(Dialog dialog)
        {
            return ServiceBoot.RunUntil(() => Canvas.CurrentDialogType == dialog);
        }

        /// The email entered in the show-my-data dialog, then the code the server mailed to it: the success dialog, closed by its button.
        void VerifyEmail(string email)
        {
            Enter("showMyDataDialog/emailInputField", email);
            Press("showMyDataDialog/submitButton");
            Assert.True(Shows(Dialog.Confirmation));
            Enter("confirmationDialog/codeInputField", TestGame.Servers.Studio.Gdpr.VerificationCodeSentTo(email));
            Press("confirmationDialog/submitButton");
            Assert.True(Shows(Dialog.Success));
            Press("successDialog/okButton");
        }

        bool Synced()
        {
            return ServiceBoot.RunUntil(() => m_DB.GetBool("consent_status_synced", false) && m_DB.GetBool("terms_of_services_status_synced", false));
        }

        /// <summary>The player's data on the GDPR server, asked through the service's adapter as the "enter code" button asks it.</summary>
        Dictionary<string, object> ServerUserData()
        {
            var adapter = (IGDPRClientAPIAdapter)typeof(GDPRClientService).GetField("adapter", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_Service);
            Dictionary<string, object> data = null;
            adapter.GetUserData(new GetUserDataRESTRequest
            {
                AppID = GGApp.AppID, AppVersion = GGApp.AppVersion, Platform = GGApp.PlatformStr, SDKVersion = "0.4.0",
                UserID = GGServices.GetUserService().GetUserID(), Language = Application.systemLanguage.ToString()
            }, (r, raw) => data = ((GetUserDataRESTResponse)r).userdata, (e, raw) => data = new Dictionary<string, object> { { "error", raw } });
            Assert.True(ServiceBoot.RunUntil(() => data != null));
            return data;
        }

        [Fact]
        public void FirstLaunchInTheEeaShowsTheNoticeThenTheConsentAndTheAnswerIsStoredAndSynced()
        {
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            FirstLaunch();
            Launch();

            Assert.Equal(Dialog.Notice, Canvas.CurrentDialogType);
            Press("noticeDialog/acceptButton");
            Assert.Equal(Dialog.Consent, Canvas.CurrentDialogType);
            Press("consentDialog/acceptButton");

            Assert.Equal(Dialog.None, Canvas.CurrentDialogType);
            Assert.True(Synced());
            Assert.Equal(ConsentStatus.ACCEPT, m_Service.GetConsentStatus());
            Dictionary<string, object> server = ServerUserData();
            Assert.Equal("accepted", server["consent"]);
            Assert.Equal(true, server["tosAccepted"]);
            Assert.Equal("de_DE", server["locale"]);
        }

        [Fact]
        public void ANoticeLeftOpenThroughASceneLoadCanStillBeAcceptedAndIsStoredAndSynced()
        {
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            FirstLaunch();
            Launch();
            Assert.Equal(Dialog.Notice, Canvas.CurrentDialogType);
            bool bootComplete = false;
            string listener = BrataRen.Framework.Core.EventSystem.EventDispatcher.AddEventListener("gdpr-boot-complete", (t, p) => bootComplete = true);
            try
            {
                // The game goes on to its first scene while the notice waits.
                Game.Instance.Request_LoadWorldMap(false);
                Assert.True(TestGame.Until(() => Game.GameState == GameStateID.WorldMap));

                Press("noticeDialog/acceptButton");
                Press("consentDialog/acceptButton");

                Assert.True(Synced());
                Assert.True(bootComplete);
                Assert.Equal(ConsentStatus.ACCEPT, m_Service.GetConsentStatus());
                Assert.Equal("accepted", ServerUserData()["consent"]);
            }
            finally { BrataRen.Framework.Core.EventSystem.EventDispatcher.RemoveEventListener("gdpr-boot-complete", listener); }
        }

        [Fact]
        public void ConsentChangedInThePrivacySettingsIsSyncedAtOnce()
        {
            Returning(ConsentStatus.ACCEPT);
            Launch();

            Assert.True(m_Service.ShowPrivacyPolicySettings());
            Press("privacySettingsDialog/changeConsentStatusButton");
            Assert.Equal(Dialog.Consent, Canvas.CurrentDialogType);
            Assert.Equal("ON", Canvas.transform.Find("consentDialog/consentStatusTitle").GetComponent<Text>().text);
            Press("consentDialog/consentChangeStatusButton");
            Assert.Equal("OFF", Canvas.transform.Find("consentDialog/consentStatusTitle").GetComponent<Text>().text);
            Press("consentDialog/okButton");

            Assert.Equal(ConsentStatus.DENY, m_Service.GetConsentStatus());
            Assert.True(Synced());
            Assert.Equal("denied", ServerUserData()["consent"]);
        }

        [Fact]
        public void ShowMyDataSendsTheCodeMailedToThePlayerAndShowsSuccess()
        {
            Returning(ConsentStatus.ACCEPT);
            Launch();
            const string email = "show.data@player.com";

            Assert.True(m_Service.ShowPrivacyPolicySettings());
            Press("privacySettingsDialog/showMyDataButton");
            Assert.True(Shows(Dialog.ShowMyData));
            VerifyEmail(email);

            Assert.False(Canvas.gameObject.activeSelf);
            Dictionary<string, object> server = ServerUserData();
            Assert.Equal(email, server["email"]);
            Assert.Equal(true, server["emailIsVerified"]);
        }

        [Fact]
        public void EnterCodeWithTheEmailAlreadyVerifiedShowsSuccess()
        {
            Returning(ConsentStatus.ACCEPT);
            Launch();
            const string email = "verified@player.com";
            Canvas.ShowDialog(Dialog.ShowMyData);
            VerifyEmail(email);

            Canvas.ShowDialog(Dialog.ShowMyData);
            Press("showMyDataDialog/enterCodeButton");

            Assert.True(ServiceBoot.RunUntil(() => Canvas.CurrentDialogType == Dialog.Success || Canvas.CurrentDialogType == Dialog.Confirmation));
            Assert.Equal(Dialog.Success, Canvas.CurrentDialogType);
        }

        [Fact]
        public void DeleteMyDataAsksTwiceThenTheServerAndTheDeviceForgetThePlayer()
        {
            // The game quits 10 s after a deletion (a delayed call on the SceneAttachment host): this test's delayed
            // calls run on a host of its own, taken down at the end, so the run goes on.
            FieldInfo host = typeof(SceneAttachment).GetField("host", BindingFlags.NonPublic | BindingFlags.Static);
            object gameHost = host.GetValue(null);
            host.SetValue(null, null);
            try
            {
                Returning(ConsentStatus.ACCEPT);
                Launch();

                Assert.True(m_Service.ShowPrivacyPolicySettings());
                Press("privacySettingsDialog/deleteMyDataButton");
                Press("deleteMyDataDialog/yesButton");
                Assert.True(Shows(Dialog.DeleteMyDataConfirmation));
                Press("deleteMyDataConfirmationDialog/yesButton");
                Assert.True(Shows(Dialog.DeletedData));
                Assert.False(Application.IsQuitting);
                // The quit still to come goes with the host, before the server is asked again (a slow answer spans 10 s of frames).
                UnityEngine.Object.DestroyImmediate(SceneAttachment.GetHost().gameObject);

                Assert.Equal(1, m_DeletedFromDevice);
                Assert.Equal(ConsentStatus.NO_RESPONSE, m_Service.GetConsentStatus());
                Assert.Equal(true, ServerUserData()["deletionRequested"]);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(SceneAttachment.GetHost().gameObject);
                host.SetValue(null, gameHost);
            }
        }

        [Fact]
        public void PrivacySettingsOfferTheConsentSwitchOnlyToAPlayerWhoWasAsked()
        {
            Returning(ConsentStatus.NO_RESPONSE);
            Launch();

            Assert.True(m_Service.ShowPrivacyPolicySettings());
            Assert.False(Canvas.transform.Find("privacySettingsDialog/changeConsentStatusButton").gameObject.activeSelf);
        }

        [Fact]
        public void AWrongCodeIsRefusedByTheServerAndShowsTheErrorDialog()
        {
            Returning(ConsentStatus.ACCEPT);
            Launch();
            const string email = "wrong.code@player.com";

            Canvas.ShowDialog(Dialog.ShowMyData);
            Enter("showMyDataDialog/emailInputField", email);
            Press("showMyDataDialog/submitButton");
            Assert.True(Shows(Dialog.Confirmation));
            Enter("confirmationDialog/codeInputField", "not-the-code");
            Press("confirmationDialog/submitButton");

            Assert.True(Shows(Dialog.Error));
            Assert.Equal("Something went wrong", Canvas.transform.Find("errorDialog/errorTitle").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Equal(false, ServerUserData()["emailIsVerified"]);
        }

        [Fact]
        public void OfflineThePrivacySettingsShowTheConnectionErrorAndAConsentGivenOfflineIsSyncedAtTheNextStart()
        {
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
            Application.internetReachability = NetworkReachability.NotReachable;
            FirstLaunch();
            Launch();
            Press("noticeDialog/acceptButton");
            Press("consentDialog/denyButton");

            Assert.False(m_Service.ShowPrivacyPolicySettings());
            Assert.Equal(Dialog.Error, Canvas.CurrentDialogType);
            Assert.Equal("Connection Error", Canvas.transform.Find("errorDialog/errorTitle").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Equal(ConsentStatus.DENY, m_Service.GetConsentStatus());
            Assert.False(m_DB.GetBool("consent_status_synced", false));

            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Launch();
            Assert.Equal(Dialog.None, Canvas.CurrentDialogType);
            Assert.True(Synced());
            Assert.Equal("denied", ServerUserData()["consent"]);
        }
    }
}
