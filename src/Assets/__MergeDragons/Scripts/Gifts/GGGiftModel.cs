/// <summary>
/// Holds the player id, gift id and gift request key given to the constructor as public fields.
/// </summary>
public class GGGiftModel
{
    public string PlayerId;
    public string GiftId;
    public string GiftRequestKey;

    public GGGiftModel(string i_playerId, string i_giftId, string i_giftRequestKey)
    {
        PlayerId = i_playerId;
        GiftId = i_giftId;
        GiftRequestKey = i_giftRequestKey;
    }
}
