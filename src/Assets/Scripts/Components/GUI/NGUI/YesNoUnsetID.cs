namespace BrataRen.MergeDragons.GameTypes
{
    public enum YesNoUnsetID
    {
        Unset,
        Yes,
        No,
    }
}
