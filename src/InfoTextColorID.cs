namespace BrataRen.MergeDragons.Goals
{
    public enum InfoTextColorID
    {
        Red,
        Green,
        Blue,
    }
}
