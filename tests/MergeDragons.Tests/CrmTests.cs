using System.Collections.Generic;
using BrataRen.Framework.Context;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.CRMService;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using Stubs.Servers;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    public class CrmTests
    {
        static bool? Redeem(ICRMService crm, string code)
        {
            bool? ok = null;
            crm.RedeemPromoCode(code, () => ok = true, () => ok = false);
            TestGame.Until(() => ok.HasValue);
            return ok;
        }

        /// The world map's code-redeem popup, opened as the settings open it.
        static Modal_CRMCodeRedeemPopup OpenCodePopup()
        {
            WorldMap_UIEventHandler.Instance.ShowCRMCodeRedeemPopup();
            return WorldMap_UIEventHandler.Instance.ModalCRMCodeRedeem;
        }

        [Fact]
        public void PromoCodeRedeemCreditsTheGemsTheServerGrants()
        {
            TestGame.Boot();
            int before = Currencies.Premium;
            Assert.True(Redeem(GGServices.GetCRMService(), "WELCOME1"));
            Assert.Equal(before + 100, Currencies.Premium);
            // Once per player: the second redeem is refused and credits nothing.
            Assert.False(Redeem(GGServices.GetCRMService(), "WELCOME1"));
            Assert.Equal(before + 100, Currencies.Premium);
        }

        [Fact]
        public void CodePopupRedeemsAnEightCharacterCodeAndShowsSuccess()
        {
            try
            {
                // The camp's settings' Redeem Code button.
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                int before = Currencies.Premium;
                SettingsScreenTests.Click(InLevel_UIEventHandler.Instance.transform.Find("SettingsButton").gameObject);
                LevelPlayTests.Click(SettingsScreenTests.Shown<Modal_Settings>(), "RedeemCodeButton");
                Modal_CRMCodeRedeemPopup popup = SettingsScreenTests.Shown<Modal_CRMCodeRedeemPopup>();
                popup.CodeInputField.value = "ONCEONLY";
                LevelPlayTests.Click(popup, "OKButton");
                TestGame.Until(() => popup.StatusLabel.gameObject.activeSelf);

                Assert.Equal("Success!", popup.StatusLabel.text);
                Assert.Equal(before + 5, Currencies.Premium);
                Assert.True(popup.CloseButton.gameObject.activeSelf);
                LevelPlayTests.Click(popup, "CloseButton");
                Assert.False(popup.m_transitioner.IsShowing);
            }
            finally
            {
                PopupManager.SceneExitCleanup();
                LevelPlayTests.Leave();
            }
        }

        [Fact]
        public void ARedeemAnswerWithABadHeaderShowsTheError()
        {
            // The CRM's answer to this code altered on its way: its check value no longer matches.
            RedeemShowsTheErrorWhenTheAnswerIs((request, response) =>
            {
                if (request.Path.EndsWith("/v1/redeem/code"))
                    response.Body = System.Text.Encoding.UTF8.GetBytes(System.Text.Encoding.UTF8.GetString(response.Body).Replace("\"header\":\"", "\"header\":\"x"));
            });
        }

        [Fact]
        public void ARedeemAnswerThatIsNotJsonShowsTheError()
        {
            // A proxy on the way answers the redeem with a page of its own, under a success status.
            RedeemShowsTheErrorWhenTheAnswerIs((request, response) =>
            {
                if (!request.Path.EndsWith("/v1/redeem/code")) return;
                response.Status = 200;
                response.Body = System.Text.Encoding.UTF8.GetBytes("<html>Service Unavailable</html>");
            });
        }

        /// The code STONES50 redeemed in the world map's popup, the CRM's answer changed on its way: the popup shows
        /// the failure and no stones are given.
        static void RedeemShowsTheErrorWhenTheAnswerIs(System.Action<HttpRequestData, HttpResponseData> change)
        {
            TestGame.Boot();
            int before = Currencies.Stone;
            TestGame.Servers.Studio.Http.OnExchange = change;
            Modal_CRMCodeRedeemPopup popup = WorldMap_UIEventHandler.Instance.ModalCRMCodeRedeem;
            try
            {
                WorldMap_UIEventHandler.Instance.ShowCRMCodeRedeemPopup();
                popup.CodeInputField.value = "STONES50";
                UICamera.Notify(popup.OKButton.gameObject, "OnClick", null);
                Assert.True(TestGame.Until(() => popup.StatusLabel.gameObject.activeSelf));

                Assert.Equal(I2.Loc.ScriptLocalization.Script.Dialog_Purchase_Fail_Title, popup.StatusLabel.text);
                Assert.Equal(before, Currencies.Stone);
            }
            finally
            {
                TestGame.Servers.Studio.Http.OnExchange = null;
                UICamera.Notify(popup.CloseButton.gameObject, "OnClick", null);
            }
        }

        [Fact]
        public void GiftRedeemAtLoadCreditsTheWaitingGifts()
        {
            TestGame.Boot();
            // The boot's load has taken this player's gifts from the run's CRM stand-in: a CRM of its own, where
            // they still wait, for this redeem as the load makes it (its state kept in a folder of its own).
            string crmUrl = System.Environment.GetEnvironmentVariable("MD_CRM_URL"), state = StandInState.Folder;
            System.Environment.SetEnvironmentVariable("STANDIN_SERVERS_STATE", System.IO.Path.Combine(state, "own-crm"));
            using (StudioStandInServer studio = new StudioStandInServer().Start())
            {
                System.Environment.SetEnvironmentVariable("MD_CRM_URL", studio.UrlOf(studio.Crm));
                try
                {
                    TestGame.Boot();
                    int before = Currencies.Premium, stones = Currencies.Stone;
                    bool? ok = null;
                    GGServices.GetCRMService().RedeemGift(() => ok = true, () => ok = false);
                    TestGame.Until(() => ok.HasValue);

                    Assert.True(ok);
                    Assert.Equal(before + 20, Currencies.Premium);
                    Assert.Equal(stones + 10, Currencies.Stone);
                    // and the notice that says how many gems came
                    string header = string.Format(I2.Loc.ScriptLocalization.Script.GemCredit_Header, 20);
                    Component_NGUI_ModalDialog1ButtonPlain notice = null;
                    Assert.True(TestGame.Until(() => (notice = Object.FindObjectOfType<Component_NGUI_ModalDialog1ButtonPlain>()) != null && notice.Header.text == header));
                    notice.m_uiTransitioner.Hide();
                }
                finally
                {
                    System.Environment.SetEnvironmentVariable("MD_CRM_URL", crmUrl);
                    System.Environment.SetEnvironmentVariable("STANDIN_SERVERS_STATE", state);
                }
            }
        }

        [Fact]
        public void ServerUserAttributesAreReadFromTheCrm()
        {
            TestGame.Boot();
            Dictionary<string, object> attributes = null;
            bool failed = false;
            GGServices.GetCRMService().GetServerUserAttributes(a => attributes = a, () => failed = true);
            TestGame.Until(() => attributes != null || failed);

            Assert.NotNull(attributes);
            Assert.Equal("US", attributes["country"].ToString());
        }

        [Fact]
        public void UserSegmentsFetchedAtBootMatchThePlayersPlatform()
        {
            TestGame.Boot();
            bool? ok = null;
            GGServices.GetCRMUserSegmentationService().FetchUserSegments(() => ok = true, () => ok = false);
            TestGame.Until(() => ok.HasValue);

            Assert.True(ok);
            List<string> segments = GGServices.GetCRMUserSegmentationService().GetUserSegments();
            Assert.Contains("all_players", segments);
            Assert.Contains("android_players", segments);
            Assert.DoesNotContain("ios_players", segments);
        }

        // Rules and error paths

        [Fact]
        public void AnswerSignedWithAnotherSecretIsRefused()
        {
            TestGame.Boot();
            object secret = Context.GetInstance().GetData("ctx/common", "shared_s");
            try
            {
                ContextBuilder.Create().BeginContext("ctx/common").PutData("shared_s", "forged-secret", true).EndContext();
                using (TestGame.Use(typeof(ICRMService), new CRMService()))
                {
                    int before = Currencies.Premium;

                    Assert.False(Redeem(GGServices.GetCRMService(), "COINS025"));
                    Assert.Equal(before, Currencies.Premium);
                }
            }
            finally
            {
                ContextBuilder.Create().BeginContext("ctx/common").PutData("shared_s", secret, true).EndContext();
            }
        }

        [Fact]
        public void CodeErrorsOfTheServerReachTheErrorCallback()
        {
            TestGame.Boot();
            ICRMService crm = GGServices.GetCRMService();
            Assert.False(Redeem(crm, "NOSUCHCODE"));
            Assert.False(Redeem(crm, "OLDCODE1"));
            Assert.False(Redeem(crm, ""));
        }

        [Fact]
        public void CodePopupRefusesACodeThatIsNotEightLettersOrDigits()
        {
            TestGame.Boot();
            foreach (string code in new[] { "COINS25", "SORRY-GE", "" })
            {
                Modal_CRMCodeRedeemPopup popup = OpenCodePopup();
                popup.CodeInputField.value = code;
                popup.OnClick_OKButton();

                Assert.True(popup.StatusLabel.gameObject.activeSelf);
                Assert.Equal("Purchase Failed", popup.StatusLabel.text);
                popup.OnClick_CloseButton();
            }
        }

        [Fact]
        public void ContextDefinitionNamesWhatIsMissing()
        {
            TestGame.Boot();
            var def = new CRMServiceContextDef();
            string reason;
            Assert.True(def.Validate(out reason));

            object impls = Context.GetInstance().GetData("ctx/crmservice", "redeemcodeimpl");
            try
            {
                Context.GetInstance().RemoveData("ctx/crmservice", "redeemcodeimpl");
                Assert.False(def.Validate(out reason));
                Assert.Contains("[Missing:redeemcodeimpl]", reason);
            }
            finally
            {
                ContextBuilder.Create().BeginContext("ctx/crmservice").PutData("redeemcodeimpl", impls, true).EndContext();
            }
        }

        [Fact]
        public void OfferFromTheServerReadsItsItemsTranslationsAndShowRules()
        {
            var offer = new MDCRMOffer(new BrataRen.Framework.Services.CRMService.WellezoEOS.CRMOffer
            {
                Id = "offer-1", Name = "{\"en\":\"Big Pack\",\"fr\":\"Gros Pack\"}", Description = "Plain text", Currency = "gem", Price = 50,
                OfferedItems = "[{\"ItemId\":\"Egg_1\",\"Type\":1,\"Amount\":2}]", Data = "{\"showCount\":3,\"cooldownAfterPrevious\":600}",
            });
            string language = I2.Loc.LocalizationManager.CurrentLanguageCode;
            try
            {
                I2.Loc.LocalizationManager.CurrentLanguageCode = "fr";
                Assert.Equal("Gros Pack", offer.GetLocalizedName());
                I2.Loc.LocalizationManager.CurrentLanguageCode = "en";
                Assert.Equal("Big Pack", offer.GetLocalizedName());
            }
            finally { I2.Loc.LocalizationManager.CurrentLanguageCode = language; }
            Assert.Equal("Plain text", offer.GetLocalizedDescription());
            Assert.True(offer.IsGemPurchase);
            Assert.Equal("Egg_1", offer.OfferedItems[0].ItemId);
            Assert.Equal(2, offer.OfferedItems[0].Amount);
            Assert.Equal(3, offer.ShowCount);
            Assert.Equal(600, offer.CooldownAfterPrevious);
        }
    }
}
