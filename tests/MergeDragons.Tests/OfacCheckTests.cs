using System;
using System.Linq;
using System.Threading.Tasks;
using BrataRen.Framework.Services.OFACIntegrationSDK;
using BrataRen.MergeDragons;
using I2.Loc;
using Newtonsoft.Json.Linq;
using UnityEngine.Purchasing;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>The OFAC sanctions check (OFACIntegrationService over OFACWellezoAdapter) against the risk service's
    /// stand-in, which rejects the documentation ranges 192.0.2.0/24, 198.51.100.0/24 and 2001:db8::/32.</summary>
    public class OfacCheckTests
    {
        public OfacCheckTests()
        {
            TestGame.Boot();
        }

        static string Check(OFACIntegrationService service, string ip)
        {
            var done = new TaskCompletionSource<string>();
            service.CheckIP(ip, status => done.TrySetResult(status), () => done.TrySetResult("callback:error"));
            Assert.True(TestGame.Until(() => done.Task.IsCompleted));
            return done.Task.Result;
        }

        [Fact]
        public void AnIpInASanctionedRangeIsBlockedAndAnotherIsEnabled()
        {
            var service = new OFACIntegrationService();
            service.Awake();

            Assert.Equal("blocked", Check(service, "192.0.2.7"));
            Assert.Equal("enabled", Check(service, "203.0.113.9"));
        }

        [Fact]
        public void AnUnreachableRiskServiceGivesTheErrorStatus()
        {
            string url = Environment.GetEnvironmentVariable("MD_OFAC_URL");
            Environment.SetEnvironmentVariable("MD_OFAC_URL", "http://127.0.0.1:1");
            try
            {
                var service = new OFACIntegrationService();
                service.Awake();
                Assert.Equal("error", Check(service, "203.0.113.9"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("MD_OFAC_URL", url);
            }
        }

        [Fact]
        public void AnInvalidIpIsReportedAsAnUnknownActionWithTheServerReason()
        {
            // The risk service refuses the message (success=false): no action, the reason is its error.
            var response = new OFACWellezoAdapter().CheckIP(new CheckIPRequest("not-an-ip")).Result;

            Assert.False(response.ResponseStatus);
            Assert.Equal("unknown", response.Action);
            Assert.Equal("INVALID_IP", response.Reason);
            Assert.Equal("error", response.ClientOFACStatus);
        }

        [Fact]
        public void APurchaseFromABlockedClientIsRefusedWithItsNoticeBeforeTheStoreIsAsked()
        {
            // The client's IP (the one the backend sees, 127.0.0.1) in a sanctioned range; the service's check anew.
            var ranges = (JArray)TestGame.Servers.Studio.Ofac.Data["rejected_ranges"];
            ranges.Add("127.0.0.0/8");
            int purchases = StandInStore.Purchases.Count;
            TestGame.ResetScene();
            TestGame.Boot();
            try
            {
                using (TestGame.Use(typeof(IOFACIntegrationService), new OFACIntegrationService()))
                {
                    string status = null;
                    GGServices.GetOFACService().CheckStatusForClient(s => status = s, () => status = "callback:error");
                    Assert.True(TestGame.Until(() => status != null));
                    Assert.Equal("blocked", status);
                    Component_NGUI_PremiumCurrencyMenu.TriggerMenu();
                    Assert.True(TestGame.Until(() => WorldMap_UIEventHandler.Instance.PremiumMenu_Menu.activeInHierarchy));
                    Component_NGUI_PremiumCurrencyMenu.NGUI_MenuItems.First(i => !i.m_premiumCurrencyAmount_small.gameObject.activeSelf).Event_Pressed();

                    Component_NGUI_ModalDialog1ButtonPlain notice = null;
                    Assert.True(TestGame.Until(() => (notice = UnityEngine.Object.FindObjectsOfType<Component_NGUI_ModalDialog1ButtonPlain>()
                        .FirstOrDefault(d => d.gameObject.activeInHierarchy && d.Header.text == ScriptLocalization.Script.Dialog_Purchase_Incomplete_Title)) != null));
                    Assert.Equal(purchases, StandInStore.Purchases.Count);
                    notice.m_uiTransitioner.Hide();
                }
            }
            finally
            {
                ranges.Remove(ranges.Last);
                GemStoreTests.CloseStore();
                TestGame.ResetScene();
            }
        }

        [Fact]
        public void TheBootedServiceAnswersEveryPurchaseCheckWithAStatus()
        {
            // Billing asks before every purchase; the booted service finds the player's IP through the backend.
            var done = new TaskCompletionSource<string>();
            GGServices.GetOFACService().CheckStatusForClient(s => done.TrySetResult(s), () => done.TrySetResult("callback:error"));
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal("enabled", done.Task.Result);
        }
    }
}
