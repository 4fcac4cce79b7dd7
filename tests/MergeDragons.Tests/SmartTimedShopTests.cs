using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Saving;
using BrataRen.MergeDragons.UI;
using Xunit;

namespace MergeDragons.Tests
{
    /// Kala's smart timed shop: its stock drawn per slot, the mystery item's odds, and the shop hub's timed shop tab
    /// listing the stock (Component_NGUI_TimedShopMenu_Scroll_Item), whose items sell for gems after a confirmation.
    public class SmartTimedShopTests
    {
        static TimedShopMenu_ItemDefinition Item(string id, string prefab, int weight, string saleLimit = "1", string requiredDiscovery = "")
        {
            if (!MatchObjectDefinition.Definitions.ContainsKey(prefab))
                MatchObjectDefinition.Definitions[prefab] = new MatchObjectDefinition { PrefabName = prefab, EnglishName = prefab };
            string[] names = { "Timed Shop ID", "Weight", "Sale Limit", "Cost", "Prefab", "Required Discovery" };
            string[] cells = { id, weight.ToString(), saleLimit, "25", prefab, requiredDiscovery };
            var columns = new Dictionary<string, int>();
            for (int i = 0; i < names.Length; i++) columns[names[i]] = i;
            return new TimedShopMenu_ItemDefinition(new ExcelRow(columns, cells));
        }

        [Fact]
        public void GeneratedShopHasOneItemPerSlotOnlyAmongThoseAllowed()
        {
            TestGame.Boot();
            var slots = new[] { Component_NGUI_TimedShopMenu.Slot1MenuItemDefinitions, Component_NGUI_TimedShopMenu.Slot2MenuItemDefinitions,
                Component_NGUI_TimedShopMenu.Slot3MenuItemDefinitions, Component_NGUI_TimedShopMenu.SlotMysteryMenuItemDefinitions };
            var saved = slots.Select(s => s.ToList()).ToArray();
            var savedEntries = ShopSaveManager.SmartTimedShopEntries;
            using (new InertGame())
            using (new TempLocalSaves())
            {
                try
                {
                    foreach (var s in slots) s.Clear();
                    MatchObjectDefinition.Definitions["T4_Shop_Undiscovered"] = new MatchObjectDefinition { PrefabName = "T4_Shop_Undiscovered", m_discoveryState = DiscoveryItemStateID.Undiscovered };
                    slots[0].Add(Item("t4_a_locked", "T4_Shop_A_Locked", 1000, "1", "T4_Shop_Undiscovered"));
                    slots[0].Add(Item("t4_a", "T4_Shop_A", 1));
                    slots[1].Add(Item("t4_b", "T4_Shop_B", 1));
                    slots[2].Add(Item("t4_c", "T4_Shop_C", 1));
                    slots[3].Add(Item("t4_m", "T4_Shop_M", 1, "3-3"));

                    Component_NGUI_TimedShopMenu.GenerateItemsForSmartTimedShop();

                    var entries = ShopSaveManager.SmartTimedShopEntries;
                    Assert.Equal(new[] { "T4_Shop_A", "T4_Shop_B", "T4_Shop_C", "T4_Shop_M" }, entries.Select(e => e.m_prefabId));
                    Assert.Equal(3, entries[3].m_saleLimit);
                    Assert.All(entries, e => Assert.Equal(0, e.m_timesPurchased));
                    Assert.False(GGServices.GetDB().GetBool("have_new_timed_shop_items_been_seen", true));
                }
                finally
                {
                    for (int i = 0; i < slots.Length; i++) { slots[i].Clear(); slots[i].AddRange(saved[i]); }
                    ShopSaveManager.SmartTimedShopEntries = savedEntries;
                }
            }
        }

