/*
 * Holds the player's shop purchase and unlock history in static fields and moves it to and from
 * SaveData_Shop. Gameplay calls the record methods as purchases happen, and the query methods read
 * the same collections. GetSaveDataObject and InitFromSaveData are the bridge to the saved form
 * and also pass daily pass data to and from DailyPass. Because the state is static, all callers
 * share one copy.
 */
using System.Collections.Generic;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Saving;
using System.Linq;

public class ShopSaveManager : UnityEngine.MonoBehaviour {

    /// <summary>
    /// InitFromSaveData replaces these collections with the loaded ones, so references taken
    /// earlier no longer reflect the live state.
    /// </summary>
    public static List<string>           PlayerActivatedUnlocks = new List<string>();
    public static List<string>           HardCoinIDsPurchased   = new List<string>();
    public static HashSet<string>        EventTimedOffersPurchased   = new HashSet<string>();
    public static List<string>    PurchasedTimedBundleChests   = new List<string>();
    public static List<string>    PurchasedProgressionDupes   = new List<string>();
    public static bool                   DidPurchasePremiumLand;
    public static bool                   DidPurchasePremiumLand2;
    public static bool                   DidPurchasePremiumLand3;
    public static bool                   DidPurchaseStarterPack;

    public static List<SaveData_TimedShopEntry>     SmartTimedShopEntries = new List<SaveData_TimedShopEntry>();
    public static List<SaveData_ShopLimitedItem>     ShopLimitedItems = new List<SaveData_ShopLimitedItem>();


    #region Public Methods
    public static bool DidPlayerActivateUnlock( string shopItemSaveID ) {
        return PlayerActivatedUnlocks.Contains( shopItemSaveID );
    }

    public static void NewUnlockActivated( string shopItemSaveID ) {
        // Unlike the other record methods, a repeat here is reported as an error instead of being
        // silently skipped.
        if ( PlayerActivatedUnlocks.Contains( shopItemSaveID ) ) {
            GuiManager.ErrorMessage( "ShopSaveManager already contains " + shopItemSaveID + " in its PlayerAcivatedUnlocks list, but you're trying to add it again." );
            return;
        }
        PlayerActivatedUnlocks.Add( shopItemSaveID );
    }

    /// <summary>
    /// Records each pack ID once, so HardCoinEverPurchased stays true after the first purchase.
    /// </summary>
    public static void HardCoinPurchaseMade( PremiumCurrencyPackDefinition def ) {
        if ( !HardCoinIDsPurchased.Contains( def.SaveID ) ) {
            HardCoinIDsPurchased.Add( def.SaveID );
        }
    }

    public static bool HardCoinEverPurchased( PremiumCurrencyPackDefinition def ) {
        return HardCoinIDsPurchased.Contains( def.SaveID );
    }

    /// <summary>
    /// The null checks matter because InitFromSaveData assigns whatever lists the save data holds.
    /// </summary>
    public static void Debug_ResetOneTimePurchases() {
        if (HardCoinIDsPurchased != null) {
            HardCoinIDsPurchased.Clear();
        }
    }
    
    public static void Debug_ResetShopUnlocks() {
        if (PlayerActivatedUnlocks != null) {
            PlayerActivatedUnlocks.Clear();
        }
    }

    public static void Debug_ResetTimedShopEntries()
    {
        if (SmartTimedShopEntries != null)
        {
            SmartTimedShopEntries.Clear();
        }
    }

    /// <summary>
    /// The set drops repeated IDs without an explicit check.
    /// </summary>
    public static void EventTimedOfferPurchased(string id)
    {
        EventTimedOffersPurchased.Add(id);
    }

    public static bool DidPurchaseEventTimedOffer(string id) 
    {
        return EventTimedOffersPurchased.Contains(id);
    }

    public static void PurchasedTimedBundleChest( string timedBundleChestId )
    {
        if (!PurchasedTimedBundleChests.Contains(timedBundleChestId))
        {
            PurchasedTimedBundleChests.Add (timedBundleChestId);
        }
    }
    
    public static bool HasPurchasedTimedBundleChest( string timedBundleChestId )
    {
        return PurchasedTimedBundleChests.Contains(timedBundleChestId);
    }
    
