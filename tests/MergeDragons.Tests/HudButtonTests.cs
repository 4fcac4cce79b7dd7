using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    public class HudButtonTests
    {
        static string ShownPopup()
        {
            FrameDriver.Run(20);
            Component_NGUI_UITransition shown = UIPanelManager.Instance.ModalPanel.GetComponentsInChildren<Component_NGUI_UITransition>().FirstOrDefault(t => t.IsShowing);
            return shown == null ? null : shown.name;
        }

        /// The popup that the button opens, closed by its close button.
        static string Pressed(Transform hud, string button)
        {
            SettingsScreenTests.Click(hud.Find(button).gameObject);
            string shown = ShownPopup();
            foreach (Component_NGUI_UITransition t in UIPanelManager.Instance.ModalPanel.GetComponentsInChildren<Component_NGUI_UITransition>())
                if (t.IsShowing) LevelPlayTests.Click(t, "CloseButton");
            Assert.Null(ShownPopup());
            return shown;
        }

        [Fact]
        public void CurrencyButtonsOpenTheirPopups()
        {
            TestGame.Boot();
            Transform map = WorldMap_UIEventHandler.Instance.transform;
            Assert.Equal("ModalCoins", Pressed(map, "Button_Coins"));
            Assert.Equal("ModalStone", Pressed(map, "Button_Stones"));
            // The world map has its own energy popup; the camp's bar opens the other.
            Assert.Equal("ModalEnergyWorldMap", Pressed(map, "Button_Energy"));
            try
            {
                LevelPlayTests.Enter(HomeCampTests.k_Camp);
                Assert.Equal("ModalEnergy", Pressed(InLevel_UIEventHandler.Instance.transform, "Bar_Energy/Button_Energy"));
            }
            finally
            {
                LevelPlayTests.Leave();
            }
        }
    }
}
