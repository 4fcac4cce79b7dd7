/*
 * Builds and runs the end-of-level menu where the player picks rewards to carry into the home
 * level. TriggerBringHomeMenu fills the shared static NGUI_MenuItems list through AddAllMenuItems,
 * which rolls chance-based eggs, chests, coins and nests, then fills the remaining slots from the
 * level's creations and monsters, each entry a scroll item created under the grid. Items report
 * selection changes through UpdateNumSelected, which keeps the static counter and its label in
 * step. When the player finishes, GetSelectedItems, TrackSelectedPurchases and GetSaveDataObject
 * all read that same list, and SceneChangeCleanup resets the list and counter between scenes.
 */
using AppAdvisory.Analytics;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory;
using BrataRen.MergeDragons.Goals;
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;
using static BrataRen.MergeDragons.Components.Component_NGUI_VictoryChestsEntryButton;

public class Component_NGUI_BringHomeMenu : MonoBehaviour 
{
	/// <summary>
	/// Shared by every menu item and static helper; items are appended in creation order, and only
	/// SceneChangeCleanup empties it.
	/// </summary>
	public static List<Component_NGUI_BringHomeMenuItem> NGUI_MenuItems = new List<Component_NGUI_BringHomeMenuItem>();
	/// <summary>
	/// Changed only through UpdateNumSelected, with +1 or -1 from item presses; with 2 picked out
	/// of 5 items the label reads "2/5".
	/// </summary>
	private static int s_numSelected = 0;

	void Update()
	{
		// Back button or Escape closes the menu through the same handler as the Done button.
		if ( Game.AndroidBackButtonOrESCPressed() )
		{
			ConsoleCommands.TEST_SimulateAndroidBackButtonPress = false;
			Singleton<InLevel_UIEventHandler>.Instance.DoneWithBringHomeMenuClicked();
		}
	}

	public static void SceneChangeCleanup()
	{
		s_numSelected = 0;
		// A fresh list is made only when items exist; an empty list is kept as is.
		if (NGUI_MenuItems.Count > 0)
		{
			NGUI_MenuItems.Clear();
			NGUI_MenuItems = new List<Component_NGUI_BringHomeMenuItem>();
		}
	}
	/// <summary>
	/// A delta of 0 just refreshes the label, as TriggerBringHomeMenu does once the list is filled.
	/// </summary>
	public static void UpdateNumSelected(int delta)
	{
		s_numSelected += delta;
		// update the label
		Singleton<InLevel_UIEventHandler>.Instance.BringHomeMenu_SelectedObjectCount.text = s_numSelected.ToString() + "/" + NGUI_MenuItems.Count;
	}

	public static void TriggerBringHomeMenu()
	{
		var container = Singleton<InLevel_UIEventHandler>.Instance.BringHomeMenu_Container.gameObject;

		// Items are built before the container is shown; if nothing was added, the menu stays
		// hidden and the label is not touched.
		AddAllMenuItems();
		if ( NGUI_MenuItems.Count == 0 ) { return; }

		container.GetComponent<Component_NGUI_UITransition>().Show(false);
		UpdateNumSelected(0);
	}

	public static void HideMenu()
	{
		var container = Singleton<InLevel_UIEventHandler>.Instance.BringHomeMenu_Container.gameObject;
		container.GetComponent<Component_NGUI_UITransition>().HideWithParams(false);
	}

