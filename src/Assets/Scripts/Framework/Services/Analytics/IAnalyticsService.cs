using System;
using System.Collections.Generic;
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.Analytics;

namespace BrataRen.Framework.Services
{
    /// <summary>
    /// Sends the game's analytics events and revenue to every analytics adapter.
    /// </summary>
    public interface IAnalyticsService : IService
    {
        GGEnvironment Environment { get; }
        event Action<AnalyticsImplementationEvent> implementationEventDelegate;

        bool IsReady();
        void TrackRevenue(int amount, Dictionary<string, string> parameters = null);
        void TrackEvent(string eventName, Dictionary<string, string> eventData = null);
        object CreateServerRevenueEvent(string i_implementation, int i_amount, Dictionary<string, string> i_parameters = null);
        void PublishEvent(AnalyticsImplementationEvent i_e);
        void DestroyAnalyticsData();
    }
}
