public enum OnslaughtStateID
{
    Null = 0,
    BetweenWaves = 1,
    Wave = 2,
}
