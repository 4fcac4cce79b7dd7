/*
 * Stores and fetches per-user game data on the GameSparks backend by sending log event requests;
 * scripts on the server do the actual reads and writes. Each operation checks that the GameSparks
 * client is authenticated and gets the user ID from the user service. It then builds a request
 * with an event key and attributes and reports the outcome through the caller's success or error
 * callback from the response handler. The namespaced overloads prefix the data key before sending
 * or delegating, and clearing writes an empty string.
 */
using GameSparks.Api.Requests;
using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.GameBackend.Persistency
{
    /// <summary>
    /// Failures found before sending invoke the error callback synchronously inside the call, while
    /// request outcomes come later through the Send handler. Callers must handle both timings.
    /// </summary>
    public class GameSparksPersistencyRemoteAdapter : IPersistencyRemoteAdapter
    {
        /// <summary>
        /// Data key namespace (prefix)
        /// </summary>
        public string Namespace { get; set; }

        /// <summary>
        /// Clears data remotely.
        /// </summary>
        /// <param name="i_dataKey">data identifier</param>
        /// <param name="i_onSuccess">success callback</param>
        /// <param name="i_onError">error callback</param>
        public void ClearData(string i_dataKey, Action i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            // Clearing reuses the setGameData event with an empty string as the value, so it goes
            // through the same authentication and user ID checks and produces the same error
            // messages.
            SetData(i_dataKey, string.Empty, i_onSuccess, i_onError);
        }

        /// <summary>
        /// Clears data remotely with a specified data namespace (key prefix).
        /// </summary>
        /// <param name="i_dataKey">data identifier</param>
        /// <param name="i_dataNamespace">optional namespace which will be merged with the original data key (splitted by underline)</param>
        /// <param name="i_onSuccess">success callback</param>
        /// <param name="i_onError">error callback</param>
        public void ClearData(string i_dataKey, string i_dataNamespace, Action i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            // Goes through the namespaced SetData, so the empty value is written under the
            // prefixed key; for example, key "coins" with namespace "md" clears "md_coins".
            SetData(i_dataKey, string.Empty, i_dataNamespace, i_onSuccess, i_onError);
        }

        /// <summary>
        /// Reads one value with no namespace applied, even when the Namespace property is set; the
        /// namespaced overload applies the prefix. The success callback receives the key and the
        /// value.
        /// </summary>
        public void GetData(string i_dataKey, Action<string, string> i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            // The else branch makes sure no request is sent after the error callback has run.
            if (!GameSparks.Core.GS.Authenticated)
            {
                i_onError(new GameBackendServiceException("You are not authenticated to the GameSparks service. You must complete the authentication to continue."));
            }
            else
            {
                // Every request carries the user ID as servogramUserID. Without it the backend
                // call is not made at all.
                string userIDVar = _getServogramUserID();

                if (userIDVar == null)
                {
                    i_onError(new GameBackendServiceException("Failed to get data for " + i_dataKey + ", because Servogram User ID could not be get from the user service."));
                    return;
                }

                // The value is read back by the same key that was sent, so the backend's script
                // data must nest it under result.data.<key>.
                new LogEventRequest()
                    .SetEventKey("getGameData")
                    .SetEventAttribute("servogramUserID", userIDVar)
                    .SetEventAttribute("dataKey", i_dataKey)
                    .Send(delegate (GameSparks.Api.Responses.LogEventResponse response)
                    {
                        if (!response.HasErrors)
                        {
                            string dataValue;
                            try
                            {
                                // A missing result or data node makes the chained calls throw. An
                                // exception thrown by the success callback is also caught here and
                                // reported through the error callback.
                                dataValue = response.ScriptData.GetGSData("result").GetGSData("data").GetString(i_dataKey);
                                i_onSuccess(i_dataKey, dataValue);
                            }
                            catch (Exception ex)
                            {
                                i_onError(new GameBackendServiceException("Could not read response of GetData. Error details: " + ex.Message));
                            }
                        }
                        else
                        {
                            // The raw error JSON goes into both the message and rawAsJSON, so
                            // callers can inspect it without parsing the message.
                            i_onError(new GameBackendServiceException("Could not get game data for " + i_dataKey + ". Error details: " + response.Errors.JSON, response.Errors.JSON));
                        }
                    });
            }
        }

        /// <summary>
        /// The namespace argument takes precedence over the Namespace property. If both are null,
        /// the key is sent without a prefix.
        /// </summary>
        public void GetData(string i_dataKey, string dataNamespace, Action<string, string, string> i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            if (!GameSparks.Core.GS.Authenticated)
            {
                i_onError(new GameBackendServiceException("You are not authenticated to the GameSparks service. You must complete the authentication to continue."));
            }
            else
            {
                string userIDVar = _getServogramUserID();

                if (userIDVar == null)
                {
                    i_onError(new GameBackendServiceException("Failed to get data for " + i_dataKey + ", because Servogram User ID could not be get from the user service."));
                    return;
                }

                LogEventRequest request = new LogEventRequest();

                // The prefixed key is used both for the request and for reading the response; for
                // example, "coins" with namespace "md" becomes "md_coins".
                string namespacedDataKey = _getNamespacedKey(i_dataKey, dataNamespace);

                request
                    .SetEventKey("getGameData")
                    .SetEventAttribute("servogramUserID", userIDVar)
                    .SetEventAttribute("dataKey", namespacedDataKey)
                    .Send(delegate (GameSparks.Api.Responses.LogEventResponse response)
                    {
                        if (!response.HasErrors)
                        {
                            string dataValue;
                            try
                            {
                                dataValue = response.ScriptData.GetGSData("result").GetGSData("data").GetString(namespacedDataKey);
                                // The callback gets the namespace argument and the original key,
                                // not the prefixed one. When the prefix came from the Namespace
                                // property, the first argument is therefore null.
                                i_onSuccess(dataNamespace, i_dataKey, dataValue);
                            }
                            catch (Exception ex)
                            {
                                i_onError(new GameBackendServiceException("Could not read response of GetData. Error details: " + ex.Message));
                            }
                        }
                        else
                        {
                            i_onError(new GameBackendServiceException("Could not get game data for " + namespacedDataKey + ". Error details: " + response.Errors.JSON, response.Errors.JSON));
                        }
                    });
            }
        }

        /// <summary>
        /// Writes the full value for a key with the setGameData event. This overload applies no
        /// namespace.
        /// </summary>
        public void SetData(string i_dataKey, string i_dataValue, Action i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            if (!GameSparks.Core.GS.Authenticated)
            {
                i_onError(new GameBackendServiceException("You are not authenticated to the GameSparks service. You must complete the authentication to continue."));
            }
            else
            {
                string userIDVar = _getServogramUserID();

                if (userIDVar == null)
                {
                    i_onError(new GameBackendServiceException("Failed to set data for " + i_dataKey + ", because Servogram User ID could not be get from the user service."));
                    return;
                }

                new LogEventRequest()
                    .SetEventKey("setGameData")
                    .SetEventAttribute("servogramUserID", userIDVar)
                    .SetEventAttribute("dataKey", i_dataKey)
                    .SetEventAttribute("dataValue", i_dataValue)
                    .Send(delegate (GameSparks.Api.Responses.LogEventResponse response)
                    {
                        if (!response.HasErrors)
                        {
                            i_onSuccess();
                        }
                        else
                        {
                            i_onError(new GameBackendServiceException("Could not set game data for " + i_dataKey + ". Error details: " + response.Errors.JSON, response.Errors.JSON));
                        }
                    });
            }
        }

        /// <summary>
        /// Prefixes the key and then delegates, so all checks and the request itself live in the
        /// four-argument SetData.
        /// </summary>
        public void SetData(string i_dataKey, string i_dataValue, string i_dataNamespace, Action i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            i_dataKey = _getNamespacedKey(i_dataKey, i_dataNamespace);

            SetData(i_dataKey, i_dataValue, i_onSuccess, i_onError);
        }

        /// <summary>
        /// Follows the same flow as SetData but sends the setGameDataPartially event. The backend
        /// script decides how the value is applied.
        /// </summary>
        public void SetDataPartially(string i_dataKey, string i_dataValue, Action i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            if (!GameSparks.Core.GS.Authenticated)
            {
                i_onError(new GameBackendServiceException("You are not authenticated to the GameSparks service. You must complete the authentication to continue."));
            }
            else
            {
                string userIDVar = _getServogramUserID();

                if (userIDVar == null)
                {
                    i_onError(new GameBackendServiceException("Failed to set data partially for " + i_dataKey + ", because Servogram User ID could not be get from the user service."));
                    return;
                }

                new LogEventRequest()
                    .SetEventKey("setGameDataPartially")
                    .SetEventAttribute("servogramUserID", userIDVar)
                    .SetEventAttribute("dataKey", i_dataKey)
                    .SetEventAttribute("dataValue", i_dataValue)
                    .Send(delegate (GameSparks.Api.Responses.LogEventResponse response)
                    {
                        if (!response.HasErrors)
                        {
                            i_onSuccess();
                        }
                        else
                        {
                            i_onError(new GameBackendServiceException("Could not set game data for " + i_dataKey + ". Error details: " + response.Errors.JSON, response.Errors.JSON));
                        }
                    });
            }
        }

        /// <summary>
        /// Like the namespaced SetData, it rewrites the key and delegates to the overload without a
        /// namespace.
        /// </summary>
        public void SetDataPartially(string i_dataKey, string i_dataValue, string i_dataNamespace, Action i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            i_dataKey = _getNamespacedKey(i_dataKey, i_dataNamespace);

            SetDataPartially(i_dataKey, i_dataValue, i_onSuccess, i_onError);
        }

        /// <summary>
        /// Sends the access token together with the user ID. On success it returns every entry the
        /// backend places under result.data, as a string dictionary.
        /// </summary>
        public void SyncDataWithFacebookAuth(string i_accessToken, Action<Dictionary<string, string>> i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            if (!GameSparks.Core.GS.Authenticated)
            {
                i_onError(new GameBackendServiceException("You are not authenticated to the GameSparks service. You must complete the authentication to continue."));
            }
            else
            {
                string userIDVar = _getServogramUserID();

                if (userIDVar == null)
                {
                    i_onError(new GameBackendServiceException("Failed to sync data using Facebook Authentication, because Servogram User ID could not be get from the user service."));
                    return;
                }

                new LogEventRequest()
                    .SetEventKey("syncDataWithFacebookAuth")
                    .SetEventAttribute("servogramUserID", userIDVar)
                    .SetEventAttribute("accessToken", i_accessToken)
                    .Send(delegate (GameSparks.Api.Responses.LogEventResponse response)
                    {
                        if (!response.HasErrors)
                        {
                            try
                            {
                                Dictionary<string, string> dataKeyValuePairs = new Dictionary<string, string>();

                                foreach (KeyValuePair<string, object> dataKeyValuePair in response.ScriptData.GetGSData("result").GetGSData("data").BaseData)
                                {
                                    // Each value is flattened with ToString, so nested data
                                    // arrives in its string form.
                                    dataKeyValuePairs[dataKeyValuePair.Key] = dataKeyValuePair.Value.ToString();
                                }

                                i_onSuccess(dataKeyValuePairs);
                            }
                            catch (Exception ex)
                            {
                                // A response that cannot be parsed is still reported as success,
                                // with an empty dictionary. Callers cannot tell it apart from a
                                // response that has no data.
                                GameBackendService.Log("Could not parse response data. Error details: " + ex.Message);
                                i_onSuccess(new Dictionary<string, string>());
                            }
                        }
                        else
                        {
                            i_onError(new GameBackendServiceException("Could not sync game data using Facebook Authentication. Error details: " + response.Errors.JSON, response.Errors.JSON));
                        }
                    });
            }
        }

        /// <summary>
        /// Works the same way as GameBackendServiceUtils.GetServogramUserID: any exception from the
        /// lookup or the user service is logged and becomes null, which the public methods turn
        /// into an error callback.
        /// </summary>
        private string _getServogramUserID()
        {
            try
            {
                return ServiceLocator.Instance.GetService<Framework.Services.User.IUserService>().GetUserID();
            }
            catch (Exception e)
            {
                GameBackendService.Log("Could not get the Servogram User ID from the UserService. Error details: " + e.Message);
            }
            return null;
        }

        /// <summary>
        /// For example, key "coins" with namespace "md" gives "md_coins". An empty namespace gives
        /// "_coins", because only null skips the prefix.
        /// </summary>
        private string _getNamespacedKey(string dataKey, string dataNamespace = null)
        {
            // The explicit argument takes precedence, and the Namespace property is the fallback
            // only when the argument is null.
            string dataKeyNamespace = dataNamespace ?? Namespace;

            if (dataKeyNamespace != null)
            {
                dataKey = dataKeyNamespace + "_" + dataKey;
            }

            return dataKey;
        }
    }
}
