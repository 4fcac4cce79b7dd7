/*
 * Closes the object it sits on when the back key or Escape is pressed, or when a tap lands outside
 * it and not on a modal object. It first calls an optional callback, then hides through a
 * Component_NGUI_UITransition if one is present, or else deactivates the object. While enabled, it
 * also counts itself in a global tally of open back-button handlers.
 */
using UnityEngine;

public class Component_NGUI_CloseWithExternalTap : MonoBehaviour
{
    private bool _justCreated = true;
    private Component_NGUI_UITransition m_uiTransition;
    public System.Action Event_ToCallWhenHideIsActivated;

    private void OnEnable()
    {
        Game.NumAndroidBackButtonHandlersShowing++;
        // Skips the first Update so that the tap which opened the panel does not close it.
        _justCreated = true;
        m_uiTransition = GetComponent<Component_NGUI_UITransition>();
    }

    private void OnDisable()
    {
        // The check keeps the counter from going negative when a disable has no matching enable.
        if (Game.NumAndroidBackButtonHandlersShowing > 0)
        {
            Game.NumAndroidBackButtonHandlersShowing--;
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (_justCreated)
        {
            _justCreated = false;
            return;
        }

        if (Game.AndroidBackButtonOrESCPressed())
        {
            ConsoleCommands.TEST_SimulateAndroidBackButtonPress = false;
            Hide();
            return;
        }

        if (!InputManager.InputJustPressed(KeyInputID.MainAction))
        {
            return;
        }

        if (InputManager.NGUI_TouchedObject == null)
        {
            Hide();
        }
        else
        {
            GameObject touchedObj = InputManager.NGUI_TouchedObject;
            // A tap inside this hierarchy, on a modal object, or on a direct child of a modal
            // object keeps the panel open.
            if (!touchedObj.transform.IsChildOf(transform) && touchedObj.GetComponent<Component_NGUI_IsModal>().IsNull()
                && (touchedObj.transform.parent.IsNull() || touchedObj.transform.parent.gameObject.GetComponent<Component_NGUI_IsModal>().IsNull()))
            {
                Hide();
            }
        }
    }

    private void Hide()
    {
        if (Event_ToCallWhenHideIsActivated != null)
        {
            // The callback runs before the panel is hidden.
            Event_ToCallWhenHideIsActivated();
        }
        if (m_uiTransition.IsNotNull())
        {
            m_uiTransition.Hide();
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }
}
