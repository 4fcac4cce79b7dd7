public enum TimeTallySateID
{
    NONE,
    PlayerTimeTickUp,
    TimeQualityStamp,
    NewTimeRecord,
    DelayBeforeTransToPoints,
}
