/*
 * Gathers static helpers that the GameBackend code uses to look up other services and to report
 * the backend connection state. The database and user lookups go through the ServiceLocator. Any
 * exception there is logged and turned into a null result, so callers test for null instead of
 * catching. Availability and authentication read the adapter mode from the context under
 * "ctx/gamebackend". They answer from the GameSparks client in "Gamesparks" mode and with a fixed
 * true in "Mock" mode.
 */
using System;

namespace BrataRen.Framework.Services.GameBackend
{
    /// <summary>
    /// The only location where the gs-unity scripts (SDK) has to be used -> GS API.
    /// </summary>
    internal static class GameBackendServiceUtils
    {
        /// <summary>
        /// Gets the local database provider.
        /// </summary>
        /// <returns>GS database provider instance.</returns>
        internal static Framework.Services.Database.IPersistencyService GetLocalDBProvider()
        {
            try
            {
                // Any exception from the locator is caught below, so callers get either the
                // provider or null.
                return ServiceLocator.Instance.GetService<Framework.Services.Database.IPersistencyService>();
            }
            catch (Exception e)
            {
                GameBackendService.Log("Could not get local database provider. Error details: " + e.Message);
            }
            return null;
        }

        /// <summary>
        /// Gets the stored GS device auth player ID.
        /// </summary>
        /// <returns>GS device auth player ID.</returns>
        internal static string GetGameSparksDeviceAuthPlayerID()
        {
            Framework.Services.Database.IPersistencyService db = GetLocalDBProvider();
            if (db == null)
            {
                GameBackendService.Log("Could not get GameSparks Device Auth Player ID; because local DB Provider is null.");
                return null;
            }

            return db.GetString("gamesparksPlayerID", null);
        }

        internal static string GetStoredDeviceID()
        {
            Framework.Services.Database.IPersistencyService db = GetLocalDBProvider();
            if (db == null)
            {
                GameBackendService.Log("Could not get the store device ID; because local DB Provider is null.");
                return null;
            }

            return db.GetString("gamesparksDeviceID", null);
        }

        internal static string GetServogramUserID()
        {
            try
            {
                // A failed service lookup and an exception thrown by GetUserID both land in the
                // catch, so the caller gets null in either case.
                return ServiceLocator.Instance.GetService<Framework.Services.User.IUserService>().GetUserID();
            }
            catch (Exception e)
            {
                GameBackendService.Log("Could not get the Servogram User ID from the UserService. Error details: " + e.Message);
            }
            return null;
        }

        internal static bool IsAvailable()
        {
            // The mode string is compared case-sensitively below, so only the exact values
            // "Gamesparks" and "Mock" are handled.
            string adapterMode = Context.Context.GetInstance().GetData("ctx/gamebackend", "gameBackendAdapter").ToString();

            if (adapterMode.Equals("Gamesparks"))
            {
                return GameSparks.Core.GS.Available;
            }
            else if (adapterMode.Equals("Mock"))
            {
                return true;
            }

            // Any other adapter mode raises an exception instead of answering. A new adapter
            // therefore needs a branch here and another in IsAuthenticated.
            throw new GameBackendServiceException("You should implement the 'GameBackendServiceUtils.IsAvailable' method for the " + adapterMode + " adapter.");
        }

        internal static bool IsAuthenticated()
        {
            string adapterMode = Context.Context.GetInstance().GetData("ctx/gamebackend", "gameBackendAdapter").ToString();

            if (adapterMode.Equals("Gamesparks"))
            {
                return GameSparks.Core.GS.Authenticated;
            }
            else if (adapterMode.Equals("Mock"))
            {
                return true;
            }

            throw new GameBackendServiceException("You should implement the 'GameBackendServiceUtils.IsAuthenticated' method for the " + adapterMode + " adapter.");
        }

        /// <summary>
        /// Gets the GS compatible platform identifier.
        /// </summary>
        /// <returns>GS compatible platform identifier.</returns>
        [Obsolete("Use GGPlatform and GGApp.PlatformStr")]
        internal static string GetPlatform()
        {
            // Returns the same string whatever platform is running. The push notification adapter
            // sends this value as the client platform.
            return "android";
        }
    }
}
