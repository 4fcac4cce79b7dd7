/*
 * No-op migrator for version changes that need no data work. Backup, Rollback and Destroy do
 * nothing, and Migrate always returns true, so the migrator only carries its version pair and key.
 */
namespace BrataRen.Framework.Core.App.VersionTracker
{
    public class EmptyVersionChangeMigrator : AbstractVersionChangeMigrator
    {
        public EmptyVersionChangeMigrator(string i_fromVersion, string i_toVersion) : base(i_fromVersion, i_toVersion)
        {
       
        }

        public override void Backup()
        {
      
        }

        public override bool Migrate()
        {
            return true;
        }

        public override void Rollback()
        {
       
        }

        public override void Destroy()
        {
        }
    }
}
