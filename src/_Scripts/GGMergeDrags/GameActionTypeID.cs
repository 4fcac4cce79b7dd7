namespace BrataRen.MergeDragons.Goals
{
    public enum GameActionTypeID
    {
        None = 0,
        Create = 1,
        Have = 2,
        Activate = 3,
        Score = 4,
        DragonPower = 5,
        DropDragonOn = 6,
        MatchOnDeadLand = 7,
        HealDeadLandWithMatch = 8,
        HealLandCell = 9,
        HealAllLand = 10,
        HaveHealedLand = 11,
        KillZomblins = 12,
        PremiumLand = 13,
        PremiumLand2 = 14,
        PremiumLand3 = 15,
        CloudDungeon = 16,
    }
}
