/*
 * A serializable pair of a name and a score, with the score stored as a string.
 */
using System;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Game.EventsKind2
{
    [Serializable]
    public class GGLeaderboardItemVO
    {
        public string Name;
        public string Score;
    }
}
