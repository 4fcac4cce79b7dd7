/// <summary>
/// State of the second premium land, as the app config holds it (MergeDragonsAppConfig.PREMIUM_LAND_2_STATE, a number):
/// it converts to that number, so callers compare the state with it directly. The default state, 0, is HIDDEN.
/// </summary>
public struct AppConfigPremiumLandState
{
    public const int HIDDEN = 0;

    public readonly int Value;

    public AppConfigPremiumLandState(int value)
    {
        Value = value;
    }

    public bool IsHidden { get { return Value == HIDDEN; } }

    public static implicit operator int(AppConfigPremiumLandState state)
    {
        return state.Value;
    }
}
