public enum NeighborHealStateID
{
    Idle,
    CountDownToHeal,
    CountDownBeforeVFX,
    PlayVFX,
    Done,
}
