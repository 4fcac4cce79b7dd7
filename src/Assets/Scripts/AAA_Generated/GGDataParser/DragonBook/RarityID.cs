// Rarity of an object or breed, parsed by name from the sheets ("Rarity" column); ordered from common to rare.
public enum RarityID
{
    None = 0,
    Common = 1,
    Uncommon = 2,
    Rare = 3,
    Epic = 4,
    Legendary = 5,
    Mythical = 6,
    Premium = 7,
    Event = 8,
}
