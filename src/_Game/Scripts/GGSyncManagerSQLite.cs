/*
 * Stores sync files as rows of a single SQLite table, one row per file name with its JSON text,
 * and carries out GGSyncManager commands against it. DoStart builds the schema and opens the
 * database; ClearAllData deletes the database file and calls DoStart again, and ReconnectTask
 * closes and reopens the connection. ExecuteSyncCommand dispatches each command to a handler that
 * calls back before returning, which the sequence handler relies on. LoadGameState reads every row
 * into one replace-file action for the game state, falls back to a default world map for a new
 * user, and ends with Flush.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BrataRen.Framework.Services.SQLite;

namespace BrataRen.MergeDragons
{
    public class GGSyncManagerSQLite : GGSyncManager
    {
        public const string DB_NAME = "md_db";
        private const string DB_PRIMARY_KEY = "file";

        private const string DB_TABLE_NAME = "storage";
        private const string DB_DATA_FIELD = "data";

        /// <summary>
        /// Serves only as a template for the key column's name and type; each delete or write
        /// builds its own field holding the actual file name.
        /// </summary>
        private SqliteField _primaryKey = new SqliteField(DB_PRIMARY_KEY, SqliteFieldType.String, null);

        private SqliteDatabase _database;
        private SqliteSchema _schema;

        /// <summary>
        /// Shared status objects reused for every reply.
        /// </summary>
        private readonly ResponseStatus OK_RESPONSE_STATUS = new ResponseStatus { returnCode = ReturnCode.Success, response = "ok" };
        private readonly ResponseStatus ERROR_RESPONSE_STATUS = new ResponseStatus { returnCode = ReturnCode.ERROR };
        /// <summary>
        /// Never assigned, so every success reply passes the type's default value.
        /// </summary>
        private readonly ErrorStatus NO_ERROR_STATUS;

        /// <summary>
        /// The table has a string primary key column named "file" and a string "data" column
        /// holding the file's JSON. ClearAllData calls this again after deleting the database file,
        /// so it must leave _database usable.
        /// </summary>
        protected override void DoStart()
        {
            var saveFileTable = new SqliteTable(DB_TABLE_NAME, _primaryKey.name, _primaryKey.type);
            saveFileTable.AddField(DB_DATA_FIELD, SqliteFieldType.String);

            _schema = new SqliteSchema(DB_NAME);
            _schema.AddTable(saveFileTable);
            _database = new SqliteDatabase(_schema);

            if (_database.IsConnectionOpen() == false)
            {
                Debug.LogError("Failed to open database!");
                ThrowInternalError("DB_OPEN_FAILED", "Failed to open the database");
            }
        }

        /// <summary>
        /// Returns at once; closing and reopening run over several frames in ReconnectTask, which
        /// is started on Game.Instance.
        /// </summary>
        protected override void DoReconnect()
        {
            Debug.LogWarning("[GGSyncManager] Reconnecting to database...");
            Game.Instance.StartCoroutine(ReconnectTask());
        }

        /// <summary>
        /// Also called by DoActionSequence for each sub-command.
        /// </summary>
        protected override void ExecuteSyncCommand(ISyncCommand serverAction, Action<ResponseStatus, ErrorStatus> callback)
        {
            switch (serverAction.ActionID)
            {
                case SyncCommandType.clear_file:
                    DoActionClearFile(serverAction as ClearFileServerAction, callback);
                    break;
                case SyncCommandType.save:
                    DoActionSave(serverAction as SaveServerAction, callback);
                    break;
                case SyncCommandType.patch:
                    DoActionPatch(serverAction as PatchServerAction, callback);
                    break;
                case SyncCommandType.unsafe_patch:
                    DoActionUnsafePatch(serverAction as UnsafePatchServerAction, callback);
                    break;
                case SyncCommandType.sequence:
                    DoActionSequence(serverAction as SequenceServerAction, callback);
                    break;
                default:
                    Debug.LogError("Unhandled action type: " + serverAction.ActionID);
                    callback(ERROR_RESPONSE_STATUS, new ErrorStatus { code = "UNHANDLED_ACTION", message = "unhandled server action: " + serverAction.ActionID });
                    break;
            }
        }

        /// <summary>
        /// Reports false when the query fails or the action cannot be applied; zero rows is not an
        /// error but leads to the new-user path.
        /// </summary>
        public override void LoadGameState(Action<bool> callback)
        {
            var query = new SqliteQuery(DB_TABLE_NAME);
            var result = _database.QueryTable(query);

            if (result == null)
            {
                Debug.LogError("[GGSyncManager] LOAD GAME STATE: query failed!");
                callback(false);
                return;
            }

            if (result.rows.Count == 0)
            {
                Debug.LogWarning("[GGSyncManager] LOAD GAME STATE: no data found in database! Is this a new user?");
                LoadNewUserGameState(callback);
                return;
            }

            var syncAction = new GGSyncAction(SyncType.Offline);

            for (var i = 0; i < result.rows.Count; i++)
            {
                var row = result.rows[i];
                var filename = string.Empty;
                var filecontents = string.Empty;

                foreach (var kvp in row.fields)
                {
                    // Columns are matched by name, so the order of fields in a row does not
                    // matter.
                    if (kvp.Key.name == DB_PRIMARY_KEY)
                        filename = kvp.Value.ToString();
                    else if (kvp.Key.name == DB_DATA_FIELD)
                        filecontents = kvp.Value.ToString();
                }

                // Rows with an empty name or empty data are skipped instead of failing the load.
                if (string.IsNullOrEmpty(filename) || string.IsNullOrEmpty(filecontents))
                {
                    Debug.LogError("[GGSyncManager] Found empty data in database??");
                    continue;
                }

                var fileData = new GGSyncObject(filecontents);
                // Protection is turned off only around adding the replace action and is set to
                // true afterwards, whatever it was before.
                EnableFileProtection = false;
                syncAction.Add(new SyncAction_ReplaceFile(filename, fileData));
                EnableFileProtection = true;
            }

            // All rows are applied together as one offline action.
            if (ApplyActionToGameState(syncAction, null) == false)
            {
                callback(false);
                return;
            }

            // Missing protected files are only logged to Unity and Crashlytics; loading still goes
            // on.
            foreach(var fileName in ProtectedFiles)
            {
                if (GameStateHasData(fileName) == false)
                {
                    string warning = "Protected file is empty after loading the game state: " + fileName;
                    Debug.LogWarning(warning);
                    Fabric.Crashlytics.Crashlytics.Log(warning);
                }
            }

            // The caller hears back through Flush.
            Flush(callback);
        }

        public override void QueryAllData()
        {
            Debug.LogWarning("[GGSyncManager] ====================== QUERY ALL DATA:");
            var query = new SqliteQuery(DB_TABLE_NAME);
            var result = _database.QueryTable(query);

            if (result != null)
            {
                Debug.LogWarningFormat("[GGSyncManager] Query result: found {0} files", result.rows.Count);
                for (var i = 0; i < result.rows.Count; i++)
                    DEBUG_PrintRow(result.rows[i]);
            }
            else
                Debug.LogError("[GGSyncManager] Query failed!");
        }

        /// <summary>
        /// The connection is closed before the file is deleted, and DoStart then creates a fresh
        /// empty database with the same schema.
        /// </summary>
        public override void ClearAllData()
        {
            base.ClearAllData();
            _database.CloseConnectionImmediately();

            SqliteUtilities.DeleteDatabaseFile(DB_NAME);
            DoStart();
        }

        /// <summary>
        /// Unlike LoadGameState, a failed query throws here instead of reporting false.
        /// </summary>
        public bool IsEmpty()
        {
            var query = new SqliteQuery(DB_TABLE_NAME);
            var result = _database.QueryTable(query);
            if (result == null)
                throw new Mono.Data.Sqlite.SqliteException("no active connection");

            return result.rows.Count == 0;
        }

        /// <summary>
        /// Every key is checked against ProtectedFiles before any row is deleted, so a denied
        /// request deletes nothing. Deletes then run one at a time, and a negative count stops at
        /// that key, leaving earlier deletions in place; zero affected rows counts as success.
        /// </summary>
        private void DoActionClearFile(ClearFileServerAction clearAction, Action<ResponseStatus, ErrorStatus> callback)
        {
            if (clearAction.Data == null || clearAction.Data.Length == 0)
            {
                callback(ERROR_RESPONSE_STATUS, new ErrorStatus { code = "CLEARFILE_INVALID", message = "clear file command has an empty payload" });
                return;
            }

            if (EnableFileProtection)
            {
                // check for protected file
                foreach (var pair in clearAction.Data)
                {
                    if (ProtectedFiles.Contains(pair.key))
                    {
                        callback(ERROR_RESPONSE_STATUS, new ErrorStatus { code = "CLEARFILE_DENIED", message = "tried to clear a protected file: " + pair.key });
                        return;
                    }
                }
            }

            foreach (var pair in clearAction.Data)
            {
                int numRowsAffected = _database.DeleteRowInTable(DB_TABLE_NAME, new SqliteField(_primaryKey.name, _primaryKey.type, pair.key));
                if (numRowsAffected < 0)
                {
                    callback(ERROR_RESPONSE_STATUS, new ErrorStatus { code = "CLEARFILE_FAILED", message = "failed to clear file: " + pair.key });
                    return;
                }
            }

            callback(OK_RESPONSE_STATUS, NO_ERROR_STATUS);
        }

        /// <summary>
        /// An empty value is denied only for protected files while protection is on; other files
        /// may be saved empty, though LoadGameState later skips such rows.
        /// </summary>
        private void DoActionSave(SaveServerAction saveAction, Action<ResponseStatus, ErrorStatus> callback)
        {
            if (saveAction.Data == null || saveAction.Data.Length == 0)
            {
                callback(ERROR_RESPONSE_STATUS, new ErrorStatus { code = "SAVE_INVALID", message = "save command has an empty payload" });
                return;
            }

            // Rows are collected first and written in one ReplaceRowsInTable call, so a denied
            // file means nothing from this batch is written.
            var rows = new List<List<SqliteField>>();
            foreach (var pair in saveAction.Data)
            {
                if (EnableFileProtection && ProtectedFiles.Contains(pair.key) && string.IsNullOrEmpty(pair.value))
                {
                    callback(ERROR_RESPONSE_STATUS, new ErrorStatus { code = "SAVE_DENIED", message = "tried to save empty data to a protected file: " + pair.key });
                    return;
                }

                var fields = new List<SqliteField>();
                fields.Add(new SqliteField(_primaryKey.name, _primaryKey.type, pair.key));
                fields.Add(new SqliteField(DB_DATA_FIELD, SqliteFieldType.String, pair.value));
                rows.Add(fields);
            }

            int numRowsAffected = _database.ReplaceRowsInTable(DB_TABLE_NAME, rows);
            // A negative count is the only failure signal checked.
            if (numRowsAffected < 0)
            {
                callback(ERROR_RESPONSE_STATUS, new ErrorStatus { code = "SAVE_FAILED", message = "failed to save files!" });
                return;
            }

            callback(OK_RESPONSE_STATUS, NO_ERROR_STATUS);
        }

        /// <summary>
        /// Always answers with an error, so any sequence containing a patch command fails at it.
        /// </summary>
        private void DoActionPatch(PatchServerAction patchAction, Action<ResponseStatus, ErrorStatus> callback)
        {
            Debug.LogError("PATCH action not yet supported!");
            callback(ERROR_RESPONSE_STATUS, new ErrorStatus { code = "PATCH_UNSUPPORTED", message = "patch command is not yet supported" });
        }

        /// <summary>
        /// Always answers with an error, like DoActionPatch.
        /// </summary>
        private void DoActionUnsafePatch(UnsafePatchServerAction unsafePatchAction, Action<ResponseStatus, ErrorStatus> callback)
        {
            Debug.LogError("UNSAFE_PATCH action not yet supported!");
            callback(ERROR_RESPONSE_STATUS, new ErrorStatus { code = "UNSAFE_PATCH_UNSUPPORTED", message = "unsafe_patch command is not yet supported" });
        }

        /// <summary>
        /// Sub-commands are stored under keys from IntToString.Get(0) upward and run in that order
        /// until the first missing index or 1000 commands. Example: items under 0, 1 and 3 run 0
        /// and 1, then stop at the missing 2, so 3 never runs.
        /// </summary>
        private void DoActionSequence(SequenceServerAction sequenceAction, Action<ResponseStatus, ErrorStatus> callback)
        {
            if (sequenceAction.Items == null || sequenceAction.Items.Count == 0)
            {
                callback(ERROR_RESPONSE_STATUS, new ErrorStatus { code = "SEQUENCE_INVALID", message = "sequence command has an empty payload" });
                return;
            }

            bool didSucceed = true;

            for (int i = 0; i < 1000; i++)
            {
                var commandKey = IntToString.Get(i);
                if (sequenceAction.Items.TryGetValue(commandKey, out ISyncCommand syncCmd) == false)
                    break; // end of sequence

                // Every handler in this class calls back before returning, so didSucceed is
                // already updated when it is checked below. A failing sub-command sends one
                // SEQUENCE_FAILED reply, and writes made by earlier sub-commands stay in place.
                ExecuteSyncCommand(syncCmd, (response, error) =>
                {
                    if (response.returnCode != ReturnCode.Success)
                    {
                        didSucceed = false; //one of the commands failed! sequence is a failure
                        callback(ERROR_RESPONSE_STATUS, new ErrorStatus { code = "SEQUENCE_FAILED", message = "sequence command failed" });
                    }
                });

                if (didSucceed == false)
                    break;
            }

            // Success is reported once, only after every sub-command succeeded.
            if (didSucceed)
                callback(OK_RESPONSE_STATUS, NO_ERROR_STATUS);
        }

        /// <summary>
        /// Polls TryCloseConnection once a second, and after more than 10 seconds forces the close
        /// and goes on. A failed reopen is raised as an internal error and is not retried.
        /// </summary>
        IEnumerator ReconnectTask()
        {
            float disconnectTime = Time.time;

            Debug.LogWarning("Closing database connection...");
            while (_database.TryCloseConnection() == false)
            {
                if ((Time.time - disconnectTime) > 10f)
                {
                    Debug.LogError("Timed out while closing database connection!");
                    _database.CloseConnectionImmediately();
                    break;
                }

                yield return new WaitForSeconds(1);
            }

            Debug.LogWarning("Database connection closed. Reconnecting...");
            _database.OpenConnection();

            if (_database.IsConnectionOpen() == false)
            {
                Debug.LogError("Failed to reconnect to database!");
                ThrowInternalError("DB_CNX_FAILED", "Failed to reconnect to database");
            }
        }

        /// <summary>
        /// Seeds data only when _WorldMap is missing or empty; otherwise it reports success without
        /// flushing.
        /// </summary>
        private void LoadNewUserGameState(Action<bool> callback)
        {
            var worldMap = GetGameState("_WorldMap");
            if (worldMap == null || worldMap.IsEmpty())
            {
                var defaultMapData = new SaveData_Map_World()
                {
                    m_cameraData = new SaveData_Camera
                    {
                        m_position = new Vector3(2.56f, 21.41f, -10f), //preferred quest map position
                        m_orthographicSize = 3.0f
                    }
                };

                var defaultMap = defaultMapData.Export();
                //set metadata to empty sync data so it doesnt appear as a 'new' user when calling this again
                defaultMap.SetValue(SyncData_WorldMap.Keys.LevelMetadata, new GGSyncObject());

                var syncAction = new SyncAction_ReplaceFile("_WorldMap", defaultMap);
                // The caller hears back through Flush on the next line.
                ApplyActionToGameState(SyncType.Asynchronous, syncAction);

                Flush(callback);
            }
            else
                callback(true);
        }


        #region Debug

        /// <summary>
        /// Uses the running manager when one exists in play mode; otherwise opens its own
        /// connection with the same table layout and closes it after printing.
        /// </summary>
        public static void DEBUG_QueryPlayerDatabase()
        {
            Debug.LogWarning(" ====================== QUERY PLAYER DB:");
            if (GGSyncManager.Instance != null && Application.isPlaying)
            {
                GGSyncManager.Instance.QueryAllData();
                return;
            }

            var saveFileTable = new SqliteTable(DB_TABLE_NAME, DB_PRIMARY_KEY, SqliteFieldType.String);
            saveFileTable.AddField(DB_DATA_FIELD, SqliteFieldType.String);

            SqliteDatabase sqldb = new SqliteDatabase(new SqliteSchema(DB_NAME, saveFileTable));
            if (sqldb.IsConnectionOpen() == false)
            {
                Debug.LogError("Failed to open database!");
                return;
            }

            var query = new SqliteQuery(DB_TABLE_NAME);
            var result = sqldb.QueryTable(query);

            if (result == null)
            {
                Debug.LogError("Player database is empty!");
                return;
            }

            Debug.LogFormat("Query result: found {0} files in database", result.rows.Count);
            for (var i = 0; i < result.rows.Count; i++)
                DEBUG_PrintRow(result.rows[i]);

            sqldb.TryCloseConnection();
        }

        /// <summary>
        /// Extracts the same two columns as LoadGameState and logs the row as [file] json, or logs
        /// an error if either is empty.
        /// </summary>
        private static void DEBUG_PrintRow(SqliteQueryResultRow row)
        {
            var filename = string.Empty;
            var filecontents = string.Empty;

            foreach (var kvp in row.fields)
            {
                if (kvp.Key.name == DB_PRIMARY_KEY)
                    filename = kvp.Value.ToString();
                else if (kvp.Key.name == DB_DATA_FIELD)
                    filecontents = kvp.Value.ToString();
            }

            if (string.IsNullOrEmpty(filename) || string.IsNullOrEmpty(filecontents))
            {
                Debug.LogError("Found empty data in database??");
                return;
            }

            Debug.LogWarningFormat("   [{0}] {1}", filename, filecontents);
        }

        #endregion
    }
}
