/*
 * Declares two compile-time constants: a storage key string and a force-update flag set to false.
 */
namespace BrataRen.MergeDragons.BrataRen.Game.Version
{
    public class GGAppVersionConsts
    {
        public const string LOCAL_DB_LIVE_APP_VERSION = "liveAppVersion";

        public const bool FORCE_UPDATE = false;
    }
}
