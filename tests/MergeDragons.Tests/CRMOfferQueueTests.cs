using System.Collections.Generic;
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
    }
}
