/*
 * Registers the device's push ID with the GameSparks backend and returns the registration ID that
 * the backend sends back. It first checks GameSparks authentication and the user ID, and reports
 * either failure through the error callback without sending anything. Otherwise it sends a log
 * event that carries the user ID, the platform string and the push ID.
 */
using GameSparks.Api.Requests;
using System;

namespace BrataRen.Framework.Services.GameBackend.PushNotification.GameSparks
{
    public class GameSparksPushNotificationRemoteAdapter : IPushNotificationRemoteAdapter
    {
        public void RegisterClient(string i_pushId, Action<string> i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            // The global:: prefix is needed because this namespace ends in GameSparks, which would
            // otherwise hide the library's root namespace.
            if (!global::GameSparks.Core.GS.Authenticated)
            {
                i_onError(new GameBackendServiceException("You are not authenticated to the GameSparks service. You must complete the authentication to continue."));
            }
            else
            {
                string userIDVar = GameBackendServiceUtils.GetServogramUserID();

                if (userIDVar == null)
                {
                    i_onError(new GameBackendServiceException("Failed to register the client for push notifications, because Servogram User ID could not be get from the user service."));
                    return;
                }

                // The clientPlatform attribute comes from GetPlatform, which returns a fixed
                // string whatever the device.
                new LogEventRequest()
                .SetEventKey("pushNotificationsRegisterClient")
                .SetEventAttribute("servogramUserID", userIDVar)
                .SetEventAttribute("clientPlatform", GameBackendServiceUtils.GetPlatform())
                .SetEventAttribute("pushID", i_pushId)
                .Send(delegate (global::GameSparks.Api.Responses.LogEventResponse response)
                {
                    if (!response.HasErrors)
                    {
                        try
                        {
                            // An exception from the chained lookups, or from the success callback
                            // itself, is reported through the error callback.
                            i_onSuccess(response.ScriptData.GetGSData("result").GetGSData("data").GetString("registrationId"));
                        }
                        catch (Exception ex)
                        {
                            i_onError(new GameBackendServiceException("Could not read response of RegisterClient. Error details: " + ex.Message));
                        }
                    }
                    else
                    {
                        i_onError(new GameBackendServiceException("Could not register the client for push notifications. Error details: " + response.Errors.JSON, response.Errors.JSON));
                    }
                });
            }
        }
    }
}
