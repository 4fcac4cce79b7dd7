public enum EnemyStateID
{
    Spawning,
    Idle,
    Wander,
    DropItem,
    KillTile,
    BreakSomething,
    StealSomething,
}