    public static void PurchasedProgressionDupe( string progressionDupeId )
    {
        if (!PurchasedProgressionDupes.Contains(progressionDupeId))
        {
            PurchasedProgressionDupes.Add (progressionDupeId);
        }
    }

    public static bool HasPurchasedProgressionDupe( string progressionDupeId )
    {
        return PurchasedProgressionDupes.Contains(progressionDupeId);
    }

    public static void RemovePurchasedProgressionDupe( string progressionDupeId )
    {
        if (PurchasedProgressionDupes.Contains(progressionDupeId))
        {
            PurchasedProgressionDupes.Remove (progressionDupeId);
        }
    }

    
    /// <summary>
    /// An entry is only incremented if one already exists for the definition's TimedShopId; the
    /// player data is saved either way.
    /// </summary>
    public static void PurchaseSmartTimedShopItem(TimedShopMenu_ItemDefinition definition)
    {
        SaveData_TimedShopEntry saveDataEntry = GetSaveDataForTimedShopDefinition(definition);
        if (saveDataEntry != null) {saveDataEntry.m_timesPurchased++;}

        GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
    }

    public static SaveData_TimedShopEntry GetSaveDataForTimedShopDefinition(TimedShopMenu_ItemDefinition definition)
    {
        // Returns the first entry with a matching TimedShopId, or null when there is none.
        return SmartTimedShopEntries.Where(x => x.m_timedShopId == definition.TimedShopId).FirstOrDefault();
    }


    public static SaveData_Shop GetSaveDataObject () {
        // Most collections are handed over by reference, so the save object shares them with this
        // class. Only EventTimedOffersPurchased is copied, into a new list built from the set.
        return new SaveData_Shop() {
            UnlocksActivatedByPlayer = PlayerActivatedUnlocks,
            HardCoinIDsPurchased     = HardCoinIDsPurchased,
            m_dailyPass              = DailyPass.GetSaveDataObject(),
            DidPurchasePremiumLand   = DidPurchasePremiumLand,
            DidPurchaseStarterPack = DidPurchaseStarterPack,
            EventTimedOffersPurchased   = new List<string>(EventTimedOffersPurchased),
            PurchasedTimedBundleChests   = PurchasedTimedBundleChests,
            PurchasedProgressionDupes   = PurchasedProgressionDupes,
            SmartTimedShopEntries = SmartTimedShopEntries, 
            DidPurchasePremiumLand2   = DidPurchasePremiumLand2,
            DidPurchasePremiumLand3   = DidPurchasePremiumLand3,
            ShopLimitedItems = ShopLimitedItems
        };
    }

    public static void InitFromSaveData (SaveData_Shop data) {
        PlayerActivatedUnlocks   = data.UnlocksActivatedByPlayer;
        HardCoinIDsPurchased     = data.HardCoinIDsPurchased;
        // The premium land flags are OR-ed with their current value, so a true flag already in
        // memory survives loading a save that says false. DidPurchaseStarterPack and the
        // collections are overwritten outright.
        DidPurchasePremiumLand = DidPurchasePremiumLand || data.DidPurchasePremiumLand;
        DidPurchaseStarterPack = data.DidPurchaseStarterPack;
        // The set is rebuilt from the saved list, so duplicates in the save collapse to one entry.
        EventTimedOffersPurchased   = new HashSet<string>(data.EventTimedOffersPurchased);
        PurchasedTimedBundleChests   = data.PurchasedTimedBundleChests;
        PurchasedProgressionDupes   = data.PurchasedProgressionDupes;
        SmartTimedShopEntries = data.SmartTimedShopEntries;
        DidPurchasePremiumLand2 = DidPurchasePremiumLand2 || data.DidPurchasePremiumLand2;
        DidPurchasePremiumLand3   = DidPurchasePremiumLand3 || data.DidPurchasePremiumLand3;
        ShopLimitedItems = data.ShopLimitedItems;
        // Daily pass state is only restored when the save carries it; otherwise DailyPass is not
        // touched.
        if ( data.m_dailyPass != null ) {
            DailyPass.InitFromSaveData( data.m_dailyPass );
        }
    }
    #endregion
}
