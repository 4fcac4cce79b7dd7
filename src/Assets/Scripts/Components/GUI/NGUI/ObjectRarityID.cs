// Rarity tiers compared as numbers with MatchObjectDefinition.Rarity.Rareness (a RarityID): same values.
using BrataRen.MergeDragons;

public enum ObjectRarityID
{
    Common = RarityID.Common,
    Uncommon = RarityID.Uncommon,
    Rare = RarityID.Rare,
    Epic = RarityID.Epic,
    Legendary = RarityID.Legendary,
    Mythic = RarityID.Mythical
}
