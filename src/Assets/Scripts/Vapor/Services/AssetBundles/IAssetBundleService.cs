using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Services.AssetBundles
{
    /// <summary>
    /// Loads the game's asset bundles (baked or from the CDN, per the asset map) and the assets inside them.
    /// </summary>
    public interface IAssetBundleService : IService
    {
        bool IsReady();

        bool IsAssetBundleLoaded(string bundleName);

        bool IsAssetBundled(string assetName);

        AssetMapBundle GetBundleInfoForAsset(string assetName);

        void LoadAssetBundleAsync(string bundleName, AssetBundleProgressEvent progressCallback, AssetBundleLoadedEvent responseCallback);

        void LoadAssetBundlesAsync(List<string> bundleNames, AssetBundleProgressEvent progressCallback, AssetBundlesLoadedEvent responseCallback);

        void UnloadAssetBundle(string bundleName);

        void UnloadAllAssetBundles();

        T GetAsset<T>(string assetName) where T : UnityEngine.Object;

        Dictionary<string, T> GetAssets<T>(List<string> assetNames) where T : UnityEngine.Object;

        void GetAssetAsync<T>(string assetName, AssetBundleProgressEvent progressCallback, Action<string, T> responseCallback) where T : UnityEngine.Object;

        void GetAssetsAsync<T>(List<string> assetNames, AssetBundleProgressEvent progressCallback, Action<Dictionary<string, T>, string> responseCallback) where T : UnityEngine.Object;
    }
}
