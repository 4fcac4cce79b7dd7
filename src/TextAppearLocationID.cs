namespace BrataRen.MergeDragons.Goals
{
    public enum TextAppearLocationID
    {
        Above,
        Below,
        Left,
        Right,
    }
}
