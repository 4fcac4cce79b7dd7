/*
 * Defines the key for owned-monster sync data and a family of sync actions. Each action holds a
 * patch that maps one file ID to a GGSyncObject and reports the server command it stands for. The
 * base defaults to patch. Replace maps to save, while unsafe patch and clear file map to their own
 * commands. Replacing a protected file with empty data while the game state still has data is
 * reported as progress loss, but the action is still built.
 */
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
    public class SyncData_OwnedMonsters : GGSyncObject
    {
        public enum Keys
        {
            Monsters
        }

        /// <summary>
        /// Returns true only when the object is non-empty and holds a non-empty Monsters entry. An
        /// object whose Monsters entry is empty gives false.
        /// </summary>
        public static bool HasData(GGSyncObject ownedMonstersObj)
        {
            if (ownedMonstersObj.IsEmpty())
            {
                return false;
            }

            GGSyncObject monstersObj;
            if (!ownedMonstersObj.TryGetSyncObject((int)Keys.Monsters, out monstersObj))
            {
                return false;
            }

            if (monstersObj.IsEmpty())
            {
                return false;
            }

            return true;
        }
    }

    public abstract class SyncAction
    {
        public abstract string Name { get; }

        public virtual SyncCommandType ServerActionType
        {
            get
            {
                return SyncCommandType.patch;
            }
        }

        public Dictionary<string, GGSyncObject> Patch { get; protected set; }

        protected SyncAction() { }
    }

    public class SyncAction_ReplaceFile : SyncAction
    {
        override public string Name
        {
            get
            {
                return "replace";
            }
        }

        public override SyncCommandType ServerActionType
        {
            get
            {
                return SyncCommandType.save;
            }
        }

        public SyncAction_ReplaceFile(string fileId, GGSyncObject fileData)
        {
            // Only protected files are checked. The warning goes to the log, a Crashlytics key, a
            // recorded exception and an analytics event, and then the constructor carries on.
            if (GGSyncManager.IsFileProtected(fileId))
            {
                var hasData = GGSyncManager.Instance.SyncObjectHasData(fileId, fileData);
                if (GGSyncManager.Instance.GameStateHasData(fileId) && !hasData)
                {
                    var message = "Created a save action that would clear a protected file: " + fileId;
                    UnityEngine.Debug.LogError(message);
                    Fabric.Crashlytics.Crashlytics.SetKeyValue("ploss_key", fileId);
                    Globals.RecordException("ProgressLossException", message, null);
                    GGAnalyticsHelper.SendSaveEvent("ploss_create");
                }
            }
            Patch = new Dictionary<string, GGSyncObject> { { fileId, new GGSyncObject(fileData) } };
        }
    }

    public class SyncAction_PatchFile : SyncAction
    {
        override public string Name
        {
            get
            {
                return "patch";
            }
        }

        public SyncAction_PatchFile(string fileId, GGSyncObject patchData)
        {
            Patch = new Dictionary<string, GGSyncObject> { { fileId, new GGSyncObject(patchData) } };
        }
    }

    public class SyncAction_UnsafePatchFile : SyncAction
    {
        override public string Name 
        { 
            get 
            {
                return "unsafe_patch"; 
            } 
        }

        public override SyncCommandType ServerActionType
        {
            get
            {
                return SyncCommandType.unsafe_patch;
            }
        }

        public SyncAction_UnsafePatchFile(string fileId, GGSyncObject patchData)
        {
            Patch = new Dictionary<string, GGSyncObject> { { fileId, new GGSyncObject(patchData) } };
        }
    }

    public class SyncAction_ClearFile : SyncAction
    {
        public override string Name
        {
            get
            {
                return "clear_file";
            }
        }

        public override SyncCommandType ServerActionType
        {
            get
            {
                return SyncCommandType.clear_file;
            }
        }

        public SyncAction_ClearFile(string fileId)
        {
            // Clearing sends an empty object as the file's patch.
            Patch = new Dictionary<string, GGSyncObject> { { fileId, new GGSyncObject() } };
        }
    }
}
