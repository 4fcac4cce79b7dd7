/*
 * Holds a mutable map from file names to sync objects. Sync actions edit the map in place through
 * ConsumeAction, and callers query or enumerate entries by name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class GGMutableSnapshot
    {
        private static uint s_count = 1;

        public Dictionary<string, GGSyncObject>.KeyCollection fileNames
        {
            get { return _fileData.Keys; }
        }

        public bool ConsumeAction(GGSyncAction syncAction)
        {
            return syncAction.Execute(_fileData);
        }

        public bool HasFile(string filename)
        {
            return _fileData.ContainsKey(filename);
        }

        /// <summary>
        /// A missing name yields a new empty GGSyncObject instead of null. That object is not added
        /// to the map, so edits to it are not kept.
        /// </summary>
        public GGSyncObject GetFile(string filename)
        {
            GGSyncObject ggSyncObject;
            bool success = _fileData.TryGetValue(filename, out ggSyncObject);
            if (success)
                return ggSyncObject;
            return new GGSyncObject();
        }

        public bool IsEmpty()
        {
            return _fileData.Count == 0;
        }

        /// <summary>
        /// Builds one object keyed by file name so that the whole snapshot is logged as a single
        /// JSON document.
        /// </summary>
        public void Print()
        {
            GGSyncObject ggsObject = new GGSyncObject();
            foreach (KeyValuePair<string, GGSyncObject> item in _fileData)
            {
                ggsObject.SetValue(item.Key, item.Value);
            }
            Debug.Log(ggsObject.WriteToJson());
        }

        public void Clear()
        {
            _fileData.Clear();
        }

        private readonly Dictionary<string, GGSyncObject> _fileData = new Dictionary<string, GGSyncObject>();
    }
}
