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
            TestGame.ResetScene();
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

                // The boot ends on the world map, which has its own energy popup; elsewhere (a level), the other.
                Assert.True(Game.InWorld);
                var energy = hud.AddComponent<Component_NGUI_Button_Energy>();
                energy.Event_ButtonPressed();
                Assert.Equal("ModalEnergyWorldMap", ShownPopup(ui));
                CloseAll(ui);
                // (the boot object held still meanwhile: it has no level to play)
                Game.GameState = GameStateID.InLevel;
                Game.Instance.enabled = false;
                try
                {
                    energy.Event_ButtonPressed();
                    Assert.Equal("ModalEnergy", ShownPopup(ui));
                    CloseAll(ui);
                }
                finally
                {
                    Game.GameState = GameStateID.WorldMap;
                    Game.Instance.enabled = true;
                }
            }
            finally { Object.Destroy(hud); }
        }
    }
}
