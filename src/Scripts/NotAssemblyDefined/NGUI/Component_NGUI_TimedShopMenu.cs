/*
 * Static state and menu control for the timed shop. GenerateItemsForSmartTimedShop picks one
 * weighted-random definition per slot from four pools, writing SmartTimedShopEntries and
 * smartTimedShopIds in the same order. LoadItemsForSmartTimedShopFromSave rebuilds
 * smartTimedShopIds from those saved entries. Index 3 is the mystery slot: it stays hidden behind
 * a tick panel until the first three slots sell out, and UpdateAllMenuItems swaps the panel for
 * the item once that happens. Menu entries are created on first show and only updated afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Saving;

public class Component_NGUI_TimedShopMenu
{
    /// <summary>
    /// Candidate pools per slot, the fourth being the mystery slot. Chosen definitions are mutated
    /// in place (SaleLimit, ObjectDef, PrefabName), so the stored pick is the pool object itself.
    /// </summary>
    public static List<TimedShopMenu_ItemDefinition> Slot1MenuItemDefinitions = new List<TimedShopMenu_ItemDefinition>();
    public static List<TimedShopMenu_ItemDefinition> Slot2MenuItemDefinitions = new List<TimedShopMenu_ItemDefinition>();
    public static List<TimedShopMenu_ItemDefinition> Slot3MenuItemDefinitions = new List<TimedShopMenu_ItemDefinition>();
    public static List<TimedShopMenu_ItemDefinition> SlotMysteryMenuItemDefinitions = new List<TimedShopMenu_ItemDefinition>();

    /// <summary>
    /// Emptied by SceneChangeCleanup, which makes the next show rebuild the entries.
    /// </summary>
    public static List<Component_NGUI_TimedShopMenu_Scroll_Item> NGUI_MenuItems = new List<Component_NGUI_TimedShopMenu_Scroll_Item>();
    public static List<TimedShopMenu_ItemDefinition> smartTimedShopIds = new List<TimedShopMenu_ItemDefinition>();
    public static Component_NGUI_TimedShopMenu_Mystery_Item NGUI_MysteryItemUnlockPanel;

    //Tracks the amount of items that can be bought within the timed shop.
    public static int TimedShopCount = 0;
    /// <summary>
    /// Either 0 or 1, taken from the "seen" flag in the local DB.
    /// </summary>
    public static int TimedShopNewItemCount = 0;

    public static void SceneChangeCleanup()
    {
        // The mystery panel reference is cleared only when there were menu items to clear.
        if(NGUI_MenuItems.Count > 0)
        {
            NGUI_MenuItems.Clear();
            NGUI_MenuItems = new List<Component_NGUI_TimedShopMenu_Scroll_Item>();
            NGUI_MysteryItemUnlockPanel = null;
        }
    }

    public static void RefreshCountButtonAndPips()
    {
        if (!Game.InAHomeArea)
        {
            return;
        }

        // Counts unsold items payable with the current premium balance, skipping the mystery slot
        // while it is locked. For example, with a balance of 100 and costs of 50, 150 and 80 for
        // the first three unsold slots, the count is 2. A slot without save data is not counted.
        int remainingItems = 0;
        for (int i = 0; i < smartTimedShopIds.Count; i++)
        {
            if (i == 3 && !IsMysteryItemUnlocked())
            {
                continue;
            }
            TimedShopMenu_ItemDefinition tempItem = smartTimedShopIds[i];
            if (Currencies.CanAfford(CurrencyID.Premium, tempItem.GetCurrentCost()))
            {
                SaveData_TimedShopEntry saveData = ShopSaveManager.GetSaveDataForTimedShopDefinition(tempItem);
                if (saveData != null && saveData.m_timesPurchased < saveData.m_saleLimit)
                {
                    remainingItems++;
                }
            }
        }

        TimedShopCount = remainingItems;

        TimedShopNewItemCount = GGServices.GetDB().GetBool("have_new_timed_shop_items_been_seen") ? 0 : 1;
        
        Singleton<InLevel_UIEventHandler>.Instance.RefreshUberShop();
    }

    public static void MenuButtonPressed()
    {
        TriggerTimedShopMenu();
    }

    public static void TriggerTimedShopMenu()
    {
        GameObject ShopMenuObj = Singleton<InLevel_UIEventHandler>.Instance.TimedShopMenu_Container.gameObject;
    
        // Recreate menu items if none are showing
        if (NGUI_MenuItems.Count == 0)
        {
            AddAllMenuItems();
        }
        else
        {
            UpdateAllMenuItems();
        }
    
        ShopMenuObj.GetComponent<Component_NGUI_UITransition>().Show();
    }
    
    public static void HideTimedShopMenu()
    {
        GameObject ShopMenuObj = Singleton<InLevel_UIEventHandler>.Instance.TimedShopMenu_Container.gameObject;
        Component_NGUI_UITransition menuTransition = ShopMenuObj.GetComponent<Component_NGUI_UITransition>();
        menuTransition.Hide();
    }

    //Creates a menu for the timed shop.
    private static void AddAllMenuItems()
    {
        // The mystery entry is added only when unlocked. Otherwise AddMysteryPanel places the tick
        // panel after the other items.
        if (Game.Instance.CurrentLevel.Data.IsAHomeArea)
        {
            for (int i = 0; i < smartTimedShopIds.Count; i++)
            {
                TimedShopMenu_ItemDefinition tempItem = smartTimedShopIds[i];
                bool isItemLocked = (i == 3);
                if (isItemLocked && !IsMysteryItemUnlocked())
                {
                    continue;
                }
                // True only for the mystery slot while it has never been bought. This value is
                // what reaches AddItem's isItemLocked parameter and SetInfo.
                bool isNewlyShown = isItemLocked && ShopSaveManager.SmartTimedShopEntries[i].m_timesPurchased == 0;
                AddItem(tempItem, isNewlyShown);
            }
        }

        if (!IsMysteryItemUnlocked())
        {
            AddMysteryPanel();
        }
    }

    private static void AddItem(TimedShopMenu_ItemDefinition def, bool isItemLocked)
    {
        UIGrid grid = Singleton<InLevel_UIEventHandler>.Instance.TimedShopMenu_Grid;
        Component_NGUI_TimedShopMenu_Scroll_Item comp = null;

        comp = NGUITools.AddChild(grid.gameObject, PrefabDB.GetPrefab("NGUI_TimedShopMenu_Scroll_Item")).GetComponent<Component_NGUI_TimedShopMenu_Scroll_Item>();
        comp.SetInfo(def, isItemLocked);
        NGUI_MenuItems.Add(comp);
    }

    private static void AddMysteryPanel()
    {
        UIGrid grid = Singleton<InLevel_UIEventHandler>.Instance.TimedShopMenu_Grid;
        NGUI_MysteryItemUnlockPanel = NGUITools.AddChild(grid.gameObject, PrefabDB.GetPrefab("NGUI_TimedShopMenu_Mystery_Item")).GetComponent<Component_NGUI_TimedShopMenu_Mystery_Item>();
        NGUI_MysteryItemUnlockPanel.RefreshTicks();
    }

    public static void GenerateItemsForSmartTimedShop()
    {
        // Both lists are replaced and filled slot 1 to 4 in order, keeping index i of each list
        // for the same slot. The save is written before the new items are marked unseen.
        ShopSaveManager.SmartTimedShopEntries = new List<SaveData_TimedShopEntry>();
        smartTimedShopIds = new List<TimedShopMenu_ItemDefinition>();
        AddEntryForSlot(1);
        AddEntryForSlot(2);
        AddEntryForSlot(3);
        AddEntryForSlot(4);

        RefreshCountButtonAndPips();

        BrataRen.MergeDragons.GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
        GGServices.GetDB().SetBool("have_new_timed_shop_items_been_seen", false);
    }

    private static bool IsMysteryItemUnlocked()
    {
        // Unlocked only when each of the first three entries has reached its sale limit. For
        // example, limits 2, 3, 1 with purchases 2, 3, 0 give false.
        if (ShopSaveManager.SmartTimedShopEntries.Count < 3)
        {
            return false;
        }

        for (int i = 0; i < 3; i++)
        {
            SaveData_TimedShopEntry tempData = ShopSaveManager.SmartTimedShopEntries[i];
            if (tempData.m_timesPurchased < tempData.m_saleLimit)
            {
                return false;
            }
        }
        return true;
    }

    private static void AddEntryForSlot(int slotNumber)
    {
        TimedShopMenu_ItemDefinition item = GetRandomlyChosenItem(slotNumber);
        // The rolled limit is stored both on the shared definition and in the new save entry, with
        // purchases starting at zero.
        item.SaleLimit = item.SaleLimitRange.Random();

        smartTimedShopIds.Add(item);
        SaveData_TimedShopEntry tempEntry = new SaveData_TimedShopEntry();
        tempEntry.m_timedShopId = item.TimedShopId;
        tempEntry.m_prefabId = item.ObjectDef.PrefabName;
        tempEntry.m_saleLimit = item.SaleLimit;
        tempEntry.m_timesPurchased = 0;
        ShopSaveManager.SmartTimedShopEntries.Add(tempEntry);
    }

    public static void LoadItemsForSmartTimedShopFromSave()
    {
        smartTimedShopIds = new List<TimedShopMenu_ItemDefinition>();
        // With no saved entries a fresh set is generated, which already refreshes and saves.
        // Otherwise each saved entry is matched back to its pool, and the mystery slot is loaded
        // only if a fourth entry exists.
        if (ShopSaveManager.SmartTimedShopEntries.Count <= 0)
        {
            GenerateItemsForSmartTimedShop();
        }
        else
        {
            LoadItemFromSave(0, Slot1MenuItemDefinitions);
            LoadItemFromSave(1, Slot2MenuItemDefinitions);
            LoadItemFromSave(2, Slot3MenuItemDefinitions);
            if (ShopSaveManager.SmartTimedShopEntries.Count >= 4)
            {
                LoadItemFromSave(3, SlotMysteryMenuItemDefinitions);
            }
        }
        RefreshCountButtonAndPips();
    }

    private static void LoadItemFromSave(int index, List<TimedShopMenu_ItemDefinition> definitions)
    {
        SaveData_TimedShopEntry tempEntry = ShopSaveManager.SmartTimedShopEntries[index];
        // Every pool definition whose id matches is added; a saved id with no match adds nothing.
        foreach (TimedShopMenu_ItemDefinition def in definitions)
        {
            if (def.TimedShopId == tempEntry.m_timedShopId)
            {
                // Restores the object saved for the entry, including one picked from a loot table.
                def.ObjectDef = MatchObjectDefinition.Definitions[tempEntry.m_prefabId];
                def.PrefabId = tempEntry.m_prefabId;
                def.SaleLimit = tempEntry.m_saleLimit;
                def.PrefabName = def.ObjectDef.PrefabName;
                smartTimedShopIds.Add(def);
            }
        }
    }

    private static TimedShopMenu_ItemDefinition GetRandomlyChosenItem(int slotNumber)
    {
        List<TimedShopMenu_ItemDefinition> tempItems = new List<TimedShopMenu_ItemDefinition>();
        TimedShopMenu_ItemDefinition tempChosenOne = null;

        float totalTempWeight = 0f;

        List<TimedShopMenu_ItemDefinition> definitions;

        // Slot 4 maps to the mystery pool; any unlisted number falls back to the slot 1 pool.
        switch (slotNumber)
        {
            case 1:
                {
                    definitions = Slot1MenuItemDefinitions;
                    break;
                }
            case 2:
                {
                    definitions = Slot2MenuItemDefinitions;
                    break;
                }
            case 3:
                {
                    definitions = Slot3MenuItemDefinitions;
                    break;
                }
            case 4:
                {
                    definitions = SlotMysteryMenuItemDefinitions;
                    break;
                }
            default:
                {
                    definitions = Slot1MenuItemDefinitions;
                    break;
                }
        }

        foreach (TimedShopMenu_ItemDefinition def in definitions)
        {
            // Items gated on a discovery count only once that discovery is no longer Undiscovered.
            if (def.RequireDiscoveryOf == null || def.RequireDiscoveryOf.m_discoveryState != DiscoveryItemStateID.Undiscovered)
            {
                totalTempWeight += def.Weight;
                tempItems.Add(def);
            }
        }
        // This is a cumulative-weight walk. For example, weights 1 and 3 give a total of 4; a roll
        // of 2.5 passes 1, then 4 exceeds 2.5, so the second item wins.
        float chosenWeight = UnityEngine.Random.Range(0f, totalTempWeight);

        totalTempWeight = 0f;
        for (int i = 0; i < tempItems.Count; i++)
        {
            totalTempWeight += tempItems[i].Weight;
            if (totalTempWeight > chosenWeight)
            {
                tempChosenOne = tempItems[i];
                break;
            }
        }
        // Float Random.Range can return its maximum, which no cumulative sum exceeds, so the last
        // item is taken.
        if (tempChosenOne == null && tempItems.Count > 0)
        {
            tempChosenOne = tempItems[tempItems.Count - 1];
        }

        // Check for loot id
        if (tempChosenOne.LootId != null)
        {
            List<string> choices = Globals.TryGetLoot(tempChosenOne.LootId).GetAllLoots();
            // Integer Random.Range excludes its maximum, so the index stays within 0 to Count - 1.
            string choice = choices[UnityEngine.Random.Range(0, choices.Count)];
            tempChosenOne.ObjectDef = MatchObjectDefinition.Definitions[choice];
        }

        tempChosenOne.PrefabName = tempChosenOne.ObjectDef.PrefabName;

        return tempChosenOne;
    }

    public static void UpdateAllMenuItems()
    {
        foreach (Component_NGUI_TimedShopMenu_Scroll_Item item in NGUI_MenuItems)
        {
            item.UpdateInfo();
        }

        if (NGUI_MysteryItemUnlockPanel != null)
        {
            NGUI_MysteryItemUnlockPanel.RefreshTicks();
        }

        // Check if mystery item was unlocked
        if (IsMysteryItemUnlocked() && (NGUI_MysteryItemUnlockPanel != null))
        {
            // Unity treats a destroyed object as null, so later calls skip both the tick refresh
            // and this swap.
            GameObject.Destroy(NGUI_MysteryItemUnlockPanel.gameObject);
            AddItem(smartTimedShopIds[3], true);
            Singleton<InLevel_UIEventHandler>.Instance.TimedShopMenu_Grid.enabled = true;
        }
    }
}
