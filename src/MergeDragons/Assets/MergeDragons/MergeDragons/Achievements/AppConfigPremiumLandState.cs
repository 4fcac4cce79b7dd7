// State of the second premium land (MergeDragonsAppConfig.PREMIUM_LAND_2_STATE holds it as a number).
public enum AppConfigPremiumLandState
{
    HIDDEN = 0
}