        [Fact]
        public void MysteryItemLootInfoListsEachItemsChanceByWeight()
        {
            TestGame.Boot();
            var mystery = Component_NGUI_TimedShopMenu.SlotMysteryMenuItemDefinitions;
            var saved = mystery.ToList();
            try
            {
                mystery.Clear();
                mystery.Add(Item("t4_gold", "T4_Mystery_Gold", 3, "2-4"));
                mystery.Add(Item("t4_silver", "T4_Mystery_Silver", 1, "1"));
                var item = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("NGUI_TimedShopMenu_Mystery_Item"));

                UICamera.Notify(item.transform.Find("LootInfoButton").gameObject, "OnClick", null);

                string header = I2.Loc.LocalizationManager.GetTermTranslation("Dialogs/Smart_Timed_Shop_Kala_Mystery_Item_Label");
                Component_NGUI_ModalDialog1ButtonPlain info = null;
                Assert.True(ServiceBoot.RunUntil(() => (info = UnityEngine.Object.FindObjectsOfType<Component_NGUI_ModalDialog1ButtonPlain>().FirstOrDefault(p => p.Header.text == header)) != null));
                Assert.Contains("75.0% T4_Mystery_Gold", info.Body.text);
                Assert.Contains("25.0% T4_Mystery_Silver", info.Body.text);
                UnityEngine.Object.Destroy(item);
                PopupModalsTests.CloseAll();
            }
            finally
            {
                mystery.Clear();
                mystery.AddRange(saved);
            }
        }

        [Fact]
        public void TheHubsTimedShopTabSellsItsItemsOnlyForGems()
        {
            int gems = Currencies.CurrencyAmounts[CurrencyID.Premium];
            DailyQuestTests.InCampWithKala(() =>
            {
                DrawnObject[] before = LevelPlayTests.OnBoard();
                try
                {
                    InLevel_UIEventHandler hud = InLevel_UIEventHandler.Instance;
                    hud.GetComponentInChildren<Component_UIButtonEventHandler>().UberShop_Buton_Pressed();
                    EventDelegate.Execute(hud.UberShop.TabButtons[1].GetComponent<UIButton>().onClick);
                    EventDelegate.Execute(hud.UberShop.TabButtons[0].GetComponent<UIButton>().onClick);
                    UnityEngine.FrameDriver.Run(30);
                    Assert.True(hud.TimedShopMenu_Container.GetComponent<Component_NGUI_UITransition>().IsShowing);
                    var item = Component_NGUI_TimedShopMenu.NGUI_MenuItems[0];
                    Assert.Equal(new[] { "Fire Dragon Egg", "Life Flower Bud", "Coin Chest" }, Component_NGUI_TimedShopMenu.NGUI_MenuItems.Select(i => i.m_itemName.text));
                    Assert.Equal("5", item.m_cost.text);

                    Currencies.CurrencyAmounts[CurrencyID.Premium] = 4;
                    item.Event_Pressed();
                    Assert.Equal(4, Currencies.CurrencyAmounts[CurrencyID.Premium]);
                    PopupManager.SceneExitCleanup();
                    Currencies.CurrencyAmounts[CurrencyID.Premium] = 5;
                    item.Event_Pressed();
                    PopupModalsTests.Open<Component_NGUI_ModalConfirmPurchase>(null).ConfirmButtonPressed();
                    Assert.Equal(0, Currencies.CurrencyAmounts[CurrencyID.Premium]);
                    Assert.Single(LevelPlayTests.OnBoard().Except(before), o => o.Definition.PrefabName == "Egg_Fire");
                    Assert.Equal(1, ShopSaveManager.SmartTimedShopEntries[0].m_timesPurchased);
                    hud.UberShop.CloseShopClicked();
                }
                finally
                {
                    PopupManager.SceneExitCleanup();
                    Currencies.CurrencyAmounts[CurrencyID.Premium] = gems;
                    LevelPlayTests.TakeDownNew(before);
                    foreach (DrawnObject ship in LevelPlayTests.OnBoard().Where(o => o.Definition.PrefabName == "Kala_Ship")) ship.DestroyDrawnObject();
                }
            });
        }
    }
}
