/*
 * A modal dialog that keeps the confirm callback from its definition. Confirm hides the dialog and
 * then runs the callback if there is one. Cancel hides it and sends a chalice cancel funnel event.
 */
using UnityEngine;

namespace BrataRen.MergeDragons.Components
{
    public class Component_NGUI_ModalEarnChalice : MonoBehaviour, IModalDialog 
    {
        private Component_NGUI_UITransition _transitioner;
        private System.Action _confirmCallback;

        public void InitFromDefinition(ModalDialogDefinition definition)
        {
            _confirmCallback = definition.ConfirmCallback;
        }

        public void Confirm()
        {
            Hide();
            _confirmCallback?.Invoke();
        }

        public void Cancel()
        {
            Hide();

            GGAnalyticsHelper.SendRewardedFunnelEvent("chalice", "cancel");
        }

        public void Hide()
        {
            // The transition component is looked up on the first Hide and then cached.
            if(_transitioner==null)
                _transitioner = GetComponent<Component_NGUI_UITransition>();
            _transitioner.Hide();
        }

    }
}
