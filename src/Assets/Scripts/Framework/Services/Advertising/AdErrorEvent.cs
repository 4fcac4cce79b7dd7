/*
 * Adds an error message to the shared ad event fields, for reporting an ad failure.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.Advertising
{
    public class AdErrorEventData : AdEventData
    {
        public string errorString
        {
            get;
            internal set;
        }

        public AdErrorEventData() : base()
        {
        }

        public AdErrorEventData(AdUnitInfo adUnitInfo, string networkName = null, Dictionary<string, object> networkData = null, string errorString = null) : base(adUnitInfo, networkName, networkData)
        {
            // Stored as given, so it is null when the caller omits it.
            this.errorString = errorString;
        }
    }
}
