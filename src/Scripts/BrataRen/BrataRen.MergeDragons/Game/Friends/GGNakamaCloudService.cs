/*
 * ICloudService implementation that checks the Nakama session and its arguments before handing
 * uploads and downloads to GGNakamaStorageApi. Awake creates that storage wrapper, so it must run
 * before Upload or Download reach it. Start and Destroy do nothing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrataRen.Framework.Services;

namespace BrataRen.MergeDragons.BrataRen.Friends {
    public class GGNakamaCloudService : ICloudService {
        private GGNakamaSessionApi _sessionApi;
        private GGNakamaStorageApi _storageApi;

        private bool _isDirty;
        private Dictionary<string, string> _lastData;

        public GGNakamaCloudService(GGNakamaSessionApi sessionApi) {
            _sessionApi = sessionApi;
        }

        public void Awake() {
            _storageApi = new GGNakamaStorageApi(_sessionApi);
        }

        public void Start() {
        }

        public void Destroy() {
        }

        public async Task<bool> Upload(Dictionary<string, string> data) {
            if (!_sessionApi.isAuthenticated) {
                return false;
            }

            if (data == null) {
                return false;
            }

            // An empty map counts as uploaded without a server call, while a null map fails.
            if (data.Count == 0) {
                return true;
            }

            return await _storageApi.Upload(data);
        }

        public async Task<Dictionary<string, string>> Download(params string[] keys) {
            if (!_sessionApi.isAuthenticated) {
                return null;
            }

            // Null is returned both when unauthenticated and when no keys are given, so the result
            // alone does not tell these cases apart.
            if (keys == null || keys.Length == 0) {
                return null;
            }

            return await _storageApi.Download(keys);
        }
    }
}
