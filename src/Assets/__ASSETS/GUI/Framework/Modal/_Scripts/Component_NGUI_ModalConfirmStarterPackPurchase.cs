/*
 * Confirmation dialog for a starter pack whose price arrives as a pre-localized string.
 * InitFromDefinition stores the callbacks, the text and whether to dim the screen. Start then
 * either activates a backdrop and stretches it across the screen or hides it, so the definition
 * must be applied before the first frame. Confirm hides the dialog and runs its callback once. On
 * disable, the close callback runs once and the object is destroyed.
 */
using BrataRen.MergeDragons.Components;
using UnityEngine;

public class Component_NGUI_ModalConfirmStarterPackPurchase : MonoBehaviour, IModalDialog {
    public Component_NGUI_UITransition m_uiTransitioner;
    public UILabel m_header;
    public UILabel m_body_tall;
    public UILabel m_body_short;
    public UILabel m_costLabel;
    public UIButton m_confirmButton;
    public UISprite m_screenBackdrop;
    public GameObject m_spinningRays;
    public Component_NGUI_DrawnObjectIcon m_drawnFocalObject;

    System.Action m_purchaseConfirmedCallback;
    System.Action m_purchaseWindowCloseCallback;

    bool m_obscureScreen = false;

    public void InitFromDefinition(ModalDialogDefinition def) {
        var purchaseConfirmDef = def as ModalConfirmStarterPackDefinition;
        if(purchaseConfirmDef == null) {
            gameObject.SetActive(false);
            return;
        }


        m_purchaseConfirmedCallback = purchaseConfirmDef.ConfirmCallback;
        m_purchaseWindowCloseCallback = purchaseConfirmDef.CloseCallback;

        m_header.text = purchaseConfirmDef.HeaderText;
        // The cost is used as ready-made text, unlike the numeric cost that is formatted in the
        // currency purchase dialog.
        m_costLabel.text = purchaseConfirmDef.LocalizedCost;

        // Only stored here; Start reads it to decide on the backdrop.
        m_obscureScreen = purchaseConfirmDef.ObscureScreen;

        m_body_short.text = purchaseConfirmDef.BodyText;
        m_body_short.enabled = true;
        m_body_tall.enabled = false;

        Component_GameObjBaseAnimTween anim = m_drawnFocalObject.GetComponent<Component_GameObjBaseAnimTween>();
        if(anim != null && purchaseConfirmDef.FocalObjectDefinition is BeingDefinition) {
            //We don't want to slide these things on the map. Desperate times require desperate measures.
            anim.enabled = false;
        }

        if(purchaseConfirmDef.ConfirmCallback == null) {
            GuiManager.ErrorMessage("A purchase confirmation callback must be passed in to the Purchase Confirmation Modal dialog. Currently, null is being passed.");
        }

        if(m_uiTransitioner == null) {
            m_uiTransitioner = GetComponent<Component_NGUI_UITransition>();
        }
    }

    void Start() {
        if(m_obscureScreen) {
            m_screenBackdrop.gameObject.SetActive(true);
            // The backdrop is stretched relative to the modal panel's transform so it spans the
            // screen behind the dialog.
            GuiManager.StretchBackdropSpriteAcrossScreen(m_screenBackdrop, Singleton<UIPanelManager>.Instance.ModalPanel.transform);
        } else {
            m_screenBackdrop.gameObject.SetActive(false);
        }
    }

    public void ConfirmButtonPressed() {

        m_uiTransitioner.Hide();

        if(m_purchaseConfirmedCallback != null) {
            m_purchaseConfirmedCallback();
            // Cleared after one call, so repeat presses during the hide transition cannot confirm
            // twice.
            m_purchaseConfirmedCallback = null;
        }
    }

    public void CloseBoxPressed() {
        m_uiTransitioner.Hide();
    }

    /// <summary>
    /// The close callback fires on every way out, including after a confirm. It is cleared so it
    /// runs at most once before the object is destroyed.
    /// </summary>
    void OnDisable() {
        if(m_purchaseWindowCloseCallback != null) {
            m_purchaseWindowCloseCallback();
            m_purchaseWindowCloseCallback = null;
        }
        Destroy(this.gameObject);
    }
}
