/*
 * Holds the local and remote metadata and raw remote data of a conflicting save, plus the three
 * ways ResolveMismatch can settle it.
 */
using System.Collections.Generic;

namespace BrataRen.MergeDragons{
    public class GGCloudSaveMismatch
    {
        public enum Action
        {
            LoadFromRemote,
            OverrideRemoteWithLocal,
            KeepLocalAndDisconnect,
        }

        public GGSaveMetaData localMetadata;
        public GGSaveMetaData remoteMetadata;
        public Dictionary<string, string> remoteData;
    }
}
