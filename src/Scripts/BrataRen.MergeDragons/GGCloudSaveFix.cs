/*
 * Tracks and runs a one-time server-side repair of device mapping for cloud save. Two PlayerPrefs
 * flags record whether a backend request has succeeded for this player (canApplyFix) and whether
 * the repair has already run or been judged unnecessary (didApplyFix). GGCloudSaveManager calls
 * OnSuccessfullRequest after successful backend calls and asks ShouldApplyFix when a later call
 * fails. Only then does it run ApplyFix, which sends a GameSparks log event and reports through
 * its callback whether the player should stay active. Once didApplyFix is set, ShouldApplyFix
 * stays false, which stops repeated repair attempts.
 */
using System;
using UnityEngine;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.GameBackend;
using GameSparks;
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace BrataRen.MergeDragons
{
    /// <summary>
    ///   <para>Multi device sync (Cloud Save) v1.1:
    /// 
    ///   Some players cannot connect to Facebook with their device. 
    /// 	Their Cloud Save is activated/enabled through device mapping in a GameSparks script.</para> 
    ///        
    /// </summary>

    public static class GGCloudSaveFix
    {
        /// <summary>
        /// PlayerPrefs keys holding 0 or 1; a missing key reads as 0, which the properties below
        /// treat as false.
        /// </summary>
        private const string KEY_CLOUD_SAVE_FIX_APPLIED = "cloud_save_fix_applied";
        private const string KEY_SERVOGRAM_ID_MAPPED_ON_LAUNCH = "servogram_id_was_already_mapped_on_launch";

        /// <summary>
        /// GameSparks event key handled by a server script; the type strings below are matched
        /// against result.type in that script's reply or in a raw backend error.
        /// </summary>
        private const string REQUEST_FIX_DEVICE_MAPPING = "fixDeviceMappings";
        private const string RESPONSE_TYPE_WARNING_MAPPING_NOT_REQUIRED = "WARNING_MAPPING_NOT_REQUIRED";
        private const string RESPONSE_TYPE_USER_DATA_NOT_FOUND = "ERROR_USER_DATA_NOT_FOUND";
        private const string RESPONSE_TYPE_OK = "ok";

        /// <summary>
        ///  check if servogram id was mapped on launch
        /// </summary>
        static bool canApplyFix
        {
            get
            {
                return PlayerPrefs.GetInt(KEY_SERVOGRAM_ID_MAPPED_ON_LAUNCH, 0) == 1;
            }
        }

        /// <summary>
        ///  check if fix has been applied
        /// </summary>
        static bool didApplyFix
        {
            get
            {
                return PlayerPrefs.GetInt(KEY_CLOUD_SAVE_FIX_APPLIED, 0) == 1;
            }
        }

        public static void OnLaunch(IPersistencyService db)
        {
        }

        /// <summary>
        /// Called by GGCloudSaveManager after IsPlayerActive or Facebook activation succeeds; the
        /// flag is written and saved at once.
        /// </summary>
        public static void OnSuccessfullRequest()
        {
            // The servogram id is mapped: a later "user data not found" is the mapping bug the fix repairs
            SetCanApplyFix(true);
        }

		/// <summary>
		/// Determines if fixing methods should be initiated, to check if need to do the fixing of cloud sync
		/// </summary>
		/// <returns><c>true</c>, if apply fix was possible, <c>false</c> otherwise.</returns>
		/// <param name="ex">Exception.</param>
		public static bool ShouldApplyFix(GameBackendServiceException ex)
		{
            // All four conditions must hold: an earlier success was recorded, the repair has not
            // run, an exception exists, and its raw JSON carries the user-data-not-found type. Any
            // other error returns false, so the caller takes its normal failure path.
            return canApplyFix && !didApplyFix && ex != null && IsUserDataNotFoundException(ex);
		}

        /// <summary>
        /// Every outcome invokes callback once with a bool. After a successful mapping it passes
        /// the server's isActive value; when mapping is not required it passes true. Any error,
        /// unexpected reply or parsing exception passes false. Only the first two outcomes set
        /// didApplyFix, so a failed attempt can run again on a later matching error.
        /// </summary>
        public static void ApplyFix(Action<bool> callback)
        {
            GameSparks.Api.Requests.LogEventRequest request = new GameSparks.Api.Requests.LogEventRequest();

            if (request != null)
            {
                Debug.Log("[CloudSave_DeviceMapping] Sending device mapping request");

                string servogramID = GGServices.GetUserService().GetUserID();

                // Request
                request.SetEventKey(REQUEST_FIX_DEVICE_MAPPING)
					.SetEventAttribute("servogramUserID", servogramID)
                    .Send((response) => {

                    Debug.Log("[CloudSave_DeviceMapping] Response: " + response.JSONString);

                    if (!response.HasErrors)
                    {
                        try
                        {
                            // Result
                            GSData result = response.ScriptData.GetGSData("result");
                            string status = result.GetString("status");
                            string type = result.GetString("type");

                            if (status.Equals(RESPONSE_TYPE_OK))
                            {
                                if (type.Equals(RESPONSE_TYPE_OK))
                                {
                                    GSData data = result.GetGSData("data");
                                    bool? dataSynced = data.GetBoolean("dataSynced");
                                    bool? isActive = data.GetBoolean("isActive");

                                    // Both fields must be present, but only isActive's value is
                                    // passed on; dataSynced is checked for presence only.
                                    if (dataSynced != null && isActive != null)
                                    {
                                        Debug.Log("[CloudSave_DeviceMapping] Successfully mapped devices");

                                        // fix applied successfully
                                        SetDidApplyFix(true);
                                        callback?.Invoke(isActive.Value);
                                    }
                                    else
                                    {
										Debug.Log("[CloudSave_DeviceMapping] Error with response");
                                        callback?.Invoke(false);
                                    }

                                }
                                else if (type.Equals(RESPONSE_TYPE_WARNING_MAPPING_NOT_REQUIRED))
                                {
                                    Debug.Log("[CloudSave_DeviceMapping] Mapping is not required");

                                    // won't apply fix, no need to
                                    SetDidApplyFix(true);
                                    callback?.Invoke(true);

                                }
                                else
                                {
									Debug.Log("[CloudSave_DeviceMapping] Error with response");
                                    callback?.Invoke(false);
                                }
                            }
                            else
                            {
                                Debug.Log("[CloudSave_DeviceMapping] Error with response");
								callback?.Invoke(false);
                            }

                        }
                        catch (Exception ex)
                        {
                            Debug.LogError("[CloudSave_DeviceMapping] Exception while parsing response: " + ex);
                            callback?.Invoke(false);
                        }
                    }
                    else
                    {
                        Debug.Log("[CloudSave_DeviceMapping] Response has errors: " + response.JSONString);
                        callback?.Invoke(false);
                    }
                });

            }
            else
            {
                Debug.Log("[CloudSave_DeviceMapping] GS request is null");
                callback?.Invoke(false);
            }
        }

        /// <summary>
        /// Saving right after setting means the flag survives the app being killed.
        /// </summary>
        static void SetCanApplyFix(bool val)
        {
            PlayerPrefs.SetInt(KEY_SERVOGRAM_ID_MAPPED_ON_LAUNCH, val ? 1 : 0);
            PlayerPrefs.Save();
        }

        static void SetDidApplyFix(bool val)
        {
            PlayerPrefs.SetInt(KEY_CLOUD_SAVE_FIX_APPLIED, val ? 1 : 0);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Deserializes the backend's raw error JSON and compares result.type with the
        /// user-data-not-found type. Empty JSON, a null response, a null result or an empty type
        /// all return false.
        /// </summary>
        static bool IsUserDataNotFoundException(GameBackendServiceException ex)
        {
            if (ex.rawAsJSON != null && !string.IsNullOrEmpty(ex.rawAsJSON))
            {
                GGCloudHandler.BackendResponse response = GGJson.Deserialize<GGCloudHandler.BackendResponse>(ex.rawAsJSON);

                if(response != null && response.result != null && !string.IsNullOrEmpty(response.result.type))
                {
                    return response.result.type.Equals(RESPONSE_TYPE_USER_DATA_NOT_FOUND);
                }
            }

            return false;
        }
    }
}
