public enum AutonomyLevelID
{
    Autonomous,
    UserDirected,
}
