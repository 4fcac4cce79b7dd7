public enum LevelCompleteStateID
{
    NONE,
    UnSummon,
    LevelWinBanner,
    PauseBeforeHealDeadLand,
    HealDeadLand,
    BringDeadThingsToLife,
    CreateLifeOnEmptyTiles,
    PauseBeforeLevelStatsScreen,
    TimeTally,
    PointsTally,
    StarTally,
    BringHomeMenu,
    ReturnToWorldMap,
}
