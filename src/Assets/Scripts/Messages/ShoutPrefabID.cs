public enum ShoutPrefabID
{
    FloatingTextPro_ShoutYelloPurple,
    FloatingTextPro_ShoutRed,
}
