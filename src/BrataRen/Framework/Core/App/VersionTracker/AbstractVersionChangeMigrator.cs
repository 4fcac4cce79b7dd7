/*
 * Base for migrators that move data from one version to another. Subclasses supply Backup,
 * Migrate, Rollback and Destroy. The base stores the two version strings and builds a key from
 * them.
 */
namespace BrataRen.Framework.Core.App.VersionTracker
{
    public abstract class AbstractVersionChangeMigrator : IVersionChangeMigrator
    {
        protected string fromVersion;
        protected string toVersion;

        public string FromVersion => fromVersion;
        public string ToVersion => toVersion;

        /// <summary>
        /// For example, moving from 1.2 to 1.3 gives the key "1.2_1.3".
        /// </summary>
        public string MigratorKey => fromVersion + "_" + toVersion;

        public abstract void Backup();
        public abstract bool Migrate();
        public abstract void Rollback();
        public abstract void Destroy();

        /// <summary>
        /// Being private, this constructor forces subclasses to pass both versions through the
        /// protected constructor.
        /// </summary>
        private AbstractVersionChangeMigrator()
        {
            
        }
        
        protected AbstractVersionChangeMigrator(string i_fromVersion, string i_toVersion)
        {
            fromVersion = i_fromVersion;
            toVersion = i_toVersion;
        }
    }
}
