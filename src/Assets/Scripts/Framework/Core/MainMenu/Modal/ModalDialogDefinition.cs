/*
 * Builds the settings that describe a modal dialog: which prefab to show, whether it dims the
 * screen, whether a tap outside closes it, whether it persists, and its confirm and close
 * callbacks. Instances come from the static Create or from subclasses, since the constructor is
 * protected, and are then configured through setters that each return the same object so calls can
 * be chained. The nested Presets class builds ready-made purchase dialogs. When a purchase cannot
 * be made, it returns a generic one-button notice instead.
 */
using System;
using UnityEngine;

public class ModalDialogDefinition
{
    public string            PrefabName;
    /// <summary>
    /// Dialogs start out dimming the screen and closing on an outside tap unless a setter turns
    /// these off; Persist starts false.
    /// </summary>
    public bool              ObscureScreen = true;
    public bool              CloseWithExternalTap = true;
    public bool              Persist;
    public System.Action     ConfirmCallback;
    public System.Action     CloseCallback;

    /// <summary>
    /// Protected so plain definitions come only through Create, while subclasses pass their own
    /// prefab name here.
    /// </summary>
    protected ModalDialogDefinition(string prefabName)
    {
        PrefabName = prefabName;
    }

    // helpers
    public static ModalDialogDefinition Create(string prefabName) { return new ModalDialogDefinition(prefabName); }

    // setters
    public ModalDialogDefinition SetObscureScreen(bool value)           { ObscureScreen = value; return this; }
    public ModalDialogDefinition SetExternalTapClose(bool value)        { CloseWithExternalTap = value; return this; }
    public ModalDialogDefinition SetPersist(bool value)                 { Persist = value; return this; }
    /// <summary>
    /// Both callbacks are overwritten on every call, so passing only a confirm callback resets
    /// CloseCallback to null.
    /// </summary>
    public ModalDialogDefinition SetCallbacks(System.Action confirmCallback, System.Action closeCallback = null) { ConfirmCallback = confirmCallback;  CloseCallback = closeCallback; return this; }

    // presets
    public class Presets
    {
        public static ModalDialogDefinition PurchaseConfirmation(
                                                string headerText,
                                                string bodyText,
                                                CurrencyID currencyType,
                                                int cost,
                                                bool obscureScreen,
                                                MatchObjectDefinition focalObject,
                                                bool backgroundButtonAllowsDismiss,
                                                System.Action eventPlayerConfirmed,
                                                System.Action eventCancelled = null
                                                )
        {
            // The fallback happens only for premium currency when Game.CanMakePurchase is false;
            // other currencies always get the confirmation dialog.
            if(currencyType == CurrencyID.Premium && !Game.CanMakePurchase())
            {
                // The returned notice uses only the localized failure title and body, so the
                // header, cost and callbacks passed in are not carried into it.
                return ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                    I2.Loc.ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Title,
                    I2.Loc.ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Body
                    );
            }
            else
            {
                // The argument after focalObject is true exactly when a focal object is given, so
                // a null focal object also turns that option off.
                return new ModalConfirmPurchaseDefinition(
                    headerText,
                    bodyText,
                    currencyType,
                    cost,
                    obscureScreen,
                    backgroundButtonAllowsDismiss,
                    focalObject,
                    focalObject != null,
                    eventPlayerConfirmed,
                    eventCancelled
                    );
            }
        }

        // the form with the callbacks named (p_*), for a purchase without a focal object
        public static ModalDialogDefinition PurchaseConfirmation(string headerText, string bodyText, CurrencyID currencyType, int cost, bool obscureScreen,
                                                System.Action p_confirmedCallback, System.Action p_onCancelButtonPressCallback = null,
                                                bool p_spendVirtualCurrencyOnly = false, System.Action p_closedCallback = null)
        {
            // Uses no focal object and always lets the background button dismiss. The cancel
            // callback falls back to the closed callback, so with p_onCancelButtonPressCallback
            // null and p_closedCallback set, the closed callback runs on cancel.
            return PurchaseConfirmation(headerText, bodyText, currencyType, cost, obscureScreen, null, true, p_confirmedCallback,
                                        p_onCancelButtonPressCallback ?? p_closedCallback);
        }

        public static ModalDialogDefinition StarterPackPurchaseConfirmation(
                                                        string headerText,
                                                        string bodyText,
                                                        string localizedCost,
                                                        bool obscureScreen,
                                                        MatchObjectDefinition focalObject,
                                                        bool showSpinningRaysForFocalObject,
                                                        System.Action eventPlayerConfirmed,
                                                        System.Action eventPlayerCancelled
                                                        )
        {
            // Unlike PurchaseConfirmation, this check does not depend on currency type, because
            // the cost arrives as an already localized string.
            if(!Game.CanMakePurchase())
            {
                return ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                    I2.Loc.ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Title,
                    I2.Loc.ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Body
                    );
            }
            else
            {
                // Passes a fixed true in the slot after obscureScreen, so callers cannot switch
                // off that option through this preset.
                return new ModalConfirmStarterPackDefinition(
                    headerText,
                    bodyText,
                    localizedCost,
                    obscureScreen,
                    true,
                    focalObject,
                    showSpinningRaysForFocalObject,
                    eventPlayerConfirmed,
                    eventPlayerCancelled
                    );
            }
        }
    }
}
