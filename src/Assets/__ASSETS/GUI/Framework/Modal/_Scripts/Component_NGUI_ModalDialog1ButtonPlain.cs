/*
 * Generic one-button message dialog with a header, body, button label and an optional focal object
 * icon with spinning rays. InitFromDefinition copies the text and callbacks. The main button runs
 * the confirm callback and then hides, while the close box only hides. Hiding goes through the
 * transition. When the component is disabled, the close callback runs once and the object is
 * destroyed. Subclasses reach the callbacks and Hide through the protected members.
 */
using UnityEngine;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;

public class Component_NGUI_ModalDialog1ButtonPlain : MonoBehaviour, IModalDialog {
    public Component_NGUI_UITransition m_uiTransitioner;
    public UILabel Header;
    public UILabel Body;
    public UILabel Button;
    public UIScrollView ScrollView;
    public GameObject SpinningRays;
    public Component_NGUI_DrawnObjectIcon DrawnFocalObject;

    /// <summary>
    /// Protected so a subclass can replace these callbacks after calling the base
    /// InitFromDefinition.
    /// </summary>
    [HideInInspector]
    protected System.Action ModalClosedCallback;
    [HideInInspector]
    protected System.Action ButtonPressed;

    public virtual void InitFromDefinition(ModalDialogDefinition def) {
        var defGeneric1 = def as ModalGeneric1ButtonDefinition;

        Header.text = defGeneric1.HeaderText;
        Body.text = defGeneric1.BodyText;
        Button.text = defGeneric1.ConfirmButtonLabel;
        ModalClosedCallback = defGeneric1.CloseCallback;
        ButtonPressed = defGeneric1.ConfirmCallback;

        if(defGeneric1.FocalObjectDefinition != null) {
            DrawnFocalObject.enabled = true;
            DrawnObject.CreateIcon_ForNGUI(defGeneric1.FocalObjectDefinition.PrefabName, DrawnFocalObject, false);
            SpinningRays.SetActive(defGeneric1.ShowRaysForFocalObject);
            // With a focal object, the body text gets the red dialog color prefix from Globals
            // placed in front of it.
            Body.text = Globals.k_defaultDialogTextColorRed + Body.text;

            Component_GameObjBaseAnimTween anim = DrawnFocalObject.GetComponent<Component_GameObjBaseAnimTween>();
            if(anim != null && defGeneric1.FocalObjectDefinition is BeingDefinition) {
                //We don't want to slide these things on the map. Desperate times require desperate measures.
                anim.enabled = false;
            }
        } else {
            // These null checks let layouts without an icon or rays still use this dialog; the
            // focal branch above uses both without checks.
            if(DrawnFocalObject != null) {
                DrawnFocalObject.enabled = false;
            }

            if(SpinningRays != null) {
                SpinningRays.SetActive(false);
            }
        }

        if(ScrollView != null) {
            // Resets the scroll position to zero on both axes, so the body opens at its start.
            ScrollView.SetDragAmount(0f, 0f);
        }
    }

    private void Start() {
        // Fits the body's collider to the text size it has once the dialog starts.
        Body.ResizeCollider();
    }

    public void MainButtonPressed() {
        if(ButtonPressed != null) {
            ButtonPressed();
        }
        Hide();
    }

    public void Event_CloseBoxPressed() {
        Hide();
    }

    private void OnDisable() {
        if(ModalClosedCallback != null) {
            ModalClosedCallback();
            ModalClosedCallback = null;
        }
        Destroy(this.gameObject);
    }

    protected void Hide() {
        // Looks up the transition on the same object when the inspector field is empty.
        if(m_uiTransitioner == null) {
            m_uiTransitioner = GetComponent<Component_NGUI_UITransition>();
        }
        m_uiTransitioner.Hide();
    }
}
