public enum MassRemovalTypeID
{
    NONE,
    ChestParticles,
    MiscParticles,
    OrbFloatingAnim,
}
