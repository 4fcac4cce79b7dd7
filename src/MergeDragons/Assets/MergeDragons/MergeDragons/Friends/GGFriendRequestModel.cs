/*
 * Friend request that adds a friend source and an integer status to the base request, naming the
 * sender either by user model or by a sender id string.
 */
namespace BrataRen.MergeDragons
{
    public class GGFriendRequestModel : GGBaseRequestModel
    {
        // WAAS-spec method of sender identification
        public string SenderId;
        public string FriendSource;
        public int FriendRequestStatus;

        public GGFriendRequestModel(GGUserModel i_from, GGUserModel i_to, string i_requestKey, string i_friendSource, int i_friendRequestStatus) : base(i_from, i_to, i_requestKey)
        {
            FriendSource = i_friendSource;
            FriendRequestStatus = i_friendRequestStatus;
        }

        /// <summary>
        /// The base request gets a null sender here, so SenderId is filled only by this constructor
        /// and stays null with the other one.
        /// </summary>
        public GGFriendRequestModel(string i_senderId, GGUserModel i_to, string i_requestKey, string i_friendSource, int i_friendRequestStatus) : base(null, i_to, i_requestKey)
        {
            SenderId = i_senderId;
            FriendSource = i_friendSource;
            FriendRequestStatus = i_friendRequestStatus;
        }
    }
}
