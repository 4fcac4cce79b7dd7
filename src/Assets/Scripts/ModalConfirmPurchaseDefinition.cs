/*
 * Builds a one-button purchase confirmation for ModalDialogConfirmPurchase. The constructor stores
 * the price and currency, then applies texts, screen options, focal object and callbacks through
 * the base setters.
 */
using System;

public class ModalConfirmPurchaseDefinition : ModalGeneric1ButtonDefinition
{
    public CurrencyID CurrencyType;
	public int Cost;
	
	public ModalConfirmPurchaseDefinition (string headerText, string bodyText, CurrencyID currencyType, int cost, bool obscureScreen, bool externalTapClose, MatchObjectDefinition focalObject, bool showSpinningRaysForFocalObject, Action eventPlayerConfirmed, Action eventCancelled)
        : base("ModalDialogConfirmPurchase")
	{
		SetCost(cost, currencyType);
		SetTexts(headerText, bodyText);
		SetObscureScreen(obscureScreen);
		SetExternalTapClose(externalTapClose);
		SetFocalObject(focalObject, showSpinningRaysForFocalObject);
		SetCallbacks(eventPlayerConfirmed, eventCancelled);
	}
	
	/// <summary>
	/// Setter in the same shape as the base setters, returning the definition; the constructor
	/// ignores the return value.
	/// </summary>
	ModalDialogDefinition SetCost(int value, CurrencyID currencyType)
	{
		Cost = value;
        CurrencyType = currencyType;
		return this;
	}
}
