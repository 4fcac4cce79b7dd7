using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // The camp HUD's menu buttons (Component_UIButtonEventHandler), each opening its menu: the shop, the egg bank and
    // the build menu.
    public class HudMenuButtonsTests
    {
        [Fact]
        public void EachMenuButtonOpensItsMenu()
        {
            var hud = new GameObject("HUD");
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                var buttons = hud.AddComponent<Component_UIButtonEventHandler>();
                InLevel_UIEventHandler ui = InLevel_UIEventHandler.Instance;

                buttons.UberShop_Buton_Pressed();
                Assert.True(ui.UberShop.gameObject.activeInHierarchy);
                ui.UberShop.CloseShopClicked();

                buttons.EggBankButton_Pressed();
                FrameDriver.Run(2);
                Assert.True(ui.ModalEggBank.GetComponent<Component_NGUI_UITransition>().IsShowing);
                ui.ModalEggBank.Hide();

                buttons.BuildButton_Pressed();
                Assert.True(ui.BuildMenu_Container.GetComponent<Component_NGUI_UITransition>().IsShowing);
                Assert.NotEmpty(Component_NGUI_BuildMenu.NGUI_MenuItems);
                Component_NGUI_BuildMenu.HideBuildMenu();
            }
            finally
            {
                Object.Destroy(hud);
                LevelPlayTests.Leave();
            }
        }
    }
}
