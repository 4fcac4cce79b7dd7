/*
 * Opens an energy popup when pressed, choosing the world map variant while Game.InWorld is true
 * and the regular one otherwise.
 */
using BrataRen.MergeDragons.UI;
using UnityEngine;

namespace BrataRen.MergeDragons.Components {
    public class Component_NGUI_Button_Energy : MonoBehaviour {
        public void Event_ButtonPressed() {
            PopupManager.Show(!Game.InWorld ? "ModalEnergy" : "ModalEnergyWorldMap",
                PopupAdditionMode.STACK);
        }
    }
}
