/*
 * Holds the ad unit, network name and network-specific data that the banner, error and visibility
 * event types all inherit.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.Advertising
{
    public class AdEventData
    {
        /// <summary>
        /// The internal setter means only code in this assembly can change the unit after
        /// construction.
        /// </summary>
        public AdUnitInfo adUnitInfo
        {
            get;
            internal set;
        }

        public string networkName
        {
            get;
            internal set;
        }

        public Dictionary<string, object> networkData
        {
            get;
            internal set;
        }

        /// <summary>
        /// The parameterless form leaves all three fields null.
        /// </summary>
        public AdEventData()
        {
        }

        public AdEventData(AdUnitInfo adUnitInfo, string networkName = null, Dictionary<string, object> networkData = null)
        {
            this.adUnitInfo = adUnitInfo;
            this.networkName = networkName;
            this.networkData = networkData;
        }
    }
}
