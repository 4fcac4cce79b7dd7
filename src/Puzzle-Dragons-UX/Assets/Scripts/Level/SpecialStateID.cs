public enum SpecialStateID
{
    NONE,
    ResetIsASuccess,
}
