namespace BrataRen.MergeDragons
{
    /// <summary>
    /// The marketing milestones (app launch, a purchase, a level completed) sent as analytics events; the Adjust
    /// adapter forwards the ones that have a token in its "AdjustCustomEventTokenMap" context setting.
    /// </summary>
    public static class AdjustEvents
    {
        public const string EVENT_LAUNCH = "launch";
        public const string EVENT_PURCHASE = "purchase";
        public const string EVENT_LEVEL_COMPLETE = "level_complete";

        public static void OnLaunch()
        {
            GGAnalyticsHelper.Send(EVENT_LAUNCH);
        }

        public static void OnPurchase()
        {
            GGAnalyticsHelper.Send(EVENT_PURCHASE, "purchases", InnerMetrics.NumPurchasesMade);
        }

        public static void OnLevelComplete(string levelID)
        {
            GGAnalyticsHelper.Send(EVENT_LEVEL_COMPLETE, "level_id", levelID);
        }
    }
}