	/// <summary>
	/// Adds items in a fixed display order: victory chest, basic or rare egg, premium reward, free
	/// enhancement chest or vault, forced objects, coins, normal free items, nests, then random
	/// leftovers. addedCount tracks slots against maxFinalCount, and addedFreeAlloweanceCount
	/// tracks free items against the level's free-loot cap. The victory chest, premium reward,
	/// enhancement item and forced objects count toward neither.
	/// </summary>
	private static void AddAllMenuItems()
	{
		UIGrid grid = Singleton<InLevel_UIEventHandler>.Instance.BringHomeMenu_Grid;

		LevelData data = Game.Instance.CurrentLevel.Data;

		int addedCount = 0;
		int maxFinalCount = LevelDataManager.GetNumPickAndChooseRewardsAllowed();
		// A cap below 1 means no rewards may be offered, so the level is told the menu is done and
		// nothing is built.
		if ( maxFinalCount < 1 ) 
		{
			GuiManager.ErrorMessage("Trying to add rewards to Take Home menu, but the level says it has a max of: " + maxFinalCount + ". We shouldn't have gotten here.");
			Game.Instance.CurrentLevel.BringHomeMenuDone();
			return;
		}

		int addedFreeAlloweanceCount = 0;
		int freeAllowanceMaxCount = data.MaxFreeLoot;
		if ( freeAllowanceMaxCount < 0 ) { freeAllowanceMaxCount = int.MaxValue; } // this is for levels that have -1 for max free loot

		// First victory chest from interactive victory system
		if ( VictoryChestManager.FeatureIsActive() && data.HasTimedChests )
		{
			// The tier index picks the entry in both per-tier chest arrays, so each array needs an
			// entry at that index.
			int colorIndex = VictoryChestManager.GetCurrentTierIndex();

			// Pick basic or big chest
			string prefabName = (Globals.Chance(Globals.k_rareEggChance)) ? data.TimedChests_BigSize[colorIndex] : data.TimedChests_BasicSize[colorIndex];
			AddVictoryChestMenuItem(grid, MatchObjectDefinition.Definitions[prefabName]);
		}

		// First premium reward
		bool useFreeEggNow = ( Globals.Chance(MergeDragonsAppConfig.RETENTION_CHESTS_ENABLED ? Globals.k_pickAndChoose_BasicEggIsFreeChance_VictoryChest : Globals.k_pickAndChoose_BasicEggIsFreeChance) && freeAllowanceMaxCount > 0 );

		// If the free roll fails, a second roll can still offer the egg at its gem cost; either
		// way it takes one slot, and it uses free allowance only when free.
		if ( useFreeEggNow || 
		     Globals.Chance(Globals.k_pickAndChoose_ChanceOfBasicEggIfNotFree) )
		{
			if ( Globals.Chance(Globals.k_rareEggChance)) { AddMenuItem(grid, data.RareRewardEgg, useFreeEggNow); }
			else { AddMenuItem(grid, data.FreeRewardEgg, useFreeEggNow); }
			addedCount++;
			if ( useFreeEggNow ) { addedFreeAlloweanceCount++; }
		}

		// then try to make special premium reward
		if ( data.PremiumReward != null )
		{
			if ( Globals.Chance(data.PremiumRewardChance ) ) 
			{ 
				AddMenuItem(grid, data.PremiumReward, false); 
			}
		}

		// Enhancement egg that is free
		if ( Globals.Chance(LevelData.k_chanceOfFreeEggChest) )
		{
			int playerPower = DrawnObject.GetCampDragonPower();

			MatchObjectDefinition matchObjDef = Globals.Chance(Globals.k_rareEggChance) ? data.RareRewardEgg : data.FreeRewardEgg;
			// Offered only once camp dragon power reaches the egg's minimum; the item shown is the
			// chest or vault mapped from that egg, and nothing is added when no mapping exists.
			if ( matchObjDef != null && playerPower >= matchObjDef.LEVEL_EGG_Proxy_MinDragonPower ) 
			{ 
				MatchObjectDefinition menuInfo = null;
				menuInfo = Globals.Chance(LevelData.k_chanceOfFreeEggVaultInsteadOfChest) ? EggNestChestMap.TryGetVaultDefinition(matchObjDef.PrefabName) : EggNestChestMap.TryGetChestDefinition(matchObjDef.PrefabName);
				if ( menuInfo != null ) { AddMenuItem(grid, menuInfo, true); }
			}
		}

		// Second, put all the Cant Hide dragons in the menu
		List<DrawnObject> dragonsList = DrawnObject.GetCanBringHomeList(); // all creations and monsters
		List<DrawnObject> forcedFromList = new List<DrawnObject>();
		// Walking backwards keeps RemoveAt from shifting entries not yet visited; forced objects
		// leave dragonsList so the random fill below can't offer them again, and forcedFromList
		// ends up in reverse order.
		for ( int index = dragonsList.Count-1; index >= 0; index-- )
		{
			if ( dragonsList[index].Definition.ForceIntoTakeHomeList ) 
			{
				forcedFromList.Add(dragonsList[index]);
				dragonsList.RemoveAt(index); 
			}
		}
		foreach ( DrawnObject forcedObj in forcedFromList )
		{
			// A forced object is free only when its take-home cost is zero.
			AddMenuItem(grid, forcedObj, (forcedObj.Definition.TakeHomeCost == 0));
		}

		// Third coin reward if not free already
		if ( addedFreeAlloweanceCount < freeAllowanceMaxCount && addedCount < maxFinalCount ) 
		{ 
			// Coins need both free allowance and a slot left; the stack size is drawn from the
			// level's coin count range.
			if ( data.FreeCoin1 != null ) 
			{ 
				AddMenuItem(grid, data.FreeCoin1, true, data.FreeCoin_CountRange.Random()); 
				addedCount++;
				addedFreeAlloweanceCount++; 
			}
		}


		// Try to add elite nest
		List<MatchObjectDefinition> nestsAdded = new List<MatchObjectDefinition>();
		// Nests only reserve slots here; they are added as paid items after the free rewards, so
		// they appear later in the grid.
		if ( addedCount < maxFinalCount && data.ExaltedReward_Nest != null && Globals.Chance(Globals.k_pickAndChoose_ExaltedNestChance) ) 
		{ 
			nestsAdded.Add(data.ExaltedReward_Nest);
			addedCount++;
		}
		if ( addedCount < maxFinalCount && data.EliteReward_Nest != null && Globals.Chance(Globals.k_pickAndChoose_EliteNestChance) ) 
		{ 
			nestsAdded.Add(data.EliteReward_Nest);
			addedCount++; 
		}



		// Add some normal free stuff
		int normalFreeAdds = Globals.RandomInt(1, 2);
		// Chance 1
		if ( addedFreeAlloweanceCount < freeAllowanceMaxCount && addedCount < maxFinalCount-1 && normalFreeAdds > 0 )
		{
			// The maxFinalCount-1 checks keep at least one slot open for leftover creations; a
			// normalFreeAdds of 1 allows only this item, while 2 also allows the second.
			if ( data.FreeReward_Chance1 != null ) 
			{ 
				int countToUse = LevelData.k_countRangePerNormalFreeItem.Random();
				// Counts of 3 or more become 2 half the time, so a roll of 4 is shown as either 4
				// or 2.
				if ( countToUse >= 3 && Globals.CoinFlip() ) { countToUse = 2; }
				AddMenuItem(grid, data.FreeReward_Chance1, true, countToUse); 
				addedCount++; 
				addedFreeAlloweanceCount++; 
			}
		}
		// Chance 2
		if ( addedFreeAlloweanceCount < freeAllowanceMaxCount && addedCount < maxFinalCount-1 && normalFreeAdds > 1 )
		{
			if ( data.FreeReward_Chance2 != null ) 
			{ 
				int countToUse = LevelData.k_countRangePerNormalFreeItem.Random();
				if ( countToUse >= 3 && Globals.CoinFlip() ) { countToUse = 2; }
				AddMenuItem(grid, data.FreeReward_Chance2, true, countToUse); 
				addedCount++;
				addedFreeAlloweanceCount++; 
			}
		}



		// Pay to add the rewards (can only do the paid version for 1 unit at time)
		foreach ( MatchObjectDefinition def in nestsAdded ) 
		{ 
			AddMenuItem(grid, def, false);
		}

		// Special goals do not compete with the other items for slots
		GoalManager.InitActiveGoalsWithSaveFileData("Level_Home"); // must do this before the goals count as complete.

		// Then add the rest of the loot if there's space
		if ( addedCount >= maxFinalCount || data.CreationLootDisabled ) { return; }

		List<DrawnObject> monsterOnlyList = new List<DrawnObject>();
		DrawnObject obj = null;
		// Random entries are removed until only the open slot count remains: 7 candidates with
		// maxFinalCount 5 and addedCount 2 leaves 3. Removed monsters are kept aside so that one
		// of them can still be offered.
		int countAfterCurrentMonster = maxFinalCount - addedCount;
		while ( dragonsList.Count > countAfterCurrentMonster )
		{
			obj = Globals.RemoveRandomElement<DrawnObject>(dragonsList);
			if ( obj.IsAMonster ) { monsterOnlyList.Add(obj); } // We track monsters only because we only add creations if we don't have space for the rest
		}

		// At most one removed monster is added back on top of the remaining list, so the total can
		// exceed maxFinalCount by one.
		if ( monsterOnlyList.Count > 0 ) { AddMenuItem(grid, Globals.RandomElement<DrawnObject>(monsterOnlyList), false); }
		foreach ( DrawnObject obj2 in dragonsList ) 
		{
			AddMenuItem(grid, obj2, false);
		}
	}

