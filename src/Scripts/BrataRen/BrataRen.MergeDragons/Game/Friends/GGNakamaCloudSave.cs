using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Friends {
    public class GGNakamaCloudSave {
        private static bool _isUploading;

        public static bool IsDirty() {
            return MergeDragonsAppConfig.UPLOAD_CAMP_TO_NAKAMA_ENABLED && PlayerPrefs.GetInt("nakama_cloud_dirty", 0) == 1;
        }
        
        public static async void UploadCampAndDragons() {
            
        }

        private static void SetDirty(bool value) {
            PlayerPrefs.SetInt("nakama_cloud_dirty", value ? 1 : 0);
        }
    }
}
