namespace BrataRen.MergeDragons.BrataRen.Friends
{
    /// <summary>
    /// Why a gift could not be sent (the int a friend service passes to SendGiftToUser's error callback).
    /// </summary>
    public enum GiftErrorCode
    {
        OK = 0,
        FAILED = -1,
        CANNOT_SEND_GIFT = -2
    }
}
