/// How the dragon power headline is shown when dragon power changes: the overall delta of the camp,
/// or the power of the single dragon that changed it.
public enum DragonPowerHeadlineStyleID
{
    OverallDelta,
    IndividualDragon,
}
