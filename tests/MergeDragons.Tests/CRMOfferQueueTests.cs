using System.Collections.Generic;
using BrataRen.Framework.Core.EventSystem;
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
            bool answered = false;
            string listener = EventDispatcher.AddEventListener("crm_offer_request_success", (t, p) => answered = true);
            try
            {
                GGServices.GetCRMOfferService().RequestOffer("md_dragon_power_offer", new Dictionary<string, object> { { "dragon_power", 13 } }, true);
                Assert.Contains("md_dragon_power_offer", GGServices.GetDB().GetString("crm_request_queue", ""));

                Assert.True(ServiceBoot.RunUntil(() => answered));
                Assert.Equal("[]", GGServices.GetDB().GetString("crm_request_queue", ""));
            }
            finally
            {
                EventDispatcher.RemoveEventListener("crm_offer_request_success", listener);
            }
        }
    }
}