	/// <summary>
	/// Each overload creates the same scroll item prefab under the grid, fills it in and appends it
	/// to NGUI_MenuItems; this one shows a definition and carries a stack count.
	/// </summary>
	private static void AddMenuItem(UIGrid grid, MatchObjectDefinition def, bool isFreeItem, int count = 1)
	{
		GameObject instance = NGUITools.AddChild(grid.gameObject, PrefabDB.GetPrefab("NGUI_BringHomeMenu_Scroll_Item"));
		Component_NGUI_BringHomeMenuItem info = instance.GetComponent<Component_NGUI_BringHomeMenuItem>();
		info.SetInfo(def, isFreeItem, count);
		NGUI_MenuItems.Add(info);
	}

	/// <summary>
	/// Shows an existing level object, always with a count of 1, so its save data later comes from
	/// that instance.
	/// </summary>
	private static void AddMenuItem(UIGrid grid, DrawnObject obj, bool isFreeItem)
	{
		GameObject instance = NGUITools.AddChild(grid.gameObject, PrefabDB.GetPrefab("NGUI_BringHomeMenu_Scroll_Item"));
		Component_NGUI_BringHomeMenuItem info = instance.GetComponent<Component_NGUI_BringHomeMenuItem>();
		info.SetInfo(obj, isFreeItem, 1);
		NGUI_MenuItems.Add(info);
	}

