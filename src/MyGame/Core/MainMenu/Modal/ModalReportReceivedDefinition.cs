/*
 * Carries a user's state data to the dialog built from the "Modal_ReportReceived" prefab, fixed at
 * construction.
 */
using BrataRen.Framework.Services.Instogram;

public class ModalReportReceivedDefinition : ModalDialogDefinition
{
    public readonly UserStateData    userStateData;

    public ModalReportReceivedDefinition(UserStateData userStateData) : base("Modal_ReportReceived")
    {
        this.userStateData = userStateData; 
    }
}
