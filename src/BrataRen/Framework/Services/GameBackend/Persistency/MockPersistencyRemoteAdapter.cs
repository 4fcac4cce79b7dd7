/*
 * Stands in for remote persistence by keeping string values in an in-memory dictionary that lasts
 * as long as the adapter instance. Every operation invokes its callback synchronously before
 * returning. The namespaced overloads store values under a key from _getNamespacedKey, while the
 * overloads without a namespace use the raw key. Whenever a namespace applies, the two families
 * therefore address different entries. Partial writes replace the whole value.
 */
using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.GameBackend.Persistency {
    public class MockPersistencyRemoteAdapter : IPersistencyRemoteAdapter {
        /// <summary>
        /// Holds both raw and namespaced keys in one map; values may be null, since SetData stores
        /// whatever it is given.
        /// </summary>
        private Dictionary<string, string> _db;

        public MockPersistencyRemoteAdapter() {
            _db = new Dictionary<string, string>();
        }

        /// <summary>
        /// Default namespace for the namespaced overloads when their namespace argument is null;
        /// PersistencyGBSModule reads and writes it through its own Namespace property.
        /// </summary>
        public string Namespace { get; set; } = null;

        public void ClearData(string i_dataKey, string i_dataNamespace, Action i_onSuccess,
            Action<GameBackendServiceException> i_onError) {
            if (_db == null) {
                i_onError(new GameBackendServiceException(
                    "Mock database is not initialized properly."));
                return;
            }

            // Removing an absent key changes nothing in a Dictionary, so clearing missing data
            // still reports success.
            _db.Remove(_getNamespacedKey(i_dataKey, i_dataNamespace));
            i_onSuccess();
        }

        public void ClearData(string i_dataKey, Action i_onSuccess,
            Action<GameBackendServiceException> i_onError) {
            if (_db == null) {
                i_onError(new GameBackendServiceException(
                    "Mock database is not initialized properly."));
                return;
            }

            _db.Remove(i_dataKey);
            i_onSuccess();
        }

        public void GetData(string i_dataKey, string dataNamespace, Action<string, string, string> i_onSuccess,
            Action<GameBackendServiceException> i_onError) {
            if (_db == null) {
                i_onError(new GameBackendServiceException(
                    "Mock database is not initialized properly."));
                return;
            }

            var key = _getNamespacedKey(i_dataKey, dataNamespace);
            if (_db.ContainsKey(key)) {
                // A missing key is not an error; the value arrives as null. The namespace passed
                // back is the argument as given, even when Namespace was used to build the key.
                i_onSuccess(dataNamespace, i_dataKey, _db[key]);
            } else {
                i_onSuccess(dataNamespace, i_dataKey, null);
            }
        }

        public void GetData(string i_dataKey, Action<string, string> i_onSuccess,
            Action<GameBackendServiceException> i_onError) {
            if (_db == null) {
                i_onError(new GameBackendServiceException(
                    "Mock database is not initialized properly."));
                return;
            }

            if (_db.ContainsKey(i_dataKey)) {
                i_onSuccess(i_dataKey, _db[i_dataKey]);
            } else {
                i_onSuccess(i_dataKey, null);
            }
        }

        public void SetData(string i_dataKey, string i_dataValue, string i_dataNamespace, Action i_onSuccess,
            Action<GameBackendServiceException> i_onError) {
            if (_db == null) {
                i_onError(new GameBackendServiceException(
                    "Mock database is not initialized properly."));
                return;
            }

            var key = _getNamespacedKey(i_dataKey, i_dataNamespace);
            // Indexer assignment adds or overwrites, so writing the same key again keeps only the
            // latest value.
            _db[key] = i_dataValue;
            i_onSuccess();
        }

        public void SetData(string i_dataKey, string i_dataValue, Action i_onSuccess,
            Action<GameBackendServiceException> i_onError) {
            if (_db == null) {
                i_onError(new GameBackendServiceException(
                    "Mock database is not initialized properly."));
                return;
            }

            _db[i_dataKey] = i_dataValue;
            i_onSuccess();
        }

        public void SetDataPartially(string i_dataKey, string i_dataValue, string i_dataNamespace, Action i_onSuccess,
            Action<GameBackendServiceException> i_onError) {
            // Nothing is merged: the mock treats a partial write as a full overwrite of the
            // namespaced key.
            SetData(i_dataKey, i_dataValue, i_dataNamespace, i_onSuccess, i_onError);
        }

        public void SetDataPartially(string i_dataKey, string i_dataValue, Action i_onSuccess,
            Action<GameBackendServiceException> i_onError) {
            // Same full overwrite as above, on the raw key.
            SetData(i_dataKey, i_dataValue, i_onSuccess, i_onError);
        }
        public void SyncDataWithFacebookAuth(string i_accessToken, Action<Dictionary<string, string>> i_onSuccess,
            Action<GameBackendServiceException> i_onError) {
            if (_db == null) {
                i_onError(new GameBackendServiceException(
                    "Mock database is not initialized properly."));
                return;
            }

            // Ignores the access token and passes the live dictionary itself, raw and namespaced
            // keys together. Changes the caller makes to it show up in later reads.
            i_onSuccess(_db);
        }

        /// <summary>
        /// Example: with Namespace "save" and a null argument, "coins" becomes "save_coins"; with
        /// argument "event" it becomes "event_coins"; with both null it stays "coins".
        /// </summary>
        private string _getNamespacedKey(string dataKey, string dataNamespace = null) {
            if (dataNamespace == null) {
                dataNamespace = Namespace;
            }

            if (dataNamespace != null) {
                dataKey = dataNamespace + "_" + dataKey;
            }

            return dataKey;
        }
    }
}
