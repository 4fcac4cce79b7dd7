/*
 * Plain data holder that GetApplicationSettings fills by deserializing the backend's settings JSON
 * into these public fields.
 */
using System.Collections.Generic;
namespace BrataRen.Framework.Services.GameBackend.Common {
    public class RemoteAppSettings {
        public string CurrentVersion;
        public bool ForceUpdate;
        public Dictionary<string, string> DataMap;

        public RemoteAppSettings() { }
    }
}
