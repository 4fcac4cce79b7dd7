/*
 * Carries the reported size of a banner ad along with the shared ad event fields.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.Advertising
{
    public class AdBannerShownEventData : AdEventData
    {
        public float width
        {
            get;
            internal set;
        }

        public float height
        {
            get;
            internal set;
        }

        public AdBannerShownEventData() : base()
        {
        }

        public AdBannerShownEventData(AdUnitInfo adUnitInfo, string networkName = null, Dictionary<string, object> networkData = null, float? width = null, float? height = null) : base(adUnitInfo, networkName, networkData)
        {
            // Width and height stay 0 when not supplied, because a nullable argument is copied
            // only when it has a value; passing only width leaves height at 0.
            if (width.HasValue)
            {
                this.width = width.Value;
            }
            
            if (height.HasValue)
            {
                this.height = height.Value;
            }
        }
    }
}
