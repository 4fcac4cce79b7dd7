namespace BrataRen.MergeDragons.GameTypes
{
    public enum UIStateTransitionID
    {
        FullyHidden,
        DelayBeforeTransitionIn,
        TransitionIn,
        FullyVisible,
        DelayBeforeTransitionOut,
        TransitionOut,
    }
}
