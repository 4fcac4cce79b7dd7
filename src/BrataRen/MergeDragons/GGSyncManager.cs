/*
 * Keeps the local game state as a set of named files, applies sync actions to it at once, and
 * pushes queued actions to a server from a coroutine. ApplyActionToGameState changes local state
 * first. It then queues the action for the batch loop in UpdateTask, flushes it at once
 * (Synchronous), or keeps it local. Each push merges neighbouring actions of the same command
 * type, wraps several commands into one sequence, and sends it through the subclass's
 * ExecuteSyncCommand, retrying after timeouts. Any internal or server error sets the update status
 * to Error, which ends the loop for good and raises the error events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fabric.Crashlytics;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// This is the high-level connection abstraction for syncing data with the server.
    ///
    /// It manages an asynchronous queue of snapshots , and periodically synchronizes
    /// the state of the save file with the server.  One per game instance (not per profile).
    /// </summary>
    public abstract class GGSyncManager
    {
        //---------------------------------------------------------------------
        // Events
        //---------------------------------------------------------------------
        public delegate void ConnectionWarningEvent(bool show);
        public ConnectionWarningEvent OnConnectionWarningEvent;

        public delegate void ConnectionErrorEvent(string reason);
        public ConnectionErrorEvent OnConnectionErrorEvent;

        /// <summary>
        /// This event fires when we've failed to reconnect after several tries.
        /// Your own client-side game logic might do things like shutdown ads, IAP,
        /// analytics, etc.
        /// </summary>
        public delegate void ConnectionFailedEvent();
        public ConnectionFailedEvent OnConnectionFailedEvent;

        public delegate void SyncErrorEvent(string errorCode, string errorMessage);
        public SyncErrorEvent OnSyncErrorEvent;

        /// <summary>
        /// This event fires when a connection has re-established itself after being
        /// disconnected.
        /// </summary>
        public delegate void ReconnectEvent();
        public ReconnectEvent OnReconnectEvent;

        //---------------------------------------------------------------------
        // Properties
        //---------------------------------------------------------------------
        public static bool IsEnabled { get; private set; }
        /// <summary>
        /// Both getter and setter check MergeDragonsAppConfig.PROGRESS_LOSS_DETECTION_ENABLED.
        /// While that flag is off, the getter returns false and the setter stores false whatever
        /// value is passed. So switching the flag on later still leaves protection off until it is
        /// set to true again.
        /// </summary>
        public static bool EnableFileProtection
        {
            get
            {
                if (!MergeDragonsAppConfig.PROGRESS_LOSS_DETECTION_ENABLED) return false;
                return _enableFileProtection;
            }

            set
            {
                if (!MergeDragonsAppConfig.PROGRESS_LOSS_DETECTION_ENABLED)
                {
                    _enableFileProtection = false;
                    return;
                }

                _enableFileProtection = value;
            }
        }

        public static GGSyncManager Instance => _instance;

        public string ErrorCode => _errorStatus.code;
        public string ErrorMessage => _errorStatus.message;

        /// <summary>
        /// A file counts as protected only when protection is enabled and its id is in
        /// ProtectedFiles. GGSyncAction.ApplyAction uses this to block save actions that would
        /// empty such a file.
        /// </summary>
        public static bool IsFileProtected(string fileId)
        {
            return EnableFileProtection && ProtectedFiles.Contains(fileId);
        }

        //---------------------------------------------------------------------
        // Creation
        //---------------------------------------------------------------------
        public static void CreateInstance(GGSyncManager instance, MonoBehaviour coroutineBehaviour)
        {
            // The instance is stored before Start runs. The MonoBehaviour passed here hosts every
            // coroutine the manager starts later, including synchronous flushes.
            _instance = instance;
            _instance.Start(coroutineBehaviour);
        }

        public virtual void ClearAllData()
        {
            // Only the local game state is emptied; queued actions and flush requests stay where
            // they are.
            _gameState.Clear();
        }

        private float _disconnectionTime;

        //---------------------------------------------------------------------
        // Protected Members
        //---------------------------------------------------------------------
        private enum UpdateStatus
        {
            Ok,
            Error
        };

        protected enum ReturnCode
        {
            WaitingForResponse = 0,
            Success = 1,
            ERROR = 1000,
            TIMEOUT = 1001,
        };

        protected struct ResponseStatus
        {
            public ReturnCode returnCode;
            public string response;
        }

        protected struct ErrorStatus
        {
            public string code;
            public string message;
        }

        /// <summary>
        /// Puts the manager into the Error state. IsConnected reports this at once, and UpdateTask
        /// leaves its loop at its next check and raises the shutdown events. No code in this class
        /// sets the status back to Ok.
        /// </summary>
        protected void ThrowInternalError(string errorCode, string errorMessage)
        {
            _updateStatus = UpdateStatus.Error;
            _errorStatus.code = errorCode;
            _errorStatus.message = errorMessage;

            var exceptionMessage = $"[GGSyncManager] Internal error, code={errorCode}, reason={errorMessage}";
            Globals.RecordException(errorCode, exceptionMessage, new Dictionary<string, string> {{"sync_error", errorCode}});
            GGAnalyticsHelper.SendSaveEvent(errorCode);
            Debug.LogError(exceptionMessage);
        }

        public bool IsConnected()
        {
            return _isConnected && _updateStatus == UpdateStatus.Ok;
        }

        protected GGSyncManager()
        {}

        protected abstract void DoStart();
        protected abstract void DoReconnect();

        /// <summary>
        /// Subclasses send one command and report through the callback; the ErrorStatus is kept
        /// only when the return code is not Success. For Synchronous pushes the callback has to run
        /// before this method returns, because DoNextUpdate checks the result straight after the
        /// call.
        /// </summary>
        protected abstract void ExecuteSyncCommand(ISyncCommand serverAction, Action<ResponseStatus, ErrorStatus> callback);

        public abstract void LoadGameState(Action<bool> callback);
        public abstract void QueryAllData();

        //---------------------------------------------------------------------
        // Public Members
        //---------------------------------------------------------------------
        public static void SetEnabled(bool val)
        {
            IsEnabled = val;
            Crashlytics.SetKeyValue("new_save_system_enabled", IsEnabled.ToString());
        }

        /// <summary>
        /// DoStart runs before the update coroutine exists. _updateTask is null only on the first
        /// call, so a second Start on the same instance records a startup failure instead of
        /// starting a second loop.
        /// </summary>
        private void Start(MonoBehaviour coroutineBehaviour)
        {
            _coroutineBehaviour = coroutineBehaviour;

            DoStart();

            if (_updateTask == null)
            {
                _updateTask = _coroutineBehaviour.StartCoroutine(UpdateTask());
            }
            else
            {
                var exceptionMessage = "[GGSyncManager] Failed to start update task!";
                Globals.RecordException("GGSyncException", exceptionMessage);
                GGAnalyticsHelper.SendSaveEvent("ggsync_startup_failed");
                Debug.LogError(exceptionMessage);
            }
        }

        public string[] GetFilenames()
        {
            return _gameState.fileNames.ToArray();
        }

        public GGSyncObject GetGameState(string filename)
        {
            return _gameState.GetFile(filename);
        }

        /// <summary>
        /// Returns the stored object itself when it already has type T. Otherwise it returns a new
        /// T filled through Copy, which is never put back into the game state, so writes to it do
        /// not reach the stored file.
        /// </summary>
        public T GetGameState<T>(string filename) where T : GGSyncObject, new()
        {
            var generic = GetGameState(filename);
            if (!(generic is T gameState))
            {
                gameState = new T();
                gameState.Copy(generic);
            }
            return gameState;
        }

        public bool ApplyActionToGameState(SyncType syncType, SyncAction syncAction)
        {
            return ApplyActionToGameState(new GGSyncAction(syncType, syncAction));
        }

        /// <summary>
        /// Local state changes first, and only then is the action queued, so the game sees the
        /// change at once even while the server push is pending or fails. On failure the internal
        /// error stops the update loop, and the action is neither queued nor sent.
        /// </summary>
        public bool ApplyActionToGameState(GGSyncAction action, Action<bool> flushRequest = null)
        {
            if (!_gameState.ConsumeAction(action))
            {
                ThrowInternalError("ACTION_FAILED", $"Failed to consume a sync action: {action.syncType}");
                return false;
            }

            // A successful action that leaves the whole game state empty is also treated as fatal.
            if (_gameState.IsEmpty())
            {
                ThrowInternalError("EMPTY_GAMESTATE", $"Game state is empty after applying action: {action.syncType}");
                return false;
            }

            // Synchronous actions are queued and flushed at once, and Asynchronous ones wait for
            // the batch loop. Any other type, such as Offline, only changes local state and is
            // never sent.
            switch (action.syncType)
            {
                case SyncType.Synchronous:
                {
                    _pendingSnapshots.Enqueue(action);
                    // The flush callback here is never null, so DoNextUpdate drains the whole
                    // queue and earlier asynchronous actions go out in order along with this one.
                    Flush(SyncType.Synchronous, (result) => { flushRequest?.Invoke(result); });
                } break;

                case SyncType.Asynchronous:
                {
                    _pendingSnapshots.Enqueue(action);
                } break;
                default:
                    break;
            }

            return true;
        }


        /// <summary>
        /// Initiates a flush request (initially synchronous, desired to get rid of ASAP)
        /// </summary>
        public void Flush(SyncType syncType, Action<bool> callback)
        {
            // An asynchronous flush is only queued for UpdateTask, which answers one request per
            // pass ahead of the timer; a null callback is logged and nothing is flushed. Other
            // sync types start DoNextUpdate straight away on the host MonoBehaviour, alongside the
            // running update loop.
            if (syncType == SyncType.Asynchronous)
            {
                if (callback != null)
                {
                    _flushRequests.Enqueue(callback);
                    return;
                }

                Debug.LogError("[GGSyncManager] You must provide a non-null callback when requesting a server flush!");
            }
            else
            {
                _coroutineBehaviour.StartCoroutine(DoNextUpdate(syncType, callback));
            }
        }

        public void Flush(Action<bool> callback)
        {
            Flush(SyncType.Synchronous, callback);
        }

        public void Reconnect()
        {
            DoReconnect();
        }

        /// <summary>
        /// Raises CNX_WAITING at most once per five seconds, by comparing against
        /// _disconnectionTime and then moving it to now. DoNextUpdate calls this every frame while
        /// it waits for the connection to return.
        /// </summary>
        protected void RethrowConnectionError()
        {
            if (Time.time - _disconnectionTime > 5.0f)
            {
                Debug.LogError("!!! Re-throw connection error event!");
                _disconnectionTime = Time.time;
                OnConnectionErrorEvent?.Invoke("CNX_WAITING");
            }
        }

        //---------------------------------------------------------------------
        // Private Members
        //---------------------------------------------------------------------
        private const float BATCH_UPDATE_INTERVAL = 1.0f;
        /// <summary>
        /// Timeouts are seconds of Time.time counted from when a command is sent. The warning event
        /// fires after 8 seconds, and the command is treated as timed out after 11.
        /// </summary>
        private const float CONNECTION_TIMEOUT_WARNING = 8.0f;
        private const float CONNECTION_TIMEOUT_ERROR = 11.0f;
        private const float CONNECTION_TIMEOUT_AUTO_RECONNECT = 3.0f;
        private const float CONNECTION_TIMEOUT_RETHROW = 5.0f;

        /// <summary>
        /// Holds the local copy of every file; actions land here before they are queued, so it can
        /// run ahead of what the server has acknowledged.
        /// </summary>
        private GGMutableSnapshot _gameState = new GGMutableSnapshot();
        /// <summary>
        /// Actions already applied locally but not yet sent, in order. Only DoNextUpdate removes
        /// them, one at a time or all at once depending on whether it was given a callback.
        /// </summary>
        private readonly Queue<GGSyncAction> _pendingSnapshots = new Queue<GGSyncAction>();

        private MonoBehaviour _coroutineBehaviour;
        private Coroutine _updateTask;
        private UpdateStatus _updateStatus;
        private ReturnCode _returnCode;
        private ErrorStatus _errorStatus;

        private float _nextUpdateTime;
        private bool _isConnected = true;

        /// <summary>
        /// Callbacks of asynchronous flush requests, answered by UpdateTask in arrival order: true
        /// once the queue has been pushed, false if the push failed.
        /// </summary>
        private Queue<Action<bool>> _flushRequests = new Queue<Action<bool>>();

        private string _returnResponse = String.Empty;

        private GGSyncObject _lastPayload = new GGSyncObject();

        /// <summary>
        /// Runs on the host MonoBehaviour, passing at most once per frame, until the update status
        /// turns Error. Each pass does one of three things: answers a flush request, waits for
        /// BATCH_UPDATE_INTERVAL to pass, or pushes everything pending. After a successful push or
        /// an idle check the timer restarts, so an idle queue is checked about once a second.
        /// </summary>
        private IEnumerator UpdateTask()
        {
            Debug.LogWarning("[GGSyncManager] Starting update task...");

            do
            {
                if (_updateStatus != UpdateStatus.Ok)
                {
                    Globals.RecordException("SYNC_BREAK", $"broke out of the update task: {_updateStatus}");
                    Debug.LogError($"[GGSyncManager] Broke out of the update task: {_updateStatus}");
                    break;
                }

                Action<bool> flushRequest = null;
                // A pending flush request skips the batch timer. With an empty queue it is
                // answered true at once, with no server call.
                if (_flushRequests.Count > 0)
                {
                    flushRequest = _flushRequests.Dequeue();

                    // There's nothing to flush!  Shortcut it, yo
                    if (_pendingSnapshots.Count == 0)
                    {
                        flushRequest(true);
                        yield return null;
                        ResetUpdateTimer();
                        continue;
                    }
                }
                else if (Time.time < _nextUpdateTime)
                {
                    yield return null;
                    continue;
                }
                else if (_pendingSnapshots.Count == 0)
                {
                    // Nothing to send, so the one-second interval restarts instead of the queue
                    // being checked every frame.
                    yield return null;
                    ResetUpdateTimer();
                    continue;
                }

                // The non-null no-op callback makes DoNextUpdate send the whole queue. Yielding
                // the enumerator resumes this loop only after that push has finished, including
                // any timeout retries.
                yield return DoNextUpdate(SyncType.Asynchronous, (a) => { });
                if (_updateStatus == UpdateStatus.Ok)
                {
                    flushRequest?.Invoke(true);
                    yield return null;
                    ResetUpdateTimer();
                }
                else
                {
                    // After a failed push the status is Error, so the while condition ends the
                    // loop.
                    flushRequest?.Invoke(false);
                }

                flushRequest = null;

            } while (_updateStatus == UpdateStatus.Ok);

            // Reached only after an error; records the shutdown with the last error code, or
            // unknown when none was set.
            Globals.RecordException(
                "SYNC_SHUTDOWN",
                $"GGSyncManager shutdown: status={_updateStatus}, code={_errorStatus.code}, message={_errorStatus.message}",
                new Dictionary<string, string>
                {
                    {"sync_shutdown", string.IsNullOrEmpty(_errorStatus.code) == false ? _errorStatus.code : "unknown"}
                });
            GGAnalyticsHelper.SendSaveEvent(_errorStatus.code);

            Debug.LogError($"[GGSyncManager] exited with an error! This is a catastrophic failure: status={_returnCode}, code={_errorStatus.code}, message={_errorStatus.message}");
            // A timeout as the last push result is reported as a connection give-up. Every other
            // case, including errors from ThrowInternalError, goes to OnSyncErrorEvent with the
            // stored code and message.
            if (_returnCode == ReturnCode.TIMEOUT)
            {
                // Final error message/callback
                OnConnectionErrorEvent?.Invoke("CNX_GIVEUP");
            }
            else
            {
                OnSyncErrorEvent?.Invoke(_errorStatus.code, _errorStatus.message);
            }

            _isConnected = false;
        }

        /// <summary>
        /// Sends pending actions and reports the outcome through flushRequest. Offline or an empty
        /// queue answers true without contacting the server. With a callback the queue is drained
        /// into one request; without one, only the oldest action is sent. The callback gets true
        /// only when the final return code is Success.
        /// </summary>
        private IEnumerator DoNextUpdate(SyncType syncType, Action<bool> flushRequest)
        {
            if (syncType == SyncType.Offline)
            {
                Debug.LogWarning("GGSyncManager updated with syncType=Offline -- was this intentional?");
                flushRequest?.Invoke(true);
                yield break;
            }

            if (_pendingSnapshots.Count == 0)
            {
                flushRequest?.Invoke(true);
                yield break;
            }

            List<GGSyncAction> listSnapshots = new List<GGSyncAction>();
            if (flushRequest != null)
            {
                while (_pendingSnapshots.Count > 0)
                {
                    var withdrawSnapshot = _pendingSnapshots.Dequeue();

                    listSnapshots.Add(withdrawSnapshot);

                    // A wallet transaction ends the batch. With the shown
                    // GGSyncAction.IsWalletTransaction returning false and this switch returning
                    // true, the loop drains the whole queue.
                    if (EnableSingleWalletTransaction() &&
                        withdrawSnapshot.IsWalletTransaction())
                    {
                        break;
                    }
                }
            }
            else
            {
                var snapshot = _pendingSnapshots.Dequeue();
                listSnapshots.Add(snapshot);
            }

            // The dequeued actions have already left the queue, so if no commands can be built
            // they are not retried, and the internal error stops the update loop.
            var listServerActions = GeneratePackedServerActionListFromSnapshotList(listSnapshots);
            if (listServerActions == null ||
                listServerActions.Count == 0)
            {
                Debug.LogError("[GGSyncManager] Snapshots in the queue generated an empty server action list. Something went horribly wrong.");
                ThrowInternalError("INVALID_SNAPSHOT", "Failed to generate server actions from the snapshot queue.");
                flushRequest?.Invoke(false);
                yield break;
            }

            // Several commands are wrapped into one SequenceServerAction, so the loop below sends
            // a single request per update.
            if (listServerActions.Count > 1)
            {
                // Package up all our different actions into one single request:
                var sequenceServerAction = CreateSequenceServerAction(listServerActions);
                listServerActions.Clear();
                listServerActions.Add(sequenceServerAction);
            }

            var returnCode = ReturnCode.WaitingForResponse;
            for (var i = 0; i < listServerActions.Count; ++i)
            {
                var serverAction = listServerActions[i];

                var pushTime = Time.time;
                var isTimeoutWarning = false;
                returnCode = ReturnCode.WaitingForResponse;
                _returnResponse = string.Empty;
                // The callback writes the local returnCode that the wait loop below polls, so it
                // may run during this call or on a later frame.
                ExecuteSyncCommand(serverAction, (ResponseStatus response, ErrorStatus error) =>
                {
                    returnCode = response.returnCode;
                    _returnResponse = response.response;

                    if (returnCode != ReturnCode.Success)
                    {
                        _errorStatus = error;
                    }
                });

                // A Synchronous push does not wait. If the callback has not reported Success by
                // the time ExecuteSyncCommand returns, even if the command is merely still
                // waiting, the manager goes into the Error state.
                if (syncType == SyncType.Synchronous)
                {
                    if (returnCode != ReturnCode.Success)
                    {
                        _updateStatus = UpdateStatus.Error;
                        break;
                    }
                }

                // Polls once per frame. Example: a command sent at Time.time 100 raises the
                // warning on the first frame after 108 and times out on the first frame after 111,
                // with error code TIMEOUT.
                while (returnCode == ReturnCode.WaitingForResponse)
                {
                    if (!isTimeoutWarning)
                    {
                        if (Time.time > pushTime + CONNECTION_TIMEOUT_WARNING)
                        {
                            Debug.LogWarning($" !!! Server connection timeout warning !!! -- {Time.time - pushTime}");
                            isTimeoutWarning = true;
                            OnConnectionWarningEvent?.Invoke(true);
                        }
                    }
                    else if (Time.time > pushTime + CONNECTION_TIMEOUT_ERROR)
                    {
                        returnCode = ReturnCode.TIMEOUT;
                        _errorStatus.code = "TIMEOUT";
                        _errorStatus.message = $"Timed out waiting for response to action: {serverAction.ActionID}";
                        break;
                    }

                    yield return null;
                }

                if (isTimeoutWarning)
                {
                    OnConnectionWarningEvent?.Invoke(false);
                }

                // On timeout the manager marks itself disconnected, asks the subclass to
                // reconnect, and waits up to three seconds for _isConnected to turn true. If it
                // does not, CNX_TIMEOUT is raised and the coroutine waits with no limit,
                // re-raising CNX_WAITING every five seconds.
                if (returnCode == ReturnCode.TIMEOUT)
                {
                    _isConnected = false;
                    _disconnectionTime = Time.time;
                    Reconnect();
                    while (!_isConnected)
                    {
                        yield return null;
                        if (Time.time - _disconnectionTime > 3.0f)
                        {
                            break;
                        }
                    }

                    if (!_isConnected)
                    {
                        Fabric.Crashlytics.Crashlytics.Log("CNX_TIMEOUT");
                        OnConnectionErrorEvent?.Invoke("CNX_TIMEOUT");
                        _isConnected = false;
                        _disconnectionTime = Time.time;
                        while (!_isConnected)
                        {
                            RethrowConnectionError();
                            yield return null;
                        }
                    }

                    // Stepping i back makes the for loop resend the same command after
                    // reconnecting, so a timeout alone never ends the push.
                    i--;
                    Debug.LogWarning("[GGSyncManager] Trying to sync last action again...");
                }
                else if (returnCode != ReturnCode.Success)
                {
                    _updateStatus = UpdateStatus.Error;
                    break;
                }
            }

            // Keeps this push's result for the shutdown report in UpdateTask.
            _returnCode = returnCode;
            flushRequest?.Invoke(returnCode == ReturnCode.Success);
        }

        private void ResetUpdateTimer()
        {
            _nextUpdateTime = Time.time + BATCH_UPDATE_INTERVAL;
        }

        private List<ISyncCommand> GenerateServerActionListFromSnapshot(GGSyncAction snapshot)
        {
            var syncCommands = new List<ISyncCommand>();

            var actions = snapshot.Payload;
            for (var i = 0; i < actions.Count; ++i)
            {
                var action = actions[i];
                var serverAction = CreateServerAction(action.ServerActionType, action.Patch);
                if (serverAction != null)
                {
                    syncCommands.Add(serverAction);
                }
                else
                {
                    Debug.LogError($"[GGSyncManager] Failed to generate server action from sync action: Action={action.Name} Command={action.ServerActionType}");
                    return null;
                }
            }

            return syncCommands;
        }

        /// <summary>
        /// Merges neighbouring actions of the same command type into one patch, in order across all
        /// snapshots. Example: patch A, patch B, save C, patch D give three commands: patch(A
        /// merged with B), save(C), patch(D). Merging always uses patch semantics through
        /// GGSyncAction.ApplyAction, even for runs of save or clear_file. Returns null if an action
        /// is Undefined, a merge fails or a command cannot be built.
        /// </summary>
        private List<ISyncCommand> GeneratePackedServerActionListFromSnapshotList(List<GGSyncAction> listSnapshots)
        {
            var syncCommands = new List<ISyncCommand>();

            // first check if the current actions can be grouped together in one command
            var packedCommandType = SyncCommandType.Undefined;
            var packedPatch = new Dictionary<string, GGSyncObject>();

            for (int i = 0; i < listSnapshots.Count; i++)
            {
                var ggSnapshot = listSnapshots[i];
                for (int idx = 0; idx < ggSnapshot.Payload.Count; idx++)
                {
                    var currentSyncAction = ggSnapshot.Payload[idx];

                    if(currentSyncAction.ServerActionType == SyncCommandType.Undefined)
                    {
                        Debug.LogError("[GGSyncManager] Tried to apply an undefined action type!");
                        return null;
                    }

                    // The first action never packs with the Undefined start type, so it only sets
                    // packedCommandType. After that, a change of type emits the run gathered so
                    // far. Clearing packedPatch afterwards leaves that command intact, because it
                    // holds a new pair array built from the patch.
                    if(!CanPackServerActions(currentSyncAction.ServerActionType, packedCommandType))
                    {
                        if(packedPatch.Count > 0)
                        {
                            var serializedCommand = CreateServerAction(packedCommandType, packedPatch);
                            if(serializedCommand == null)
                            {
                                Debug.LogError($"[GGSyncManager] Failed to generate server action from sync action: ActionID={packedCommandType}");
                                return null;
                            }
                            syncCommands.Add(serializedCommand);
                        }

                        packedPatch.Clear();
                        packedCommandType = currentSyncAction.ServerActionType;
                    }

                    if(!GGSyncAction.ApplyAction(
                        SyncCommandType.patch,
                        currentSyncAction.Patch,
                        packedPatch))
                    {
                        Debug.LogError("[GGSyncManager] Failed to generate packed server action list!");
                        return null;
                    }
                }
            }

            // The last run is never emitted inside the loop, so it is built here. An empty
            // snapshot list leaves the type Undefined; CreateServerAction then returns null and
            // CREATE_FAILED is recorded.
            var finalCommand = CreateServerAction(packedCommandType, packedPatch);

            if(finalCommand != null)
            {
                syncCommands.Add(finalCommand);
                return syncCommands;
            }
            else
            {
                var exceptionMessage = $"[GGSyncManager] Failed to generate server action from sync action: ActionID={packedCommandType}";
                Globals.RecordException("CREATE_FAILED", exceptionMessage);
                Debug.LogError(exceptionMessage);
            }

            return null;
        }

        /// <summary>
        /// Two types pack together only when they are equal and not sequence, so separate sequence
        /// actions are never merged.
        /// </summary>
        private bool CanPackServerActions(SyncCommandType actionType1, SyncCommandType actionType2)
        {
            if(actionType1 != actionType2)
            {
                return false;
            }

            if(actionType1 == SyncCommandType.sequence)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Commands are keyed by their list index as a string (0, 1, 2 and so on), which records
        /// the order they were built in.
        /// </summary>
        private SequenceServerAction CreateSequenceServerAction(List<ISyncCommand> listServerActions)
        {
            var items = new Dictionary<string, ISyncCommand>();
            for (var i = 0; i < listServerActions.Count; i++)
            {
                items[i.ToString()] = listServerActions[i];
            }

            return new SequenceServerAction
            {
                Items = items,
            };
        }

        /// <summary>
        /// Only save, patch, unsafe_patch and clear_file map to a command. Sequence, Undefined and
        /// any other type give null, which callers treat as failure.
        /// </summary>
        private static ISyncCommand CreateServerAction(SyncCommandType serverActionType, Dictionary<string,GGSyncObject> patch)
        {
            // We need to serialize the patch
            switch (serverActionType)
            {
                case SyncCommandType.save:
                {
                    return new SaveServerAction
                    {
                        Data = SerializePatchToKeyValuePairs(patch),
                    };
                }
                case SyncCommandType.patch:
                {
                    return new PatchServerAction
                    {
                        Data = SerializePatchToKeyValuePairs(patch),
                    };
                }
                case SyncCommandType.unsafe_patch:
                {
                    return new UnsafePatchServerAction
                    {
                        Data = SerializePatchToKeyValuePairs(patch),
                    };
                }
                case SyncCommandType.clear_file:
                {
                    return new ClearFileServerAction
                    {
                        Data = SerializePatchToKeyValuePairs(patch),
                    };
                }
                default:
                {
                    Debug.LogError($"[GGSyncManager] Unhandled server action type: {serverActionType}");
                    return null;
                }
            }
        }

        /// <summary>
        /// Each file becomes one pair of its name and its WriteToJson output, in the dictionary's
        /// enumeration order.
        /// </summary>
        private static GGKeyValuePair[] SerializePatchToKeyValuePairs(Dictionary<string,GGSyncObject> patch)
        {
            var pairs = new GGKeyValuePair[patch.Count];
            var key = patch.Keys.ToArray();
            for (var i = 0; i < patch.Count; ++i)
            {
                pairs[i] = new GGKeyValuePair
                {
                    key = key[i],
                    value = patch[key[i]].WriteToJson(),
                };
            }

            return pairs;
        }

        public static bool EnableSingleWalletTransaction()
        {
            return true;
        }

        /// <summary>
        /// Looks up the stored file and applies the same emptiness rules as SyncObjectHasData.
        /// </summary>
        public bool GameStateHasData(string fileId)
        {
            var file = GetGameState(fileId);
            return SyncObjectHasData(fileId, file); ;
        }

        /// <summary>
        /// _ownedMonsters and Level_Home, the two protected files, are judged by their own HasData
        /// checks. Any other file has data when it is not empty.
        /// </summary>
        public bool SyncObjectHasData(string fileId, GGSyncObject data)
        {
            if (fileId == "_ownedMonsters")
            {
                return SyncData_OwnedMonsters.HasData(data);
            }
            else if (fileId == "Level_Home")
            {
                return SyncData_Level.HasData(data);
            }
            else
            {
                if (data.IsEmpty())
                {
                    return false;
                }
            }

            return true;
        }

        //---------------------------------------------------------------------
        // Private Class Data
        //---------------------------------------------------------------------
        protected static readonly List<string> ProtectedFiles = new List<string>
        {
            "Level_Home",
            "_ownedMonsters"
        };

        /// <summary>
        /// The default is true, but EnableFileProtection returns it only while the config flag is
        /// on.
        /// </summary>
        private static bool _enableFileProtection = true;

        private static GGSyncManager _instance = null;
    }
}
