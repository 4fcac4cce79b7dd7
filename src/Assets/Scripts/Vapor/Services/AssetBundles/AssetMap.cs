/*
 * Keeps the process-wide asset map: the list of bundles with their versions, CRCs, sizes, assets
 * and dependencies, plus an asset-name-to-bundle lookup built from it. Load picks a source once.
 * When downloads are enabled, a coroutine asks the server for the current version and downloads
 * that map only if it is newer than both the PlayerPrefs copy and the copy baked into Resources,
 * then caches its JSON. Otherwise, or on any failure, the newer of the cached and baked copies
 * wins. Every path ends in FinalizeAssetMap; until then the accessors dereference null fields and
 * throw, so callers check IsLoaded first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.SceneAttach;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace BrataRen.Framework.Services.AssetBundles
{
    public static class AssetMap
    {
        /// <summary>
        /// Moves from NotLoaded to Loading in Load and to Loaded in FinalizeAssetMap; only Reload
        /// moves it back.
        /// </summary>
        private enum State {
            NotLoaded,
            Loading,
            Loaded,
        }
        
        private static AssetMapObject _assetMap = null;
        private static Dictionary<string, AssetMapBundle> _assetDictionary = null;
        
        private static State _loadState = State.NotLoaded;
        
        public static bool IsLoaded()
        {
            return _loadState == State.Loaded;
        }

        public static void Load()
        {
            // Loading counts too, so a second call during a remote fetch is rejected rather than
            // starting another fetch.
            if (_loadState != State.NotLoaded)
            {
                AssetBundleUtility.LogError("Trying to load asset map again! If this was intentional, use Reload() instead. Current state: " + _loadState);
                return;
            }

            // Set before any async work, so the guard above already sees it while the coroutine
            // runs.
            _loadState = State.Loading;
            
            // Records network reachability in Globals before the source is chosen.
            Globals.RecordKey("network", Application.internetReachability.ToString());
            
            if (AssetBundleUtility.IsAssetBundleDownloadEnabled())
            {
                SceneAttachment.AttachCoroutine(LoadRemoteAssetMap());
            }
            else
            {
                LoadLocalAssetMap();
            }
        }

        public static void Reload()
        {
            // Clears the state and tables first so that the guard in Load lets this call through.
            _loadState = State.NotLoaded;
            _assetMap = null;
            _assetDictionary = null;
            Load();
        }
        
        public static long GetVersion()
        {
            return _assetMap.version;
        }
        
        /// <summary>
        /// Set by FinalizeAssetMap to "C", "L" or "R" for the cached, local (baked) or remote map.
        /// </summary>
        public static string VersionSource { get; set; }

        public static AssetMapBundle GetBundleInfo(string bundleName)
        {
            return _assetMap.GetBundleInfo(bundleName);
        }

        public static bool TryGetBundleInfoForAsset(string assetName, out AssetMapBundle bundleItem)
        {
            return _assetDictionary.TryGetValue(assetName, out bundleItem);
        }
        
        public static List<string> GetAssetList()
        {
            // Returns a new list on each call.
            return _assetDictionary.Keys.ToList();
        }

        public static List<string> GetAllAssetBundleNames()
        {
            return _assetMap.bundles.Select(b => b.name).ToList();
        }

        public static void ClearCache()
        {
            // Only the persisted JSON is deleted; the map already in memory stays in use.
            ClearCachedAssetMapJson();
        }

        private static void LoadLocalAssetMap()
        {
            // check to see if we've cached remote version that is newer than baked version
            AssetMapObject cachedMap = GetAssetMapFromCache();
            AssetMapObject localMap = GetAssetMapFromResources();
            
            LoadLocalAssetMap(cachedMap, localMap);
        }

        private static void LoadLocalAssetMap(AssetMapObject cachedMap, AssetMapObject localMap)
        {
            // Ties go to the cache: cached 5 and baked 5 selects the cached map and records "C_5",
            // while cached 4 and baked 5 records "L_5". The baked map must exist, since its
            // version is read on both branches.
            if (cachedMap != null && cachedMap.version >= localMap.version)
            {
                Globals.RecordKey("asset_map_version", $"C_{cachedMap.version}");
                FinalizeAssetMap(cachedMap, "C");
            }
            else
            {
                Globals.RecordKey("asset_map_version", $"L_{localMap.version}");
                FinalizeAssetMap(localMap, "L");
            }
        }

        private static IEnumerator LoadRemoteAssetMap()
        {
            // get version number from remote
            long remoteVersion = -1;
            // Yielding the nested enumerator makes the Unity coroutine wait for it; remoteVersion
            // stays -1 unless a valid version arrives.
            yield return GetAssetMapVersionFromRemote(v => { remoteVersion = v; });
            Globals.RecordKey("remote_assetmap_version", remoteVersion.ToString());
            
            // check to see if we've cached remote version that is newer than baked version
            AssetMapObject cachedMap = GetAssetMapFromCache();
            // In the check below, a missing cached map makes cachedMap?.version >= remoteVersion
            // evaluate to false, so the negation is true and the cache does not block the
            // download. Example: remote 7, cached 6 and baked 5 downloads the map, while remote 7
            // with cached 7, or a remote of -1, takes the local branch.
            AssetMapObject localMap = GetAssetMapFromResources();
            
            // fetch new remote version only if it's greater than cached version and greater than baked version
            if (remoteVersion > 0 && !(cachedMap?.version >= remoteVersion) && localMap.version < remoteVersion)
            {
                
                // fetch new remote version
                yield return GetAssetMapFromRemote(remoteVersion, (remoteMapJSON, remoteMap) =>
                {
                    Globals.RecordKey("asset_map_version", $"R_{remoteMap.version}");
                    
                    SetCachedAssetMapJson(remoteMapJSON);
                    FinalizeAssetMap(remoteMap, "R");
                }, () =>
                {
                    string message = "Failed to load asset map from remote -- fallback to local";
                    Globals.RecordLog(message);
                    AssetBundleUtility.LogError(message);
                    // Re-reads the cache and Resources and picks the newer copy, as when downloads
                    // are off.
                    LoadLocalAssetMap();
                });
            }
            else // otherwise, use local version
            {
                Globals.RecordLog(string.Format("Choose local assetmap over remote: remote={0}, cached={1}, local={2}", remoteVersion, cachedMap?.version, localMap.version));
                LoadLocalAssetMap(cachedMap, localMap);
            }
        }

        
        private static IEnumerator GetAssetMapVersionFromRemote(System.Action<long> callback)
        {
            // Asks for the version matching this app build: <endpoint>/version/<app version>.
            string url = string.Format("{0}/version/{1}", AssetBundleUtility.EndPointUrl, GGApp.AppVersion);

            // With one try the loop runs once and skips the 0.5 s pause; a larger starting count
            // gives retries with that pause between them.
            int numTries = 1;
            while (numTries > 0)
            {
                Globals.RecordLog(string.Format("Fetching assetmap version, url={0}", url));
                
                using(UnityWebRequest uwr = UnityWebRequest.Get(url))
                {
                    // The timeout is in seconds; the response body must parse as a long.
                    uwr.timeout = 3;
                    
                    yield return uwr.SendWebRequest();

                    if (uwr.isNetworkError || uwr.isHttpError)
                    {
                        string message = $"Failed to fetch assetmap version, webrequest error: {uwr.error}";
                        Globals.RecordLog(message);
                        AssetBundleUtility.LogError(message);
                        numTries--;
                    }
                    else
                    {
                        string versionString = DownloadHandlerBuffer.GetContent(uwr);
                        long remoteVersion = -1;
                        if (!string.IsNullOrEmpty(versionString) && long.TryParse(versionString, out remoteVersion))
                        {
                            callback(remoteVersion);
                            yield break;
                        }
                        else
                        {
                            string message = $"Server returned invalid assetmap version: {versionString}";
                            Globals.RecordException("InvalidAssetMapVersion", message, null);
                            AssetBundleUtility.LogError(message);
                            numTries--;
                        }
                    }
                }

                if (numTries > 0)
                {
                    yield return new WaitForSeconds(0.5f);
                }
            }
            
            string failMessage = "Failed to fetch assetmap version too many times -- giving up!";
            Globals.RecordLog(failMessage);
            AssetBundleUtility.LogError(failMessage);
            // The -1 tells LoadRemoteAssetMap to stay with the local copies.
            callback(-1);
        }

        private static IEnumerator GetAssetMapFromRemote(long version, System.Action<string, AssetMapObject> successCallback, System.Action failureCallback)
        {
            // For example, version 7 on Android gives <endpoint>/7/assetmap_a.json.
            string url = string.Format("{0}/{1}/{2}", AssetBundleUtility.EndPointUrl, version, AssetBundleUtility.GetAssetMapFilename());
            
            int numTries = 1;
            while (numTries > 0)
            {
                Globals.RecordLog("Downloading asset map, url=" + url);
                
                using(UnityWebRequest uwr = UnityWebRequest.Get(url))
                {
                    yield return uwr.SendWebRequest();

                    if (uwr.isNetworkError || uwr.isHttpError)
                    {
                        AssetBundleUtility.LogError("Failed to download remote asset map, reason: " + uwr.error);
                        Globals.RecordLog("Failed to download remote asset map, reason: " + uwr.error);
                        numTries--;
                    }
                    else
                    {
                        // The raw JSON is passed on along with the parsed map so the caller can
                        // persist exactly what was served.
                        string remoteMapJSON = DownloadHandlerBuffer.GetContent(uwr);
                        AssetMapObject remoteMap = DeserializeAssetMapFromJson(remoteMapJSON);
                        // A null result, whether from an exception caught in
                        // DeserializeAssetMapFromJson or from JSON that parses to null, counts as
                        // a failed attempt.
                        if (remoteMap != null)
                        {
                            successCallback(remoteMapJSON, remoteMap);
                            yield break;
                        }
                        else
                        {
                            AssetBundleUtility.LogError("Failed to download remote asset map, reason: received invalid json=" + remoteMapJSON);
                            Globals.RecordException("InvalidAssetMapJson", remoteMapJSON, null);
                            numTries--;
                        }
                    }
                }
                
                if (numTries > 0)
                {
                    yield return new WaitForSeconds(0.5f);
                }
            }
            
            AssetBundleUtility.LogError("Failed to download remote asset map too many times -- giving up!");
            
            Globals.RecordException("AssetMapDownloadFail", "Failed to download remote asset map", null);
            failureCallback();
        }

        private static AssetMapObject GetAssetMapFromCache()
        {
            string cachedMapJSON = GetCachedAssetMapJson();
            // Nothing stored gives null here, since the lookup falls back to an empty string.
            if (!string.IsNullOrEmpty(cachedMapJSON))
            {
                return DeserializeAssetMapFromJson(cachedMapJSON);
            }
            return null;
        }

        /// <summary>
        /// Also used by AssetBundleUtility to compare against the baked bundles. Returns null when
        /// the text asset is missing or empty, logging an error, or when its JSON fails to parse.
        /// </summary>
        public static AssetMapObject GetAssetMapFromResources()
        {
            TextAsset bakedMapJSON = Resources.Load<TextAsset>(AssetBundleUtility.GetAssetMapFilenameWithoutExtension());

            if (bakedMapJSON != null && !string.IsNullOrEmpty(bakedMapJSON.text))
            {
                return DeserializeAssetMapFromJson(bakedMapJSON.text);
            }
            AssetBundleUtility.LogError("Failed to load asset map from resources: file not found.");

            return null;
        }

        private static void FinalizeAssetMap(AssetMapObject map, string source)
        {
            VersionSource = source;
            _assetMap = map;
            // The lookup is built before the state changes, so IsLoaded never reports true while
            // the table is missing.
            _assetDictionary = map.CreateAssetLookupTable();
            _loadState = State.Loaded;
        }

        #region Persistence

        private static string GetAssetMapPersistenceKey()
        {
            // One key per platform suffix, so maps for different platforms don't overwrite each
            // other.
            return "MD_ASSETMAP_JSON_" + AssetBundleUtility.GetPlatformSuffix();
        }

        private static string GetCachedAssetMapJson()
        {
            return PlayerPrefs.GetString(GetAssetMapPersistenceKey(), string.Empty);
        }
        
        private static void SetCachedAssetMapJson(string json)
        {
            PlayerPrefs.SetString(GetAssetMapPersistenceKey(), json);
            // Save writes to disk at once rather than waiting for Unity to do so on quit.
            PlayerPrefs.Save();
        }
        
        private static void ClearCachedAssetMapJson()
        {
            PlayerPrefs.DeleteKey(GetAssetMapPersistenceKey());
            PlayerPrefs.Save();
        }

        private static AssetMapObject DeserializeAssetMapFromJson(string json)
        {
            try
            {
                // Any parse error is logged, reported through Globals and turned into null, so
                // callers treat corrupt JSON like a missing map.
                return JsonConvert.DeserializeObject<AssetMapObject>(json);
            }
            catch (System.Exception e)
            {
                string errorMessage = string.Format("Failed to deserialize asset map from json, error={0}, json={1}", e, json);
                AssetBundleUtility.LogError(errorMessage);
                Globals.RecordException("CorruptAssetMapJson", errorMessage, null);
                return null;
            }
        }
            
        #endregion
    }
}
