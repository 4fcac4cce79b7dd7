/// <summary>
/// Opens the "you bought gems" popup for the premium currency pack that was just paid for.
/// </summary>
public class BoughtGemsPopupDefinition : ModalDialogDefinition
{
    public readonly PremiumCurrencyPackDefinition Defintion;

    public BoughtGemsPopupDefinition(PremiumCurrencyPackDefinition definition) : base("ModalBoughtGems")
    {
        Defintion = definition;
    }
}
