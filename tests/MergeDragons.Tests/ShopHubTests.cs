using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// The shop hub (Component_NGUI_UberShop): the camp HUD's shop button opens it on a tab it has items for; a tab
    /// pressed opens its menu, whose item pressed is bought; while it shows the camp holds still; closed, the camp goes on.
    public class ShopHubTests
    {
        [Fact]
        public void TheCampShopButtonOpensTheHubAndItsTabsOpenTheirMenus()
        {
            CampShopTests.InCamp(() =>
            {
                InLevel_UIEventHandler hud = InLevel_UIEventHandler.Instance;
                LevelPlayTests.Click(hud, "UberShopButton");
                Component_NGUI_UberShop hub = hud.UberShop;
                Assert.True(hub.gameObject.activeInHierarchy);
                Assert.True(hud.IsAnyShopShowing);
                Assert.False(Game.Instance.CurrentLevel.ShouldSimulateLevel());

                // the chests tab: the camp's chest items in its menu; one pressed is bought into the camp
                UICamera.Notify(hub.TabButtons[2].gameObject, "OnClick", null);
                FrameDriver.Run(2);
                Assert.True(hud.ShopMenu_Container.GetComponent<Component_NGUI_UITransition>().IsShowing);
                Component_NGUI_ShopMenu_Scroll_Item chest = Component_NGUI_ShopMenu.NGUI_ChestButton_ShopItems.Single();
                Assert.Equal("Chest_Coin_1", chest.m_itemDefinition.PrefabName);
                Currencies.CurrencyAmounts[CurrencyID.Emblems] = 30;
                int chests = LevelPlayTests.Count("Chest_Coin_1");
                UICamera.Notify(chest.gameObject, "OnClick", null);
                Assert.Equal(chests + 1, LevelPlayTests.Count("Chest_Coin_1"));
                Assert.Equal(10, Currencies.GetCurrencyAmount(CurrencyID.Emblems));
                // then the eggs tab, in its place
                UICamera.Notify(hub.TabButtons[1].gameObject, "OnClick", null);
                FrameDriver.Run(30);
                Assert.True(hud.EggMenu_Container.GetComponent<Component_NGUI_UITransition>().IsShowing);
                Assert.False(hud.ShopMenu_Container.GetComponent<Component_NGUI_UITransition>().IsShowing);
                Assert.Equal(new[] { "Egg_Fire" }, Component_NGUI_ShopMenu.NGUI_EggButton_ShopItems.Select(i => i.m_itemDefinition.PrefabName));

                LevelPlayTests.Click(hub, "CloseButton");
                FrameDriver.Run(30);
                Assert.False(hud.IsAnyShopShowing);
                Assert.True(Game.Instance.CurrentLevel.ShouldSimulateLevel());
            });
        }
    }
}
