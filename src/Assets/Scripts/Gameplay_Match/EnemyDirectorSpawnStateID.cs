public enum EnemyDirectorSpawnStateID
{
    LeadInToSpawnZone = 0,
    InSpawnZone = 1,
    FinishedNormalSpawns = 2,
}
