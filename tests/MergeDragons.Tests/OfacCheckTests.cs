using System;
using System.Threading.Tasks;
using BrataRen.Framework.Services.OFACIntegrationSDK;
using BrataRen.MergeDragons;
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
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(10)));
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
