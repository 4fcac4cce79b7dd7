using UnityEngine;
using System.Collections.Generic;
using BrataRen.MergeDragons;

/// <summary>
/// Static state for the in-level chest and egg shops. The row lists cache instantiated rows and are
/// built lazily on first open.
/// </summary>
public class Component_NGUI_ShopMenu
{
	#region Member Variables
	public static Dictionary<string, List<ShopMenu_ItemDefinition>> MenuItemDefinitionsPerTag = new Dictionary<string, List<ShopMenu_ItemDefinition>>();

	//these never transfer between scenes...
	public static List<Component_NGUI_ShopMenu_Scroll_Item> NGUI_ChestButton_ShopItems = new List<Component_NGUI_ShopMenu_Scroll_Item>();
	public static List<Component_NGUI_ShopMenu_Scroll_Item> NGUI_EggButton_ShopItems = new List<Component_NGUI_ShopMenu_Scroll_Item>();

	/// <summary>
	/// Saved so when we refresh items for a new level we can reopen the currently blue shop buttons menu.
	/// </summary>
	public static ShopButtonID s_mostRecentShopButton = ShopButtonID.NONE;

	//We save the stats here because the shop needs to start and complete its initialization before we know how many shop items to enable.
	public static bool IsShopActive = false;
	public static bool IsEggShopActive = false;

	public static int ShopCount = 0;
	public static int ShopReadyToUnlockCount = 0;
	public static int EggShopCount = 0;
	public static int EggShopReadyToUnlockCount = 0;
	#endregion
	
	public static void SceneChangeCleanup()
	{
		if( NGUI_ChestButton_ShopItems.Count > 0 )
		{
			// Clearing before replacing also empties the old list for anything still holding it.
			// Lists that are already empty are left as they are.
			NGUI_ChestButton_ShopItems.Clear();
			NGUI_ChestButton_ShopItems = new List<Component_NGUI_ShopMenu_Scroll_Item>();
		}

		if( NGUI_EggButton_ShopItems.Count > 0 )
		{
			NGUI_EggButton_ShopItems.Clear();
			NGUI_EggButton_ShopItems = new List<Component_NGUI_ShopMenu_Scroll_Item>();
		}
	}

	public static void ShopMenuButtonPressed( ShopButtonID shopButton )
	{
		TriggerShopMenu( shopButton );
	}

	public static void TriggerShopMenu( ShopButtonID shopButton )
	{
		s_mostRecentShopButton = shopButton;

		// Rows are built only when a shop's list is empty; later opens refresh the existing rows
		// instead. A shop with no showable items therefore rebuilds, adding nothing, on every
		// open.
		if( ( shopButton == ShopButtonID.ChestShop && NGUI_ChestButton_ShopItems.Count == 0 ) ||
			( shopButton == ShopButtonID.EggShop && NGUI_EggButton_ShopItems.Count == 0 ) )
		{
			// AddAllMenuItems_FilterAndAdd invokes this callback synchronously, so the menu opens
			// within this call.
			AddAllMenuItems( shopButton, TriggerShopMenu_Finalize );
			return;
		}
		
		UpdateAllMenuItems( shopButton );
		TriggerShopMenu_Finalize( shopButton );
	}

	/// <summary>
	/// Any button other than ChestShop opens the egg menu.
	/// </summary>
	private static void TriggerShopMenu_Finalize( ShopButtonID shopButton )
	{
		switch( shopButton )
		{
		case ShopButtonID.ChestShop:
			ReoderItems( Singleton<InLevel_UIEventHandler>.Instance.ShopMenu_Grid, NGUI_ChestButton_ShopItems );
			break;
		case ShopButtonID.EggShop:
			ReoderItems( Singleton<InLevel_UIEventHandler>.Instance.EggMenu_Grid, NGUI_EggButton_ShopItems );
			break;
		}

		// Open the right menu.
		( shopButton == ShopButtonID.ChestShop ? 
			Singleton<InLevel_UIEventHandler>.Instance.ShopMenu_Container.gameObject :
			Singleton<InLevel_UIEventHandler>.Instance.EggMenu_Container.gameObject )
			.GetComponent<Component_NGUI_UITransition>().Show();
		if( shopButton == ShopButtonID.EggShop )
			Singleton<InLevel_UIEventHandler>.Instance.Obj_EggButtonSpendBannerTransitioner.HideImmediate();

		if( MergeDragonsAppConfig.CHALLENGE_LEVELS_ENABLED )
		{
			// The tutorial advances only from ShowShopButton to ShopIsOpen. Other states are left
			// unchanged.
			if( Singleton<GGChallengeLevelController>.Instance.ShopTutorialState ==
				GGChallengeLevelController.TutorialState.ShowShopButton )
				Singleton<GGChallengeLevelController>.Instance.ShopTutorialState =
					GGChallengeLevelController.TutorialState.ShopIsOpen;
		}
	}

