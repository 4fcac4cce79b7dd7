/*
 * Holds one player's social profile as plain public fields, and wraps a list of such profiles. The
 * full constructor sets every field. IsOwnProfile defaults to false and is readonly, so it cannot
 * change after construction, while the other fields stay writable.
 */
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
    public class GGSocialPlayer
    {
        public string PlayerID;
        public string PlayerTag;
        public string PlayerName;
        public string CampName;
        public string ProfilePictureURL;
        public int DragonPower;
        public int DragonsDiscovered;
        public int Score;
        public int StarCount;
        public string BestLevelID;
        public readonly bool IsOwnProfile;

        /// <summary>
        /// Being private, this parameterless constructor stops outside code from creating a profile
        /// without going through the full constructor.
        /// </summary>
        private GGSocialPlayer()
        {
        }
        public GGSocialPlayer(
            string i_playerID,
            string i_playerTag,
            string i_playerName,
            string i_campName,
            string i_profilePictureURL,
            int i_dragonPower,
            int i_dragonsDiscovered,
            int i_score,
            int i_starCount,
            string i_bestLevelID,
            bool i_isOwnProfile = false)
        {
            PlayerID = i_playerID;
            PlayerTag = i_playerTag;
            PlayerName = i_playerName;
            CampName = i_campName;
            ProfilePictureURL = i_profilePictureURL;
            DragonPower = i_dragonPower;
            DragonsDiscovered = i_dragonsDiscovered;
            Score = i_score;
            StarCount = i_starCount;
            BestLevelID = i_bestLevelID;
            IsOwnProfile = i_isOwnProfile;
        }

    }

    public class GGSocialPlayerList
    {
        public List<GGSocialPlayer> PlayerList;
        public GGSocialPlayerList(List<GGSocialPlayer> i_playerList)
        {
            // Keeps the caller's list reference as given, so later changes to that list show
            // through PlayerList.
            PlayerList = i_playerList;
        }
    }
}
