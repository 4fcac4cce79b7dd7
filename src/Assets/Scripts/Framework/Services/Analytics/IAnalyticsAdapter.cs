using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.Analytics
{
    /// <summary>
    /// One analytics backend (GramAnalytics, Adjust, ...) driven by the AnalyticsService.
    /// </summary>
    public interface IAnalyticsAdapter
    {
        void SetService(IAnalyticsService i_service);
        IAnalyticsService GetService();

        void Awake();
        void Start();
        void Destroy();
        bool IsReady();
        string GetImplementationId();

        object CreateServerRevenueEvent(int i_amount, Dictionary<string, string> i_parameters = null);
        void TrackRevenue(int i_amount, Dictionary<string, string> i_parameters = null);
        void TrackEvent(string i_eventName, Dictionary<string, string> i_eventData = null);
        void AddConfigFromContext(string i_key, Func<string> i_data);
        void RemoveConfigFromContext(string i_key);
        void DestroyAnalyticsData();
    }
}
