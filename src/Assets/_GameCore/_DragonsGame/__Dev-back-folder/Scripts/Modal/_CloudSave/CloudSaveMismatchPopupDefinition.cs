using BrataRen.MergeDragons;

/// <summary>
/// Opens a cloud save popup with the mismatch between the local and the cloud save: the "cloud save found"
/// choice, or the choice of what to upload when the player keeps the local save.
/// </summary>
public class CloudSaveMismatchPopupDefinition : ModalDialogDefinition
{
    public enum Type
    {
        CLOUD_FOUND,
        LOCAL_CHOICE
    }

    public readonly Type PopupType;
    public readonly GGCloudSaveMismatch Mismatch;

    public CloudSaveMismatchPopupDefinition(Type type, GGCloudSaveMismatch mismatch)
        : base(type == Type.LOCAL_CHOICE ? "ModalCloudSaveUploadChoice" : "ModalCloudSaveFound")
    {
        PopupType = type;
        Mismatch = mismatch;
        CloseWithExternalTap = false;
    }
}