	/// <summary>
	/// If the chest menu is not active, the egg menu's transition is hidden, whether or not it is
	/// showing.
	/// </summary>
	public static void Hide()
	{
		(Singleton<InLevel_UIEventHandler>.Instance.ShopMenu_Container.gameObject.activeSelf ?
			Singleton<InLevel_UIEventHandler>.Instance.ShopMenu_Container.gameObject :
			Singleton<InLevel_UIEventHandler>.Instance.EggMenu_Container.gameObject )
			.GetComponent<Component_NGUI_UITransition>().Hide();
	}

	// The shop item prototypes contain the Object's information but require
	// a GUI implementation (like the NGUI_ShopMenu_Scroll_Item.cs) in order to show up in the shop.
	private static void AddAllMenuItems( ShopButtonID shopFilter, System.Action<ShopButtonID> callback )
	{
		// Any filter other than ChestShop builds into the egg grid and list.
		if( shopFilter == ShopButtonID.ChestShop )
			AddAllMenuItems_FilterAndAdd(
				Singleton<InLevel_UIEventHandler>.Instance.ShopMenu_Grid,
				NGUI_ChestButton_ShopItems,
				shopFilter,
				callback );
		else 
			AddAllMenuItems_FilterAndAdd(
				Singleton<InLevel_UIEventHandler>.Instance.EggMenu_Grid,
				NGUI_EggButton_ShopItems,
				shopFilter,
				callback );
	}

	private static void ReoderItems( UIGrid grid, List<Component_NGUI_ShopMenu_Scroll_Item> items )
	{
		// Reorder the items.
		items.Sort( ( a, b ) =>
		{
			// Order: items that are unlocked or ready to unlock come first, by order. Locked items
			// follow, by StarsToUnlock ascending. For example, a locked item needing 5 stars sorts
			// after every available item and before one needing 8.
			ShopMenu_ItemDefinition defA = a.m_itemDefinition;
			ShopMenu_ItemDefinition defB = b.m_itemDefinition;

			bool aLocked = ( defA.Locked && !defA.ReadyToUnlock );
			bool bLocked = ( defB.Locked && !defB.ReadyToUnlock );

			if( aLocked && bLocked )
				return defA.StarsToUnlock.CompareTo( defB.StarsToUnlock );
			else if ( aLocked == bLocked )
				return defA.order.CompareTo( defB.order );
			else
				return ( !aLocked ) ? -1 : 1;
		} );

		bool reorderHasOccured = false;
		for( int i = 0; i < items.Count; i++ )
		{
			Transform childTransform = items[i].transform;
			// This assumes the grid's children are exactly these rows. Only rows out of place are
			// moved, and the grid is re-enabled to reposition only when something moved.
			if( grid.GetChild( i ) != childTransform )
			{
				childTransform.SetSiblingIndex( i );
				reorderHasOccured = true;
			}
		}

		if( reorderHasOccured )
			grid.enabled = true;
	}

