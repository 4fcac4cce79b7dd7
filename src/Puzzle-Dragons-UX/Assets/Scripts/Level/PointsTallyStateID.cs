public enum PointsTallyStateID
{
    NONE,
    PlayerScoreTickUp,
    PlayerScoreQualityStamp,
    SpeedBonusTickUp,
    SpeedBonusQualityStamp,
    NewHighScoreRecord,
    WaitForContinueTap,
}
