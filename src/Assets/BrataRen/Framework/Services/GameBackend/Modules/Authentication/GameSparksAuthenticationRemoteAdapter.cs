/*
 * Authenticates the device with GameSparks. After a successful login it records the GameSparks
 * player ID locally and links the player to a Servogram user ID by sending a backend event.
 * Authenticate keeps the caller's callbacks in fields and then either runs _authenticate
 * immediately or hands it to GS.GameSparksAvailable for the SDK to call later. _authenticate
 * decides which device ID to send, preferring one persisted in the local database, skips the
 * request when already authenticated, and otherwise sends a ModifiedDeviceAuthentication.
 * IsPlayerActive works on its own and queries the backend through an isPlayerActive event.
 */
using System;
using GameSparks.Api.Responses;
using BrataRen.Framework.Services.Database;
using GameSparks.Api.Requests;
using GameSparks.Core;

namespace BrataRen.Framework.Services.GameBackend.Authentication
{
    /// <summary>
    /// This class is a bit more than just an adapter to GameSparks! Besides authenticating the device, it maps
    /// the unique player ID provided by GameSparks with our own unique Servogram User ID.
    /// </summary>
    class GameSparksAuthenticationRemoteAdapter : IAuthenticationRemoteAdapter
    {
        /// <summary>
        /// Hold the callbacks of the latest Authenticate call. A second call before the first
        /// completes overwrites them, so only the newest caller is notified.
        /// </summary>
        private Action _onSuccess;
        private Action<GameBackendServiceException> _onError;

        public bool IsAuthenticated
        {
            get
            {
                // Reads the SDK's own flag, so it reflects GameSparks state rather than anything
                // stored in this class.
                return GS.Authenticated;
            }
        }

        public void Authenticate(Action onSuccess, Action<GameBackendServiceException> onError)
        {
            _onSuccess = onSuccess;
            _onError = onError;
            if (GS.Available)
            {
                _authenticate(true);
            }
            else
            {
                // Assignment replaces any handler already set there. When the SDK later calls it
                // with a false flag, _authenticate reports an error.
                GS.GameSparksAvailable = _authenticate;
            }
        }

