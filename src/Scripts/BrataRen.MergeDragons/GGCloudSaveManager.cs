/*
 * Runs multi-device cloud save. On startup it authenticates and checks that the player is still
 * active; it can also activate against a Facebook token, settle a local/remote save mismatch,
 * upload save data and track which save ids still await upload. Activation state lives in the
 * persistent DB key is_cloud_sync_enabled. The pending-id set is written to GGPersistance under
 * pending_data after every change, so an interrupted sync resumes on the next launch. Backend
 * failures are checked for deactivation and then for the one-time device-mapping repair in
 * GGCloudSaveFix before being reported. Save allows one upload at a time and records its outcome
 * in lastSync and lastSuccessfullSync.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using BrataRen.Framework.Services.GameBackend;

namespace BrataRen.MergeDragons
{
    /// <summary>
    ///   <para>Performs the full logic for cloud save (multi-device sync) operation</para>
    /// </summary>
    public class GGCloudSaveManager
    {
        /// <summary>
        /// A timestamp plus failure flag; lastSuccessfullSync is stamped with the current time on
        /// each successful upload, while lastSync carries its first recorded time forward.
        /// </summary>
        public struct SyncInfo
        {
            public DateTime time;
            public bool didFail;

            public SyncInfo(DateTime time, bool didFail)
            {
                this.time = time;
                this.didFail = didFail;
            }
        }

        /// <summary>
        /// Output of SplitMigratedData: entries that decoded to gzipped sync objects, and entries
        /// kept as raw bytes.
        /// </summary>
        public struct CloudSaveSplitData
        {
            public Dictionary<string, byte[]> dataBinary;
            public Dictionary<string, GGSyncObject> dataSyncObject;
        }

        public enum Result
        {
            Success,
            Fail_NotAuthenticated,
            Mismatch_Found,
            Fail_Backend,
            Apply_Fix_Fail,
            Fail_Mismatch_Not_Created,
        }

        public const int k_firstTimeConnectGemBonus = 25;

        /// <summary>
        /// Save ids not yet confirmed as uploaded, mirrored to storage by every method that changes
        /// it.
        /// </summary>
        HashSet<string> pendingData = new HashSet<string>();

        /// <summary>
        /// isReady only reflects backend authentication; isActive is the stored cloud-sync switch
        /// and survives restarts.
        /// </summary>
        public bool isReady { get { return backend.IsAuthenticated; } }

        public bool isActive
        {
            get { return GGServices.GetDB().GetBool("is_cloud_sync_enabled"); }
            private set
            {
                GGServices.GetDB().SetBool("is_cloud_sync_enabled", value);
            }

        }

        public bool collectedFirstTimeGemBonus
        {
            get { return GGServices.GetDB().GetBool("collected_fb_first_time_gem_bonus"); }
            set { GGServices.GetDB().SetBool("collected_fb_first_time_gem_bonus", value); }
        }

        public bool isSyncing { get; private set; }
        public SyncInfo? lastSync { get; private set; }
        public SyncInfo? lastSuccessfullSync { get; private set; }
        /// <summary>
        /// Reports failure while any id is still pending, even if the last upload succeeded, or
        /// when the last recorded sync failed or was interrupted.
        /// </summary>
        public bool didLastSyncFail { get
        {
                return HasPending() || (lastSync.HasValue && lastSync.Value.didFail);
        } }

        static IGameBackendService backend { get { return GGServices.GetGameBackendService(); } }

        /// <summary>
        /// Each branch below ends by invoking callback once, including every failure, so startup
        /// can always continue.
        /// </summary>
        public void Initialize(Action callback)
        {
            // A last_sync_time value stored as a Windows file time is converted into
            // lastSuccessfullSync and the key removed, so this conversion runs only on the first
            // launch that finds it.
            if (GGServices.GetDB().HasKey("last_sync_time"))
            {
                Log("[CloudSave] Migrating from previous sync time bookkeeping to the new one.");
                var timeTicks = GGServices.GetDB().GetLong("last_sync_time");
                var time = DateTime.FromFileTime(timeTicks);
                lastSuccessfullSync = new SyncInfo(time, false);

                GGServices.GetDB().Remove("last_sync_time");
            }

            //did we leave the game while syncing? resume from where we left off.
            var pendingDataFromDb = GGPersistance.GetObject<HashSet<string>>("pending_data");
            // Replaces the empty set with the stored one, so ids left pending when the app stopped
            // count toward didLastSyncFail.
            if (pendingDataFromDb != null)
            {
                Log("[CloudSave] There are " + pendingDataFromDb.Count + " pending data: (" + string.Join(", ", pendingDataFromDb.ToArray()) + ")");
                pendingData = pendingDataFromDb;
            }

            var authModule = backend.GetModule<global::BrataRen.Framework.Services.GameBackend.Authentication.AuthenticationGBSModule>();
            if (authModule != null)
            {
                authModule.Authenticate(() =>
                {
                    Log("[CloudSave] Backend successfully authenticated");
                    if (isActive)
                    {
                        Log("[CloudSave] Cloud sync is active, will check if player is active");
                        // Inside this lambda isActive is the server's answer, shadowing the
                        // property. Reaching it also records a successful request, which later
                        // lets a user-data-not-found error trigger the repair.
                        GameBackend.AuthenticationModule.IsPlayerActive((isActive, reason) =>
                        {
                            GGCloudSaveFix.OnSuccessfullRequest();

                            if (!isActive)
                            {
                                Log("[CloudSave] Player is not active with reason: " + reason);
                                Deactivate();
                            }
                            else
                            {
                                Log("[CloudSave] Player is still active");
                            }

                            callback?.Invoke();
                        }
                        ,(ex) => {

                            // Player deactivated condition
                            if (GGCloudHandler.ShouldDeactivatePlayer(ex))
                            {
                                Log("[CloudSave] Fatal error while checking if player is active. Deactivating device: " + ex);
                                Deactivate();
                                callback?.Invoke();
                            }
                            // Should apply fix condition
                            else if (GGCloudSaveFix.ShouldApplyFix(ex))
                            {
                                // apply fix
                                GGCloudSaveFix.ApplyFix((isPlayerActive) => 
                                {

                                    // The repair reports false on any failure, so the device is
                                    // deactivated in that case; callback runs either way.
                                    if (!isPlayerActive)
                                    {
                                        Log("[CloudSave] Error after applying fix. Deactivating device: " +ex);
                                        Deactivate();
                                    }

                                    // stop fixing loop
                                    callback?.Invoke();
                                });
                            }
                            else
                            {
                                Log("[CloudSave] Device mapping won't be tried");
                                Log("[CloudSave] Error while checking if player is active: " +ex);
                                callback?.Invoke();
                            }

                        });
                    }
                    else
                    {
                        callback?.Invoke();
                    }
                }, (ex) =>
                {
                    Log("[CloudSave] Error while authenticating to backend: " + ex);
                    callback?.Invoke();
                });
            }
            else
            {
                Log("[CloudSave] Enabling cloud save failed! GameBackend Authentication module is not ready!");
                callback?.Invoke();
            }

        }

        /// <summary>
        /// Requires backend authentication. On success, remote save data counts as a mismatch and
        /// isActive is left unchanged until ResolveMismatch settles it; with no remote data cloud
        /// save turns on at once. A backend error either runs the repair, whose result sets
        /// isActive, or sets isActive false and reports Fail_Backend.
        /// </summary>
        public void Activate(string i_accessToken, Action<Result, GGCloudSaveMismatch> callback)
        {
            if (!isReady)
            {
                Log("[CloudSave] Is not authenticated with backend");
                callback?.Invoke(Result.Fail_NotAuthenticated, null);
                return;
            }

            GameBackend.PersistencyModule.SyncDataWithFacebookAuth(i_accessToken, (remoteData) =>
            {
                Log("[CloudSave] Activation successfull");

                GGCloudSaveFix.OnSuccessfullRequest();

                if (GGCloudHandler.HasRemoteSaveData(remoteData))
                {
                    Log("[CloudSave] Mismatch!");

                    // With a null callback a mismatch produces no further action and isActive is
                    // left as it was.
                    if (callback != null)
                    {
                        var mismatch = GGCloudHandler.CreateMismatchData(remoteData);
                        if (mismatch == null)
                        {
                            Log("[CloudSave] Cloudn't create mismatch data");
                            callback?.Invoke(Result.Fail_Mismatch_Not_Created, null);
                        }
                        else
                        {
                            callback.Invoke(Result.Mismatch_Found, mismatch);
                        }
                    }
                }
                else
                {
                    Log("[CloudSave] No mismatch");
                    isActive = true;
					callback?.Invoke(Result.Success, null);
                }
                
            }, (ex) =>
            {
                // Should apply fix condition
                if (GGCloudSaveFix.ShouldApplyFix(ex))
                {
                    // apply fix
                    GGCloudSaveFix.ApplyFix((isPlayerActive) => {

                        if (isPlayerActive)
                        {
                            isActive = true;
                            callback?.Invoke(Result.Success, null);
                        }
                        else
                        {
                            Log("[CloudSave] Error while activating with backend: " + ex);
                            isActive = false;

                            // stop fixing loop
                            callback?.Invoke(Result.Apply_Fix_Fail, null);
                        }

                    });
                }
                else
                {
                    Log("[CloudSave] Device mapping won't be tried");
                    Log("[CloudSave] Error while activating with backend: " + ex);
				    isActive = false;
                
				    callback?.Invoke(Result.Fail_Backend, null);
                }

	        });
        }

        /// <summary>
        /// Only clears the switch and sends an analytics event; pending ids and sync history are
        /// kept.
        /// </summary>
        public void Deactivate()
        {
            isActive = false;
            Log("[CloudSave] Deactivated cloud save");

            GGAnalyticsHelper.SendCloudSaveEvent(
                "deactivate",
                GGAnalyticsHelper.GetCurrentScreenId());
        }

        public bool CanSave()
        {
            return isReady && isActive;
        }

        /// <summary>
        /// Acts on the player's choice. Most paths report through callback whether they finished
        /// successfully, but OverrideRemoteWithLocal passes isActive once the upload completes.
        /// </summary>
        public void ResolveMismatch(GGCloudSaveMismatch mismatchData, GGCloudSaveMismatch.Action chosenOption, Action<bool> callback = null)
        {
            switch (chosenOption)
            {
                case GGCloudSaveMismatch.Action.KeepLocalAndDisconnect:
                    {
                        isActive = false;
                        callback?.Invoke(true);
                        break;
                    }
                case GGCloudSaveMismatch.Action.LoadFromRemote:
                    {
                        // A null result means no usable remote save and aborts before any local
                        // data is touched.
                        var dataBinary = GGCloudHandler.ExtractSaveDataFromRemoteData(mismatchData.remoteData);
                        if (dataBinary == null)
                        {
                            callback?.Invoke(false);
                            break;
                        }

                        GGSyncManager.SetEnabled(true);


                        // The remote save is a JSON object mapping ids to base64 strings;
                        // SplitMigratedData separates gzipped sync-object entries from raw binary
                        // ones.
                        var saveData = DeserializeSaveString(dataBinary);
                        CloudSaveSplitData splitData = SplitMigratedData(saveData);

                        var syncObjectsBinary = GGSaveLoad.DeserializeSaveDataIntoSyncObjects(splitData.dataBinary);
                        // Entries decoded from gzipped JSON take precedence: a converted binary
                        // entry is added only when no sync object already uses its key.
                        Dictionary<string, GGSyncObject> syncObjects = new Dictionary<string, GGSyncObject>(splitData.dataSyncObject);
                        foreach (KeyValuePair<string, GGSyncObject> sync in syncObjectsBinary)
                        {
                            if (!syncObjects.ContainsKey(sync.Key))
                            {
                                syncObjects.Add(sync.Key, sync.Value);
                            }
                        }

                        // Local sync data is cleared before the remote objects are written; if the
                        // write fails, cloud save is deactivated and false reported.
                        GGSyncManager.Instance.ClearAllData();
                        GGSaveLoad.SaveAllSyncObjects(syncObjects, (success) => {

                            if (!success)
                            {
                                GuiManager.ErrorMessage("Failed to save remote cloud data! Deactivating cloud saves...");
                                Deactivate();
                                callback?.Invoke(false);
                            }
                            else
                            {
                                isActive = true;
                                // When binary entries were converted, everything is uploaded again
                                // and callback reports that upload; otherwise success is reported
                                // directly.
                                if(splitData.dataBinary.Count > 0)
                                {
                                    GGSaveLoad.CloudSaveAll(callback);
                                }
                                else
                                {
                                    callback?.Invoke(true);
                                }
                            }
                        });

                        break;
                    }
                case GGCloudSaveMismatch.Action.OverrideRemoteWithLocal:
                    {
                        isActive = true;
                        // The callback receives isActive rather than the upload's own success
                        // value.
                        GGSaveLoad.CloudSaveAll((success) => callback?.Invoke(isActive));
                        break;
                    }
            }
        }

        /// <summary>
        /// Base64-decodes each non-empty value. Gzipped bytes are decompressed and parsed as a
        /// GGSyncObject, kept only if parsing succeeds and the object is not empty; other bytes go
        /// to dataBinary unchanged. Values that are not valid base64 are recorded through
        /// Globals.RecordException and skipped. For example, {"a": "", "b": base64 of gzipped JSON}
        /// yields only b, in dataSyncObject.
        /// </summary>
        public static CloudSaveSplitData SplitMigratedData(Dictionary<string, string> saveData)
        {
            CloudSaveSplitData splitData = new CloudSaveSplitData()
            {
                dataBinary = new Dictionary<string, byte[]>(),
                dataSyncObject = new Dictionary<string, GGSyncObject>()
            };

            foreach (var pair in saveData)
            {
                var shouldSkip = string.IsNullOrEmpty(pair.Value);
                if (shouldSkip)
                    continue;

                //base64 decode
                var dataBinary = TryConvertFromBase64(pair.Value);
                if (dataBinary != null)
                {
                    if (GGSaveLoad.IsGZipped(dataBinary))
                    {
                        GGSyncObject syncObject = TryConvertFromJson(GGSaveLoad.Decompress(dataBinary));
                        if (syncObject != null && !syncObject.IsEmpty())
                        {
                            splitData.dataSyncObject.Add(pair.Key, syncObject);
                        }
                    }
                    else
                    {
                        splitData.dataBinary.Add(pair.Key, dataBinary);
                    }
                }
                else
                {
                    Globals.RecordException("InvalidCloudDataFormat", "Failed to deserialize " + pair.Key);
                    continue;
                }
                
            }


            return splitData;
        }
        /// <summary>
        /// Any exception from the GGSyncObject constructor becomes null, which SplitMigratedData
        /// treats as an entry to drop.
        /// </summary>
        private static GGSyncObject TryConvertFromJson(string jsonStr)
        {
            try
            {
                return new GGSyncObject(jsonStr);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Malformed base64 or a null string yields null instead of an exception.
        /// </summary>
        private static byte[] TryConvertFromBase64(string base64Str)
        {
            try
            {
                return Convert.FromBase64String(base64Str);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static Dictionary<string, string> DeserializeSaveString(string json)
        {
            return GGJson.Deserialize<Dictionary<string, string>>(json);
        }

        /// <summary>
        /// Returns false without uploading when not authenticated, not active or already uploading.
        /// Otherwise callback runs once the upload finishes.
        /// </summary>
        public void Save(Dictionary<string, string> data, bool isPartial, Action<bool> callback)
        {
            if (!isReady || !isActive)
            {
                callback?.Invoke(false);
                return;
            }

            if (isSyncing)
            {
                UnityEngine.Debug.Log("[CloudSave] Is already saving. Will skip.");
                callback?.Invoke(false);
                return;
            }

            isSyncing = true;

            // lastSync keeps the time of the previous attempt, or now on the first one, with
            // didFail reset while the upload runs. A first Save at 10:00 records 10:00, and a
            // later Save at 10:05 still records 10:00.
            var previousSyncTime = lastSync.HasValue ? lastSync.Value.time : DateTime.Now;
            lastSync = new SyncInfo(previousSyncTime, false);

            UnityEngine.Debug.Log("[CloudSave] Saving: " + string.Join(", ", data.Keys.ToArray()));

            GGCloudHandler.UploadSaveData(data, isPartial, (result) => {

                isSyncing = false;
                bool success = result == GGCloudHandler.Result.Success;
                if (success)
                {
                    // Only ids in this upload leave the pending set; others stay for a later save.
                    ClearPending(data.Keys);

                    lastSuccessfullSync = new SyncInfo(DateTime.Now, false);
                }
                lastSync = new SyncInfo(lastSync.Value.time, !success);

				// A deactivated-device result also turns cloud save off before callback reports
				// failure.
				if (result == GGCloudHandler.Result.Fail_DeactivedDevice)
				{
					Deactivate();
				}

				callback?.Invoke(success);
            });
        }

		/// <summary>
		/// Stores pending ids so they survive the app being killed while paused. It also marks an
		/// in-flight upload as failed, so didLastSyncFail is true until that upload completes and
		/// overwrites lastSync.
		/// </summary>
		public void OnApplicationPause()
        {
			PersistPending();
			
			if (isActive)
            {
                if (isSyncing)
                {
                    var sync = lastSync.Value;
                    lastSync = new SyncInfo(sync.time, true);
                }
            }
        }



        private static void Log(string message)
        {
            UnityEngine.Debug.Log(message);
        }

        /// <summary>
        /// Each change to the set is written through PersistPending immediately.
        /// </summary>
        public void SetPending(IEnumerable<string> ids)
        {
            pendingData.UnionWith(ids);
            PersistPending();
        }

        public void ClearPending(IEnumerable<string> ids)
        {
            pendingData.ExceptWith(ids);
            PersistPending();
        }

        public void ClearPendingAll()
        {
            pendingData.Clear();
            PersistPending();
        }

        public void PersistPending()
        {
            GGPersistance.SetObject("pending_data", pendingData);
        }

        /// <summary>
        /// Returns the live set, not a copy; changes made through it are stored only at the next
        /// PersistPending.
        /// </summary>
        public HashSet<string> GetPending()
        {
            return pendingData;
        }

        public bool HasPending()
        {
            return pendingData.Count > 0;
        }
    }
}
