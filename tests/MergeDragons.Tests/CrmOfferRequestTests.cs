using System;
using System.Collections.Generic;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.CRMService;
using BrataRen.Framework.Services.CRMService.WellezoEOS;
using BrataRen.Framework.Services.Database;
using BrataRen.MergeDragons;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// GGCRMOfferHelper: the offer requests a level makes on load (dragon power, camp entry), with the player's
    /// attributes, sent through the CRM offer service to the experiment service.
    public class CrmOfferRequestTests : IDisposable
    {
        readonly List<JObject> assignmentRequests = new List<JObject>();

        public CrmOfferRequestTests()
        {
            TestGame.Boot();
            TestGame.Servers.Studio.Http.OnExchange = (request, response) =>
            {
                if (request.Path.EndsWith("/assignments")) lock (assignmentRequests) assignmentRequests.Add(JObject.Parse(request.BodyText));
            };
            InnerMetrics.Init(new SaveData_InnerMetrics());
        }

        public void Dispose()
        {
            TestGame.Servers.Studio.Http.OnExchange = null;
        }

        [Fact]
        public void DragonPowerOfferRequestCarriesThePlayersAttributes()
        {
            InnerMetrics.NumPurchasesMade = 1;
            GGCRMOfferHelper.RequestDragonPowerOffer();

            // The booted game may ask for other offers meanwhile: this one's request.
            JObject request = null;
            TestGame.Until(() => (request = RequestFor("md_dragon_power_offer")) != null);
            Assert.NotNull(request);
            JObject attributes = (JObject)request["attributes"];
            Assert.True((bool)attributes["request.custom.is_payer_user"]);
            Assert.Equal(-1, (int)attributes["request.custom.most_recent_spend"]);
            Assert.Equal(GGServices.GetUserService().GetUserID(), (string)attributes["request.custom.servogram-id"]);
            Assert.NotNull(attributes["request.custom.dragon_power"]);
        }

        [Fact]
        public void ARequestQueuedUnderTheOldKeyIsAskedAgainWhenOffersLoad()
        {
            IPersistencyService db = GGServices.GetDB();
            db.SetString("crm_offerqueue", "[{\"eventName\":\"md_loyalty_offer\",\"eventValue\":\"7\"}]", false);

            GGServices.GetCRMOfferService().LoadOffers();   // as a level load does

            Assert.False(db.HasKey("crm_offerqueue"));
            JObject request = null;
            Assert.True(TestGame.Until(() => (request = RequestFor("md_loyalty_offer")) != null));
            Assert.Equal("7", (string)request["attributes"]["request.custom.day_count"]);
            Assert.True(TestGame.Until(() => db.GetString("crm_request_queue", "") == "[]"));
        }

        JObject RequestFor(string experiment)
        {
            lock (assignmentRequests)
                return assignmentRequests.Find(r => (string)r["assignments"][0]["experiment"] == experiment);
        }
    }
}
