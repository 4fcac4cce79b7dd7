/*
 * Opens the coins popup in STACK addition mode when the button's pressed event is called.
 */
using BrataRen.MergeDragons.UI;
using UnityEngine;

namespace BrataRen.MergeDragons.Components {
    public class Component_NGUI_Button_Coins : MonoBehaviour {
        public void Event_ButtonPressed() {
            PopupManager.Show("ModalCoins", PopupAdditionMode.STACK);
        }
    }
}
