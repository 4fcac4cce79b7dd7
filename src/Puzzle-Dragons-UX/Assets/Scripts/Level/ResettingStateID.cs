public enum ResettingStateID
{
    NONE,
    StartReset,
    PauseBeforeExit,
    ResetAndExit,
}
