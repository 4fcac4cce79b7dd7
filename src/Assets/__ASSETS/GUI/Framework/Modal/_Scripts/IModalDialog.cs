namespace BrataRen.MergeDragons.Components
{
    /// <summary>
    /// A popup component that PopupManager fills from the definition it was shown with.
    /// </summary>
    public interface IModalDialog
    {
        void InitFromDefinition(ModalDialogDefinition definition);
    }
}
