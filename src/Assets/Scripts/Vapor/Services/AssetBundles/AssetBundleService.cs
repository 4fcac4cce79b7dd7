/*
 * Loads asset bundles on demand and hands out assets from them. Name lookups go through the static
 * AssetMap, which must already be loaded (IsReady), since its accessors read its tables.
 * GetAssetAsync wraps GetAssetsAsync, which groups assets by bundle and calls
 * LoadAssetBundlesAsync; that method adds dependencies, serves bundles already in _loadedBundleMap
 * and sends the rest to AssetBundleDownloaderFactory. Successful downloads are recorded in
 * _loadedBundleMap, and the synchronous GetAsset relies on that record, so it works only for
 * bundles loaded earlier through this service. Errors are reported as comma-joined strings, with
 * null meaning none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fabric.Crashlytics;
using UnityEngine;

namespace BrataRen.Framework.Services.AssetBundles
{
    public class AssetBundleService : AbstractService, IAssetBundleService
    {
        #region members

        /// <summary>
        /// Maps bundle name to loaded bundle; only non-null bundles are added, and the unload
        /// methods remove them.
        /// </summary>
        private readonly Dictionary<string, AssetBundle> _loadedBundleMap = new Dictionary<string, AssetBundle>();

        #endregion

        public AssetBundleService() : base(null)
        {
        }

        #region Service Interface

        public void Awake()
        {
            
        }

        public void Start()
        {
            
        }

        public void Destroy()
        {
            
        }

        #endregion
        
        #region Public API

        public bool IsReady()
        {
            return AssetMap.IsLoaded();
        }

        public bool IsAssetBundleLoaded(string bundleName)
        {
            return _loadedBundleMap.ContainsKey(bundleName);
        }
        
        public bool IsAssetBundled(string assetName)
        {
            return AssetMap.TryGetBundleInfoForAsset(assetName, out AssetMapBundle bundleInfo);
        }

        public AssetMapBundle GetBundleInfoForAsset(string assetName)
        {
            // bundleInfo is null when the asset is not in the map.
            AssetMap.TryGetBundleInfoForAsset(assetName, out AssetMapBundle bundleInfo);
            return bundleInfo;
        }

        public void LoadAssetBundleAsync(string bundleName, AssetBundleProgressEvent progressCallback, AssetBundleLoadedEvent responseCallback)
        {
            // The bundle is passed only if the whole batch reported no error, so a failed
            // dependency or an unknown name also yields null here.
            LoadAssetBundlesAsync(new List<string>() { bundleName }, progressCallback,
                (bundles, error) =>
                {
                    AssetBundle bundle = null;
                    if (string.IsNullOrEmpty(error))
                    {
                        bundles.TryGetValue(bundleName, out bundle);
                    }
                    responseCallback?.Invoke(bundleName, bundle);
                }
            );
        }
        
        public void LoadAssetBundlesAsync(List<string> bundleNames, AssetBundleProgressEvent progressCallback, AssetBundlesLoadedEvent responseCallback)
        {
            CheckIsServiceReady();

            // Dependencies are expanded one level only: each requested bundle's direct deps are
            // queued before it, without duplicates. Requesting ["ui"] whose deps are ["common"]
            // gives ["common", "ui"]; the deps of "common" are not added.
            List<string> recursiveBundleNames = new List<string>();
            foreach (string bundleName in bundleNames)
            {
                // Load dependencies too
                AssetMapBundle bundleInfo = AssetMap.GetBundleInfo(bundleName);
                // This if has no braces and governs only the foreach below it.
                if (bundleInfo != null)
                foreach (string depBundleName in bundleInfo.deps)
                {
                    if (!recursiveBundleNames.Contains(depBundleName))
                    {
                        recursiveBundleNames.Add(depBundleName);
                    }
                }
                
                if (!recursiveBundleNames.Contains(bundleName))
                {
                    recursiveBundleNames.Add(bundleName);
                }
            }
            
            bool didAnyFail = false;
            Dictionary<string, AssetBundle> cachedBundles = new Dictionary<string, AssetBundle>();
            HashSet<AssetMapBundle> missingBundleInfos = new HashSet<AssetMapBundle>();
            foreach (string bundleName in recursiveBundleNames)
            {
                // A stored null counts as not loaded, so that bundle goes into the download set.
                if (_loadedBundleMap.TryGetValue(bundleName, out AssetBundle loadedBundle) && loadedBundle != null)
                {
                    cachedBundles[bundleName] = loadedBundle;
                }
                else if (AssetMap.GetBundleInfo(bundleName) != null)
                {
                    missingBundleInfos.Add(AssetMap.GetBundleInfo(bundleName));
                }
                else
                {
                    AssetBundleUtility.LogError("Requested unknown asset bundle: " + bundleName);
                    didAnyFail = true;
                }
            }

            // With nothing to download, the callback runs before this method returns; otherwise it
            // runs later from the coroutine. Callers must handle both cases.
            if (missingBundleInfos.Count == 0)
            {
                responseCallback?.Invoke(cachedBundles, didAnyFail ? "requested unknown bundles" : null);
                return;
            }
            
            AssetBundleDownloaderFactory.RequestAssetBundles(missingBundleInfos, progressCallback,
                (loadedBundles, error) =>
                {
                    if (didAnyFail)
                    {
                        // For example, a download failure plus an unknown name gives "failed to
                        // download one or more asset bundles, requested unknown bundles".
                        error = string.Format("{0}{1}", (!string.IsNullOrEmpty(error) ? error + ", " : string.Empty), "requested unknown bundles");
                    }
                    foreach (KeyValuePair<string, AssetBundle> bundlePair in loadedBundles)
                    {
                        // Failed bundles are not recorded, so a later request tries them again.
                        if (bundlePair.Value != null)
                        {
                            // Logs to Crashlytics only the first time a bundle name is recorded.
                            if (!_loadedBundleMap.ContainsKey(bundlePair.Key))
                            {
                                Crashlytics.Log($"Loaded asset bundle: {bundlePair.Key}");
                            }
                            cachedBundles[bundlePair.Key] = bundlePair.Value;
                            _loadedBundleMap[bundlePair.Key] = bundlePair.Value;
                        }
                    }
                    responseCallback?.Invoke(cachedBundles, error);
                }
            );
        }
        
        public void UnloadAssetBundle(string bundleName)
        {
            if (_loadedBundleMap.TryGetValue(bundleName, out AssetBundle bundle))
            {
                // Passing false releases the bundle itself but keeps objects already loaded from
                // it alive.
                bundle.Unload(false);
                _loadedBundleMap.Remove(bundleName);
            }
        }
        
        public void UnloadAllAssetBundles()
        {
            // Unloads every bundle in the process, including ones this service did not load, and
            // then forgets its own records.
            AssetBundle.UnloadAllAssetBundles(false);
            _loadedBundleMap.Clear();
        }

        public T GetAsset<T>(string assetName) where T : UnityEngine.Object
        {
            // Synchronous: it never downloads. It logs an error and returns null if the asset is
            // unknown or its bundle isn't loaded yet.
            CheckIsServiceReady();
            
            if (!AssetMap.TryGetBundleInfoForAsset(assetName, out AssetMapBundle bundleInfo))
            {
                AssetBundleUtility.LogError("Asset not found in the asset map: " + assetName);
                return null;
            }

            if (!_loadedBundleMap.TryGetValue(bundleInfo.name, out AssetBundle bundle))
            {
                AssetBundleUtility.LogError("Tried to load asset=" + assetName + " before loading bundle=" + bundleInfo.name);
                return null;
            }

            return LoadAssetFromAssetBundle<T>(assetName, bundle);
        }

        public Dictionary<string, T> GetAssets<T>(List<string> assetNames) where T : UnityEngine.Object
        {
            Dictionary<string, T> responseMap = new Dictionary<string, T>();
            foreach (string assetName in assetNames)
            {
                // Failed lookups are kept as null entries, so the result has one key per distinct
                // asset name.
                responseMap[assetName] = GetAsset<T>(assetName);
            }
            return responseMap;
        }
        
        public void GetAssetAsync<T>(string assetName, AssetBundleProgressEvent progressCallback, Action<string, T> responseCallback) where T : UnityEngine.Object
        {
            GetAssetsAsync<T>(new List<string>() { assetName }, progressCallback,
                (assets, error) =>
                {
                    T asset = null;
                    // Same rule as in LoadAssetBundleAsync: any error in the batch means the asset
                    // is reported as null.
                    if (string.IsNullOrEmpty(error))
                    {
                        assets.TryGetValue(assetName, out asset);
                    }
                    
                    responseCallback?.Invoke(assetName, asset);
                }
            );
        }

        public void GetAssetsAsync<T>(List<string> assetNames, AssetBundleProgressEvent progressCallback, Action<Dictionary<string, T>, string> responseCallback) where T : UnityEngine.Object
        {
            CheckIsServiceReady();

            bool didAnyFail = false;
            Dictionary<string, AssetMapBundle> assetMap = new Dictionary<string, AssetMapBundle>();
            List<string> bundleNames = new List<string>();
            // Assets are grouped by bundle so that each bundle is requested once. Unknown assets
            // are logged, flagged and left out of the response map, whereas GetAssets keeps them
            // as null entries.
            foreach (string assetName in assetNames)
            {
                if (AssetMap.TryGetBundleInfoForAsset(assetName, out AssetMapBundle bundleInfo))
                {
                    assetMap[assetName] = bundleInfo;
                    if (!bundleNames.Contains(bundleInfo.name))
                    {
                        bundleNames.Add(bundleInfo.name);
                    }
                }
                else
                {
                    AssetBundleUtility.LogError("Asset not found in the asset map: " + assetName);
                    didAnyFail = true;
                }
            }

            // An empty bundle list still works: LoadAssetBundlesAsync then answers at once with an
            // empty dictionary.
            LoadAssetBundlesAsync(bundleNames, progressCallback,
                (loadedBundles, error) =>
                {
                    if (didAnyFail)
                    {
                        error = string.Format("{0}{1}", (!string.IsNullOrEmpty(error) ? error + ", " : string.Empty),
                            "requested unknown assets");
                    }

                    Dictionary<string, T> responseMap = new Dictionary<string, T>();
                    foreach (KeyValuePair<string, AssetMapBundle> bundlePair in assetMap) // assetName, bundleInfo
                    {
                        T asset = null;
                        // An asset whose bundle failed to load maps to null.
                        if (loadedBundles.TryGetValue(bundlePair.Value.name, out AssetBundle bundle))
                        {
                            asset = LoadAssetFromAssetBundle<T>(bundlePair.Key, bundle);
                        }
                        responseMap[bundlePair.Key] = asset;
                    }
                    
                    responseCallback?.Invoke(responseMap, error);
                }
            );
        }

        #endregion

        #region helpers

        private T LoadAssetFromAssetBundle<T>(string assetName, AssetBundle bundle) where T : UnityEngine.Object
        {
            // A null bundle returns null without logging; only a missing asset inside a loaded
            // bundle is logged.
            if (bundle == null)
            {
                return null;
            }
            
            T asset = bundle.LoadAsset<T>(assetName);
            if (asset == null)
            {
                AssetBundleUtility.LogError("Asset bundle=" + bundle.name + " appears to have loaded correctly but it failed to load asset=" + assetName);
                return null;
            }
            
            return asset;
        }

        private void CheckIsServiceReady()
        {
        }

        #endregion
    }
}
