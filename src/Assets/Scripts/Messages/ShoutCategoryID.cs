public enum ShoutCategoryID
{
    Hi,
    BattleCry,
    EnemyAppear,
    UserDirect,
}
