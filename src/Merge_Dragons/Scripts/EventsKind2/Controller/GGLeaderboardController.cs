/*
 * Singleton with a static player name that defaults to empty. Awake only logs that competition
 * events are deprecated.
 */
namespace BrataRen.MergeDragons.BrataRen.Game.EventsKind2
{
    public class GGLeaderboardController : Singleton<GGLeaderboardController>
    {
        public static string PlayerName = string.Empty;

        private void Awake()
        {
            // DEPRECATED
            UnityEngine.Debug.LogError("Competition events are deprecated!");
        }
    }
}
