/*
 * Bundles one or more SyncActions that are applied together to a dictionary of named GGSyncObject
 * files, and holds the static rules for applying each command type. An instance is built and
 * filled with Add, then executed once. Execute runs each action's patch through ApplyAction
 * against the game state and marks the bundle consumed only if every action went through. Payload
 * is meant to be read after that step; reading it earlier or adding afterwards logs an error but
 * still goes ahead. Failures go through ThrowSyncException, which records and logs them without
 * throwing.
 */
using System.Collections.Generic;
using Fabric.Crashlytics;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public sealed class GGSyncAction
    {
        /// <summary>
        /// Decides how Execute treats rejected actions: an Offline bundle carries on past them,
        /// every other type stops.
        /// </summary>
        public SyncType syncType { get; private set; }
        public List<SyncAction> Payload
        {
            get
            {
                if (!_isConsumed)
                {
                    Debug.LogError("Tried to read the payload for a sync action that was not applied to the game state!");
                }

                return _payload;
            }
        }

        private bool _isConsumed;
        private readonly List<SyncAction> _payload = new List<SyncAction>();

        public GGSyncAction(SyncType type)
        {
            syncType = type;
        }

        public GGSyncAction(SyncType type, SyncAction action)
        {
            syncType = type;
            Add(action);
        }

        public bool IsWalletTransaction()
        {
            return false;
        }

        public void Add(SyncAction action)
        {
            if (_isConsumed)
            {
                Debug.LogError("Tried to modify a sync action that was already consumed!");
            }

            _payload.Add(action);
        }

        /// <summary>
        /// Returns false when the bundle was already consumed, has no actions, meets a null patch,
        /// or has a non-Offline action rejected. Actions applied before the failing one stay in
        /// gameState, and the bundle stays unconsumed. Example: with three actions where the second
        /// is rejected, the first is already in gameState when false comes back.
        /// </summary>
        public bool Execute(Dictionary<string, GGSyncObject> gameState)
        {
            if (_isConsumed)
            {
                ThrowSyncException("ALREADY_CONSUMED", "Tried to execute a sync action that was already consumed!");
                return false;
            }

            if (_payload.Count == 0)
            {
                ThrowSyncException("EMPTY_ACTION", "Tried to execute an empty sync action!");
                return false;
            }

            _action_counter++;
            for (var i = 0; i < _payload.Count; ++i)
            {
                var action = _payload[i];
                var patch = action.Patch;
                if (patch == null)
                {
                    ThrowSyncException("NULL_PATCH", "Failed to apply action: patch is null!");
                    return false;
                }

                // For an Offline bundle a rejected action is skipped, the loop goes on, and the
                // bundle is still marked consumed at the end.
                if (!ApplyAction(action.ServerActionType, patch, gameState) && syncType != SyncType.Offline)
                {
                    ThrowSyncException("ACTION_FAILED", $"Failed to apply action, action was rejected: {action.ServerActionType}");
                    return false;
                }
            }

            _isConsumed = true;
            return true;
        }

        /// <summary>
        /// Here src is the patch and dst is the state it changes. Returns false only for an
        /// unhandled type or a blocked save; a blocked save can leave keys handled earlier in the
        /// same src already written.
        /// </summary>
        public static bool ApplyAction(SyncCommandType actionType,
            Dictionary<string, GGSyncObject> src,
            Dictionary<string, GGSyncObject> dst)
        {
            switch (actionType)
            {
                // Only the keys of src matter here: each named file in dst is replaced by a new
                // empty GGSyncObject, and the values in src are ignored.
                case SyncCommandType.clear_file:
                {
                    foreach (var kv in src)
                    {
                        dst[kv.Key] = new GGSyncObject();
                    }
                }
                break;

                case SyncCommandType.save:
                {
                    foreach (var kv in src)
                    {
                        var name = kv.Key;

                        // Detect any attempt to clear a protected file
                        if (GGSyncManager.IsFileProtected(name))
                        {
                            var isNewDataEmpty = GGSyncManager.Instance.SyncObjectHasData(name, kv.Value) == false;
                            if (GGSyncManager.Instance.GameStateHasData(name) && isNewDataEmpty)
                            {
                                var message = $"Detected a save action that would clear a protected file: {name}";
                                Globals.RecordException("ProgressLossException", message, new Dictionary<string, string> {{"ploss_key", name}});
                                GGAnalyticsHelper.SendSaveEvent("ploss_apply");

                                return false;
                            }
                        }


                        dst[kv.Key] = kv.Value;
                    }
                }
                break;

                case SyncCommandType.patch:
                {
                    ApplyPatch(src, dst);
                }
                break;

                // Applied exactly like patch here.
                case SyncCommandType.unsafe_patch:
                {
                    ApplyPatch(src, dst);
                }
                break;

                // Every other type, such as sequence or Undefined, is rejected.
                default:
                {
                    Debug.LogError($"Unhandled action type: {actionType}");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A missing file starts as an empty object before the patch is merged in. The assignment
        /// back is what stores newly created files in dst.
        /// </summary>
        private static void ApplyPatch(Dictionary<string, GGSyncObject> src, Dictionary<string, GGSyncObject> dst)
        {
            foreach (var kv in src)
            {
                if (!dst.TryGetValue(kv.Key, out var target))
                {
                    target = new GGSyncObject();
                }

                target.ApplyPatch(kv.Value);
                dst[kv.Key] = target;
            }
        }

        private sealed class FakeSyncAction_Push : SyncAction
        {
            private bool _isFlush;

            public override string Name
            {
                get
                {
                    if (_isFlush)
                    {
                        return "__flush__";
                    }

                    return "__push__";
                }
            }

            public FakeSyncAction_Push(GGSyncObject lastPayload, bool isFlush)
            {
                _isFlush = isFlush;
                Patch = new Dictionary<string, GGSyncObject>()
                {
                    {"Payload", lastPayload}
                };
            }
        }

        public static Queue<GGSyncObject> JsonFileQueue = new Queue<GGSyncObject>();

        public static void LogPushToJsonFileQueue(GGSyncObject lastPayload, bool isFlush)
        {
        }

        private static void WriteToLog(int counter, List<SyncAction> actions, Dictionary<string,GGSyncObject> gameState, SyncType syncType)
        {
            var json = new GGSyncObject();
            json.SetValue("Count", counter);
            if (gameState != null)
            {
                var stateObject = new GGSyncObject();
                foreach (var kv in gameState)
                {
                    stateObject.SetValue(kv.Key, new GGSyncObject(kv.Value));
                }

                json.SetValue("GameState", stateObject);
            }

            for (var i = 0; i < actions.Count; ++i)
            {
                var patchObject = new GGSyncObject();
                foreach (var kv in actions[i].Patch)
                {
                    patchObject.SetValue(kv.Key, new GGSyncObject(kv.Value));
                }

                json.SetValue($"{i}_{actions[i].Name}" + (syncType == SyncType.Offline ? "_offline" : string.Empty), patchObject);
            }
            JsonFileQueue.Enqueue(json);
            if (JsonFileQueue.Count > 30)
            {
                JsonFileQueue.Dequeue();
            }
        }

        /// <summary>
        /// Nothing is thrown here: the error is recorded and logged, and every caller returns false
        /// on its own.
        /// </summary>
        private static void ThrowSyncException(string errorCode, string errorMessage)
        {
            Globals.RecordException(errorCode, errorMessage, new Dictionary<string, string> {{"sync_exception", errorCode}});
            Debug.LogError($"sync_exception={errorCode}, message={errorMessage}");
        }

        private static uint _action_counter = 0;
        private static uint _patch_counter = 0;

    }
}
