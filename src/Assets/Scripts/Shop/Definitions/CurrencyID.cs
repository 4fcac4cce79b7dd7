// The player's currencies; saved and sent to analytics by number, so the values stay fixed.
public enum CurrencyID
{
    Emblems = 0,
    Stone = 1,
    Premium = 2,
    Energy = 3,
    Life = 4,
    Booster_Shovel = 5,
    Booster_Bomb = 6,
    Booster_Swapper = 7,
    Rewarded = 8,
}