	// Pretty messy but have to merge our code paths and then forward the callback.
	private static void AddAllMenuItems_FilterAndAdd(
		UIGrid grid,
		List<Component_NGUI_ShopMenu_Scroll_Item> scrollItems,
		ShopButtonID shopFilter,
		System.Action<ShopButtonID> callback )
	{
		// Filter through all available shop item definitions.
		List<ShopMenu_ItemDefinition> itemDefs = GetCandidateShopItemDefinitions( shopFilter );

		var prefab = PrefabDB.GetPrefab( "NGUI_ShopMenu_Scroll_Item" );

		foreach( var itemDef in itemDefs )
		{
			// CanShowInShop is checked only at build time. Items that pass later appear only after
			// a cleanup empties the list and it is rebuilt.
			if( itemDef.CanShowInShop() )
			{
				Component_NGUI_ShopMenu_Scroll_Item scrollItem =
					NGUITools.AddChild( grid.gameObject, prefab ).GetComponent<Component_NGUI_ShopMenu_Scroll_Item>();

				scrollItem.SetInfo( itemDef, shopFilter );
				scrollItems.Add( scrollItem );
			}
		}

		// The callback runs even when no rows were added.
		callback.Invoke( shopFilter );
	}

	private static List<ShopMenu_ItemDefinition> GetCandidateShopItemDefinitions( ShopButtonID shopButton )
	{
		// The HashSet drops items listed under several tags. Its order is undefined, which is why
		// ReoderItems sorts before showing.
		HashSet<ShopMenu_ItemDefinition> candidateSet = new HashSet<ShopMenu_ItemDefinition>();

		// If we're in the tutorial, we want to add any special tutorial items first.
		if( Singleton<GGChallengeLevelController>.Instance.ShopTutorialState !=
			GGChallengeLevelController.TutorialState.Disabled )
		{
			// A "shop_tutorial" entry must exist, since the dictionary indexer throws when the key
			// is missing.
			candidateSet.UnionWith(
				MenuItemDefinitionsPerTag["shop_tutorial"] );
		}

		// Add all items that match the tags of the current level.
		if( Game.Instance.CurrentLevel.Data.ShopTags != null )
		{
			foreach( var tag in Game.Instance.CurrentLevel.Data.ShopTags )
			{
				if( MenuItemDefinitionsPerTag.ContainsKey( tag ) )
					candidateSet.UnionWith( MenuItemDefinitionsPerTag[tag] );
			}
		}

		// Remove all items that don't match the ShopButtonID filter.
		List<ShopMenu_ItemDefinition> candidateList = new List<ShopMenu_ItemDefinition>( candidateSet );
		if( candidateList.Count > 0 )
		{
			// Iterating backwards keeps the remaining indices valid across RemoveAt.
			for( int i = candidateList.Count - 1; i >= 0; i-- )
			{
				// An item survives only if it is flagged for the requested shop: eggs for EggShop,
				// chest for ChestShop. Any other button removes every item.
				if( !candidateList[i].ShowInShopMenu_Eggs || shopButton != ShopButtonID.EggShop )
					if( !candidateList[i].ShowInShopMenu_Chest || shopButton != ShopButtonID.ChestShop )
					{
						candidateList.RemoveAt( i );
						continue;
					}
			}
		}

		return candidateList;
	}

	/// <summary>
	/// Returns null when every candidate is unlocked. On equal UnlockIn the earliest candidate
	/// wins.
	/// </summary>
	private static ShopMenu_ItemDefinition GetNextUnlockableItemFromCandidateList( List<ShopMenu_ItemDefinition> candidates )
	{
		ShopMenu_ItemDefinition returnValue = null;

		foreach( var candidate in candidates )
		{
			if( !candidate.Unlocked )
			{

				if( returnValue == null || candidate.UnlockIn < returnValue.UnlockIn )
				{
					returnValue = candidate;
				}
			}
		}

		return returnValue;
	}

	//this section handles updates to the shop menu and its count
	//usefull if you rearrange the menu so its order is consistent without refreshing it
	public static void RefreshCurrentlyShowingMenuItems()
	{
		UpdateAllMenuItems( s_mostRecentShopButton );
	}

	public static void UpdateAllMenuItems( ShopButtonID shopButton )
	{
		if( shopButton == ShopButtonID.ChestShop )
			foreach( var item in NGUI_ChestButton_ShopItems ) 
				item.UpdateInfo();
		else
			foreach( var item in NGUI_EggButton_ShopItems ) 
				item.UpdateInfo();
	}

