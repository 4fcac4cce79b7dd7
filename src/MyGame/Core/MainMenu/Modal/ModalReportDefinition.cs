/// <summary>
/// Describes the report dialog for one user, shown with the "Modal_Report" prefab.
/// </summary>
public class ModalReportDefinition : ModalDialogDefinition
{
    public readonly GGUserModel    friend;

    public ModalReportDefinition(GGUserModel friend) : base("Modal_Report")
    {
        this.friend = friend; 
    }
}
