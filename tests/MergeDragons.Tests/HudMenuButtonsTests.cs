using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // The camp HUD's menu buttons (Component_UIButtonEventHandler), each clicked opening its menu: the shop hub, the
    // chest shop and the build menu (the egg bank's shows with eggs in the bank: EggBankTests).
    public class HudMenuButtonsTests
    {
        [Fact]
        public void EachMenuButtonOpensItsMenu()
        {
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                InLevel_UIEventHandler ui = InLevel_UIEventHandler.Instance;

                LevelPlayTests.Click(ui, "UberShopButton");
                Assert.True(ui.UberShop.gameObject.activeInHierarchy);
                LevelPlayTests.Click(ui.UberShop, "CloseButton");

                LevelPlayTests.Click(ui, "ShopButton");
                Assert.True(ui.ShopMenu_Container.GetComponent<Component_NGUI_UITransition>().IsShowing);
                Assert.NotEmpty(Component_NGUI_ShopMenu.NGUI_ChestButton_ShopItems);
                Component_NGUI_ShopMenu.Hide();

                LevelPlayTests.Click(ui, "BuildButton");
                Assert.True(ui.BuildMenu_Container.GetComponent<Component_NGUI_UITransition>().IsShowing);
                Assert.NotEmpty(Component_NGUI_BuildMenu.NGUI_MenuItems);
                Component_NGUI_BuildMenu.HideBuildMenu();
            }
            finally
            {
                LevelPlayTests.Leave();
            }
        }
    }
}
