/*
 * Stores the game's save data either through the sync manager's database or through localManager's
 * binary files, and sends saved files to the cloud. Every public Save, Load and Clear call passes
 * through the private Save, Load<T> and ClearGameData methods. Those methods choose a backend by
 * checking GGSyncManager.IsEnabled at call time, and in sync mode a successful flush hands the
 * written ids to CloudSave. Migration reads every binary file, picks a save type for each id,
 * deserializes it, exports it as a sync object and replaces the database contents; binaries are
 * deleted only after success. Cloud uploads go out in priority groups: core files first, then the
 * camp, then the remaining levels minus finished events.
 */
using System;
using System.Collections.Generic;
using Unity.IO.Compression;
using System.Linq;
using Fabric.Crashlytics;
using BrataRen.Framework.Services.SQLite;
using UnityEngine;
using Debug = UnityEngine.Debug;
using BrataRen.MergeDragons.Saving;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// Handles all transactions with game save files and cloud saving.
    /// Designates which file names corresponds to which item.
    /// All classes must use this for loading and saving progress: Game.cs, Level.cs, OwnedMonsterManager.cs
    /// </summary>
    public static class GGSaveLoad
    {
        /// <summary>
        /// Files written on every full save. Each id here has an accessor in saveAccessors, so the
        /// lookup in GetEssentialSaveObjects always finds one.
        /// </summary>
        private static readonly string[] essentialFiles = new [] { MONSTERS, PLAYER, TUTORIAL, OBJECT_STATES, METRICS, SETTINGS, EGG_BANK, PURCHASE_HISTORY };
        /// <summary>
        /// The twelve ids treated as account-wide data. Cloud uploads send them before any level,
        /// and CloudSaveAll uploads the ones present together with Level_Home. Each has an entry in
        /// dataTypes.
        /// </summary>
        private static readonly string[] coreFiles = new[] { MONSTERS, PLAYER, TUTORIAL, OBJECT_STATES, METRICS, SETTINGS, EGG_BANK, PURCHASE_HISTORY, WORLD_MAP, HOME_STATS, BRING_HOME, DRAGON_BOOK };

        /// <summary>
        /// Supplies the live save object for each essential id. The delegates are invoked on every
        /// essential save, so the current in-memory state is captured each time.
        /// </summary>
        private static readonly Dictionary<string, Func<IBinarySerialization>> saveAccessors =
            new Dictionary<string, Func<IBinarySerialization>>
            {
                { MONSTERS, OwnedMonsterManager.GetSaveData},
                { PLAYER, SaveData_PlayerData.GetSaveDataObject },
                { TUTORIAL,TomeTip.GetSaveDataObject },
                { OBJECT_STATES, SaveData_ObjectDefState.GetSaveDataObject },
                { METRICS, InnerMetrics.GetSaveDataObject },
                { SETTINGS, SaveData_Settings.GetSaveDataObject },
                { EGG_BANK, SaveData_EggBank.GetSaveDataObject },
                { PURCHASE_HISTORY, SaveData_PurchaseHistory.GetSaveDataObject },
            };

        /// <summary>
        /// Maps a file id to the concrete type used when deserializing a binary file during
        /// migration. Ids not listed here are treated as level files by GetDataType.
        /// </summary>
        private static readonly Dictionary<string, Type> dataTypes = new Dictionary<string, Type>()
        {
            { OBJECT_STATES, typeof(SaveData_ObjectDefState) },
            { MONSTERS, typeof(SaveData_OwnedMonsters) },
            { METRICS, typeof(SaveData_InnerMetrics) },
            { HOME_STATS, typeof(SaveData_HomeStats) },
            { BRING_HOME, typeof(SaveData_BringHome) },
            { WORLD_MAP, typeof(SaveData_Map_World) },
            { PLAYER, typeof(SaveData_PlayerData) },
            { SETTINGS, typeof(SaveData_Settings) },
            { TUTORIAL, typeof(SaveData_Tutorial) },
            { DRAGON_BOOK, typeof(SaveData_DragonBook) },
            { PURCHASE_HISTORY, typeof(SaveData_PurchaseHistory)},
            { EGG_BANK, typeof(SaveData_EggBank)},
        };

        /// <summary>
        /// Both managers must be assigned before any method that uses them runs, because they are
        /// read without null checks.
        /// </summary>
        public static GGCloudSaveManager cloudManager;
        public static GGLocalSaveManager localManager;

        /// <summary>
        /// These ids are the keys for both binary files and sync-manager game states. Level files
        /// use the level id itself, and level stats append "_stats" to it.
        /// </summary>
        public const string OBJECT_STATES = "_ObjectDefState";
        public const string MONSTERS = "_ownedMonsters";
        public const string METRICS = "_InnerMetrics";
        /// <summary>
        /// This id ends in "Stats", not "_stats", so the level-stats suffix test does not catch it;
        /// it resolves through dataTypes instead.
        /// </summary>
        public const string HOME_STATS = "_homeStats";
        public const string BRING_HOME = "_BringHome";
        public const string WORLD_MAP = "_WorldMap";
        public const string PLAYER = "_playerData";
        public const string SETTINGS = "_Settings";
        public const string TUTORIAL = "Tutorial";
        public const string EGG_BANK = "EggBank";
        public const string PURCHASE_HISTORY = "PurchaseHistory";
        public const string DRAGON_BOOK = "DragonBook";

        #region Database Migration

        /// <summary>
        /// A non-empty database counts as proof of migration. The cast requires the sync manager
        /// singleton to be the SQLite implementation; any other type throws InvalidCastException.
        /// </summary>
        public static bool IsMigrated()
        {
            return ((GGSyncManagerSQLite)GGSyncManager.Instance).IsEmpty() == false;
        }

        /// <summary>
        /// Errors while resolving the path are logged and reported as "no file".
        /// </summary>
        public static bool HasDbFile()
        {
            try
            {
                string path = SqliteUtilities.GetPathToDatabaseFile("md_db");
                return System.IO.File.Exists(path);
            }
            catch(System.Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Returns -1 on failure so callers can tell an error apart from a count of zero files.
        /// </summary>
        public static int GetBinaryFileCount()
        {
            try
            {
                return localManager.GetBinaryFileCount();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                return -1;
            }
        }

        /// <summary>
        /// A callback result of true means play can proceed on the database. A missing save
        /// directory or an empty set of binary files both count as success, because there is
        /// nothing to migrate.
        /// </summary>
        public static void MigrateAllSaveFilesToSyncManager(Action <bool> callback)
        {
            Dictionary<string, byte[]> allSave;
            try
            {
                allSave = localManager.LoadAllBinaryData();
            }
            catch(System.IO.DirectoryNotFoundException)
            {
                // A missing directory is handled by clearing GGSaveDirectory before reporting
                // success.
                GGAnalyticsHelper.SendSaveEvent("no_directory");
                GGSaveDirectory.Clear();
                callback(true);
                return;
            }


            if(allSave == null || allSave.Count <= 0)
            {
                GGAnalyticsHelper.SendSaveEvent("no_binary");
                Globals.RecordLog("[MIGRATE] No binary files to migrate. Player is already migrated or this is a new user.");
                callback(true);
                return;
            }

            MigrateSaveDataToSyncManager(allSave, (bool result)=> 
            {
                // Binary files are deleted only after the data has been applied and flushed, so a
                // failed migration still leaves them available to migrate from.
                if(result == true)
                {
                    Globals.RecordLog("[MIGRATE] Migrated save files to local database.");
                    localManager.DeleteAllBinaryFiles();
                }
                else
                {
                    GGAnalyticsHelper.SendSaveEvent("delete_db");
                    Globals.RecordException("MigrationSaveFail", "Failed to migrate save files! Local binary files will be preserved for now. Error=" + GGSyncManager.Instance.ErrorCode);

                    //We detected bad migration, consensus was that we delete the 
                    //sqlite database since it is likely corrupted and migration is broken.
                    SqliteUtilities.DeleteDatabaseFile("md_db");
                }
                callback(result);
            });

        }

        /// <summary>
        /// If every file fails to deserialize, the binaries are deleted and success is reported, so
        /// the player starts as a new user.
        /// </summary>
        static void MigrateSaveDataToSyncManager(Dictionary<string, byte[]> saveData, Action<bool> callback)
        {
            var deserializedData = DeserializeSaveDataIntoSyncObjects(saveData);
            if(deserializedData == null || deserializedData.Count <= 0)
            {
                GGAnalyticsHelper.SendSaveEvent("syncdata_fail");
                //We found local save data but it all failed deserialization.
                //This is probably bad so we're going to remove it, treat the player as a new user.
                Globals.RecordException("MigrationSerializeFail", "We found binary save files but they all failed to deserialize. That's probably bad. Treat this as a new user.");
                localManager.DeleteAllBinaryFiles();
                callback(true);
                return;
            }

            SaveAllSyncObjects(deserializedData, callback);
        }

        /// <summary>
        /// Builds one asynchronous action holding a replace entry per file and applies it in a
        /// single call. If applying fails, the callback gets false at once; otherwise the result
        /// comes from Flush's callback.
        /// </summary>
        public static void SaveAllSyncObjects(Dictionary<string, GGSyncObject> syncData, Action<bool> callback)
        {
            var syncAction = new GGSyncAction(SyncType.Asynchronous);
            foreach (var pair in syncData)
            {
                syncAction.Add(new SyncAction_ReplaceFile(pair.Key, pair.Value));
            }

            if (GGSyncManager.Instance.ApplyActionToGameState(syncAction, null) == false)
            {
                Globals.RecordLog("Failed to apply sync data to game state");
                GGAnalyticsHelper.SendSaveEvent("apply_fail");
                callback(false);
                return;
            }


           GGSyncManager.Instance.Flush(callback);
        }

        /// <summary>
        /// Converts files one at a time. A file that fails to read or isn't an ISyncObject is
        /// logged and left out, so the result may hold fewer entries than saveData, or none at all.
        /// </summary>
        public static Dictionary<string, GGSyncObject> DeserializeSaveDataIntoSyncObjects(Dictionary<string, byte[]> saveData)
        {
            var result = new Dictionary<string, GGSyncObject>(saveData.Count);
            foreach (var data in saveData)
            {
                // This id would miss dataTypes and the "_stats" suffix check, so GetDataType would
                // type it as SaveData_Level; it is skipped outright instead.
                if (data.Key == "Level_Home_homeStats")
                    continue;

                Type dataType = GetDataType(data.Key);
                if (dataType == null)
                {
                    Globals.RecordException("MigrationInvalidSave", "Invalid save file: " + data.Key);
                    continue;
                }
                
                // The as-cast yields null both for failed reads and for types that don't implement
                // ISyncObject.
                var graphState = Deserialize(data.Value, dataType) as ISyncObject;
                if (graphState != null)
                {
                    result.Add(data.Key, graphState.Export());
                }
                else
                {
                    Globals.RecordException("MigrationSerializeFail", "Failed to deserialize: " + data.Key);
                }
            }
            return result;
        }

        /// <summary>
        /// Creates an empty instance through its parameterless constructor and fills it from the
        /// reader. Any exception, including one from Read on truncated data, is logged and turns
        /// into null.
        /// </summary>
        static object Deserialize(byte[] bytes, Type type)
        {
            try
            {
                using (GGBinaryReader reader = new GGBinaryReader(bytes))
                {
                    var obj = Activator.CreateInstance(type) as IBinarySerialization;
                    if (obj == null)
                    {
                        Globals.RecordException("MigrationCastFail", "Failed to cast type "+type + " to IBinarySerialization");
                        return null;
                    }

                    obj.Read(reader);

                    return obj;
                }
            }
            catch (Exception e)
            {
                Globals.RecordException(e);
                return null;
            }
        }

        /// <summary>
        /// Never returns null: known ids come from dataTypes and everything else is treated as a
        /// level file. For example, "Level_7_stats" gives SaveData_LevelStats and "Level_7" gives
        /// SaveData_Level.
        /// </summary>
        static Type GetDataType(string name)
        {
            if (dataTypes.ContainsKey(name))
            {
                return dataTypes[name];
            }

            if (name.EndsWith("_stats"))
            {
                return typeof(SaveData_LevelStats);
            }
            else 
            {
                return typeof(SaveData_Level);
            }
        }

        #endregion

        #region Cloud Saving

        /// <summary>
        /// Marks the given ids as pending and starts the upload loop. When the cloud manager cannot
        /// save, the ids are not marked and the callback is not called.
        /// </summary>
        public static void CloudSave(IEnumerable<string> filenames, Action<bool> callback)
        {
            if (cloudManager.CanSave())
            {
                Debug.Log($"[Save] Will try doing cloud save for {filenames.Count()} files.");
                cloudManager.SetPending(filenames);
                CloudSavePending(callback);
            }
            else
            {
                Debug.Log($"[Save] Cannot do cloud save right now.");
            }
        }

        /// <summary>
        /// Uploads account-wide data in one batch first, then everything else through the pending
        /// loop. The second stage starts only if the first batch succeeds.
        /// </summary>
        public static void CloudSaveAll(Action<bool> callback)
        {
            if (cloudManager.CanSave())
            {
                Debug.Log("[Save] Saving all save data to cloud.");

                //The meta set includes fileids that are a part of every set such
                //as the Level_Home file and the core files.
                //We need to be careful checking for the core files because
                //they can be present in the save without being "migrated"
                var allSaveFiles = GGSyncManager.Instance.GetFilenames();
                var meta = new List<string>(coreFiles);
                meta.Add("Level_Home");
                // Keeps only the core ids and Level_Home that actually exist in the store, so
                // absent core files are not uploaded as empty states.
                var metaFiles = allSaveFiles.Intersect(meta); //Only include meta/core files we know about

                //Now that we have gathered all the files that will be saved to cloud,
                //we need to compress them (individual compression).
                Dictionary<string, string> fileData = new Dictionary<string, string>();
                foreach (var fileId in metaFiles)
                {
                    var json = GGSyncManager.Instance.GetGameState(fileId).WriteToJson();
                    // Each file is compressed separately. A single failure aborts the whole batch
                    // before the pending list is touched.
                    string compressed = Compress(json);
                    if (compressed == null)
                    {
                        Globals.RecordException("CloudSaveCompressFail", "Cloud save failed to compress file: " + fileId);
                        callback?.Invoke(false);
                        return;
                    }
                    fileData.Add(fileId, compressed);
                }

                //Put all save files into the pending list.
                cloudManager.ClearPendingAll();
                // Every stored id becomes pending, not only the meta files, so the follow-up
                // CloudSavePending can cover the level files.
                cloudManager.SetPending(allSaveFiles);
                cloudManager.Save(fileData, false, 
                    (bool success)=> 
                    {
                        if (success)
                        {
                            CloudSavePending(callback);
                        }
                        else 
                        {
                            callback?.Invoke(false);
                        }
                    }
                );
            }
            else
            {
                Debug.Log($"[Save] Cannot do cloud save all right now.");
            }
        }

        /// <summary>
        /// Compress the specified string.
        /// </summary>
        /// <param name="str">String.</param>
        public static string Compress(string str)
        {
            // Encodes the string as UTF-8, gzips it, then Base64-encodes the bytes so the result
            // is plain ASCII text. Returns null on any failure.
            try
            {
                byte[] data = System.Text.Encoding.UTF8.GetBytes(str);
                using (var mem = new System.IO.MemoryStream())
                {
                    // leaveOpen is true so mem stays usable after the gzip stream is disposed. The
                    // gzip block must close before ToArray, because disposing it writes the final
                    // compressed data.
                    using (GZipStream gzip = new GZipStream(mem, CompressionMode.Compress, true))
                    {
                        gzip.Write(data, 0, data.Length);
                    }
                    return System.Convert.ToBase64String(mem.ToArray());
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// Takes raw gzip bytes, not the Base64 text that Compress returns, so callers must
        /// Base64-decode first. Returns null on corrupt input.
        /// </summary>
        public static string Decompress(byte[] gzip)
        {
            try
            {
                using (GZipStream stream = new GZipStream(new System.IO.MemoryStream(gzip), CompressionMode.Decompress))
                {
                    const int size = 4096;
                    byte[] buffer = new byte[size];
                    using (var memory = new System.IO.MemoryStream())
                    {
                        int read = 0;
                        // Reads in 4096-byte chunks until Read returns 0, because the decompressed
                        // size is not known in advance.
                        do
                        {
                            read = stream.Read(buffer, 0, size);
                            if (read > 0)
                            {
                                memory.Write(buffer, 0, read);
                            }
                        }
                        while (read > 0);

                        return System.Text.Encoding.UTF8.GetString(memory.ToArray());
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        public static bool IsGZipped(byte[] data)
        {
            // Checks for the two-byte gzip signature 1F 8B at the start of the data. Arrays
            // shorter than two bytes are never reported as gzip.
            return data.Length >= 2 && data[0] == 0x1f && data[1] == 0x8b;
        }

        /// <summary>
        /// This method saves the pending items to the cloud.
        /// Call this once after an engagement has ended.
        /// </summary>
        public static void CloudSavePending(Action<bool> callback = null)
        {
            // Sends one priority group per round. After a successful round it recurses while the
            // cloud manager still reports pending ids. The callback gets the last round's result,
            // or true when nothing is pending, and is not called at all when saving is not
            // possible.
            if (cloudManager.CanSave())
            {
                var pendingData = GetCloudPendingData();
                if (pendingData.Count > 0)
                {
                    Debug.Log($"[Save] Saving {pendingData.Count} pending data to cloud.");

                    cloudManager.Save(pendingData, true,

                        (bool success) =>
                        {
                            if (success && cloudManager.HasPending())
                            {
                                CloudSavePending(callback);
                            }
                            else
                            {
                                callback?.Invoke(success);
                            }
                        }
                    );
                }
                else
                {
                    Debug.Log($"[Save] There is no pending data to save.");
                    callback?.Invoke(true);
                }
            }
            else
            {
                Debug.Log($"[Save] Cannot do cloud save pending right now.");
            }
        }
        #endregion

        #region infrequently used
        /// <summary>
        /// Builds a fresh dictionary on every call, so callers can add level entries to it without
        /// affecting later saves.
        /// </summary>
        private static Dictionary<string, IBinarySerialization> GetEssentialSaveObjects()
        {
            var essentials = new Dictionary<string, IBinarySerialization>();
            foreach (var essential in essentialFiles)
            {
                var data = saveAccessors[essential]();
                essentials.Add(essential, data);
            }

            return essentials;
        }

        /// <summary>
        /// Picks one group from the pending ids: any core files win; otherwise Level_Home alone;
        /// otherwise the level files minus finished event levels. For example, pending
        /// {_playerData, Level_Home, Level_4} sends only _playerData this round.
        /// </summary>
        private static Dictionary<string, string> GetCloudPendingData(params string[] except)
        {
            // Ids passed in except are left out of this round. The cloud manager's pending list is
            // the only state shared with CloudSave and CloudSaveAll.
            var pending = new HashSet<string>(cloudManager.GetPending().Except(except));

            if (HasCoreFiles(pending))
            {
                pending = ExtractCoreFiles(pending);
            }
            else if (HasCamp(pending))
            {
                pending = ExtractCamp(pending);
            }
            else
            {
                var oldEvents = ExtractOldEvents(pending);
                if(oldEvents.Count > 0)
                {
                    // Finished event levels are also removed from the cloud manager's pending
                    // list, so they are not offered again in later rounds.
                    cloudManager.ClearPending(oldEvents);
                }
                pending = DiscardOldEvents(pending);
            }

            Dictionary<string,string> data = new Dictionary<string, string>();
            foreach(string id in pending)
            {
                var syncObj = GGSyncManager.Instance.GetGameState(id);
                data.Add(id, Compress(syncObj.WriteToJson()));
            }

            return data;
        }

        /// <summary>
        /// An id counts as an old event when it is a known level flagged IsEventLevel and is not
        /// the name of the event currently underway. With no event underway, every event level
        /// qualifies.
        /// </summary>
        private static HashSet<string> ExtractOldEvents(HashSet<string> ids)
        {
            string activeEventName = null;
            if(GGEventManager.AreAnyEventsUnderway())
            {
                var eventUnderway = GGEventManager.GetEventUnderWay();
                activeEventName = eventUnderway.m_eventName;
            }

            return new HashSet<string>(ids.Where((i) => LevelDataManager.LevelData.ContainsKey(i) && LevelDataManager.LevelData[i].IsEventLevel && i != activeEventName));
        }

        private static HashSet<string> DiscardOldEvents(HashSet<string> ids)
        {
            var oldEvents = ExtractOldEvents(ids);
            return new HashSet<string>(ids.Except(oldEvents));
        }

        /// <summary>
        /// Ignores its input and is called only after HasCamp has confirmed Level_Home is pending.
        /// </summary>
        private static HashSet<string> ExtractCamp(HashSet<string> ids)
        {
            return new HashSet<string>() { "Level_Home" };
        }
        private static bool HasCamp(HashSet<string> ids)
        {
            return ids.Contains("Level_Home");
        }

        private static HashSet<string> ExtractCoreFiles(HashSet<string> ids)
        {
            var core = new HashSet<string>(coreFiles);
            return new HashSet<string>(ids.Intersect(core));
        }

        private static bool HasCoreFiles(HashSet<string> ids)
        {
            var core = new HashSet<string>(coreFiles);
            return core.Overlaps(ids);
        }
        #endregion

        #region Serialization

        /// <summary>
        /// Returns null on failure; Save logs that as a serialization error and skips only that
        /// file.
        /// </summary>
        private static byte[] Serialize(IBinarySerialization obj)
        {
            try
            {
                var stream = new System.IO.MemoryStream();
                using (GGBinaryWriter writer = new GGBinaryWriter(new System.IO.BinaryWriter(stream)))
                {
                    obj.Write(writer);
                    writer.Save(false);
                    return stream.ToArray();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// Returns default(T), which is null for class types, when reading throws; Load&lt;T&gt;
        /// logs this before returning it.
        /// </summary>
        private static T Deserialize<T>(byte[] data) where T : IBinarySerialization, new()
        {
            try
            {
                using (GGBinaryReader reader = new GGBinaryReader(data))
                {
                    T result = new T();
                    result.Read(reader);
                    return result;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return default(T);
            }
        }

        #endregion

        #region File Naming

        /// <summary>
        /// Level files are named by the bare level id, and stats files add "_stats"; for example
        /// "Level_2" and "Level_2_stats".
        /// </summary>
        private static string GetLevelFileName(string levelId)
        {
            return levelId;
        }

        private static string GetLevelStatsFileName(string levelId)
        {
            return levelId + "_stats";
        }

        /// <summary>
        /// Ignores levelId: there is a single home-stats file no matter which camp level is passed.
        /// </summary>
        private static string GetCampStatsFileName(string levelId)
        {
            return HOME_STATS;
        }

        #endregion

        #region Public Load-Save Methods

        //Core
        public static void SaveEssentials()
        {
            // Writes all eight essential files together; in sync mode they are handed to CloudSave
            // once the flush succeeds.
            Debug.Log ("[Save] Saving essentials.");

            //Collect the essential objects to serialize and save.
            var essentialSave = GetEssentialSaveObjects ();
            Save(essentialSave);
        }

        /// <summary>
        /// Saves the eight essentials plus the level and its stats in one batch. Add throws if the
        /// level id equals an essential file id.
        /// </summary>
        public static void SaveLevel(Level level)
        {
            Debug.Log ("[Save] Saving level "+level.ID+".");

            //Collect the essential objects to serialize and save.
            //and save the level in our list of saveable things.
            var saveObjs = GetEssentialSaveObjects ();
            var levelSave = level.GetSaveDataObject ();
            saveObjs.Add (GetLevelFileName(level.ID), levelSave);

            //This is the level statistics data. 
            var levelStatSave = level.Data.GetSaveDataObject ();
            saveObjs.Add (GetLevelStatsFileName(level.ID), levelStatSave);

            Save (saveObjs);
        }

        /// <summary>
        /// Works like SaveLevel but also stores home stats under the shared HOME_STATS id.
        /// Afterwards it clears any BRING_HOME data and uploads the camp and dragons through the
        /// friends cloud save.
        /// </summary>
        public static void SaveCamp(Level camp)
        {
            Debug.Log ("[Save] Saving camp.");

            //Collect the essential objects to serialize and save.
            //and save the level in our list of saveable things.
            var saveObjs = GetEssentialSaveObjects ();
            var campSave = camp.GetSaveDataObject ();
            saveObjs.Add (GetLevelFileName(camp.ID), campSave);

            //This is the level statistics data. 
            var campStatSave = camp.Data.GetSaveDataObject ();
            saveObjs.Add (GetLevelStatsFileName (camp.ID), campStatSave);

            //The extra stuff
            var homeStatSave = camp.GetHomeStatsSaveDataObject ();
            saveObjs.Add (HOME_STATS, homeStatSave);

            Save (saveObjs);

            //If we are saving camp, clear the save data for the 
            //"bring dragon home" prompt.
            if (HasGameData (BRING_HOME)) 
            {
                // Clearing also passes BRING_HOME to CloudSave.
                ClearBringHomeData ();
            }

            BrataRen.Friends.GGNakamaCloudSave.UploadCampAndDragons();
        }

        /// <summary>
        /// A lighter save than SaveLevel: it writes only player data, the current level and its
        /// stats, not the other essentials. The friends upload runs only when the current level is
        /// the home level.
        /// </summary>
        public static void AutoSaveLevel()
        {
            var level = Game.Instance.CurrentLevel;

            Debug.Log ("[Save] Autosaving level " + level.ID + "...");
            
            var saveObjs = new Dictionary<string, IBinarySerialization>(){{PLAYER, SaveData_PlayerData.GetSaveDataObject()}};
            var levelSave = level.GetSaveDataObject ();
            saveObjs.Add (GetLevelFileName(level.ID), levelSave);

            //This is the level statistics data. 
            var levelStatSave = level.Data.GetSaveDataObject ();
            saveObjs.Add (GetLevelStatsFileName(level.ID), levelStatSave);

            Save (saveObjs);

            if(level.IsHomeLevel())
            {
                BrataRen.Friends.GGNakamaCloudSave.UploadCampAndDragons();
            }
        }

        /// <summary>
        /// Rebuilds the database from a cloud save string. Binary entries are converted to sync
        /// objects, all existing data is wiped, and then every entry is written.
        /// </summary>
        public static bool ReplaceLocalBinarySaveFilesWithCloudData(string cloudJson)
        {
            GGSyncManager.SetEnabled(true);

            //Deserialize cloud save data
            var cloudData = GGCloudSaveManager.SplitMigratedData(GGCloudSaveManager.DeserializeSaveString(cloudJson));
            var dataBinary = DeserializeSaveDataIntoSyncObjects(cloudData.dataBinary);
            var dataSyncObject = new Dictionary<string, GGSyncObject>(cloudData.dataSyncObject);
            foreach (var pair in dataBinary)
            {
                // Sync-object entries from the cloud take precedence; a converted binary entry is
                // used only for an id that has no sync-object entry.
                if(dataSyncObject.ContainsKey(pair.Key) == false)
                {
                    dataSyncObject.Add(pair.Key, pair.Value);
                }
            }

            //Clear all data
            GGSyncManager.Instance.ClearAllData();

            //Save all Sync Objects
            bool restored = true;
            // When applying fails, the callback returns false synchronously, so the failure
            // reaches restored before the return.
            SaveAllSyncObjects(dataSyncObject, (bool success) => { restored = success; });

            return restored;
        }
        
        //Player data
        public static void SavePlayerData(SaveData_PlayerData data)
        {
            // Each single-file save goes through Save(dictionary), so in sync mode it triggers its
            // own flush and cloud save.
            Save(data, PLAYER);
        }

        public static SaveData_PlayerData LoadPlayerData()
        {
            return Load<SaveData_PlayerData> (PLAYER);
        }

        //Monsters
        public static void SaveMonsters(SaveData_OwnedMonsters data)
        {
            Save(data, MONSTERS);
        }

        public static SaveData_OwnedMonsters LoadMonsters()
        {
            return Load<SaveData_OwnedMonsters> (MONSTERS);
        }

        //Player Level Progress
        public static void SaveLevelData(SaveData_Level data, string levelId)
        {
            Save(data, GetLevelFileName(levelId));
        }

        /// <summary>
        /// In sync mode a file exists when its game state is non-empty; otherwise the existence of
        /// the binary file decides.
        /// </summary>
        public static bool HasGameData(string levelId)
        {
            if(GGSyncManager.IsEnabled)
            {
                return GGSyncManager.Instance.GetGameState(levelId).IsEmpty() == false;
            }
            else
            {
                return localManager.HasBinaryFile(levelId);
            }
        }

        public static void ClearLevelData(string levelId)
        {
            ClearGameData(GetLevelFileName(levelId));
        }

        /// <summary>
        /// In sync mode, file protection is switched off for this clear and switched back on only
        /// in the flush callback, so it stays off until the flush completes. Unlike ClearLevelData,
        /// this path does not call CloudSave.
        /// </summary>
        public static void ForceDeleteCorruptedFile(string levelID)
        {
            if (GGSyncManager.IsEnabled)
            {
                GGSyncManager.EnableFileProtection = false;
                GGSyncManager.Instance.ApplyActionToGameState(SyncType.Asynchronous, new SyncAction_ClearFile(levelID));
                GGSyncManager.Instance.Flush((a) => { GGSyncManager.EnableFileProtection = true; });
            }
            else
            {
                ClearLevelData(levelID);
            }             
        }

        /// <summary>
        /// Loads the level data for reading purposes only. Not for reconstructing a level. Use SaveData_LevelStats for that.
        /// </summary>
        /// <returns>The level data.</returns>
        /// <param name="levelId">Level identifier.</param>
        public static SaveData_Level LoadLevelData(string levelId)
        {
            // Returns null when the file is missing or empty.
            return Load<SaveData_Level> (GetLevelFileName(levelId));
        }

        /// <summary>
        /// In sync mode the version is copied from the full level data, and a missing level still
        /// yields an object with the default version rather than null. In binary mode the level
        /// file is read directly as SaveData_LevelVersion.
        /// </summary>
        public static SaveData_LevelVersion LoadLevelVersion(string levelId)
        {
            if (GGSyncManager.IsEnabled)
            {
                var result = new SaveData_LevelVersion();
                var levelData = LoadLevelData(levelId);
                if (levelData != null) 
                {                    
                    result.version = levelData.m_mapVersion;
                }
                else
                {
                    Globals.RecordException("GGSaveLoad", "Tried to load level version for empty file: " + levelId);
                }
                return result;
            }
            else
            {
                return Load<SaveData_LevelVersion>(GetLevelFileName(levelId));
            }
        }

        //Player level progress stats
        public static void SaveLevelStats(SaveData_LevelStats data, string levelId)
        {
            Save(data, GetLevelStatsFileName(levelId));
        }

        public static SaveData_LevelStats LoadLevelStats(string levelId)
        {
            return Load<SaveData_LevelStats> (GetLevelStatsFileName(levelId));
        }

        //Camp Stats
        public static void SaveHomeStats(string levelId, SaveData_HomeStats data)
        {
            // The level id is not part of the file name; every camp shares HOME_STATS.
            Save(data, GetCampStatsFileName(levelId));
        }

        public static SaveData_HomeStats LoadHomeStats(string levelId)
        {
            return Load<SaveData_HomeStats> (GetCampStatsFileName(levelId));
        }

        //Bring Home Data
        public static void ClearBringHomeData()
        {
            ClearGameData(BRING_HOME);
        }

        public static void SaveBringHomeData(SaveData_BringHome data)
        {
            Save (data, BRING_HOME);
        }

        public static SaveData_BringHome LoadBringHomeData()
        {
            return Load<SaveData_BringHome> (BRING_HOME);
        }

        //Game Metrics
        public static void SaveMetrics(SaveData_InnerMetrics data)
        {
            Save(data, METRICS);
        }

        public static SaveData_InnerMetrics LoadMetrics()
        {
            return Load<SaveData_InnerMetrics> (METRICS);
        }

        //Object States
        public static void SaveObjectStates(SaveData_ObjectDefState data)
        {
            Save (data, OBJECT_STATES);
        }

        public static SaveData_ObjectDefState LoadObjectStates()
        {
            return Load<SaveData_ObjectDefState> (OBJECT_STATES);
        }

        //Settings
        public static void SaveSettings(SaveData_Settings data)
        {
            Save (data, SETTINGS);
        }

        public static SaveData_Settings LoadSettings()
        {
            return Load<SaveData_Settings> (SETTINGS);
        }

        //Tutorial
        public static void ClearTutorialData()
        {
            ClearGameData(TUTORIAL);
        }

        public static void SaveTutorial(SaveData_Tutorial data)
        {
            Save (data, TUTORIAL);
        }

        public static SaveData_Tutorial LoadTutorial()
        {
            return Load<SaveData_Tutorial>(TUTORIAL);
        }
        
        // World Map
        public static void SaveWorldMap(SaveData_Map_World data)
        {
            Save (data, WORLD_MAP);
        }
        
        public static SaveData_Map_World LoadWorldMap()
        {
            return Load<SaveData_Map_World> (WORLD_MAP);
        }
        
        // Dragon Book
        public static SaveData_DragonBook LoadDragonBook()
        {
            return Load<SaveData_DragonBook>(DRAGON_BOOK);
        }

        public static void SaveDragonBook(SaveData_DragonBook data)
        {
            Save(data, DRAGON_BOOK); 
        }
        #endregion

        #region private methods
        /// <summary>
        /// In sync mode, entries that aren't ISyncObject are dropped and the rest are replaced in
        /// one asynchronous action. After a successful flush, every key, dropped ones included, is
        /// passed to CloudSave. In binary mode each file is written separately with no cloud
        /// upload, and a serialization or write failure affects only that file.
        /// </summary>
        private static void Save(Dictionary<string, IBinarySerialization> saveObjs)
        {
            if(GGSyncManager.IsEnabled)
            {
                var syncAction = new GGSyncAction(SyncType.Asynchronous);
                foreach(var pair in saveObjs)
                {
                    var syncObj = pair.Value as ISyncObject;
                    if (syncObj != null)
                    {
                        string key = pair.Key;
                        syncAction.Add(new SyncAction_ReplaceFile(key, syncObj.Export()));
                    }
                }

                GGSyncManager.Instance.ApplyActionToGameState(syncAction, null);                
                GGSyncManager.Instance.Flush(
                    (bool result)=> 
                    {
                        if(result)
                        {
                            CloudSave(saveObjs.Keys, null);
                        }
                    }   
                );
            }
            else
            {
                //Transform collected items to binary
                Dictionary<string, byte[]> saveData = new Dictionary<string, byte[]>();
                foreach (var data in saveObjs)
                {
                    var key = data.Key;
                    var content = Serialize(data.Value);

                    if (content != null)
                    {
                        if (localManager.SaveBinaryData(content, key))
                        {
                            saveData.Add(key, content);
                        }
                    }
                    else
                    {
                        Debug.LogError("[Save] Failed to serialize " + key);
                    }
                }
            }
        }


        private static void Save(IBinarySerialization data, string fileId)
        {
            Save(new Dictionary<string, IBinarySerialization>{{fileId, data}});
        }

        /// <summary>
        /// Sync mode supports only types that implement ISyncObject; other types are logged as
        /// unsupported and return default. A missing or empty state also returns default, which is
        /// null for class types.
        /// </summary>
        private static T Load<T>(string fileId) where T : IBinarySerialization, new()
        {
            if (GGSyncManager.IsEnabled)
            {
                if (typeof(ISyncObject).IsAssignableFrom(typeof(T)))
                {
                    var syncObject = GGSyncManager.Instance.GetGameState(fileId);
                    if (syncObject != null)
                    {
                        if(syncObject.IsEmpty())
                        {
                            return default(T);
                        }

                        // Import fills the new object from the stored state, and each successful
                        // load is logged to Crashlytics.
                        var result = new T();
                        (result as ISyncObject).Import(syncObject);
                        Crashlytics.Log("+++ Loaded [" + fileId + "]");

                        return result;
                    }
                }
                Crashlytics.Log("[GGSyncManager] Detected unsupported save data: " + fileId);
                Debug.LogError("[GGSyncManager] Detected unsupported save data: " + fileId);
                return default(T);
            }
            else
            {
                // In binary mode a missing file returns default without logging, while a failed
                // read logs before returning default.
                var content = localManager.LoadBinaryData(fileId);
                if (content == null)
                {
                    return default(T);
                }

                T result = Deserialize<T>(content);
                if (result == null)
                {
                    Debug.Log("[Save] Error while deserializing " + fileId + ".");
                }

                return result;
            }
        }

        /// <summary>
        /// In both modes the cleared id is then passed to CloudSave.
        /// </summary>
        private static void ClearGameData(string fileId)
        {
            if(GGSyncManager.IsEnabled)
            {
                GGSyncManager.Instance.ApplyActionToGameState(SyncType.Asynchronous, new SyncAction_ClearFile(fileId));
                GGSyncManager.Instance.Flush((a) => { });
            }
            else 
            {
                localManager.DeleteBinaryFile(fileId);
            }

            CloudSave(new[] { fileId }, null);
        }

        #endregion

        #region Migration To SQLite Database

        public static void LoadEggBank()
        {
           Load<SaveData_EggBank>(EGG_BANK);
        }

        public static void LoadPurchaseHistory(){
            Load<SaveData_PurchaseHistory>(PURCHASE_HISTORY);
        }

        #endregion
    }
}
