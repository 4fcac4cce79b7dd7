using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    public class HudButtonTests
    {
        /// <summary>The UI root that a scene holds: the popup manager and the panels popups go under.</summary>
        static UIPanelManager SceneUi()
        {
            TestGame.Boot();
            if (!Singleton<PopupManager>.Exists)
            {
                var root = new GameObject("UI Root");
                root.AddComponent<UIPanelManager>();
                root.AddComponent<PopupManager>();
            }
            return Singleton<UIPanelManager>.Instance;
        }

        static string ShownPopup(UIPanelManager ui)
        {
            FrameDriver.Run(20);
            Component_NGUI_UITransition shown = ui.ModalPanel.GetComponentsInChildren<Component_NGUI_UITransition>().FirstOrDefault(t => t.IsShowing);
            return shown == null ? null : shown.name;
        }

        static void CloseAll(UIPanelManager ui)
        {
            foreach (Component_NGUI_UITransition t in ui.ModalPanel.GetComponentsInChildren<Component_NGUI_UITransition>())
                if (t.IsShowing) t.Hide();
            FrameDriver.Run(20);
        }

        [Fact]
        public void CurrencyButtonsOpenTheirPopups()
        {
            UIPanelManager ui = SceneUi();
            var hud = new GameObject("HUD");
            try
            {
                hud.AddComponent<Component_NGUI_Button_Coins>().Event_ButtonPressed();
                Assert.Equal("ModalCoins", ShownPopup(ui));
                CloseAll(ui);

                hud.AddComponent<Component_NGUI_Button_Stones>().Event_ButtonPressed();
                Assert.Equal("ModalStone", ShownPopup(ui));
                CloseAll(ui);

                Assert.False(Game.InWorld);
                hud.AddComponent<Component_NGUI_Button_Energy>().Event_ButtonPressed();
                Assert.Equal("ModalEnergy", ShownPopup(ui));
                CloseAll(ui);
            }
            finally { Object.Destroy(hud); }
        }
    }
}
