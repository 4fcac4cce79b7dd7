/*
 * Extends the shared ad event fields with a visibility flag for an ad.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.Advertising
{
    public class AdEventVisibilityData : AdEventData
    {
        public bool visibility
        {
            get;
            internal set;
        }

        public AdEventVisibilityData() : base()
        {
        }

        /// <summary>
        /// Unlike the other event types, visibility is a required argument and comes before the
        /// optional network fields.
        /// </summary>
        public AdEventVisibilityData(AdUnitInfo adUnitInfo, bool visibility, string networkName = null, Dictionary<string, object> networkData = null) : base(adUnitInfo, networkName, networkData)
        {
            this.visibility = visibility;
        }
    }
}
