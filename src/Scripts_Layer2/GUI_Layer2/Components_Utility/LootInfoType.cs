// Which loot a Component_NGUI_LootInfoButton explains.
public enum LootInfoType
{
    GENERIC = 0,
    GACHA_SMALL,
    GACHA_MEDIUM,
    GACHA_LARGE,
    GACHA_EXTRA_LARGE,
    VICTORY_CHEST_1,
    VICTORY_CHEST_2,
    VICTORY_CHEST_3,
    EGG_BANK_MYSTERY_ITEM,
    KALA_MYSTERY_ITEM,
}
