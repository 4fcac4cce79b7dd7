public enum WinStampTierID
{
    NONE = 0,
    Good = 1,
    Great = 2,
    Epic = 3,
}
