/*
 * Defines one shop item built from a row of the shop catalog sheet and works out its current price
 * and lock state. Init_LoadDefinitions builds a definition from every row with a Prefab, drops
 * later rows whose SaveID was already seen, and files each kept item under each of its tags in
 * Component_NGUI_ShopMenu.MenuItemDefinitionsPerTag. GetCurrentCost adds a category-based and a
 * tag-based surcharge to BaseCost and then caps it. The unlock properties compare TotalStarsEarned
 * with StarsToUnlock and ask ShopSaveManager whether the player already activated the unlock.
 */
using System.Collections.Generic;
using System;


public class ShopMenu_ItemDefinition {


    const string k_DataResourceFileName = "_Data_Catalog - Shop";


    public string SaveID;
    PrefabRef     _prefabRef;
    public string PrefabName { get { return _prefabRef == null ? null : _prefabRef.Name; } }

    public CurrencyID CurrencyType;
    public int        BaseCost;
    public int        StarsToUnlock;
    public int        CategoryCostIncrement;
    public int        PermaCostIncrement;
    public CategoryID CostIncrementCategory;
    public string     PermaIncrementTag;
    /// <summary>
    /// A value of -1 means no cap; GetCurrentCost only applies a cap that is at least BaseCost.
    /// </summary>
    public int        CostCap = -1;

    public MatchObjectDefinition ObjectDef;

    // An item that can only be purchased when the player has discovered a specific item
    // (such as rainbow flooring, which you can't show up in the shop until the player has
    // discovered rainbow flooring)
    public MatchObjectDefinition RequireDiscoveryOf;

    // The controlling code will set the starting costs of this shop menu item
    // based on the values of the category to the right
    public List<string> Tags;


    // What menu(s) to show this item in
    public bool ShowInShopMenu_Eggs;
    public bool ShowInShopMenu_Chest;

    // What order to show these definitions in
    public int order;


    /// <summary>
    /// Unlocked covers items that need no stars or are already activated. ReadyToUnlock means
    /// enough stars but not yet activated. Locked means too few stars and not activated. Example:
    /// StarsToUnlock 10 with 12 stars and no activation gives ReadyToUnlock true, Unlocked false
    /// and Locked false.
    /// </summary>
    public bool Unlocked { get { return StarsToUnlock <= 0 || ShopSaveManager.DidPlayerActivateUnlock( SaveID ); } }
    public bool ReadyToUnlock { get { return StarsToUnlock > 0 && LevelDataManager.TotalStarsEarned >= StarsToUnlock && !ShopSaveManager.DidPlayerActivateUnlock( SaveID ); } }
    public bool Locked { get { return LevelDataManager.TotalStarsEarned < StarsToUnlock && !ShopSaveManager.DidPlayerActivateUnlock( SaveID ); } }
    /// <summary>
    /// Stars still missing, clamped at zero: 10 needed and 7 earned gives 3.
    /// </summary>
    public int  UnlockIn { get { return Math.Max( 0, StarsToUnlock - LevelDataManager.TotalStarsEarned ); } }

    public float IconScaleFactor = 1f;


    public bool HasCategoryCostIncrement { get { return CategoryCostIncrement > 0; } }

    public bool HasPermaCostIncrement { get { return PermaCostIncrement > 0; } }


    // Limits
    public int Limit = -1;
    /// <summary>
    /// Limit defaults to -1; a sheet value of 0 or less also counts as no limit.
    /// </summary>
    public bool HasLimit { get { return Limit > 0; } }