	/// <summary>
	/// Never marked free here; the item's own setup spots the timed chest and may collect it at
	/// once.
	/// </summary>
	private static void AddVictoryChestMenuItem(UIGrid grid, MatchObjectDefinition def)
	{
		GameObject instance = NGUITools.AddChild(grid.gameObject, PrefabDB.GetPrefab("NGUI_BringHomeMenu_Scroll_Item"));
		Component_NGUI_BringHomeMenuItem info = instance.GetComponent<Component_NGUI_BringHomeMenuItem>();
		info.SetInfo(def, false, 1);
		NGUI_MenuItems.Add(info);
	}

	/// <summary>
	/// Called after every selection change, since charging or crediting gems changes which other
	/// items are affordable.
	/// </summary>
	public static void UpdateAffordabilityOfAllItems()
	{
		foreach ( Component_NGUI_BringHomeMenuItem item in NGUI_MenuItems )
		{
			item.UpdateAffordability();
		}
	}

	public static List<Component_NGUI_BringHomeMenuItem> GetSelectedItems()
	{
		var list = new List<Component_NGUI_BringHomeMenuItem>();
		foreach ( Component_NGUI_BringHomeMenuItem item in NGUI_MenuItems )
		{
			if ( item.m_selected ) { list.Add(item); }
		}
		return list;
	}

