/*
 * Collects the static helpers that the asset bundle code shares. It fixes which bundle platform is
 * in use and derives the download endpoint, asset map file names and streaming-assets paths from
 * it. It also decides whether downloads may run, sums bundle sizes, clears caches and tells which
 * bundles shipped inside the build. The platform, endpoint, baked asset map and baked bundle list
 * are each filled lazily on first use and kept in static fields that nothing in this class resets.
 * SetAssetBundlePlatform should run before anything reads the platform, because the first read
 * auto-detects a value and stores it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace BrataRen.Framework.Services.AssetBundles
{
    public static class AssetBundleUtility
    {
        /// <summary>
        /// Holds the chosen platform; both the setter and the getter treat AssetBundlePlatform.None
        /// as "not chosen yet".
        /// </summary>
        private static AssetBundlePlatform CurrentPlatform;

        private const string ASSET_MAP = "assetmap";
        private const string ASSET_MAP_EXT = ".json";

        private static string _endpointUrl = null;
        private static bool _forceDisableDownloads = false;
            
        private static AssetMapObject _bakedAssetMap = null;
        private static List<string> _bakedAssetBundleNames = null;

        public static string EndPointUrl
        {
            get
            {
                // Built once and then cached. The base comes from context data under
                // ctx/assetbundleservice/endpointurl, or from a built-in default when that lookup
                // returns null, and the platform name is appended, so a base of "X" becomes
                // "X/Windows". The folder comes from GetPlatformName, not from the
                // AssetBundlePlatform value.
                if (string.IsNullOrEmpty(_endpointUrl))
                {
                    object value = Context.Context.GetInstance().GetData("ctx/assetbundleservice", "endpointurl");
                    _endpointUrl = (value == null ? "https://cdn.example" : value as string) + "/" + GetPlatformName();
                }
                return _endpointUrl;
            }
        }
        
        #region Platform
        
        public static void SetAssetBundlePlatform(AssetBundlePlatform platform)
        {
            // The new value is still stored; an earlier value, including one stored by
            // auto-detection, only causes an error log.
            if (CurrentPlatform != AssetBundlePlatform.None) {
                LogError($"Setting asset bundle platform to {platform}, but it was already defined as {CurrentPlatform}");
            }
            CurrentPlatform = platform;
            LogWarning("Set asset bundle platform: " + CurrentPlatform);
        }

        public static AssetBundlePlatform GetAssetBundlePlatform()
        {
            // The first read with nothing set fixes the platform for the rest of the session, so
            // any later SetAssetBundlePlatform call logs an error.
            if (CurrentPlatform == AssetBundlePlatform.None) {
                CurrentPlatform = AutoDetectCurrentPlatform();
                LogWarning($"Auto-detected asset bundle platform: {CurrentPlatform}");
            }
            return CurrentPlatform;
        }

        /// <summary>
        /// Returns Android for every build.
        /// </summary>
        private static AssetBundlePlatform AutoDetectCurrentPlatform()
        {
            return AssetBundlePlatform.Android;
        }

        #endregion
        
        #region Bundle management

        public static string GetAssetMapFilename()
        {
            // With the Android suffix this gives "assetmap_a.json"; if the suffix is null,
            // string.Format writes it as empty, giving "assetmap_.json".
            return string.Format("{0}_{1}{2}", ASSET_MAP, GetPlatformSuffix(), ASSET_MAP_EXT);
        }

        public static string GetAssetMapFilenameWithoutExtension()
        {
            // Resources.Load takes names without the extension; this name always uses the "a"
            // suffix, whatever the current platform.
            return string.Format("{0}_{1}", ASSET_MAP, "a");
        }

        public static string GetPathToStreamingAssetsBundle(string bundleName)
        {
            // For bundle "ui" this is <streamingAssetsPath>/Windows/ui.
            return Path.Combine(Application.streamingAssetsPath, GetPlatformName(), bundleName);
        }

        public static string GetPlatformName()
        {
            return "Windows";
        }
        
        public static string GetPlatformSuffix()
        {
            // Reading the platform here may trigger auto-detection. Values other than Android,
            // Amazon and iOS log an error and yield null.
            AssetBundlePlatform platform = GetAssetBundlePlatform();
            switch (platform)
            {
                case AssetBundlePlatform.Android:
                    return "a";
                case AssetBundlePlatform.Amazon:
                    return "z";
                case AssetBundlePlatform.iOS:
                    return "i";
                default:
                {
                    LogError("Unsupported asset bundle platform: " + platform);
                    return null;
                }
            }
        }

        public static void ForceDisableDownloads(bool force)
        {
            _forceDisableDownloads = force;
        }

        public static bool IsAssetBundleDownloadEnabled()
        {
            // Checked in order: the manual override wins, then lack of any network, and only then
            // the two build flags, either of which enables downloads.
            if (_forceDisableDownloads)
            {
                return false;
            }
            
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return false;
            }

            return MergeDragons.MergeDragonsAppConfig.ASSET_BUNDLE_ENABLED || MergeDragons.MergeDragonsAppConfig.IN_BUNDLE_TEST;
        }

        public static ulong GetTotalBytes(IEnumerable<string> bundleNames)
        {
            ulong bytes = 0;
            foreach (string bundleName in bundleNames)
            {
                // Needs the asset map to be loaded, since AssetMap.GetBundleInfo reads its map;
                // names it does not know add 0.
                bytes += AssetMap.GetBundleInfo(bundleName)?.bytes ?? 0;
            }
            return bytes;
        }

        public static ulong GetTotalBytes(IEnumerable<AssetMapBundle> bundleDefs)
        {
            ulong bytes = 0;
            foreach (AssetMapBundle bundleDef in bundleDefs)
            {
                // Null entries add 0.
                bytes += bundleDef?.bytes ?? 0;
            }
            return bytes;
        }

        public static void ClearCache()
        {
            // The bundle service is asked to unload only while playing. Unity's bundle download
            // cache and the persisted asset map JSON are then cleared, while the in-memory asset
            // map stays in use.
            if (Application.isPlaying)
            {
                MergeDragons.GGServices.GetAssetBundleService().UnloadAllAssetBundles();
            }
            Caching.ClearCache();
            AssetMap.ClearCache();
        }

        #endregion

        #region Baked bundles

        private const string BakedBundleListFilename = "include_bundles";

        private static string GetPathToBakedBundleList()
        {
            return Path.Combine("Assets", "Resources", BakedBundleListFilename + ".txt");
        }

        /// <summary>
        /// Cached after the first call. While playing, the list comes from the Resources text
        /// asset; in the editor outside play mode it is read from
        /// Assets/Resources/include_bundles.txt. If neither is found, PrefabDB.CoreAssetBundleNames
        /// is used instead. Blank lines and lines starting with "#" are dropped.
        /// </summary>
        public static List<string> GetBakedAssetBundleNames()
        {
            if (_bakedAssetBundleNames == null)
            {
                string[] lines = null;
                if (Application.isPlaying) {
                    TextAsset bundleList = Resources.Load<TextAsset>(BakedBundleListFilename);
                    if (bundleList != null) {
                        lines = bundleList.text.Split(new [] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
                    }
                } else {
                    string bundleListPath = GetPathToBakedBundleList();
                    if (File.Exists(bundleListPath)) {
                        lines = File.ReadAllLines(bundleListPath);
                    }
                }

                if (lines == null)
                    lines = PrefabDB.CoreAssetBundleNames.ToArray();
                
                _bakedAssetBundleNames = lines.Where(b => !string.IsNullOrEmpty(b) && !b.StartsWith("#")).ToList();
            }
            return _bakedAssetBundleNames;
        }
        
        public static bool IsAssetBundleBaked(AssetMapBundle bundleInfo)
        {
            // If Resources has no asset map this stays null, the load is retried on every call,
            // and the result is false each time.
            if (_bakedAssetMap == null) {
                _bakedAssetMap = AssetMap.GetAssetMapFromResources();
            }
            AssetMapBundle bakedInfo = _bakedAssetMap?.GetBundleInfo(bundleInfo.name);
            
            // A bundle counts as baked only when the baked map has the same name with the same CRC
            // and the name is in the baked list. For example, a remote map giving "ui" a CRC
            // different from the baked copy makes "ui" count as not baked. bundleInfo must be
            // non-null.
            return bakedInfo != null && bakedInfo.crc == bundleInfo.crc && GetBakedAssetBundleNames().Contains(bundleInfo.name);
        }

        #endregion

        
        #region Logging utility

        public static void LogException(System.Exception error, string message)
        {
            // All log helpers share the format "(time) [AssetBundleService] message", where time
            // is Time.time in seconds.
            Debug.LogError(string.Format("({0}) [AssetBundleService] {1}", Time.time, message));
        }

        public static void LogError(string message)
        {
            Debug.LogError(string.Format("({0}) [AssetBundleService] {1}", Time.time, message));
        }

        public static void LogWarning(string message)
        {
            Debug.LogWarning(string.Format("({0}) [AssetBundleService] {1}", Time.time, message));
        }

        /// <summary>
        /// Calls to this method are removed at compile time unless the ADHOC symbol is defined, and
        /// then their arguments are not evaluated either.
        /// </summary>
        [System.Diagnostics.Conditional("ADHOC")]
        public static void LogWarningAdhoc(string message)
        {
            Debug.LogWarning(string.Format("({0}) [AssetBundleService] {1}", Time.time, message));
        }

        [System.Diagnostics.Conditional("ADHOC")]
        public static void LogAdhoc(string message)
        {
            Debug.Log(string.Format("({0}) [AssetBundleService] {1}", Time.time, message));
        }

        /// <summary>
        /// Calls remain only in builds that define UNITY_EDITOR, in the same way as the ADHOC
        /// helpers above.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        public static void LogEditor(string message)
        {
            Debug.Log(string.Format("({0}) [AssetBundleService] {1}", Time.time, message));
        }

        #endregion
    }
}
