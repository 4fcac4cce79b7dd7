using System.Collections.Generic;
using System.Threading;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Services;
using BrataRen.MergeDragons;
using Xunit;

namespace MergeDragons.Tests
{
    public class CRMOfferQueueTests
    {
        [Fact]
        public void RequestedOfferIsPersistedUntilTheServerAnswers()
        {
            TestGame.Boot();
            GGServices.GetCRMOfferService().RequestOffer("md_dragon_power_offer", new Dictionary<string, object> { { "dragon_power", 13 } }, true);
            Assert.Contains("md_dragon_power_offer", GGServices.GetDB().GetString("crm_request_queue", ""));

            // Answered (another request that was on its way may be answered first): the queue is empty again.
            Assert.True(ServiceBoot.RunUntil(() => GGServices.GetDB().GetString("crm_request_queue", "") == "[]"));
        }

        [Fact]
        public void AFailedRequestIsSentAgainOnItsTimerThreeTimesThenWaitsForTheNextLoad()
        {
            TestGame.Boot();
            Assert.True(TestGame.Until(() => GGServices.GetDB().GetString("crm_request_queue", "[]") == "[]"));
            ITimerService timers = GGServices.GetTimerService();
            int sent = 0, failed = 0;
            // The experiment service is down for this request.
            TestGame.Servers.Studio.Http.OnExchange = (request, response) =>
            {
                if (request.Path.EndsWith("/assignments") && request.BodyText.Contains("md_loyalty_offer")) { Interlocked.Increment(ref sent); response.Status = 503; }
            };
            EventDispatcher.EventDispatchAction onFail = (type, payload) => failed++;
            EventDispatcher.AddEventListener("crm_offer_request_fail", onFail);
            try
            {
                GGServices.GetCRMOfferService().RequestOffer("md_loyalty_offer", new Dictionary<string, object>(), true);

                // Each failure waits (attempt + 1)^2 seconds on the retry timer, then sends the request again.
                foreach (double wait in new[] { 4d, 9d, 16d })
                {
                    TimerData retry = null;
                    Assert.True(TestGame.Until(() => (retry = timers.GetTimer("crm_request_attempt_timer")) != null && retry.Status == EnumTimerStatus.STARTED && retry.Duration == wait));
                    int before = sent;
                    retry.ActivationTime = retry.ActivationTime.AddSeconds(-wait);     // the wait has passed
                    Assert.True(TestGame.Until(() => sent == before + 1));
                }
                Assert.True(TestGame.Until(() => failed == 4));
                Assert.Equal(EnumTimerStatus.EXPIRED, timers.GetTimer("crm_request_attempt_timer").Status);
                Assert.Equal(4, sent);
                Assert.Contains("md_loyalty_offer", GGServices.GetDB().GetString("crm_request_queue", ""));
            }
            finally
            {
                TestGame.Servers.Studio.Http.OnExchange = null;
                EventDispatcher.RemoveEventListener("crm_offer_request_fail", onFail);
            }

            // The next level load sends what is queued.
            GGServices.GetCRMOfferService().LoadOffers();
            Assert.True(TestGame.Until(() => GGServices.GetDB().GetString("crm_request_queue", "") == "[]"));
        }
    }
}
