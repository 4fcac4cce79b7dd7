/*
 * Lists test ad units for each ad type on both mobile and tablet devices.
 */
using UnityEngine;

namespace BrataRen.Framework.Services.Advertising
{
    public static class TestAdConfig
    {
        /// <summary>
        /// Each name is used twice, once for the mobile entry and once for the tablet entry; the
        /// device type tells them apart.
        /// </summary>
        public static readonly string BANNER = "TEST_BANNER";
        public static readonly string INTERSTITIAL = "TEST_INTERSTITIAL";
        public static readonly string REWARDED_VID = "TEST_REWARDED_VID";

        public static System.Collections.Generic.List<AdUnitInfo> IDs
        {
            get
            {
                // Builds a new six-entry list on every access, so a caller that changes its list
                // does not affect later reads.
                return new System.Collections.Generic.List<AdUnitInfo>()
                {
                    new AdUnitInfo(AdDeviceType.MOBILE, BANNER, "YOUR_MOBILE_BANNER_AD_UNIT_ID", AdType.BANNER),
                    new AdUnitInfo(AdDeviceType.MOBILE, INTERSTITIAL, "YOUR_MOBILE_INTERSTITIAL_AD_UNIT_ID", AdType.INTERSTITIAL),
                    new AdUnitInfo(AdDeviceType.MOBILE, REWARDED_VID, "YOUR_MOBILE_REWARDED_VIDEO_AD_UNIT_ID", AdType.REWARDED_VIDEO),
                    new AdUnitInfo(AdDeviceType.TABLET, BANNER, "YOUR_TABLET_BANNER_AD_UNIT_ID", AdType.BANNER),
                    new AdUnitInfo(AdDeviceType.TABLET, INTERSTITIAL, "YOUR_TABLET_INTERSTITIAL_AD_UNIT_ID", AdType.INTERSTITIAL),
                    new AdUnitInfo(AdDeviceType.TABLET, REWARDED_VID, "YOUR_TABLET_REWARDED_VIDEO_AD_UNIT_ID", AdType.REWARDED_VIDEO)
                };
            }
        }
    }
}
