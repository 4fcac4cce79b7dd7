using System.Linq;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// The shop hub (Component_NGUI_UberShop): the camp HUD's shop button opens it on a tab it has items for; a tab
    /// pressed opens its menu; while it shows the camp holds still; closed, the camp goes on.
    public class ShopHubTests
    {
        [Fact]
        public void TheCampShopButtonOpensTheHubAndItsTabsOpenTheirMenus()
        {
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                InLevel_UIEventHandler hud = InLevel_UIEventHandler.Instance;
                hud.GetComponentInChildren<Component_UIButtonEventHandler>().UberShop_Buton_Pressed();
                Component_NGUI_UberShop hub = hud.UberShop;
                Assert.True(hub.gameObject.activeInHierarchy);
                Assert.True(hud.IsAnyShopShowing);
                Assert.False(Game.Instance.CurrentLevel.ShouldSimulateLevel());

                // the chests tab: the camp's chest items in its menu
                EventDelegate.Execute(hub.TabButtons[2].GetComponent<UIButton>().onClick);
                FrameDriver.Run(2);
                Assert.True(hud.ShopMenu_Container.GetComponent<Component_NGUI_UITransition>().IsShowing);
                Assert.Equal(new[] { "Chest_Coin_1" }, Component_NGUI_ShopMenu.NGUI_ChestButton_ShopItems.Select(i => i.m_itemDefinition.PrefabName));
                // then the eggs tab, in its place
                EventDelegate.Execute(hub.TabButtons[1].GetComponent<UIButton>().onClick);
                FrameDriver.Run(30);
                Assert.True(hud.EggMenu_Container.GetComponent<Component_NGUI_UITransition>().IsShowing);
                Assert.False(hud.ShopMenu_Container.GetComponent<Component_NGUI_UITransition>().IsShowing);
                Assert.Equal(new[] { "Egg_Fire" }, Component_NGUI_ShopMenu.NGUI_EggButton_ShopItems.Select(i => i.m_itemDefinition.PrefabName));

                hub.CloseShopClicked();
                FrameDriver.Run(30);
                Assert.False(hud.IsAnyShopShowing);
                Assert.True(Game.Instance.CurrentLevel.ShouldSimulateLevel());
            }
            finally { LevelPlayTests.Leave(); }
        }
    }
}
