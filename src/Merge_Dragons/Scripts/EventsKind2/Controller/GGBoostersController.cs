/*
 * A serializable singleton that holds three booster prefab IDs, the active booster type and the
 * two swap selections. Its only behavior is Awake logging that competition events are deprecated.
 */
using System;

namespace BrataRen.MergeDragons.BrataRen.Game.EventsKind2
{
    [Serializable]
    public class GGBoostersController : Singleton<GGBoostersController>
    {
        public const string ShovelPrefabID = "ScorePuzzle_Booster_Shovel";
        public const string BombPrefabID = "ScorePuzzle_Booster_Bomb";
        public const string SwapperPrefabID = "ScorePuzzle_Booster_Swapper";

        /// <summary>
        /// Starts as None, meaning no booster is selected.
        /// </summary>
        public GGBoosterType state = GGBoosterType.None;

        //Keep track of the first draw object selected for swap
        public DrawnObject firstSelectionForSwap = null;
        public MatchObjectDefinition secondSelectionForSwap = null;

        private void Awake()
        {
            // DEPRECATED
            UnityEngine.Debug.LogError("Competition events are deprecated!");
        }
    }
}