        private void _authenticate(bool isAvailable)
        {
            // Only logs, so no callback fires when either stored callback is missing.
            if (_onSuccess == null || _onError == null)
            {
                GameBackendService.Log("You should have defined onSuccess and onError actions.");
                return;
            }

            if (!isAvailable)
            {
                _onError(new GameBackendServiceException("GameSparks core is not available yet!"));
                return;
            }

            // The persisted ID takes priority over the one the platform reports now, so the same
            // identity is reused if the platform value changes.
            string storedDeviceID = GameBackendServiceUtils.GetStoredDeviceID();
            string newDeviceID = GS.Instance.GSPlatform.DeviceId;

            // First run: persist the current ID for later runs. If the current ID or the database
            // is null, storedDeviceID stays null and the request falls back to the SDK's default
            // device ID.
            if (storedDeviceID == null)
            {
                GameBackendService.Log("Device ID is not stored locally, will try to save it now");
                if (newDeviceID == null)
                {
                    GameBackendService.Log("Current device ID is null, which is weird. Won't save it like this");
                }
                else
                {
                    IPersistencyService db = GameBackendServiceUtils.GetLocalDBProvider();
                    if (db == null)
                    {
                        GameBackendService.Log("Can't save the device ID because the DB instance is null");
                    }
                    else
                    {
                        db.SetString("gamesparksDeviceID", newDeviceID, true);
                        GameBackendService.Log("Saved the device ID");
                        // Adopting the new ID here makes the request below send it explicitly.
                        storedDeviceID = newDeviceID;
                    }
                }
            }
            else if (!storedDeviceID.Equals(newDeviceID))
            {
                // A mismatch, including a null current ID, is only logged; the stored ID is still
                // sent.
                GameBackendService.Log("Device ID seems to be changed for some reason, but will still use the stored one for the DeviceAuthenticationRequest");
                GameBackendService.Log("Stored device ID: " + storedDeviceID + " | current device ID: " + newDeviceID);
            }

            // Checked only after the device ID has been persisted, so a first run saves it even
            // when a session already exists. In that case success is reported without a request,
            // and the Servogram mapping is not attempted.
            if (GameBackendServiceUtils.IsAuthenticated())
            {
                GameBackendService.Log("Already authenticated with GameSparks, so won't try to do another DeviceAuthenticationRequest");
                _onSuccess();
                return;
            }

            ModifiedDeviceAuthentication request = new ModifiedDeviceAuthentication();
            // A null or empty stored ID leaves the request's own deviceId in place.
            if (!string.IsNullOrEmpty(storedDeviceID))
            {
                GameBackendService.Log("There is a device ID stored locally, so will use it to complete the DeviceAuthenticationRequest");
                request.SetDeviceId(storedDeviceID);
            }
            // Runs asynchronously when GameSparks replies; the callbacks held in the fields at
            // that moment are the ones used.
            request.Send((response) =>
            {
                if (!response.HasErrors)
                {
                    GameBackendService.Log("Authentication succeeded. Response: " + response.JSONString);

                    // Player ID bookkeeping is best effort: any exception while reading or saving
                    // is caught and logged, and the login still counts as successful.
                    IPersistencyService db = GameBackendServiceUtils.GetLocalDBProvider();
                    if (db != null)
                    {
                        string gamesparksPlayerID = null;
                        try
                        {
                            gamesparksPlayerID = response.BaseData.GetString("userId");
                            // The first player ID seen is kept for good; a different ID in a later
                            // response is only logged and never overwrites it.
                            if (!db.HasKey("gamesparksPlayerID"))
                            {
                                try
                                {
                                    GameBackendService.Log("Saving GameSparks Player ID to the local database. Player ID is: " + gamesparksPlayerID);
                                    db.SetString("gamesparksPlayerID", gamesparksPlayerID, true);
                                }
                                catch (Exception e)
                                {
                                    GameBackendService.Log("Could not save GameSparks Player ID to the local database. Response was: "
                                        + response.JSONString + " Error details: " + e.Message);
                                }
                            }
                            else
                            {
                                string storedGSPlayerID = db.GetString("gamesparksPlayerID", null);
                                GameBackendService.Log("Stored GameSparks Player ID is: " + storedGSPlayerID);
                                if (storedGSPlayerID != gamesparksPlayerID)
                                {
                                    GameBackendService.Log("GameSparks Player ID found in the response is: " + gamesparksPlayerID);
                                    GameBackendService.Log("Stored GameSparks Player ID is different from the one found in the response. This is not normal.");
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            GameBackendService.Log("Could not read GameSparks Player ID from the response. Response was: "
                                + response.JSONString + " Error details: " + e.Message);
                        }
                    }

                    // Starts as true, and a null result also counts as new, so newUser is false
                    // only when the response explicitly says false. For example, a missing key
                    // that throws leaves true, a null result gives true, and false gives false.
                    bool? newPlayer = true;
                    try
                    {
                        newPlayer = response.BaseData.GetBoolean("newPlayer");
                    }
                    catch (Exception e)
                    {
                        GameBackendService.Log("Could not read GameSparks newPlayer from the response. Response was: "
                                + response.JSONString + " Error details: " + e.Message);
                    }
                    // Mapping is sent but not awaited: _onSuccess runs right after, whether or not
                    // the mapping later succeeds. db may be null here.
                    _setServogramUserIDMapping(db, !newPlayer.HasValue || newPlayer.Value);

                    _onSuccess();
                }
                else
                {
                    // The raw error JSON goes into the message and is also passed separately to
                    // the exception.
                    GameBackendService.Log("Authentication failed! Error details: " + response.Errors.JSON);
                    _onError(new GameBackendServiceException("Authentication failed! Error details: " + response.Errors.JSON, response.Errors.JSON));
                }
            });
        }

        /// <summary>
        /// Sends the mapping event unless the local flag shows an earlier success. Without a
        /// database the flag cannot be read, so it maps on every authentication.
        /// </summary>
        private void _setServogramUserIDMapping(IPersistencyService db, bool newUser)
        {
            if (db != null)
            {
                // The flag is written only after a backend success, so failed or skipped attempts
                // are retried on the next authentication.
                bool mapped = db.GetBool("gamesparksServogramMappingSucceeded", false);
                if (mapped)
                {
                    GameBackendService.Log("GameSparks Player is already mapped with Servogram User");
                    return;
                }
                else
                {
                    GameBackendService.Log("GameSparks Player is not mapped with Servogram User yet. "
                        + "This will be done now (for the first and only time).");
                }
            }
            else
            {
                GameBackendService.Log("Could not verify whether GameSparls Player is mapped with Servogram user or not; "
                    + "so will do the mapping just to be sure.");
            }

            // Without a Servogram user ID nothing is sent and the flag stays unset, so the next
            // authentication tries again.
            string servogramUserID = GameBackendServiceUtils.GetServogramUserID();
            if (servogramUserID == null)
            {
                GameBackendService.Log("Failed to map Servogram User ID with the GameSparks ID. Will try next time.");
                return;
            }

            LogEventRequest request = new LogEventRequest();
            // newUser is sent as the string from bool.ToString, which is True or False.
            request.SetEventKey("mapUserWithServogram")
                .SetEventAttribute("servogramUserID", servogramUserID)
                .SetEventAttribute("newUser", newUser.ToString())
                .Send((response) =>
            {
                // Only a response without errors sets the flag; errors are just logged.
                if (!response.HasErrors)
                {
                    GameBackendService.Log("Successfully mapped Servogram User ID with the GameSparks ID. Response: " + response.JSONString);
                    if (db != null)
                    {
                        db.SetBool("gamesparksServogramMappingSucceeded", true, true);
                    }
                    else
                    {
                        GameBackendService.Log("DB is not ready; so cannot save the mapping status.");
                    }
                }
                else
                {
                    GameBackendService.Log("Failed to map Servogram User ID with the GameSparks ID due to an error from the backend. Error details: " + response.Errors.JSON);
                }
            });
        }

        public void IsPlayerActive(Action<bool, string> onSuccess, Action<GameBackendServiceException> onError)
        {
            // Uses the SDK flag, so it fails whenever GameSparks has no session, even after this
            // adapter's own success path.
            if (!IsAuthenticated)
            {
                onError(new GameBackendServiceException("Device must be authenticated before checking whether the user is active or not."));
                return;
            }

            // The same Servogram ID as the mapping is used, so the backend can look up the linked
            // player.
            string servogramUserID = GameBackendServiceUtils.GetServogramUserID();
            if (servogramUserID == null)
            {
                onError(new GameBackendServiceException("Failed to tell whether the player is active or not; because Servogram User ID is null."));
                return;
            }

            LogEventRequest request = new LogEventRequest();
            request.SetEventKey("isPlayerActive")
                .SetEventAttribute("servogramUserID", servogramUserID)
                .Send((response) =>
                {
                    if (!response.HasErrors)
                    {
                        // The answer is nested as result.data in the script data.
                        GSData result = response.ScriptData.GetGSData("result").GetGSData("data");
                        // The comparison with true means only an explicit true counts as active;
                        // false or null takes the else branch, which reports inactive with a
                        // reason that may itself be null.
                        if (result.GetBoolean("isActive") == true)
                        {
                            onSuccess(true, null);
                        }
                        else
                        {
                            string reason = result.GetString("reason");
                            onSuccess(false, reason);
                        }
                    }
                    else
                    {
                        onError(new GameBackendServiceException("Failed to tell whether the player is active or not due to an error from the backend. Error details: " + response.Errors.JSON, response.Errors.JSON));
                    }
                });
        }

        /**
        /// Adapter class to let us set our own custom defined Device ID to override the one generated by
        /// GameSparks and used by default.
        ////**/
        internal class ModifiedDeviceAuthentication : DeviceAuthenticationRequest
        {
            /// <summary>
            /// Remove before Add so the new value replaces any deviceId the base request already
            /// set instead of colliding with it.
            /// </summary>
            public void SetDeviceId(string deviceID)
            {
                JSONData.Remove("deviceId");
                JSONData.Add("deviceId", deviceID);
            }
        }
    }
}
