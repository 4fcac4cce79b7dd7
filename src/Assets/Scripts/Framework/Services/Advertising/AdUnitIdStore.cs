/*
 * Looks up ad unit ids and their info for the current device, handing storage and test-mode
 * handling to a backend chosen by a factory. On construction it loads the given unit list into the
 * backend. It then classifies the device as tablet or smartphone from its physical screen diagonal
 * and tells the backend whether a banner fits. Lookups by info id pass the detected device type,
 * while lookups by ad unit id and GetAllAdInfo do not use it.
 */
using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.Advertising
{
    public class AdUnitIDStore
    {
        private const string TAG = "[AdUnitIDStore]";

        /// <summary>
        /// Set once in the constructor; the info-id lookups read it to choose tablet or smartphone
        /// units.
        /// </summary>
        private bool isTablet = false;
        private AdUnitIDStoreBackendAbstract backend = null;

        public AdUnitIDStore(List<AdUnitInfo> adUnitIdInfoList, bool testMode = false)
        {
            // The backend must exist and hold the config before tablet detection, which queries
            // the backend's diagonal limit and sets its banner-space flag.
            this.backend = AdUnitIDStoreBackendFactory.Create(testMode);
            this.backend.SetAdUnitIdConfig(adUnitIdInfoList);
            this.InitTabletDetection();
        }

        public void SetTestMode(bool value)
        {
            this.backend.SetTestMode(value);
        }

        public void SetCustomTestModeIdList(List<AdUnitInfo> testModeIdList)
        {
            this.backend.SetCustomTestModeIdList(testModeIdList);
        }

        public void RestoreTestModeIdList()
        {
            this.backend.RestoreTestModeIdList();
        }

        public bool GetTestMode()
        {
            return this.backend.GetTestMode();
        }

        public string GetAdUnitId(string infoId)
        {
            // Null when the info id is null or empty or when no info is found.
            return GetAdUnitInfo(infoId)?.adUnitId;
        }

        /// <summary>
        /// Get the ad unit id info object. it will give the exact network info object, rather than the proxy network info.
        /// </summary>
        /// <param name="foundMatch">True if it found directly binded info_id to ad unit id otherwise false</param>
        public AdUnitInfo GetAdUnitInfo(string infoId, ref bool foundMatch)
        {
            var adDeviceType = this.isTablet ? AdDeviceType.tablet : AdDeviceType.smartphone;

            // A null or empty id returns null without touching foundMatch, so the caller's initial
            // value is kept.
            return !string.IsNullOrEmpty(infoId) ? this.backend.GetAdUnitIdInfo(adDeviceType, infoId, ref foundMatch) : null;
        }

        /// <summary>
        /// Get the ad unit id object. It's a proxy function of GetAdUnitInfo.
        /// </summary>
        public AdUnitInfo GetAdUnitInfo(string infoId)
        {
            var foundMatch = false;
            return this.GetAdUnitInfo(infoId, ref foundMatch);
        }

        public AdUnitInfo GetAdUnitInfoByAdUnitId(string adUnitId)
        {
            if (String.IsNullOrEmpty(adUnitId))
            {
                return null;
            }

            return this.backend.GetAdUnitInfoByAdUnitId(adUnitId);
        }

        /// <summary>
        /// Generate a list of ad unit id on runtime.
        /// List of the ad unit ids depends on the device type which we detected on runtime. 
        /// </summary>
        public string[] GetAllAdUnitIds(AdType adTypeFilter = AdType.UNKOWN)
        {
            var adDeviceType = this.isTablet ? AdDeviceType.tablet : AdDeviceType.smartphone;

            return this.backend.GetAllAdUnitIds(adDeviceType, adTypeFilter);
        }

        /// <summary>
        /// Return all the ad unit id we have.
        /// </summary>
        public AdUnitInfo[] GetAllAdInfo(AdDeviceType deviceType)
        {
            return this.backend.GetAllAdInfo(deviceType);
        }

        public string GetStringTypeOfAdUnit(string adUnitId)
        {
            // An empty id skips the backend and is logged and returned the same way as an unknown
            // one.
            var networkInfo = !String.IsNullOrEmpty(adUnitId) ? this.backend.GetAdUnitInfoByAdUnitId(adUnitId) : null;
            if (networkInfo == null)
            {
                this.DebugLog("Cannot found AdUnitInfo of ad unit id: " + adUnitId);
                return null;
            }
            return networkInfo.adType.ToString();
        }


        private void InitTabletDetection()
        {
            // Example: 1536x2048 pixels at 264 dpi gives 5.82 by 7.76 inches, a 9.70-inch
            // diagonal. If that exceeds the backend limit the device is a tablet, and its canvas
            // width of 1536 × 160 / 264 ≈ 931 is at least 728, so banners are allowed.
            if (this.GetDeviceDiagonalSizeInInches() > this.backend.GetTabletDiagonalInchesLimitRatio())
            {
                this.isTablet = true;
                this.backend.SetScreenHasEnoughSpaceToShowBanner(this.GetCanvasWidth() >= 728.0);
                this.DebugLog("We are tablet!");
                return;
            }

            this.isTablet = false;
            // A smartphone always reports enough space for a banner.
            this.backend.SetScreenHasEnoughSpaceToShowBanner(true);
            this.DebugLog("We are not a tablet!");
        }

        private float GetDeviceDiagonalSizeInInches()
        {
            float screenWidth = (float)UnityEngine.Screen.width / UnityEngine.Screen.dpi;
            float screenHeight = (float)UnityEngine.Screen.height / UnityEngine.Screen.dpi;
            // Uses Pythagoras on the width and height in inches; if dpi is 0, the float divisions
            // yield infinity, so the diagonal exceeds any finite limit.
            float diagonalInches = UnityEngine.Mathf.Sqrt(UnityEngine.Mathf.Pow(screenWidth, 2.0f) + UnityEngine.Mathf.Pow(screenHeight, 2.0f));

            this.DebugLog("Screen DPI: " + UnityEngine.Screen.dpi + ", WxH: " + UnityEngine.Screen.width + "x" + UnityEngine.Screen.height);
            this.DebugLog("Screen DP: Width: " + (UnityEngine.Screen.width * 160.0 / UnityEngine.Screen.dpi));
            this.DebugLog("Device diagonal inches: " + diagonalInches);
            this.DebugLog("Canvas Width: " + this.GetCanvasWidth());
            return diagonalInches;
        }

        private double GetCanvasWidth()
        {
            // Multiplying pixels by 160 / dpi converts them to 160-dpi units, the same figure
            // logged as screen DP above.
            float dpToPx = 160f / UnityEngine.Screen.dpi;

            var platform = UnityEngine.Application.platform;
            return (double)(UnityEngine.Screen.width * dpToPx);
        }

        private void DebugLog(string text)
        {
            UnityEngine.Debug.Log(TAG + " " + text);
        }
    }
}