	public static void TrackSelectedPurchases()
	{
		int gemCostOfAll = 0;
		foreach ( Component_NGUI_BringHomeMenuItem item in NGUI_MenuItems )
		{
			// Only selected, paid items with a positive cost record a gem spend; every item,
			// selected or not, sends a reward event below.
			if ( item.m_selected && !item.m_free && item.m_drawnObjectDef.TakeHomeCost > 0 ) 
			{ 
				// SPEND Gems  
				Track.SpendGems(Game.Instance.CurrentLevel.Data.LevelID, item.m_drawnObjectDef.TakeHomeCost, "Take Home: " + Track.GetDrawnObjDisplayName(item.m_drawnObjectDef));
				gemCostOfAll += item.m_drawnObjectDef.TakeHomeCost;

				// Analytics Econ Event
				GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Premium, EnumEconSpendType.LEVEL_REWARD, 
						Game.Instance.CurrentLevel.Data.LevelID, item.m_drawnObjectDef, cost: item.m_drawnObjectDef.TakeHomeCost);

				if (item.m_isVictoryChest)
				{
					GGAnalyticsHelper.SendRewardChestEvent("victory", "purchased", item.m_drawnObjectDef.PrefabName, VictoryChestManager.NumberOfOccupiedSlots());
				}
			}
			// Analytics for choosing rewards
			GGAnalyticsHelper.SendLevelRewardEvent(
				Game.Instance.CurrentLevel.Data.LevelID,
				item.m_drawnObjectDef,
				reward_selected: item.m_selected,
				currency_type: CurrencyID.Premium, 
				gem_cost: item.m_drawnObjectDef.TakeHomeCost
			);
		
		}
	}

	/// <summary>
	/// Returns null when nothing is selected; otherwise the result holds the previously saved,
	/// uncollected objects followed by the new picks.
	/// </summary>
	public static SaveData_BringHome GetSaveDataObject()
	{
		// Get list of drawnObjects to create
		List<Component_NGUI_BringHomeMenuItem> itemsSelected = GetSelectedItems();
		if ( itemsSelected == null || itemsSelected.Count == 0 ) { return null; } // user didn't select any items

		var saveDataObj = new SaveData_BringHome();
		
		// Save out the previous items that the user didn't pick up the last time
		SaveData_BringHome loadedBringHome = GGSaveLoad.LoadBringHomeData();
		if ( loadedBringHome != null ) { saveDataObj.m_drawnObjectsData = loadedBringHome.m_drawnObjectsData; }
		else { saveDataObj.m_drawnObjectsData = new List<SaveData_DrawnObject>(); }

		// Save out the selected items
		foreach ( Component_NGUI_BringHomeMenuItem currentItem in itemsSelected )
		{
			// This path is for DrawnObjects that are restored from the Level_Home
			if ( currentItem.m_drawnObjectInstance != null )
			{
				// Existing level objects are prepared and then saved from their live instance.
				SaveLoad.ProcessRewardObjectForSave(currentItem.m_drawnObjectInstance);

				// Put the drawnObject in
				saveDataObj.m_drawnObjectsData.Add( currentItem.m_drawnObjectInstance.GetSaveDataObject() );
			}
			else // they are premium things that we are instantiating at Level_Home
			{
				// Definition-only items make one save entry per unit of m_count, each marked as
				// already paid, so a coin item with count 3 gives three entries.
				for ( int count = 0; count < currentItem.m_count; count++ )
				{
					var data = DrawnObject.Create_SaveData(currentItem.m_drawnObjectDef);
					data.m_onTapCostPaid = true;
					saveDataObj.m_drawnObjectsData.Add(data);
				}
			}
		}
		return saveDataObj;
	}
}
