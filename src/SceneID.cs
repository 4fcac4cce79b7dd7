public enum SceneID
{
    APP_LOADER = 0,
    GAME_LOADER = 1,
    SCENE_SWITCH = 2,
    Scene_WorldMap = 3,
    Scene_WorldMap_v2 = 4,
    Scene_Level = 5,
    Scene_Camp = 6,
}
