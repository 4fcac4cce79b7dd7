/*
 * Confirmation definition for ModalDialogConfirmStarterPackPurchase. Unlike the currency version,
 * it stores a ready-to-show localized price string instead of a cost and currency, then applies
 * the same base setters.
 */
using System;
public class ModalConfirmStarterPackDefinition : ModalGeneric1ButtonDefinition {
	public String LocalizedCost;

	public ModalConfirmStarterPackDefinition (string headerText, string bodyText, string localizedCost, bool obscureScreen,
        bool externalTapClose, MatchObjectDefinition focalObject, bool showSpinningRays, Action eventConfirmed, Action eventCancelled) : base ("ModalDialogConfirmStarterPackPurchase")
	{
		SetLocalizedCost (localizedCost);
		SetTexts (headerText, bodyText);
		SetObscureScreen (obscureScreen);
		SetExternalTapClose (externalTapClose);
		SetFocalObject (focalObject, showSpinningRays);
		SetCallbacks (eventConfirmed, eventCancelled);
	}

	/// <summary>
	/// Returns this so it has the same chaining shape as the base setters.
	/// </summary>
	ModalDialogDefinition SetLocalizedCost(string value)
	{
		LocalizedCost = value;
		return this;
	}

}
