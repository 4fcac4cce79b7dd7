/// <summary>
/// Opens the upgrade confirmation: what an object upgrades from and to, the bonus it spawns and the gem cost.
/// </summary>
public class UpgradeConfirmationDefinition : ModalDialogDefinition
{
    public readonly MatchObjectDefinition FromDefinition;
    public readonly MatchObjectDefinition ToDefinition;
    public readonly MatchObjectDefinition BonusItem;
    public readonly int BonusQuantity;
    public readonly int UpgradeCost;

    public UpgradeConfirmationDefinition(MatchObjectDefinition fromDefinition, MatchObjectDefinition toDefinition,
        MatchObjectDefinition bonusItem, int bonusQuantity, int upgradeCost)
        : base("ModalUpgradeConfirmation")
    {
        FromDefinition = fromDefinition;
        ToDefinition = toDefinition;
        BonusItem = bonusItem;
        BonusQuantity = bonusQuantity;
        UpgradeCost = upgradeCost;
    }
}