    public ShopMenu_ItemDefinition (ExcelRow row) {
        // Save ID
        SaveID = (string)row["Save ID"];

        // Prefab
        string prefabName = (string)row["Prefab"];
        _prefabRef = new PrefabRef( prefabName );

        // Costs
        CurrencyType = row["Currency"].Enum<CurrencyID>();
        BaseCost     = (int)row["Cost"];

        // Set up cost increments
        CategoryCostIncrement = (int)row["Cost Increment"];
        PermaCostIncrement    = (int)row["Perma-Increment"];

        StarsToUnlock = (int)row["Stars to Unlock"];

        // Each increment needs its companion column. A missing one is reported and leaves the
        // category or tag at its default, while the increment itself still turns on the surcharge
        // in GetCurrentCost.
        if ( CategoryCostIncrement > 0 ) {
            if ( row["Cost Increment Category"].HasValue )
                CostIncrementCategory = row["Cost Increment Category"].Enum<CategoryID>();
            else
                GuiManager.ErrorMessage( "Expected shop definition " + prefabName + " to have a Cost Increment Category because it has a Cost Increment." );
        }

        if ( PermaCostIncrement > 0 ) {
            if ( row["Perma-Increment Tag"].HasValue )
                PermaIncrementTag = (string) row["Perma-Increment Tag"];
            else
                GuiManager.ErrorMessage( "Expected shop definition " + prefabName + " to have a Perma-Increment Tag because it has a Perma-Increment." );
        }

        if ( row["Cost Cap"].HasValue ) {
            CostCap = (int) row["Cost Cap"];
        }

        ObjectDef = MatchObjectDefinition.Definitions[prefabName];


        // Show in...
        ShowInShopMenu_Eggs = (bool)row["Show in: Egg Button"];
        ShowInShopMenu_Chest = (bool)row["Show in: Chest Button"];


        // Tags
        Tags = new List<string>();

        // The Tag column is optional; without it the item has no tags, and Init_LoadDefinitions
        // files it under none.
        if ( row.HasColumn( "Tag" ) ) {
            string[] tags = row["Tag"].StringArray();

            if ( tags != null )
                Tags.AddRange( tags );
        }


        // Required prerequisites
        if ( row["Required Discovery"].HasValue ) {
            string discoveryPrefabName = (string)row["Required Discovery"];

            // An unknown discovery name is reported and leaves RequireDiscoveryOf null, and
            // CanShowInShop then shows the item.
            if ( !MatchObjectDefinition.Definitions.ContainsKey( discoveryPrefabName ) ) {
                GuiManager.ErrorMessage( "Shop data has a bad entry in _Required Discovery_ of: " + discoveryPrefabName );
            }
            else {
                RequireDiscoveryOf = MatchObjectDefinition.Definitions[discoveryPrefabName];
            }
        }


        // Other overrides
        if ( row["Icon Scale Factor"].HasValue )
            IconScaleFactor = (float)row["Icon Scale Factor"];


        // Limits
        if ( row["Purchase Limit"].HasValue ) {
            Limit = (int) row["Purchase Limit"];
        }





        order = (int)row["Order"];
    }



    /// <summary>
    /// Example: BaseCost 100 and CategoryCostIncrement 5, with three placed objects of that
    /// category at item levels 1, 2 and 3. The levels map to 3^0+3^1+3^2 = 13, so the cost is 100 +
    /// 13*5 = 165, and a CostCap of 150 would return 150. Level 0 items count the same as level 1.
    /// </summary>
    public int GetCurrentCost () {
        int cost = BaseCost;

        if ( HasCategoryCostIncrement && DrawnObject.CategoryObjects.ContainsKey( CostIncrementCategory ) ) {
            List<DrawnObject> costIncrementObjs = DrawnObject.CategoryObjects[CostIncrementCategory];

            int sameCategoryIncrement = 0;

            foreach ( DrawnObject drawn in costIncrementObjs ) {
                int itemLevel = drawn.Definition.ItemLevel;
                if ( itemLevel > 0 ) itemLevel--;
                sameCategoryIncrement += (int) Math.Pow( 3, itemLevel ); // 3^7 = 2k, which is appropriate for when the sum crosses the 20k mark
            }

            cost += sameCategoryIncrement * CategoryCostIncrement;
        }

        if ( HasPermaCostIncrement ) {
            cost += PermaCostIncManager.GetIncrementValue( PermaIncrementTag );
        }

        // A cap below BaseCost, including the default -1, is ignored.
        if ( CostCap >= BaseCost && cost > CostCap ) {
            cost = CostCap;
        }

        return cost;
    }




    public static void Init_LoadDefinitions () {
        ExcelTextDatabase db = new ExcelTextDatabase( k_DataResourceFileName );

        var addedSaveIDs = new List<string>();
        foreach ( ExcelRow row in db.Rows ) {
            if ( !row["Prefab"].HasValue ) continue;

            ShopMenu_ItemDefinition mi = new ShopMenu_ItemDefinition( row );
            // The constructor still runs for a repeated SaveID, so its data errors are reported,
            // but only the first row with that SaveID is registered.
            if ( addedSaveIDs.Contains( mi.SaveID ) ) continue;

            // An item with several tags goes into several lists as the same instance.
            foreach ( string tag in mi.Tags ) {
                if ( !Component_NGUI_ShopMenu.MenuItemDefinitionsPerTag.ContainsKey( tag ) ) {
                    Component_NGUI_ShopMenu.MenuItemDefinitionsPerTag.Add( tag, new List<ShopMenu_ItemDefinition>() );
                }
                Component_NGUI_ShopMenu.MenuItemDefinitionsPerTag[tag].Add( mi );
            }
            addedSaveIDs.Add( mi.SaveID );
        }
    }
    #region Public Methods
    /// <summary>
    /// Items with no discovery requirement always show; otherwise the required object must be
    /// Discovered or JustDiscoveredAndUnlockable.
    /// </summary>
    internal bool CanShowInShop() {
        if ( RequireDiscoveryOf == null )
            return true;
        return
        RequireDiscoveryOf.m_discoveryState == DiscoveryItemStateID.Discovered
        || RequireDiscoveryOf.m_discoveryState == DiscoveryItemStateID.JustDiscoveredAndUnlockable
            ;
    }
    #endregion
}
