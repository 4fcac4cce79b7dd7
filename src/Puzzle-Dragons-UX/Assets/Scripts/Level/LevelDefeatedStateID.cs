public enum LevelDefeatedStateID
{
    NONE,
    SummonOnslaught,
    ShowDefeatHeadline,
    CameraFade,
    ReturnToWorldMap,
}
