public enum HelpArrowTypeID
{
    NONE,
    TomeTipPointer,
    QuestStar,
    LevelWinGoal,
}
