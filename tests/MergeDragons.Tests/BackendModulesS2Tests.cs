using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.GameBackend.Common;
using BrataRen.Framework.Services.GameBackend.LiveEvent;
using BrataRen.Framework.Services.GameBackend.Persistency;
using BrataRen.MergeDragons;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>The GameSparks backend modules (Common, LiveEvent, Persistency) as the booted GameBackendService
    /// holds them, answered by the GameSparks stand-in; and the factories' mock adapters.</summary>
    public class BackendModulesS2Tests
    {
        public BackendModulesS2Tests()
        {
            TestGame.Boot();
        }

        [Fact]
        public void CommonModuleGivesServerTimeClientIpAndApplicationSettings()
        {
            string payload = null;
            double? seconds = null;
            GameBackend.CommonModule.GetCurrentServerUTC("p1", (p, s, ms) => { payload = p; seconds = s; }, e => throw e);
            Assert.Equal("p1", payload);
            Assert.InRange(seconds.Value, DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 60);

            string ip = null;
            GameBackend.CommonModule.GetClientIP("p2", (p, i) => ip = i, e => throw e);
            Assert.Equal("127.0.0.1", ip);

            RemoteAppSettings settings = null;
            GameBackend.CommonModule.GetApplicationSettings("mergedragonsa", s => settings = s, e => throw e);
            Assert.False(settings.ForceUpdate);
            Assert.Equal("300", settings.DataMap["autoSaveInterval"]);
        }

        [Fact]
        public void CommonModuleReportsTheServersErrorForAnUnknownApplication()
        {
            GameBackendServiceException error = null;
            GameBackend.CommonModule.GetApplicationSettings("no-such-app", s => { }, e => error = e);
            Assert.NotNull(error);
            Assert.Contains("NOT_FOUND", error.Message);
        }

        [Fact]
        public void LiveEventModuleReportsTheEventItsDataRunsNowAsActiveAndAnUnknownOrEndedOneAsNot()
        {
            // stubs/GameSparks/LiveEvents.json: the Spring Festival runs to 2030, the Winter Festival ended in January 2026.
            Action<GameBackendServiceException> fail = e => throw e;
            bool? spring = null, winter = null, unknown = null;
            GameBackend.LiveEventModule.IsLiveEventActive("event_spring_2026", a => spring = a, fail);
            GameBackend.LiveEventModule.IsLiveEventActive("event_winter_2025", a => winter = a, fail);
            GameBackend.LiveEventModule.IsLiveEventActive("no_such_event", a => unknown = a, fail);
            Assert.Equal((true, false, false), (spring.Value, winter.Value, unknown.Value));

            LiveEventRO active = null;
            GameBackend.LiveEventModule.GetActiveLiveEvent(ev => active = ev, fail);
            var definition = new GGEventDefinition(active);
            Assert.Equal("event_spring_2026", definition.GetID());
            Assert.Equal("Level_Grasslands_1", definition.GetLevelId());
            Assert.Equal(GGEventDefinition.EventState.Live, definition.GetEventState());

            GameBackendServiceException error = null;
            GameBackend.LiveEventModule.GetLiveEvent("no_such_event", ev => { }, e => error = e);
            Assert.Contains("NOT_FOUND", error.Message);
        }

        /// A LogEvent answer in the shape of the game's cloud code: scriptData.result = { status ok, type ok, data }.
        static GameSparks.Core.GSData OkAnswer(Dictionary<string, object> data)
        {
            var result = new Dictionary<string, object> { { "status", "ok" }, { "type", "ok" }, { "data", data } };
            return new GameSparks.Core.GSData(new Dictionary<string, object> { { "@class", ".LogEventResponse" }, { "scriptData", new Dictionary<string, object> { { "result", result } } } });
        }

        [Fact]
        public void TimerServiceKeepsTheServerClockLessTheLocalOne()
        {
            ITimerService timers = GGServices.GetTimerService();
            GameSparks.Core.GSRequestHandler inProcess = GameSparks.Core.GS.Handler;
            GameSparks.Core.GS.Handler = (request, respond) =>
            {
                if (request.GetString("eventKey") != "getCurrentServerUTC") { inProcess(request, respond); return; }
                double hourAhead = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0 + 3600;     // a server clock an hour ahead
                respond(OkAnswer(new Dictionary<string, object> { { "serverUTCAsS", hourAhead }, { "serverUTCAsMS", hourAhead * 1000 } }));
            };
            try
            {
                timers.MarkRemoteTimeDirty();
                timers.UpdateRemoteTime();
                Assert.True(TestGame.Until(() => !timers.IsRemoteTimeDirty()));
                Assert.InRange(timers.RemoteLocalTimeDelta, 3595, 3605);
                Assert.InRange((timers.UtcNow() - DateTime.UtcNow).TotalMinutes, 59.9, 60.1);
            }
            finally
            {
                GameSparks.Core.GS.Handler = inProcess;
                timers.UpdateRemoteTime();
                TestGame.Until(() => Math.Abs(timers.RemoteLocalTimeDelta) < 5);
            }
        }

        [Fact]
        public void PersistencyModuleKeepsNamespacedValuesMergesPartialWritesAndClears()
        {
            PersistencyGBSModule persistency = GameBackend.PersistencyModule;
            Action<GameBackendServiceException> fail = e => throw e;
            persistency.SetData("t2_key", "{\"a\":1}", "t2ns", () => { }, fail);

            string value = null, ns = null;
            persistency.GetData("t2_key", "t2ns", (n, k, v) => { ns = n; value = v; }, fail);
            Assert.Equal("t2ns", ns);
            Assert.Equal("{\"a\":1}", value);

            persistency.SetDataPartially("t2_key", "{\"b\":2}", "t2ns", () => { }, fail);
            persistency.GetData("t2_key", "t2ns", (n, k, v) => value = v, fail);
            Assert.Contains("\"a\"", value);
            Assert.Contains("\"b\"", value);

            persistency.ClearData("t2_key", "t2ns", () => { }, fail);
            persistency.GetData("t2_key", "t2ns", (n, k, v) => value = v, fail);
            Assert.True(string.IsNullOrEmpty(value));
        }

        [Fact]
        public void FactoriesGiveTheGameSparksAdapterByNameAndTheMockOtherwise()
        {
            Assert.IsType<GameSparksCommonRemoteAdapter>(CommonRemoteAdapterFactory.GetCommonServiceAdapter("Gamesparks"));
            Assert.IsType<GameSparksLiveEventRemoteAdapter>(LiveEventRemoteAdapterFactory.GetLiveEventBakendServiceAdapter("Gamesparks"));
            Assert.IsType<GameSparksMDSocialRemoteAdapter>(MDSocialRemoteAdapterFactory.GetMDSocialRemoteAdapter("Gamesparks"));
            Assert.IsType<MockMDSocialRemoteAdapter>(MDSocialRemoteAdapterFactory.GetMDSocialRemoteAdapter(null));

            string ip = null;
            CommonRemoteAdapterFactory.GetCommonServiceAdapter(null).GetClientIP("p", (p, i) => ip = i, e => throw e);
            Assert.Equal("127.0.0.1", ip);
            bool? active = null;
            LiveEventRemoteAdapterFactory.GetLiveEventBakendServiceAdapter(null).IsLiveEventActive("e", a => active = a, e => throw e);
            Assert.False(active);
        }

        [Fact]
        public void TheSocialModuleSendsTheGiftKeysOfABulkAnswer()
        {
            GameSparks.Core.GSRequestHandler inProcess = GameSparks.Core.GS.Handler;
            string sent = null;
            GameSparks.Core.GS.Handler = (request, respond) =>
            {
                if (request.GetString("eventKey") != "ADHOC_mdSocialRespondGiftRequestBulk") { inProcess(request, respond); return; }
                sent = request.GetString("requestData");
                respond(OkAnswer(new Dictionary<string, object>()));
            };
            try
            {
                bool answered = false;
                new GGSocialFriendsService().RespondGiftRequestBulk(new List<string> { "gift1", "gift2" }, 1, keys => answered = true, () => { });
                Assert.True(TestGame.Until(() => answered));
                Assert.Equal(new[] { "gift1", "gift2" }, Newtonsoft.Json.Linq.JObject.Parse(sent)["giftKeys"].ToObject<string[]>());
            }
            finally { GameSparks.Core.GS.Handler = inProcess; }
        }

        [Fact]
        public void MockPersistencyAdapterPrefixesKeysWithItsNamespace()
        {
            IPersistencyRemoteAdapter mock = PersistencyRemoteAdapterFactory.GetPersistencyAdapter(null);
            mock.Namespace = "md";
            mock.SetData("camp", "v1", null, () => { }, e => throw e);

            Dictionary<string, string> all = null;
            mock.SyncDataWithFacebookAuth("token", d => all = d, e => throw e);
            Assert.Equal("v1", all["md_camp"]);
        }
    }
}
