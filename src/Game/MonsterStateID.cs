public enum MonsterStateID
{
    None,
    Idle,
    Wander,
    Harvest,
    Build,
    WorkOn,
    Attack,
    DropItem,
    Relax,
    Sleep,
}
