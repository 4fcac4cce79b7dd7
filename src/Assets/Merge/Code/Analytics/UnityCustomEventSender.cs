using BrataRen.MergeDragons;
using UnityEngine;

/// <summary>
/// The game's custom (Unity Analytics style) events: one named event per call, with its values as parameters,
/// sent through the analytics service like the other events (GGAnalyticsHelper). Track checks the player's
/// metrics opt-in (Track.Enabled) before calling these.
/// </summary>
public static class UnityCustomEventSender
{
    public static void Application_UnSuspended()
    {
        if (Track.Enabled)
            GGAnalyticsHelper.Send("Application_UnSuspended", "time", (int)Time.realtimeSinceStartup);
    }

    public static void MatchDragons_LevelWon_FirstTime(string levelID)
    {
        GGAnalyticsHelper.Send("MatchDragons_LevelWon_FirstTime", "level_id", levelID);
    }

    public static void MatchDragons_LoadLevel(string levelID, bool success)
    {
        GGAnalyticsHelper.Send("MatchDragons_LoadLevel", "level_id", levelID, "success", success);
    }

    public static void MatchDragons_Home_Unfog(string fogID)
    {
        GGAnalyticsHelper.Send("MatchDragons_Home_Unfog", "fog_id", fogID);
    }

    public static void MatchDragons_GemPurchase(int purchaseNumberOfAllTime, int numGemsPurchased)
    {
        GGAnalyticsHelper.Send("MatchDragons_GemPurchase", "purchase_number", purchaseNumberOfAllTime, "gems", numGemsPurchased);
    }

    public static void MatchDragons_SpendGems(string spendLocation, int amountSpent)
    {
        GGAnalyticsHelper.Send("MatchDragons_SpendGems", "location", spendLocation, "amount", amountSpent);
    }

    public static void MatchDragons_ItemBoughtForGems(string thingPurchased)
    {
        GGAnalyticsHelper.Send("MatchDragons_ItemBoughtForGems", "item", thingPurchased);
    }

    public static void MatchDragons_Rating_PreDialog(string choice)
    {
        GGAnalyticsHelper.Send("MatchDragons_Rating_PreDialog", "choice", choice);
    }

    public static void MatchDragons_RatingDialog(string choice)
    {
        GGAnalyticsHelper.Send("MatchDragons_RatingDialog", "choice", choice);
    }

    public static void MatchDragons_UnirateError(string errorType)
    {
        GGAnalyticsHelper.Send("MatchDragons_UnirateError", "error", errorType);
    }
}
