// The object categories of the definitions sheet (column "Categories"), parsed by name.
public enum CategoryID
{
    NONE = 0,
    ANY,
    Dragons,
    Eggs,
    EggChests,
    Nests,
    NestVaults,
    TreasureChests,
    LootOrbs,
    Coins,
    CoinStorage,
    StoneStorage,
    StoneBricks,
    MonsterHouse,
    ZomblinSpawner,
    NormalFallenStars,
    StarterBundle_1,
    HideLootInfoButtonInBuyConf,
}
