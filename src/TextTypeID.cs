namespace BrataRen.MergeDragons.Goals
{
    public enum TextTypeID
    {
        Text,
        LocKey,
    }
}
