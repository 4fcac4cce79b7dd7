/*
 * Puts analytics reporting behind one on/off switch stored in InnerMetrics.MetricsOn. Enable and
 * Disable set that switch through OptInOutChanged, and the reporting methods check Enabled or
 * Disabled before they forward anything to UnityCustomEventSender. Gem-spend events pair a
 * spend-location label with an amount. Rating-dialog events send a fixed label for each choice.
 * GetDrawnObjDisplayName builds a readable object name from a definition.
 */
using BrataRen;
using BrataRen.MergeDragons;
using UnityEngine;

public static class Track
{
    // Speend Gems

    public const string k_SpendLocation_BuildSpeedUp = "Build Speed Up";
    public const string k_SpendLocation_SleepSpeedUp = "Sleep Speed Up";
    public const string k_SpendLocation_UnlockChest = "Unlock Chest";
    public const string k_SpendLocation_BringHome = "Take Home";
    public const string k_SpendLocation_RefillChalices = "Refill Chalices";

    /// <summary>
    /// The switch is read again on every access, so a change made with Enable or Disable applies to
    /// the very next event.
    /// </summary>
    public static bool Enabled { get => InnerMetrics.MetricsOn; }
    public static bool Disabled { get => !Enabled; }

    /// <summary>
    /// The parameter is in the opt-out sense, so it is inverted before it is stored: passing true
    /// turns metrics off.
    /// </summary>
    private static void OptInOutChanged(bool optedOut)
    {
        InnerMetrics.MetricsOn = !optedOut;
    }

    public static void Enable()
    {
        OptInOutChanged(false);
    }

    public static void Disable()
    {
        OptInOutChanged(true);
    }

    public static string GetDrawnObjDisplayName(DrawnObject obj)
    {
        // Delegates to the definition overload, so the name depends only on the object's
        // definition and not on its state.
        return GetDrawnObjDisplayName(obj.Definition);
    }

    /// <summary>
    /// Builds the name as the chain name plus "-level" when the level is visible. For example,
    /// chain name "Tree" with visible level 3 gives "Tree-3". An empty chain name falls back to
    /// Name, and a hidden level adds no suffix.
    /// </summary>
    public static string GetDrawnObjDisplayName(MatchObjectDefinition def)
    {
        string levelNumber = string.Empty;
        if (def.HasVisibleLevel)
        {
            levelNumber = "-" + def.VisibleLevel;
        }
        string baseName = def.ChainName;
        if (baseName == string.Empty)
        {
            baseName = def.Name;
        }
        return baseName + levelNumber;
    }

    public static void LevelWin_FirstTime(LevelData levelData)
    {
        // Only the level ID goes into the event.
        if (Enabled)
            UnityCustomEventSender.MatchDragons_LevelWon_FirstTime(levelData.LevelID);
    }

    public static void LevelWin_Time(LevelData levelData, int completionMinutes)
    {
        if (Enabled)
        {
        }
    }

    public static void LevelWin_Points(LevelData levelData, int points)
    {
        if (Enabled)
        {
        }
    }

    public static void LevelLose(LevelData levelData, int loseMinutes)
    {
        if (Enabled)
        {
        }
    }

    public static void LevelReset(LevelData levelData, int resetMinutes)
    {
        if (Enabled)
        {
        }
    }

    public static void Unfog(LevelData levelData, string fogID)
    {
        // Both conditions must hold, so uncovering fog in a non-home level is never reported.
        if (Enabled && levelData.IsAHomeArea)
        {
            UnityCustomEventSender.MatchDragons_Home_Unfog(fogID);
        }
    }

    public static void ObjectCreated(string homeLevelID, DrawnObject obj, int totalOfThisObjectHaveInLevel)
    {
        if (Enabled)
        {
            // This check runs only while metrics are on: an object whose definition is not flagged
            // for tracking shows an error message and returns early. With metrics off, no check is
            // made.
            if(obj.Definition.TrackCreationInHomeLevels == false)
            {
                GuiManager.ErrorMessage("Trying to track creation of an object that isn't marked as desired for tracking: " + obj.Definition.EnglishName);
                return;
            }
        }
    }

    public static void DragonPowerIncreased(string homeLevelID, DrawnObject obj, int totalDragonPower)
    {
        if (Enabled)
        {
        }
    }

    //
    // Premium Currency
    //

