using System.Collections.Generic;
using BrataRen.Framework.Context;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.CRMService;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using Stubs.Servers;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>The game booted as the first scene boots it (examples/Play): the Game prefab's Awake runs
    /// GGServices.Init, which registers the services, against the servers' stand-ins of this process.</summary>
    internal static class S0Game
    {
        static StandInServerSet s_BootServers;

        /// <summary>The servers' stand-ins that the booted services were pointed at.</summary>
        public static StandInServerSet Servers { get { return s_BootServers; } }

        public static void Boot()
        {
            if (s_BootServers == null) s_BootServers = StandInServers.StartAll();
            if (!GGServices.isReady)
            {
                Object.Instantiate(Resources.Load<GameObject>("Game")).name = "Game";
                Assert.True(Until(() => GGServices.isReady));
            }
            // Game.Coroutine_LoadGameData's audio step: the screens play their sounds through it. Sound is off, as a
            // player's settings may have it: the audio player prefab comes with the asset bundles.
            if (!Singleton<AudioManager>.Exists) Object.Instantiate(Resources.Load<GameObject>("AudioManager"));
            AudioManager.Instance.IsSoundOn = false;
            // The page-flip clips that the AudioManager prefab holds (a closing modal plays the third one).
            if (AudioManager.Instance.SFX_Bundle_PageFlipSound == null || AudioManager.Instance.SFX_Bundle_PageFlipSound.Length < 3)
                AudioManager.Instance.SFX_Bundle_PageFlipSound = new[] { Resources.Load<AudioClip>("PageFlip_1"), Resources.Load<AudioClip>("PageFlip_2"), Resources.Load<AudioClip>("PageFlip_3") };
        }

        /// <summary>Runs frames until the condition holds (an answer of a server stand-in has come), at most 10 s.</summary>
        public static bool Until(System.Func<bool> condition)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > 10) return false;
                FrameDriver.Frame();
            }
            return true;
        }
    }

    public class CrmTests
    {
        static bool? Redeem(ICRMService crm, string code)
        {
            bool? ok = null;
            crm.RedeemPromoCode(code, () => ok = true, () => ok = false);
            S0Game.Until(() => ok.HasValue);
            return ok;
        }

        static Modal_CRMCodeRedeemPopup OpenCodePopup()
        {
            var lines = Prefabs.Parse(new[] {
                "CRMCodePopup = Modal_CRMCodeRedeemPopup",
                "CRMCodePopup > m_transitioner = UIWidget, Component_NGUI_UITransition" });
            var popup = Object.Instantiate(Prefabs.Build("CRMCodePopup", lines)).GetComponent<Modal_CRMCodeRedeemPopup>();
            popup.Show();
            return popup;
        }

        [Fact]
        public void PromoCodeRedeemCreditsTheGemsTheServerGrants()
        {
            S0Game.Boot();
            using (StandInServers.StartAll())
            {
                int before = Currencies.Premium;
                Assert.True(Redeem(GGServices.GetCRMService(), "WELCOME100"));
                Assert.Equal(before + 100, Currencies.Premium);
            }
        }

        [Fact]
        public void CodePopupRedeemsAnEightCharacterCodeAndShowsSuccess()
        {
            S0Game.Boot();
            using (StandInServers.StartAll())
            {
                int before = Currencies.Premium;
                Modal_CRMCodeRedeemPopup popup = OpenCodePopup();
                popup.CodeInputField.value = "ONCEONLY";
                popup.OnClick_OKButton();
                S0Game.Until(() => popup.StatusLabel.gameObject.activeSelf);

                Assert.Equal("Success!", popup.StatusLabel.text);
                Assert.Equal(before + 5, Currencies.Premium);
                Assert.True(popup.CloseButton.gameObject.activeSelf);
            }
        }

        [Fact]
        public void GiftRedeemAtLoadCreditsTheWaitingGifts()
        {
            S0Game.Boot();
            using (StandInServers.StartAll())
            {
                int before = Currencies.Premium;
                bool? ok = null;
                GGServices.GetCRMService().RedeemGift(() => ok = true, () => ok = false);
                S0Game.Until(() => ok.HasValue);

                Assert.True(ok);
                Assert.Equal(before + 20, Currencies.Premium);
            }
        }

        [Fact]
        public void ServerUserAttributesAreReadFromTheCrm()
        {
            S0Game.Boot();
            using (StandInServers.StartAll())
            {
                Dictionary<string, object> attributes = null;
                bool failed = false;
                GGServices.GetCRMService().GetServerUserAttributes(a => attributes = a, () => failed = true);
                S0Game.Until(() => attributes != null || failed);

                Assert.NotNull(attributes);
                Assert.Equal("US", attributes["country"].ToString());
            }
        }

        [Fact]
        public void UserSegmentsFetchedAtBootMatchThePlayersPlatform()
        {
            S0Game.Boot();
            using (StandInServers.StartAll())
            {
                bool? ok = null;
                GGServices.GetCRMUserSegmentationService().FetchUserSegments(() => ok = true, () => ok = false);
                S0Game.Until(() => ok.HasValue);

                Assert.True(ok);
                List<string> segments = GGServices.GetCRMUserSegmentationService().GetUserSegments();
                Assert.Contains("all_players", segments);
                Assert.Contains("android_players", segments);
                Assert.DoesNotContain("ios_players", segments);
            }
        }

        // Rules and error paths

        [Fact]
        public void AnswerSignedWithAnotherSecretIsRefused()
        {
            S0Game.Boot();
            ICRMService booted = GGServices.GetCRMService();
            object secret = Context.GetInstance().GetData("ctx/common", "shared_s");
            using (StandInServers.StartAll())
            {
                try
                {
                    ContextBuilder.Create().BeginContext("ctx/common").PutData("shared_s", "forged-secret", true).EndContext();
                    ServiceLocator.Instance.LoadServices(new Dictionary<System.Type, IService> { { typeof(ICRMService), new CRMService() } });
                    int before = Currencies.Premium;

                    Assert.False(Redeem(GGServices.GetCRMService(), "COINS25"));
                    Assert.Equal(before, Currencies.Premium);
                }
                finally
                {
                    ContextBuilder.Create().BeginContext("ctx/common").PutData("shared_s", secret, true).EndContext();
                    ServiceLocator.Instance.LoadServices(new Dictionary<System.Type, IService> { { typeof(ICRMService), booted } });
                }
            }
        }

        [Fact]
        public void CodeErrorsOfTheServerReachTheErrorCallback()
        {
            S0Game.Boot();
            using (StandInServers.StartAll())
            {
                ICRMService crm = GGServices.GetCRMService();
                Assert.False(Redeem(crm, "NOSUCHCODE"));
                Assert.False(Redeem(crm, "OLDCODE"));
                Assert.True(Redeem(crm, "WELCOME100"));
                Assert.False(Redeem(crm, "WELCOME100"));
                Assert.False(Redeem(crm, ""));
            }
        }

        [Fact]
        public void CodePopupRefusesACodeThatIsNotEightLettersOrDigits()
        {
            S0Game.Boot();
            foreach (string code in new[] { "COINS25", "SORRY-GE", "" })
            {
                Modal_CRMCodeRedeemPopup popup = OpenCodePopup();
                popup.CodeInputField.value = code;
                popup.OnClick_OKButton();

                Assert.True(popup.StatusLabel.gameObject.activeSelf);
                Assert.Equal("Purchase Failed", popup.StatusLabel.text);
            }
        }

        [Fact]
        public void ContextDefinitionNamesWhatIsMissing()
        {
            S0Game.Boot();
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
