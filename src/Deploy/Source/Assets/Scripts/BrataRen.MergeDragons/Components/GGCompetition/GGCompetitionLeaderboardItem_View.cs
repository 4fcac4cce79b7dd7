/*
 * Holds the name and score labels and two background objects for one leaderboard row; it has no
 * logic of its own.
 */
using UnityEngine;

namespace BrataRen.MergeDragons.Components.GGCompetition
{
    public class GGCompetitionLeaderboardItem_View : MonoBehaviour
    {
        public UILabel labelName;
        public UILabel labelScore;
        public GameObject bgNormal;
        public GameObject bgPlayer;
    }
}
