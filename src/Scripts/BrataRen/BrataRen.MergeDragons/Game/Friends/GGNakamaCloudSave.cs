/*
 * Uploads the home camp and owned-dragon save files to the cloud service when the feature is
 * enabled. Unsent changes are tracked through a PlayerPrefs flag, so they persist across restarts.
 * IsDirty reports that flag only while the feature is on.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Friends {
    public class GGNakamaCloudSave {
        /// <summary>
        /// Stops a second call from starting while an upload is being awaited. Such calls return
        /// early but still mark the data dirty.
        /// </summary>
        private static bool _isUploading;

        public static bool IsDirty() {
            return MergeDragonsAppConfig.UPLOAD_CAMP_TO_NAKAMA_ENABLED && PlayerPrefs.GetInt("nakama_cloud_dirty", 0) == 1;
        }
        
        public static async void UploadCampAndDragons() {
            if (!MergeDragonsAppConfig.UPLOAD_CAMP_TO_NAKAMA_ENABLED) {
                return;
            }
            // Stays dirty until an upload of the camp and dragons succeeds
            SetDirty(true);
            var cloud = GGServices.GetCloudService();
            if (_isUploading || cloud == null || GGSyncManager.Instance == null) {
                return;
            }

            // The same form as the cloud save: the file's JSON, gzipped, base64
            var data = new System.Collections.Generic.Dictionary<string, string>();
            foreach (string fileId in new[] { "Level_Home", "_ownedMonsters" }) {
                GGSyncObject state = GGSyncManager.Instance.GetGameState(fileId);
                string compressed = state == null || state.IsEmpty() ? null : GGSaveLoad.Compress(state.WriteToJson());
                // A missing or empty file ends the call with nothing sent and the flag still set,
                // so both files must be present.
                if (compressed == null) {
                    return;
                }
                data[fileId] = compressed;
            }

            _isUploading = true;
            try {
                if (await cloud.Upload(data)) {
                    SetDirty(false);
                }
            } finally {
                // Reset in finally so that an exception from the upload does not block every later
                // call.
                _isUploading = false;
            }
        }

        private static void SetDirty(bool value) {
            PlayerPrefs.SetInt("nakama_cloud_dirty", value ? 1 : 0);
        }
    }
}
