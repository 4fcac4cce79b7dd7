/*
 * A singleton for the score puzzle event that holds the level, generator and background IDs, a
 * life cost per play, a puzzle state and item counts for the board and the queue. Its only
 * behavior is Awake logging an error that competition events are deprecated. None of these fields
 * is read or changed in the code shown here.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

namespace BrataRen.MergeDragons.BrataRen.Game.EventsKind2
{
    public class GGScorePuzzleLevelController : Singleton<GGScorePuzzleLevelController>
    {
        public const string EventLevelID = "Level_Event_ScorePuzzle_1";
        public const string GeneratorPrefabID = "ScorePuzzle_Generator";
        public const string BackgroundPrefabID = "GreekStadiumBackground";

        public static int LifeCostPerPlay = 1;

        enum PuzzleStateID
        {
            Playing = 0,
            NoMoves = 1,
            GameOver = 2
        }

        PuzzleStateID PuzzleState = PuzzleStateID.Playing;

        bool isBoardSettled = false;
        /// <summary>
        /// This is true only in the GameOver state, and since PuzzleState starts at Playing and is
        /// never changed here, it stays false.
        /// </summary>
        public bool FinishedTheLevel
        {
            get
            {
                return (PuzzleState == PuzzleStateID.GameOver);
            }
        }

        List<Cell> playAreaCells;

        DrawnObject Generator = null;

        private Dictionary<MatchObjectDefinition, int> itemCounts_mainBoard = new Dictionary<MatchObjectDefinition, int>();
        private Dictionary<MatchObjectDefinition, int> itemCounts_queue = new Dictionary<MatchObjectDefinition, int>();

        void Awake()
        {
            // DEPRECATED
            UnityEngine.Debug.LogError("Competition events are deprecated!");
        }
    }
}
