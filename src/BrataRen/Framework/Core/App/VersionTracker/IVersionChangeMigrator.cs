namespace BrataRen.Framework.Core.App.VersionTracker
{
    /// <summary>
    /// Moves the saved data from one app version to another: Backup first, then Migrate, Rollback if it failed.
    /// </summary>
    public interface IVersionChangeMigrator
    {
        string FromVersion { get; }
        string ToVersion { get; }
        string MigratorKey { get; }

        void Backup();
        bool Migrate();
        void Rollback();
        void Destroy();
    }
}