    public static void PurchaseGems(PremiumCurrencyPackDefinition def, int purchaseNumberOfAllTime, int numGemsPurchasedThisTime)
    {
        // Only the two counts are sent; the pack definition is not part of the event.
        if (Enabled)
            UnityCustomEventSender.MatchDragons_GemPurchase(purchaseNumberOfAllTime, numGemsPurchasedThisTime);
    }

    public static void PurchaseGemsDeferred(PremiumCurrencyPackDefinition def)
    {
        if (Enabled)
        {
        }
    }

    public static void PurchaseGems_Failed(string failureReason)
    {
        if (Enabled)
        {
        }
    }

    public static void SpendGems(string spendLocation, int amountSpent, string thingPurchased)
    {
        // Zero or negative amounts return before the Enabled check is reached.
        if (amountSpent <= 0)
            return;
        if (Enabled)
        {
            
        }
    }

    public static void SpendGems_UnlockChest(int amountSpent)
    {
        if (Enabled)
            UnityCustomEventSender.MatchDragons_SpendGems(k_SpendLocation_UnlockChest, amountSpent);
    }

    public static void SpendGems_RefillChalices(int amountSpent)
    {
        if (Enabled)
            UnityCustomEventSender.MatchDragons_SpendGems(k_SpendLocation_RefillChalices, amountSpent);
    }

    public static void SpendGems_SpeedUpSleep(int amountSpent)
    {
        if (Enabled)
            UnityCustomEventSender.MatchDragons_SpendGems("Speed Up - Sleep", amountSpent);
    }

    public static void SpendGems_SpeedUpBuild(int amountSpent)
    {
        if (Enabled)
            UnityCustomEventSender.MatchDragons_SpendGems("Speed Up - Build", amountSpent);
    }

    public static void SpendGems_TakeHome(int amountSpent)
    {
        if (Enabled)
            UnityCustomEventSender.MatchDragons_SpendGems(k_SpendLocation_BringHome, amountSpent);
    }

    public static void PurchasedStoreOrBuildItem(string thingPurchased, int amountSpent, CurrencyID currencyType)
    {
        if(Disabled)
            return;
        
        // Only premium-currency purchases are reported. Each one sends two events, a gem spend
        // under "Store Purchase" and the item name; other currency types send nothing.
        if(currencyType == CurrencyID.Premium)
        {
            UnityCustomEventSender.MatchDragons_SpendGems("Store Purchase", amountSpent);
            UnityCustomEventSender.MatchDragons_ItemBoughtForGems(thingPurchased);
        }
    }

    public static void LevelLoadSuccessful(string levelID)
    {
        // Success and failure share one sender, and the bool tells them apart: true here, false in
        // ErrorLoadingLevel.
        if (Enabled)
            UnityCustomEventSender.MatchDragons_LoadLevel(levelID, true);
    }

    public static void ErrorLoadingLevel(string levelID)
    {
        if (Enabled)
            UnityCustomEventSender.MatchDragons_LoadLevel(levelID, false);
    }

    public static void RatingPopUp_Okay()
    {
        // Each rating-dialog choice maps to its own fixed label, which is the only data the event
        // carries.
        if (Enabled)
            UnityCustomEventSender.MatchDragons_RatingDialog("Rate");
    }

    public static void RatingPopUp_RemindMe()
    {
        if (Enabled)
            UnityCustomEventSender.MatchDragons_RatingDialog("Remind");
    }

    public static void RatingPopUp_Never()
    {
        if (Enabled)
            UnityCustomEventSender.MatchDragons_RatingDialog("Never");
    }

    public static void PreRatingPopup_Meh()
    {
        // The pre-rating dialog has its own event, separate from the main rating dialog, with one
        // label for each choice.
        if (Enabled)
            UnityCustomEventSender.MatchDragons_Rating_PreDialog("Meh");
    }

    public static void PreRatingPopup_LoveIt()
    {
        if (Enabled)
            UnityCustomEventSender.MatchDragons_Rating_PreDialog("Love it!");
    }

    public static void UnirateError(string errorType)
    {
        if (Enabled)
            UnityCustomEventSender.MatchDragons_UnirateError(errorType);
    }

    public static void SettingChanged(string settingName, bool switchedItOn)
    {
        if (Enabled)
        {
        }
    }

    public static void TutorialSettingChanged(bool switchedItOn)
    {
        if (Enabled)
        {
        }
    }

    public static void ResetTutorial()
    {
        if (Enabled)
        {
        }
    }

    public static void TutorialStepComplete(string stepID)
    {
        if (Enabled)
        {
        }
    }

    public static void TrackCurrencies()
    {
        if (Enabled)
        {
        }
    }

}
