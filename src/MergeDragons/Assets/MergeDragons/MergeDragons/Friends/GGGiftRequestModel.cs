/*
 * Gift request carrying a gift ID, with the sender given either as a user model or as a SenderID
 * string, in which case the base request's sender is null.
 */
namespace BrataRen.MergeDragons
{
    public class GGGiftRequestModel : GGBaseRequestModel
    {
        // WAAS-spec method of sender identification
        public string SenderID;

        // Gift ID
        public string GiftID;

        public GGGiftRequestModel(GGUserModel i_from, GGUserModel i_to, string i_requestKey, string i_giftID) : base(i_from, i_to, i_requestKey)
        {
            GiftID = i_giftID;
        }

        public GGGiftRequestModel(string i_senderId, GGUserModel i_to, string i_requestKey, string i_giftID) : base(null, i_to, i_requestKey)
        {
            SenderID = i_senderId;
            GiftID = i_giftID;
        }
    }
}
