// Names of the non-fatal exceptions that Globals.RecordException(string, string, ...) reports.
public static class ExceptionID
{
    public const string NullEnemyDirector = "NullEnemyDirector";
}
