using System;
using System.Collections.Generic;
using System.Text;
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Core.GGREST;
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.Http;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.MergeDragons;
using Xunit;

namespace MergeDragons.Tests
{
    public class DataPolicyTests
    {
        [Fact]
        public void FirstLaunchSyncsTheTermsOfServiceWithTheServerAndDispatchesBootComplete()
        {
            TestGame.Boot();
            IPersistencyService db = GGServices.GetDB();
            db.Remove("data_policy_terms_of_services_status");
            db.Remove("terms_of_services_status_synced");
            db.Remove("data_policy_original_locale");
            bool bootComplete = false;
            string listener = EventDispatcher.AddEventListener("gdpr-boot-complete", (t, p) => bootComplete = true);
            try
            {
                var service = new GDPRClientService(null);
                using IDisposable gdpr = TestGame.Use(typeof(IGDPRClientService), service);
                // The first launch shows the terms of service notice; its ACCEPT ends the dialog queue.
                var canvas = (GDPRDialogController)typeof(GDPRClientService).GetField("dialogController", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(service);
                Assert.Equal(GDPRDialogController.DialogType.Notice, canvas.CurrentDialogType);
                canvas.transform.Find("noticeDialog/acceptButton").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();

                Assert.True(ServiceBoot.RunUntil(() => bootComplete && db.GetBool("terms_of_services_status_synced")));
                Assert.Equal(ConsentStatus.NO_RESPONSE, GGServices.GetGDPRService().GetConsentStatus());
                Assert.False(string.IsNullOrEmpty(db.GetString("data_policy_original_locale", null)));
                UnityEngine.Object.DestroyImmediate(canvas.gameObject);      // kept across scene loads
            }
            finally
            {
                EventDispatcher.RemoveEventListener("gdpr-boot-complete", listener);
            }
        }

        [Fact]
        public void EeaUserIsDecidedByTheCountryOfTheLocale()
        {
            Assert.True(Util.IsEEAUser("de_DE"));
            Assert.True(Util.IsEEAUser("en_gb"));
            Assert.False(Util.IsEEAUser("en_US"));
            Assert.False(Util.IsEEAUser("fr"));
            Assert.Throws<ArgumentException>(() => Util.IsEEAUser(""));
        }

        [Fact]
        public void MarkdownBecomesTextMeshProRichText()
        {
            Assert.Equal("Read the <b>terms</b> and policy.", Util.MarkDownToTextMeshProRichText("Read the **terms** and *policy*."));
        }

        [Fact]
        public void EverySupportedLanguageHasATranslator()
        {
            foreach (SupportedLanguage language in Enum.GetValues(typeof(SupportedLanguage)))
                Assert.NotNull(language.CreateTranslator());
            Assert.Equal("DE", SupportedLanguage.DE.CreateTranslator().GetType().Name);
        }

        [Fact]
        public void RestPostHelperAcceptsOnlyAnswersSignedWithTheSharedSecret()
        {
            TestGame.Boot();
            string secret = Environment.GetEnvironmentVariable("MD_GDPR_SECRET");
            AcceptToSRESTResponse accepted = null;
            int errors = 0;

            Post(secret, r => accepted = r, () => errors++);
            Assert.True(ServiceBoot.RunUntil(() => accepted != null || errors > 0));
            Assert.NotNull(accepted);
            Assert.Equal("ok", accepted.Status);

            // Signed with the wrong secret: the server refuses the request header.
            Post("not-the-secret", r => accepted = null, () => errors++);
            Assert.True(ServiceBoot.RunUntil(() => errors > 0));
        }

        static void Post(string secret, Action<AcceptToSRESTResponse> ok, Action error)
        {
            var config = new AdapterConfig
            {
                ServiceModuleName = "GDPR", SDKVersion = "0.4.0", URL = Environment.GetEnvironmentVariable("MD_GDPR_URL"),
                Logger = GGLogger.GetLogWriter(typeof(DataPolicyTests)), SharedS = secret,
                HttpAdapter = new HttpAdapterUnityImpl(new CoroutineContollerImpl(), 20f)
            };
            var request = new AcceptToSRESTRequest
            {
                AppID = GGApp.AppID, AppVersion = GGApp.AppVersion, Platform = GGApp.PlatformStr, SDKVersion = "0.4.0",
                UserID = "rest-helper-test", Language = "English"
            };
            GGRESTUtils.FixRequestPlatform(request);
            string joined = string.Join("-", request.AppID, request.AppVersion, request.Language, request.Platform,
                request.RequestTimestamp.ToString(), request.SDKVersion, request.UserID) + "-" + secret;
            request.Header = Convert.ToBase64String(Encoding.UTF8.GetBytes(MD5Tool.CalculateMD5Hash(joined)));
            GGRESTAdapterHelper.DoRESTPost<AcceptToSRESTRequest, AcceptToSRESTResponse>(config, "/accept", request,
                (r, raw) => ok(r), (e, raw) => error());
        }
    }
}
