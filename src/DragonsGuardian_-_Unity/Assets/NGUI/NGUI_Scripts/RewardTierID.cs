public enum RewardTierID
{
    Basic = 0,
    Elite = 1,
    Exalted = 2,
}
