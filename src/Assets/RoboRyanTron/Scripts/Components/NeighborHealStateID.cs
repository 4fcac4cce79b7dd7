/// States of Component_NeighborHealer in their order: a tap starts the effect from any state before PlayVFX.
public enum NeighborHealStateID
{
    Idle = 0,
    CountDownBeforeVFX = 1,
    PlayVFX = 2,
    CountDownToHeal = 3,
    Done = 4,
}
