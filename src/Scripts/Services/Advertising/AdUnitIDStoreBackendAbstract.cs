/*
 * Holds the configured ad unit entries and answers lookups on them, using a separate test store
 * while test mode is on. SetAdUnitIdConfig puts configured entries into the main stack.
 * SetTestMode builds the test stack from TestAdConfig.IDs, or drops it. GetAdUnitIdInfo resolves
 * one entry by device type and info id. It falls back from tablet to mobile banners when the
 * screen is too small, and in test mode it swaps the result for the matching test entry.
 * GetAllAdInfo and GetAllAdUnitIds list the entries for a device type, reading the test stack
 * instead of the main one in test mode.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Services.Advertising
{
    public abstract class AdUnitIDStoreBackendAbstract
    {
        /// <summary>
        /// Entries from SetAdUnitIdConfig. The constructor creates it and nothing replaces it, so
        /// repeated config calls append to it.
        /// </summary>
        protected AdUnitIDStoreStack adUnitIdStack;
        /// <summary>
        /// Exists only while test mode is on: SetTestMode(true) creates and fills it, and
        /// SetTestMode(false) sets it back to null.
        /// </summary>
        protected AdUnitIDStoreStack testAdUnitIdStack;
        protected bool testMode;
        /// <summary>
        /// Starts true, so tablet banners are used until a caller reports that the screen is too
        /// small.
        /// </summary>
        protected bool screenHasEnoughSpaceToShowBanner = true;

        protected virtual string TAG
        {
            get
            {
                return "[AdUnitIDStoreBackendAbstract]";
            }
        }

        /// <summary>
        /// testMode starts false, so passing false returns early in SetTestMode and leaves the test
        /// stack null, while passing true builds it.
        /// </summary>
        public AdUnitIDStoreBackendAbstract(bool testMode = false)
        {
            adUnitIdStack = new AdUnitIDStoreStack();
            SetTestMode(testMode);
        }

        public void SetTestMode(bool value)
        {
            // Returning early on an unchanged value keeps a list installed by
            // SetCustomTestModeIdList from being rebuilt by a repeated SetTestMode(true).
            if (testMode == value) return;

            testMode = value;
            DebugLog("Test Mode Value Has Changed: " + value.ToString());

            if (value)
            {
                testAdUnitIdStack = new AdUnitIDStoreStack();
                SetAdUnitIdConfigWithIntoStack(TestAdConfig.IDs, testAdUnitIdStack);
            }
            else
            {
                testAdUnitIdStack = null;
            }
        }

        public bool GetTestMode()
        {
            return testMode;
        }

        /// <summary>
        /// Turns test mode on if needed, then replaces the default test entries with the given
        /// list. If the list repeats a device type and info id pair, the stack's dictionary throws
        /// partway through.
        /// </summary>
        public void SetCustomTestModeIdList(List<AdUnitInfo> testModeIdList)
        {
            if (!testMode)
                SetTestMode(true);

            DebugLog("Setting custom test mode id list.");
            testAdUnitIdStack.Clear();
            SetAdUnitIdConfigWithIntoStack(testModeIdList, testAdUnitIdStack);
        }

        public void RestoreTestModeIdList()
        {
            // Turning test mode on already loads the default test IDs, so nothing more is needed
            // in that case.
            if (!testMode)
            {
                SetTestMode(true);
                return;
            }

            DebugLog("Restoring actual test mode id list.");
            testAdUnitIdStack.Clear();
            SetAdUnitIdConfigWithIntoStack(TestAdConfig.IDs, testAdUnitIdStack);
        }

        public virtual void SetScreenHasEnoughSpaceToShowBanner(bool value)
        {
            if (screenHasEnoughSpaceToShowBanner != value)
            {
                screenHasEnoughSpaceToShowBanner = value;
                DebugLog("Screen Has Enough Space To Show Banner Value Has Changed: " + value.ToString());
            }
        }

        /// <summary>
        /// Appends to the main stack without clearing it, so loading the same device type and info
        /// id twice throws from the stack's dictionary.
        /// </summary>
        public void SetAdUnitIdConfig(List<AdUnitInfo> adUnitInfoList)
        {
            SetAdUnitIdConfigWithIntoStack(adUnitInfoList, adUnitIdStack);
        }

        public abstract float GetTabletDiagonalInchesLimitRatio();

        /// <summary>
        /// foundMatch reports whether the main stack had an entry for the pair. It stays true even
        /// when that entry is then dropped for an empty ID, or when the mobile fallback finds
        /// nothing.
        /// </summary>
        public virtual AdUnitInfo GetAdUnitIdInfo(AdDeviceType deviceType, string infoId, ref bool foundMatch)
        {
            foundMatch = false;

            // Firstly we look in main non-test stack
            var result = adUnitIdStack.GetAdUnitInfo(deviceType, infoId);
            if (result != null)
            {
                foundMatch = true;
                // An entry with an empty ID counts as found but yields no ad unit.
                if (string.IsNullOrEmpty(result.adUnitId))
                {
                    result = null;
                }
                else if (result.adType == AdType.BANNER && deviceType == AdDeviceType.TABLET && screenHasEnoughSpaceToShowBanner == false)
                {
                    // Changing deviceType here also makes the test-mode swap below look up the
                    // mobile test entry instead of the tablet one.
                    deviceType = AdDeviceType.MOBILE;
                    result = adUnitIdStack.GetAdUnitInfo(AdDeviceType.MOBILE, infoId);
                    DebugLog($"[Fallback] Replacing Tablet Unit ID with Mobile Unit ID, because we don't have enough space to show banner. Replaced AdUnitID: {result?.adUnitId}");
                }
            }
            else if (testMode == true)
            {
                // The test stack is searched by the caller's info id only when the main stack has
                // no entry at all.
                result = testAdUnitIdStack.GetAdUnitInfo(deviceType, infoId);
            }

            // If this is testMode we should always show the Test IDs and in result currently
            // we have the IDs based on the current setup sheet config. So before we return
            // we override the AdUnitIds with the one corresponding test ids of each format.
            if (result != null && testMode == true)
            {
                // The test entry is chosen by ad format, not by info id. For example, a banner
                // found under any info id is replaced by the test stack's entry whose info id is
                // TestAdConfig.BANNER, for the same device type.
                string testId = null;
                switch (result.adType)
                {
                    case AdType.BANNER:
                        testId = TestAdConfig.BANNER;
                        break;
                    case AdType.INTERSTITIAL:
                        testId = TestAdConfig.INTERSTITIAL;
                        break;
                    case AdType.REWARDED_VIDEO:
                        testId = TestAdConfig.REWARDED_VID;
                        break;
                }

                // Formats other than banner, interstitial and rewarded video have no test
                // counterpart and resolve to null.
                if (testId == null)
                {
                    result = null;
                    return result;
                }

                var oldAdUnitId = result.adUnitId;
                result = testAdUnitIdStack.GetAdUnitInfo(deviceType, testId);

                var newAdUnitId = result?.adUnitId;
                DebugLog($"[TestMode] We are replacing current ad unit {infoId} ({oldAdUnitId}) with {testId} ({newAdUnitId})");
            }

            return result;
        }

        /// <summary>
        /// Searches the main stack first, then the test stack if one exists. Within each stack, the
        /// first entry in insertion order with an equal ID wins.
        /// </summary>
        public virtual AdUnitInfo GetAdUnitInfoByAdUnitId(string adUnitId)
        {
            var adUnitInfo = adUnitIdStack.GetAdUnitInfoByAdUnitId(adUnitId);
            if (adUnitInfo == null && testAdUnitIdStack != null)
            {
                adUnitInfo = testAdUnitIdStack.GetAdUnitInfoByAdUnitId(adUnitId);
            }
            return adUnitInfo;
        }

        /// <summary>
        /// AdType.UNKOWN means no filter. Any other type keeps only entries of that type, in the
        /// order GetAllAdInfo returns them.
        /// </summary>
        public virtual string[] GetAllAdUnitIds(AdDeviceType deviceType, AdType adTypeFilter = AdType.UNKOWN)
        {
            var result = new List<string>();

            var allAdInfos = GetAllAdInfo(deviceType);

            int length = allAdInfos.Length;
            for (int i = 0; i < length; i++)
            {
                if (adTypeFilter == AdType.UNKOWN || adTypeFilter == allAdInfos[i].adType)
                {
                    result.Add(allAdInfos[i].adUnitId);
                }
            }

            return result.ToArray();
        }

        // It does not force banner from rewardvideo or interstital
        public virtual AdUnitInfo[] GetAllAdInfo(AdDeviceType deviceType)
        {
            // Entries must match the device type exactly and have a non-empty ID, and the result
            // keeps the stack's insertion order.
            var result = new List<AdUnitInfo>();

            var adUnitInfos = !testMode ? adUnitIdStack.GetAllAdUnitInfo() : testAdUnitIdStack.GetAllAdUnitInfo();

            int length = adUnitInfos.Count;
            // For a tablet without room for a banner, tablet banners are dropped and ALL_DEVICE
            // banners are appended after the other tablet entries. For example, a tablet banner, a
            // tablet interstitial and an ALL_DEVICE banner give the interstitial, then the
            // ALL_DEVICE banner.
            bool forceUnspecificBanner = deviceType == AdDeviceType.TABLET && !screenHasEnoughSpaceToShowBanner;
            for (int i = 0; i < length; i++)
            {
                var adUnitInfo = adUnitInfos[i];
                if (adUnitInfo.deviceType == deviceType && !string.IsNullOrEmpty(adUnitInfo.adUnitId))
                {
                    if (forceUnspecificBanner && adUnitInfo.adType == AdType.BANNER)
                        continue;

                    result.Add(adUnitInfo);
                }
            }

            if (forceUnspecificBanner)
            {
                for (int i = 0; i < length; i++)
                {
                    var adUnitInfo = adUnitInfos[i];
                    if (adUnitInfo.deviceType == AdDeviceType.ALL_DEVICE && adUnitInfo.adType == AdType.BANNER && !string.IsNullOrEmpty(adUnitInfo.adUnitId))
                    {
                        result.Add(adUnitInfo);
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Adds entries one at a time, so entries before a duplicate stay in the stack when the
        /// dictionary throws.
        /// </summary>
        private void SetAdUnitIdConfigWithIntoStack(List<AdUnitInfo> adUnitInfoList, AdUnitIDStoreStack stack)
        {
            int count = adUnitInfoList.Count;
            for (int i = 0; i < count; i++)
            {
                stack.Add(adUnitInfoList[i]);
            }
        }

        protected void DebugLog(string text)
        {
            Debug.Log(TAG + " " + text);
        }
    }
}
