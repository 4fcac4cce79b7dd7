namespace BrataRen.Framework.Services.GameBackend.PushNotification
{
    /// <summary>
    /// The central point for creating PushNotification adapters.
    /// </summary>
    public static class PushNotificationRemoteAdapterFactory
    {
        /// <summary>
        /// Gets the PushNotification adapter.
        /// </summary>
        /// <param name="type">Protocol identifier.</param>
        /// <returns>Adapter instance for the specific protocol or Mock.</returns>
        public static IPushNotificationRemoteAdapter GetPushNotificationAdapter( string type = null )
        {
            // Only the exact, case-sensitive string "Gamesparks" selects the GameSparks adapter.
            // Null or any other value gets the mock adapter, and that choice is logged.
            if ("Gamesparks" == type)
            {
                return new GameSparks.GameSparksPushNotificationRemoteAdapter();
            }

            GameBackendService.LogMock("[PushNotificationRemoteAdapterFactory] Using the mock adapter for push notifications.");
            return new Mock.MockPushNotificationRemoteAdapter();
        }
    }
}
