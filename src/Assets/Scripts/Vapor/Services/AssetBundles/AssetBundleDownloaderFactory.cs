/*
 * Downloads a set of bundles in one coroutine attached to the scene, then reports combined
 * progress and a single result. A static map shares one AssetBundleDownloader per bundle name. A
 * batch requesting a bundle that another batch is already fetching adds its listeners to that
 * downloader instead of starting a second one. The batch then starts and waits on its downloaders
 * one after another, drops finished ones from the shared map and passes every result, null entries
 * included, to the response callback.
 */
using System.Collections;
using System.Collections.Generic;
using BrataRen.Framework.SceneAttach;
using UnityEngine;

namespace BrataRen.Framework.Services.AssetBundles
{
    public static class AssetBundleDownloaderFactory
    {
        /// <summary>
        /// Keyed by bundle name; an entry lives from its first request until some batch waiting on
        /// it sees it done.
        /// </summary>
        private static Dictionary<string, AssetBundleDownloader> _activeDownloads = new Dictionary<string, AssetBundleDownloader>();
        
        public static Coroutine RequestAssetBundles(HashSet<AssetMapBundle> bundleDefs, AssetBundleProgressEvent progressCallback, AssetBundlesLoadedEvent responseCallback)
        {
            return SceneAttachment.AttachCoroutine(RequestAssetBundlesCoroutine(bundleDefs, progressCallback, responseCallback));
        }

        private static IEnumerator RequestAssetBundlesCoroutine(HashSet<AssetMapBundle> bundleDefs, AssetBundleProgressEvent progressCallback, AssetBundlesLoadedEvent responseCallback)
        {
            int COUNT_REQUEST_FRAMES = 0;
            bool didAnyFail = false;
            ulong currentBytes = 0;
            float totalProgress = 0.0f;
            ulong totalBytes = AssetBundleUtility.GetTotalBytes(bundleDefs);
            Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>();
            List<AssetBundleDownloader> downloaders = new List<AssetBundleDownloader>();
            foreach (AssetMapBundle bundleDef in bundleDefs)
            {
                AssetBundleDownloader downloader;
                if (!_activeDownloads.TryGetValue(bundleDef.name, out downloader))
                {
                    downloader = new AssetBundleDownloader(bundleDef);
                    downloader.AddListeners(
                        null,
                        (bundleName, bundle) =>
                        {
                            // empty handler required because this is the first handler to be invoked; this way all
                            // remaining handlers will be invoked correctly
                        }
                    );
                    _activeDownloads.Add(bundleDef.name, downloader);
                }
                
                // These listeners capture this batch's locals. Progress is the bytes of finished
                // bundles plus the bytes reported for the current one, over the batch total: with
                // totalBytes 1000, a finished 400-byte bundle and 300 bytes reported,
                // totalProgress is 0.7.
                downloader.AddListeners(
                    (progress, bytes, name) =>
                    {
                        totalProgress = (float)(currentBytes + bytes) / totalBytes;
                        progressCallback?.Invoke(totalProgress, currentBytes + bytes, name);
                    },
                    (bundleName, bundle) =>
                    {
                        // A null bundle marks failure but is still stored under its name, so the
                        // caller can see which bundle failed.
                        if (bundle == null)
                        {
                            didAnyFail = true;
                        }
                        loadedBundles[bundleName] = bundle;

                        // Adds the full declared size even on failure, so progress for later
                        // bundles counts on from the end of this one.
                        currentBytes += bundleDef.bytes;
                    }
                );

                downloaders.Add(downloader);
            }

            foreach (AssetBundleDownloader downloader in downloaders)
            {
                // A downloader already running for another batch is waited on, not restarted; the
                // next downloader starts only after this one is done.
                if (!downloader.isRunning)
                {
                    downloader.Run();
                }
                
                while (!downloader.isDone)
                {
                    COUNT_REQUEST_FRAMES++;
                    yield return null;
                }
            }

            foreach (AssetBundleDownloader downloader in downloaders)
            {
                // Removes the shared entry only if it is still registered and finished.
                if (_activeDownloads.TryGetValue(downloader.BundleInfo.name, out var active) && active.isDone)
                {
                    _activeDownloads.Remove(downloader.BundleInfo.name);
                }
            }
            responseCallback?.Invoke(loadedBundles, didAnyFail ? "failed to download one or more asset bundles" : null);
        }
    }
}
