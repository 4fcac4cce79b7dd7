public enum HomeEnterReasonID
{
    Relax,
    Sleep,
}
