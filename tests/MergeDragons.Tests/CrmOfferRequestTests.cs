using System;
using System.Collections.Generic;
using System.Diagnostics;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.CRMService;
using BrataRen.Framework.Services.CRMService.WellezoEOS;
using BrataRen.Framework.Services.ID;
using BrataRen.Framework.Services.User;
using BrataRen.MergeDragons;
using Newtonsoft.Json.Linq;
using Stubs.Servers;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// GGCRMOfferHelper: the offer requests a level makes on load (dragon power, camp entry), with the player's
    /// attributes, sent through the CRM offer service to the experiment service.
    public class CrmOfferRequestTests : IDisposable
    {
        readonly StandInServerSet servers = StandInServers.StartAll();
        readonly List<JObject> assignmentRequests = new List<JObject>();
        readonly S3Services services;

        public CrmOfferRequestTests()
        {
            servers.Studio.Http.OnExchange = (request, response) =>
            {
                if (request.Path.EndsWith("/assignments")) lock (assignmentRequests) assignmentRequests.Add(JObject.Parse(request.BodyText));
            };
            services = new S3Services(new Dictionary<Type, IService>
            {
                { typeof(IUserService), new UserService() },
                { typeof(IAnalyticsService), new AnalyticsService() },
                { typeof(IZIDService), new ZIDService() },
                { typeof(ITimerService), new TimerService() },
                { typeof(ICRMServiceForOffer), new WellezoCRMServiceForOffer() },
                { typeof(ICRMOfferManagementService), new CRMOfferManagementService() },
            });
            InnerMetrics.Init(new SaveData_InnerMetrics());
        }

        public void Dispose()
        {
            services.Dispose();
            servers.Dispose();
        }

        [Fact]
        public void DragonPowerOfferRequestCarriesThePlayersAttributes()
        {
            InnerMetrics.NumPurchasesMade = 1;
            GGCRMOfferHelper.RequestDragonPowerOffer();

            var clock = Stopwatch.StartNew();
            while (assignmentRequests.Count == 0 && clock.Elapsed.TotalSeconds < 10) FrameDriver.Frame();

            JObject request;
            lock (assignmentRequests) request = assignmentRequests[0];
            Assert.Equal("md_dragon_power_offer", (string)request["assignments"][0]["experiment"]);
            JObject attributes = (JObject)request["attributes"];
            Assert.True((bool)attributes["request.custom.is_payer_user"]);
            Assert.Equal(-1, (int)attributes["request.custom.most_recent_spend"]);
            Assert.Equal(GGServices.GetUserService().GetUserID(), (string)attributes["request.custom.servogram-id"]);
            Assert.NotNull(attributes["request.custom.dragon_power"]);
        }
    }
}
