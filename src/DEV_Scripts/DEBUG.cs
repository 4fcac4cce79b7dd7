/// Developer switches for gameplay (the console commands flip them; all off in a normal game).
public static class DEBUG
{
    public static bool CameraBoundsUnlocked = false;
    public static bool CameraDebugCoordsEnabled = false;
    public static bool CameraDebugStateEnabled = false;
    public static bool DisableMatching = false;
    public static bool EnemiesOff = false;
    public static bool ForceAllMonstersToRelax = false;
    public static bool ForceAllMonstersToSleep = false;
    public static bool PrintClickedObjects = false;
    public static bool PrintCurrencyCapUpdates = false;
    public static bool PrintDebugLogMessages = false;
    public static bool PrintGoalsOnLoad = false;
    public static bool PrintObjectCreationTimes = false;
    public static bool PrintObjectDestruction = false;
    public static bool PrintSaveLoadMessages = false;
    public static bool SkipApplicationPauseEventInEditor = false;
    public static bool Tips_AllowRepeats = false;
}
