using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Nakama;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Friends {
    /// <summary>
    /// The player's cloud save in Nakama storage: one object per key in the collection "cloud_save",
    /// its value wrapped as {"data": "..."} (Nakama keeps JSON objects only).
    /// </summary>
    public class GGNakamaStorageApi {
        public const string COLLECTION = "cloud_save";

        private readonly GGNakamaSessionApi _sessionApi;

        private class StoredValue {
            public string data;
        }

        public GGNakamaStorageApi(GGNakamaSessionApi sessionApi) {
            _sessionApi = sessionApi;
        }

        public async Task<bool> Upload(Dictionary<string, string> data) {
            try {
                IApiWriteStorageObject[] objects = data.Select(kvp => (IApiWriteStorageObject) new WriteStorageObject {
                    Collection = COLLECTION,
                    Key = kvp.Key,
                    Value = JsonConvert.SerializeObject(new StoredValue { data = kvp.Value }),
                    PermissionRead = 1,
                    PermissionWrite = 1
                }).ToArray();
                await _sessionApi.client.WriteStorageObjectsAsync(_sessionApi.session, objects);
                return true;
            } catch (Exception e) {
                Debug.LogWarning("[Nakama] Cloud save upload failed: " + e.Message);
                return false;
            }
        }

        /// <returns>the stored values by key (keys never saved are absent), or null when the call failed</returns>
        public async Task<Dictionary<string, string>> Download(params string[] keys) {
            try {
                string userId = _sessionApi.session.UserId;
                IApiReadStorageObjectId[] ids = keys.Select(key => (IApiReadStorageObjectId) new StorageObjectId {
                    Collection = COLLECTION,
                    Key = key,
                    UserId = userId
                }).ToArray();
                IApiStorageObjects result = await _sessionApi.client.ReadStorageObjectsAsync(_sessionApi.session, ids);

                Dictionary<string, string> data = new Dictionary<string, string>();
                foreach (IApiStorageObject storageObject in result.Objects) {
                    StoredValue value = JsonConvert.DeserializeObject<StoredValue>(storageObject.Value);
                    data[storageObject.Key] = value?.data;
                }
                return data;
            } catch (Exception e) {
                Debug.LogWarning("[Nakama] Cloud save download failed: " + e.Message);
                return null;
            }
        }
    }
}
