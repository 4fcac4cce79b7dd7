/*
 * Opens the stone popup in STACK addition mode when the button's pressed event is called.
 */
using BrataRen.MergeDragons.UI;
using UnityEngine;

namespace BrataRen.MergeDragons.Components {
    public class Component_NGUI_Button_Stones : MonoBehaviour {
        public void Event_ButtonPressed() {
            PopupManager.Show("ModalStone", PopupAdditionMode.STACK);
        }
    }
}
