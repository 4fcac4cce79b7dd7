/*
 * Shows a purchase confirmation for an in-game currency price and reports the player's choice
 * through the definition's callbacks. InitFromDefinition fills the header, cost and body. It uses
 * the short body beside a focal object icon, or the tall body when there is none. It then draws
 * the currency icon and plays the show transition. Confirming re-checks affordability before
 * calling the confirm callback. Closing by button or by an outside tap calls the close callback
 * instead. Any disable destroys the object, so each instance serves one purchase.
 */
using UnityEngine;

using I2.Loc;
using BrataRen.MergeDragons.Components;
using System;
using BrataRen.MergeDragons;

public class Component_NGUI_ModalConfirmPurchase : MonoBehaviour, IModalDialog {
    public Component_NGUI_UITransition m_uiTransitioner;
    public UILabel m_header;
    public UILabel m_body_tall;
    public UILabel m_body_short;
    public UILabel m_costLabel;
    public Component_NGUI_DrawnObjectIcon m_drawnCurrencyIcon;
    public UIButton m_confirmButton;
    public GameObject m_spinningRays;
    public Component_NGUI_DrawnObjectIcon m_drawnFocalObject;
    public Component_NGUI_LootInfoButton m_lootInfoButton;

    System.Action m_purchaseConfirmedCallback;
    System.Action m_purchaseCancelledCallback;

    CurrencyID m_currencyType;
    int m_currencyAmount;

    public void InitFromDefinition(ModalDialogDefinition def) {
        // Any definition that is not a purchase definition deactivates the dialog and stops here;
        // through OnDisable below, that also destroys it.
        var purchaseConfirmDef = def as ModalConfirmPurchaseDefinition;
        if(purchaseConfirmDef == null) {
            gameObject.SetActive(false);
            return;
        }

        m_header.text = purchaseConfirmDef.HeaderText;

        // The price is kept so ConfirmButtonPressed can check it again at press time, because
        // balances can change while the dialog is open.
        m_currencyType = purchaseConfirmDef.CurrencyType;
        m_currencyAmount = purchaseConfirmDef.Cost;
        // The n0 format adds group separators and no decimals; for example, 12500 shows as 12,500
        // under an English culture.
        m_costLabel.text = string.Format("{0:n0}", purchaseConfirmDef.Cost);

        m_purchaseConfirmedCallback = purchaseConfirmDef.ConfirmCallback;
        // The definition's CloseCallback serves as the cancel path. It runs only from Cancelled,
        // never on confirm.
        m_purchaseCancelledCallback = purchaseConfirmDef.CloseCallback;

        if(purchaseConfirmDef.FocalObjectDefinition == null) {
            m_body_tall.text = purchaseConfirmDef.BodyText;
            m_body_short.enabled = false;
            m_body_tall.enabled = true;
            m_lootInfoButton.gameObject.SetActive(false);
        } else {
            m_body_short.text = purchaseConfirmDef.BodyText;
            m_body_short.enabled = true;
            m_body_tall.enabled = false;

            // The loot info button is hidden when the focal object is flagged to hide it, has no
            // tap behavior, or loot box info is switched off in the app config.
            if(purchaseConfirmDef.FocalObjectDefinition.HasCategory(CategoryID.HideLootInfoButtonInBuyConf) || purchaseConfirmDef.FocalObjectDefinition.TapBehavior == null || !MergeDragonsAppConfig.LOOT_BOX_INFO_ENABLED) {
                m_lootInfoButton.gameObject.SetActive(false);
            } else {
                m_lootInfoButton.gameObject.SetActive(true);
                m_lootInfoButton.SetObject(purchaseConfirmDef.FocalObjectDefinition);
            }

            DrawnObject.CreateIcon_ForNGUI(purchaseConfirmDef.FocalObjectDefinition.PrefabName, m_drawnFocalObject, false);
            m_spinningRays.SetActive(purchaseConfirmDef.ShowRaysForFocalObject);

            Component_GameObjBaseAnimTween anim = m_drawnFocalObject.GetComponent<Component_GameObjBaseAnimTween>();
            if(anim != null && purchaseConfirmDef.FocalObjectDefinition is BeingDefinition) {
                //We don't want to slide these things on the map. Desperate times require desperate measures.
                anim.enabled = false;
            }

        }

        // Only unaffordable non-premium prices disable confirm. Premium prices keep the button
        // live, so pressing it can open the not-enough-premium prompt.
        if(!Currencies.CanAfford(purchaseConfirmDef.CurrencyType, purchaseConfirmDef.Cost) && purchaseConfirmDef.CurrencyType != CurrencyID.Premium) {
            m_confirmButton.enabled = false;
        }

        DrawnObject.CreateIcon_ForNGUI(Currencies.CurrencyIconPrefabs[purchaseConfirmDef.CurrencyType], m_drawnCurrencyIcon, false);

        // Falls back to a transition on the same object when none is assigned in the inspector.
        if(m_uiTransitioner == null) {
            m_uiTransitioner = GetComponent<Component_NGUI_UITransition>();
        }

        m_uiTransitioner.Show();

        if(purchaseConfirmDef.ConfirmCallback == null) {
            GuiManager.ErrorMessage("A purchase confirmation callback must be passed in to the Purchase Confirmation Modal dialog. Currently, null is being passed.");
        }
    }

    private void Start() {
        // Added with += so any other listeners on the external-tap component stay in place.
        var closeExternal = GetComponent<Component_NGUI_CloseWithExternalTap>();
        if(closeExternal != null)
            closeExternal.Event_ToCallWhenHideIsActivated += Event_HiddenWithExternalTap;
    }

    public void ConfirmButtonPressed() {

        m_uiTransitioner.Hide();

        // When the player is short at press time, premium prices open the not-enough-premium
        // prompt, other currencies just close, and the confirm callback is skipped.
        if(!Currencies.CanAfford(m_currencyType, m_currencyAmount)) {
            if(m_currencyType == CurrencyID.Premium) {
                Currencies.ShowNotEnoughPremiumCurrency(false, false);
            }
            m_uiTransitioner.Hide();
            return;
        }

        if(m_purchaseConfirmedCallback != null) {
            m_purchaseConfirmedCallback();
        }
    }

    public void Event_HiddenWithExternalTap()
    {
        Cancelled();
    }

    public void CloseBoxPressed() {
        m_uiTransitioner.Hide();
        Cancelled();
    }

    void Cancelled() {
        if(m_purchaseCancelledCallback != null)
            m_purchaseCancelledCallback();
    }


    /// <summary>
    /// Any deactivation of the component removes the whole dialog object, so a new one must be
    /// created for the next purchase.
    /// </summary>
    void OnDisable() {
        Destroy(this.gameObject);
    }


}
