using System.Collections.Generic;
using UnityEngine;
using BrataRen.MergeDragons;

/// <summary>
/// The build shop of a level or camp: the buildings of BuildMenu_ItemDefinition, bought with their currency
/// (stone for most). Keeps the counts that the uber shop's build tab shows (affordable items, newly unlocked ones).
/// </summary>
public class Component_NGUI_BuildMenu
{
	public static List<Component_NGUI_BuildMenu_Scroll_Item> NGUI_MenuItems = new List<Component_NGUI_BuildMenu_Scroll_Item>();

	public static bool IsBuildShopActive = false;
	public static int BuildShopCount = 0;
	public static int BuildShopUnlockCount = 0;

	// unlocked items the player has already seen in the menu
	private static HashSet<string> s_seenUnlockedItems = new HashSet<string>();

	public static void SceneChangeCleanup()
	{
		if (NGUI_MenuItems.Count > 0)
		{
			NGUI_MenuItems.Clear();
			NGUI_MenuItems = new List<Component_NGUI_BuildMenu_Scroll_Item>();
		}
	}

	public static void BuildMenuButtonPressed()
	{
		TriggerBuildMenu();
	}

	public static void TriggerBuildMenu()
	{
		GameObject container = Singleton<InLevel_UIEventHandler>.Instance.BuildMenu_Container;

		if (NGUI_MenuItems.Count == 0)
		{
			AddAllMenuItems();
		}
		else
		{
			UpdateAllMenuItems();
		}

		foreach (var def in BuildMenu_ItemDefinition.Definitions)
		{
			if (!def.Locked) s_seenUnlockedItems.Add(def.PrefabName);
		}
		RefreshBuildCountButtonAndPips();

		container.GetComponent<Component_NGUI_UITransition>().Show();
		Singleton<InLevel_UIEventHandler>.Instance.Obj_BuildButtonSpendBannerTransitioner.HideImmediate();
	}

	public static void HideBuildMenu()
	{
		if (!Singleton<InLevel_UIEventHandler>.Exists || Singleton<InLevel_UIEventHandler>.Instance.BuildMenu_Container == null)
		{
			return;
		}
		Singleton<InLevel_UIEventHandler>.Instance.BuildMenu_Container.GetComponent<Component_NGUI_UITransition>().Hide();
	}

	private static void AddAllMenuItems()
	{
		UIGrid grid = Singleton<InLevel_UIEventHandler>.Instance.BuildMenu_Grid;
		GameObject prefab = PrefabDB.GetPrefab("NGUI_BuildMenu_Scroll_Item");

		foreach (var def in BuildMenu_ItemDefinition.Definitions)
		{
			var item = NGUITools.AddChild(grid.gameObject, prefab).GetComponent<Component_NGUI_BuildMenu_Scroll_Item>();
			item.SetInfo(def);
			NGUI_MenuItems.Add(item);
		}
		grid.repositionNow = true;
	}

	public static void UpdateAllMenuItems()
	{
		foreach (var item in NGUI_MenuItems)
		{
			item.UpdateInfo();
		}
	}

	public static void RefreshBuildCountButtonAndPips()
	{
		if (!Game.InLevelOrHome || !Singleton<InLevel_UIEventHandler>.Exists)
		{
			return;
		}

		int validItems = 0;
		int affordableItems = 0;
		int newlyUnlockedItems = 0;
		foreach (var def in BuildMenu_ItemDefinition.Definitions)
		{
			if (def.Locked) continue;
			++validItems;
			if (Currencies.CanAfford(def.CurrencyType, def.Cost)) ++affordableItems;
			if (def.StarsToUnlock > 0 && !s_seenUnlockedItems.Contains(def.PrefabName)) ++newlyUnlockedItems;
		}

		IsBuildShopActive = validItems != 0;
		BuildShopCount = affordableItems;
		BuildShopUnlockCount = newlyUnlockedItems;

		Singleton<InLevel_UIEventHandler>.Instance.RefreshUberShop();
	}
}
