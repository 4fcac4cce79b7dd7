using System.Collections.Generic;
using BrataRen.Framework.Services.Analytics;

namespace BrataRen.Framework.Services.Advertising
{
    /// <summary>
    /// Sends the ads adapter's events (impression, click, expire, failedToPlay) to the analytics service
    /// as "ad_&lt;event&gt;" with the ad unit, the network and the extra parameters the game set.
    /// </summary>
    public class AdUtility
    {
        private IAnalyticsService _analyticsService;
        private readonly Dictionary<string, string> _extraParameters = new Dictionary<string, string>();

        public void RegisterProvider(IAnalyticsService provider)
        {
            _analyticsService = provider;
        }

        public void SetExtraAnalyticParameters(Dictionary<string, string> parameters)
        {
            _extraParameters.Clear();
            if (parameters == null)
                return;
            foreach (KeyValuePair<string, string> kvp in parameters)
            {
                _extraParameters[kvp.Key] = kvp.Value;
            }
        }

        public void TrackAdEvent(string eventName, string infoId, string networkName, Dictionary<string, object> networkData)
        {
            if (_analyticsService == null)
                return;

            Dictionary<string, string> eventData = new Dictionary<string, string>(_extraParameters)
            {
                { "ad_unit", infoId ?? string.Empty },
                { "ad_network", networkName ?? string.Empty }
            };
            if (networkData != null)
            {
                foreach (KeyValuePair<string, object> kvp in networkData)
                {
                    eventData["network_" + kvp.Key] = kvp.Value == null ? string.Empty : kvp.Value.ToString();
                }
            }
            _analyticsService.TrackEvent("ad_" + eventName, eventData);
        }
    }
}
