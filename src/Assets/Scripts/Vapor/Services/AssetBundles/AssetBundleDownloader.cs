using System.Collections;
using BrataRen.Framework.SceneAttach;
using UnityEngine;
using UnityEngine.Networking;

namespace BrataRen.Framework.Services.AssetBundles
{
    /// <summary>
    /// Loads one asset bundle: from the streaming assets when it is baked into the build with the same crc,
    /// else from the CDN (AssetBundleUtility.EndPointUrl/&lt;name&gt;&lt;platform suffix&gt;, cached by version and crc).
    /// Several callers may listen to one download; each listener is called once when it ends.
    /// </summary>
    public class AssetBundleDownloader
    {
        public AssetMapBundle BundleInfo { get; private set; }
        public bool isRunning { get; private set; }
        public bool isDone { get; private set; }
        public AssetBundle Bundle { get; private set; }

        private AssetBundleProgressEvent _onProgress;
        private AssetBundleLoadedEvent _onLoaded;

        public AssetBundleDownloader(AssetMapBundle bundleInfo)
        {
            BundleInfo = bundleInfo;
        }

        public void AddListeners(AssetBundleProgressEvent progressCallback, AssetBundleLoadedEvent loadedCallback)
        {
            if (isDone)
            {
                // The download already ended: answer at once
                progressCallback?.Invoke(1f, BundleInfo.bytes, BundleInfo.name);
                loadedCallback?.Invoke(BundleInfo.name, Bundle);
                return;
            }
            if (progressCallback != null)
                _onProgress += progressCallback;
            if (loadedCallback != null)
                _onLoaded += loadedCallback;
        }

        public Coroutine Run()
        {
            if (isRunning || isDone)
                return null;
            isRunning = true;
            return SceneAttachment.AttachCoroutine(RunCoroutine());
        }

        private IEnumerator RunCoroutine()
        {
            if (AssetBundleUtility.IsAssetBundleBaked(BundleInfo))
            {
                AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(AssetBundleUtility.GetPathToStreamingAssetsBundle(BundleInfo.name));
                yield return request;
                Bundle = request.assetBundle;
            }
            else if (AssetBundleUtility.IsAssetBundleDownloadEnabled())
            {
                string url = AssetBundleUtility.EndPointUrl + "/" + BundleInfo.name + AssetBundleUtility.GetPlatformSuffix();
                using (UnityWebRequest uwr = UnityWebRequestAssetBundle.GetAssetBundle(url, BundleInfo.version, BundleInfo.crc))
                {
                    UnityWebRequestAsyncOperation operation = uwr.SendWebRequest();
                    while (!operation.isDone)
                    {
                        _onProgress?.Invoke(uwr.downloadProgress, (ulong)(uwr.downloadProgress * BundleInfo.bytes), BundleInfo.name);
                        yield return null;
                    }

                    if (uwr.isNetworkError || uwr.isHttpError)
                    {
                        AssetBundleUtility.LogError("Failed to download asset bundle=" + BundleInfo.name + " url=" + url + " error=" + uwr.error);
                    }
                    else
                    {
                        Bundle = DownloadHandlerAssetBundle.GetContent(uwr);
                    }
                }
            }
            else
            {
                AssetBundleUtility.LogWarning("Asset bundle downloads are disabled, cannot load bundle=" + BundleInfo.name);
            }

            if (Bundle != null)
            {
                _onProgress?.Invoke(1f, BundleInfo.bytes, BundleInfo.name);
            }

            isRunning = false;
            isDone = true;

            AssetBundleLoadedEvent onLoaded = _onLoaded;
            _onLoaded = null;
            _onProgress = null;
            onLoaded?.Invoke(BundleInfo.name, Bundle);
        }
    }
}
