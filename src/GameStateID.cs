public enum GameStateID
{
    GameLoadBegin = 0,
    LoadingWorldMap = 1,
    WorldMap = 2,
    LoadingLevel = 3,
    InLevel = 4,
    LoadingFriendCamp = 5,
    InFriendCamp = 6,
    Error = 7,
}