	public static void RefreshShopCountButtonAndPips()
	{
		if (!Game.InLevelOrHome) return; //needed for shop button refresh when purchased in map
		// Event levels mark the egg shop inactive and skip its counts, leaving EggShopCount and
		// EggShopReadyToUnlockCount at their previous values.
		if( !Game.Instance.CurrentLevel.Data.IsEventLevel )
		{
			RefreshShopCountButtonAndPips_ChestButtonFilter();
			RefreshShopCountButtonAndPips_EggButtonFilter();
		}
		else
		{
			IsEggShopActive = false;
			RefreshShopCountButtonAndPips_ChestButtonFilter();
		}
	}

	private static void RefreshShopCountButtonAndPips_ChestButtonFilter()
	{
		int validItems = 0;
		int affordableItems = 0;
		int readyToUnlockItems = 0;

		// Filter through all available shop item definitions.
		List<ShopMenu_ItemDefinition> itemDefs = GetCandidateShopItemDefinitions( ShopButtonID.ChestShop );

		// Count how many unlocked/affordable/isnew items there are.
		foreach( var itemDef in itemDefs )
		{
			// Chest counts include unlocked items whether or not CanShowInShop passes. The egg
			// filter below requires both.
			if( !itemDef.Locked )
			{
				if( itemDef.ReadyToUnlock ) ++readyToUnlockItems;
				++validItems;
				if( Currencies.CanAfford( itemDef.CurrencyType, itemDef.GetCurrentCost() ) )
					++affordableItems;
			}
		}


		// The shop is active when any item is unlocked. ShopCount counts only the affordable ones,
		// for example 4 unlocked with 1 affordable gives 1.
		IsShopActive = ( validItems != 0 );
		ShopCount = affordableItems;
		ShopReadyToUnlockCount = readyToUnlockItems;
		
		// Now pass back to the controlling script for decisions about showing/hiding/enabling.
		Singleton<InLevel_UIEventHandler>.Instance.RefreshUberShop();
	}

	private static void RefreshShopCountButtonAndPips_EggButtonFilter()
	{
		int validItems = 0;
		int affordableItems = 0;
		int readyToUnlockItems = 0;

		// Filter through all available shop item definitions.
		List<ShopMenu_ItemDefinition> itemDefs = GetCandidateShopItemDefinitions( ShopButtonID.EggShop );

		// Count how many unlocked/affordable/isnew items there are.
		foreach( var itemDef in itemDefs )
		{
			if( !itemDef.Locked && itemDef.CanShowInShop() )
			{
				if( itemDef.ReadyToUnlock ) ++readyToUnlockItems;
				++validItems;
				if( Currencies.CanAfford( itemDef.CurrencyType, itemDef.GetCurrentCost() ) )
					++affordableItems;
			}
		}


		IsEggShopActive = ( validItems != 0 );
		EggShopCount = affordableItems;
		EggShopReadyToUnlockCount = readyToUnlockItems;
		
		// Now pass back to the controlling script for decisions about showing/hiding/enabling.
		Singleton<InLevel_UIEventHandler>.Instance.RefreshUberShop();
	}

	public static void ClearGrid()
	{
		Transform transform =  Singleton<InLevel_UIEventHandler>.Instance.ShopMenu_Grid.transform;
		// This loop ends only if each destroy removes the child from the transform at once, so
		// childCount keeps dropping.
		while ( transform.childCount > 0 )
			NGUITools.Destroy( transform.GetChild(0).gameObject );

		Singleton<InLevel_UIEventHandler>.Instance.ShopMenu_Grid.repositionNow = true;

		transform = Singleton<InLevel_UIEventHandler>.Instance.EggMenu_Grid.transform;
		while ( transform.childCount > 0 )
			NGUITools.Destroy( transform.GetChild(0).gameObject );

		Singleton<InLevel_UIEventHandler>.Instance.EggMenu_Grid.repositionNow = true;
		// The row lists are emptied after their objects are destroyed, so the next open rebuilds
		// them.
		SceneChangeCleanup();
	}
}
