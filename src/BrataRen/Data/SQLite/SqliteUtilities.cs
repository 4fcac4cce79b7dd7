/*
 * Static helpers that locate the database file as the name plus ".db" under Unity's persistent
 * data path. They also build the Mono.Data.Sqlite connection string for that file, delete the
 * file, and report the SQLite library version.
 */
using System.IO;
using Mono.Data.Sqlite;
using UnityEngine;

namespace BrataRen.Framework.Services.SQLite
{
    public static class SqliteUtilities
    {
        #region Public Functions

        public static string GetSqliteVersion()
        {
            return SqliteConnection.SQLiteVersion;
        }

        public static string GetConnectionString(string dbName)
        {
            // Uses the same path as GetPathToDatabaseFile, so connecting and deleting refer to the
            // same file.
            return "URI=file:" + GetPathToDatabaseFile(dbName);
        }

        public static string GetPathToDatabaseFile(string dbName)
        {
            return Application.persistentDataPath + Path.DirectorySeparatorChar + dbName + ".db";
        }

        public static void DeleteDatabaseFile(string dbName)
        {
            string dbPath = GetPathToDatabaseFile(dbName);
            // A missing file is only logged, and no exception is raised.
            if (File.Exists(dbPath))
            {
                File.Delete(dbPath);
                Debug.LogWarning("[SQLITE] deleted database file: " + dbPath);
            }
            else
            {
                Debug.Log("[SQLITE] database file does not exist: " + dbPath);
            }
        }

        #endregion // public functions
    }
}
