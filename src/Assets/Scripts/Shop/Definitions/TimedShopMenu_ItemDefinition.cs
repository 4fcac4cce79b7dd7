using System.Collections.Generic;
using System;


// An offer of the timed (Kala) shop, sheet "_Data_Catalog - Timed Shop": each row belongs to a slot (1-3, or 4 for the
// mystery slot); every refresh one row per slot is drawn by Weight, among those whose required discovery is made.
// A row offers a prefab, or ("Loot ID") one object drawn from a loot table.
public class TimedShopMenu_ItemDefinition {


    const string k_DataResourceFileName = "_Data_Catalog - Timed Shop";


    public string     TimedShopId;
    public int        Slot;
    public string     PrefabId;
    public string     PrefabName;
    public string     LootId;
    public int        Weight;
    public RangeI     SaleLimitRange = new RangeI(1, 1);
    public int        SaleLimit;

    public CurrencyID CurrencyType;
    public int        BaseCost;
    public int        StarsToUnlock;

    public MatchObjectDefinition ObjectDef;
    public MatchObjectDefinition RequireDiscoveryOf;

    public string LootOrPrefabId { get { return LootId ?? PrefabId; } }

    public bool Unlocked { get { return StarsToUnlock <= 0 || ShopSaveManager.DidPlayerActivateUnlock( LootOrPrefabId ); } }
    public bool ReadyToUnlock { get { return StarsToUnlock > 0 && LevelDataManager.TotalStarsEarned >= StarsToUnlock && !ShopSaveManager.DidPlayerActivateUnlock( LootOrPrefabId ); } }
    public bool Locked { get { return LevelDataManager.TotalStarsEarned < StarsToUnlock && !ShopSaveManager.DidPlayerActivateUnlock( LootOrPrefabId ); } }


    public TimedShopMenu_ItemDefinition (ExcelRow row) {
        TimedShopId = (string)row["Timed Shop ID"];
        Slot        = row["Slot"].HasValue ? (int)row["Slot"] : 1;
        Weight      = row["Weight"].HasValue ? (int)row["Weight"] : 1;
        if ( row["Sale Limit"].HasValue )
            SaleLimitRange = (RangeI)row["Sale Limit"];
        SaleLimit   = SaleLimitRange.Min;

        CurrencyType  = row["Currency"].HasValue ? row["Currency"].Enum<CurrencyID>() : CurrencyID.Premium;
        BaseCost      = (int)row["Cost"];
        StarsToUnlock = (int)row["Stars to Unlock"];

        if ( row["Loot ID"].HasValue ) {
            LootId = (string)row["Loot ID"];
        }
        else {
            PrefabId = (string)row["Prefab"];
            ObjectDef = MatchObjectDefinition.Definitions[PrefabId];
            PrefabName = ObjectDef.PrefabName;
        }

        if ( row["Required Discovery"].HasValue ) {
            string discoveryPrefabName = (string)row["Required Discovery"];
            if ( !MatchObjectDefinition.Definitions.ContainsKey( discoveryPrefabName ) )
                GuiManager.ErrorMessage( "Timed shop data has a bad entry in _Required Discovery_ of: " + discoveryPrefabName );
            else
                RequireDiscoveryOf = MatchObjectDefinition.Definitions[discoveryPrefabName];
        }
    }


    public int GetCurrentCost () {
        return BaseCost;
    }


    public static void Init_LoadDefinitions () {
        Component_NGUI_TimedShopMenu.Slot1MenuItemDefinitions.Clear();
        Component_NGUI_TimedShopMenu.Slot2MenuItemDefinitions.Clear();
        Component_NGUI_TimedShopMenu.Slot3MenuItemDefinitions.Clear();
        Component_NGUI_TimedShopMenu.SlotMysteryMenuItemDefinitions.Clear();

        ExcelTextDatabase db = new ExcelTextDatabase( k_DataResourceFileName );
        foreach ( ExcelRow row in db.Rows ) {
            if ( !row["Timed Shop ID"].HasValue || ( !row["Prefab"].HasValue && !row["Loot ID"].HasValue ) ) continue;

            var def = new TimedShopMenu_ItemDefinition( row );
            switch ( def.Slot ) {
                case 2: Component_NGUI_TimedShopMenu.Slot2MenuItemDefinitions.Add( def ); break;
                case 3: Component_NGUI_TimedShopMenu.Slot3MenuItemDefinitions.Add( def ); break;
                case 4: Component_NGUI_TimedShopMenu.SlotMysteryMenuItemDefinitions.Add( def ); break;
                default: Component_NGUI_TimedShopMenu.Slot1MenuItemDefinitions.Add( def ); break;
            }
        }
    }
}
