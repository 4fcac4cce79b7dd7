using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrataRen.Framework.Context;
using BrataRen.Framework.GGAnalytics.SDK;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using BrataRen.MergeDragons;
using com.adjust.sdk;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MergeDragons.Tests
{
    public class AnalyticsTests
    {
        public AnalyticsTests()
        {
            TestGame.Boot();
            Adjust.Events.Clear();
            if (File.Exists(GA.EventsFilePath)) File.Delete(GA.EventsFilePath);
        }

        /// <summary>The events that the GGAnalytics SDK wrote to its file.</summary>
        static List<JObject> GramEvents()
        {
            return File.Exists(GA.EventsFilePath) ? File.ReadAllLines(GA.EventsFilePath).Select(JObject.Parse).ToList() : new List<JObject>();
        }

        static Dictionary<string, string> AdjustTokens()
        {
            return (Dictionary<string, string>)Context.GetInstance().GetData("AnalyticsService", "AdjustCustomEventTokenMap");
        }

        [Fact]
        public void TrackedEventReachesGramAndAdjustThroughItsToken()
        {
            AdjustTokens()["level_win"] = "tok_level_win";
            try
            {
                IAnalyticsService analytics = GGServices.GetAnalytics();
                Assert.True(analytics.IsReady());
                analytics.TrackEvent("level_win", new Dictionary<string, string> { { "level_id", "Level_Grasslands_1" } });
                analytics.TrackEvent("untokened_event");

                Assert.Equal(new[] { "level_win", "untokened_event" }, GramEvents().Where(e => (string)e["kind"] == "event").Select(e => (string)e["name"]));
                Assert.Equal("Level_Grasslands_1", (string)GramEvents()[0]["data"]["level_id"]);
                Assert.Equal("tok_level_win", Adjust.Events.Single().EventToken);
            }
            finally { AdjustTokens().Remove("level_win"); }
        }

        [Fact]
        public void RevenueInCentsReachesAdjustInUnitsAndCurrency()
        {
            IAnalyticsService analytics = GGServices.GetAnalytics();
            analytics.TrackRevenue(499, new Dictionary<string, string> { { "isoCurrencyCode", "EUR" } });
            analytics.TrackRevenue(100);

            Assert.Equal(499, (int)GramEvents()[0]["amount"]);
            Assert.Equal(4.99, Adjust.Events[0].Revenue.Value, 3);
            Assert.Equal("EUR", Adjust.Events[0].Currency);
            Assert.Equal("USD", Adjust.Events[1].Currency);
        }

        [Fact]
        public void AdjustAttributionIsSentToGramOnce()
        {
            GGServices.GetDB().SetBool("AttributionSent", false);
            AdjustTokens()["level_win"] = "tok_level_win";
            try
            {
                IAnalyticsService analytics = GGServices.GetAnalytics();
                analytics.TrackEvent("level_win");
                analytics.TrackEvent("level_win");

                JObject attribution = GramEvents().Single(e => (string)e["kind"] == "attribution");
                Assert.False(string.IsNullOrEmpty((string)attribution["ad_id"]));
                Assert.True(GGServices.GetDB().GetBool("AttributionSent", false));
            }
            finally { AdjustTokens().Remove("level_win"); }
        }

        [Fact]
        public void ServerRevenueEventIsBuiltByTheNamedAdapter()
        {
            IAnalyticsService analytics = GGServices.GetAnalytics();
            var adjustEvent = (AdjustEvent)analytics.CreateServerRevenueEvent(AdjustAdapter.IMPLEMENTATION_ID, 250);
            Assert.Equal(2.5, adjustEvent.Revenue.Value, 3);
            Assert.Contains("\"amount\":250", (string)analytics.CreateServerRevenueEvent(GramAnalyticsAdapter.IMPLEMENTATION_ID, 250));
            Assert.Null(analytics.CreateServerRevenueEvent("NoSuchAdapter", 250));
        }

        [Fact]
        public void DestroyAnalyticsDataDeletesTheUnsentEvents()
        {
            GGServices.GetAnalytics().TrackEvent("before_delete");
            Assert.NotEmpty(GramEvents());

            GGServices.GetAnalytics().DestroyAnalyticsData();

            Assert.Empty(GramEvents());
        }

        [Fact]
        public void ServiceWithoutAnApplicationIdIsNotReadyAndDropsEvents()
        {
            object appId = Context.GetInstance().GetData("AnalyticsService", "ApplicationId");
            Context.GetInstance().RemoveData("AnalyticsService", "ApplicationId");
            try
            {
                var service = new AnalyticsService(new List<IAnalyticsAdapter> { new GramAnalyticsAdapter(), new AdjustAdapter() });
                service.Awake();
                service.Start();
                Assert.False(service.IsReady());

                service.TrackEvent("dropped");
                Assert.Empty(GramEvents());
                Assert.Empty(Adjust.Events);
            }
            finally { Context.GetInstance().PutData("AnalyticsService", "ApplicationId", appId, true); }
        }

        [Fact]
        public void TrackSendsItsEventsOnlyWhileThePlayerHasMetricsOn()
        {
            InnerMetrics.Init(GGSaveLoad.LoadMetrics());
            bool was = InnerMetrics.MetricsOn;
            try
            {
                Track.Enable();
                Track.LevelLoadSuccessful("Level_Grasslands_2");
                Track.Disable();
                Track.ErrorLoadingLevel("Level_Grasslands_1");

                JObject sent = GramEvents().Single();
                Assert.Equal("MatchDragons_LoadLevel", (string)sent["name"]);
                Assert.Equal("Level_Grasslands_2", (string)sent["data"]["level_id"]);
            }
            finally { InnerMetrics.MetricsOn = was; }
        }
    }
}
