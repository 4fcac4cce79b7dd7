namespace BrataRen.Framework.Services.Advertising
{
    /// <summary>
    /// Events of the ads SDK's own consent dialog, raised by GDPRManager.
    /// </summary>
    public enum GDPREvent
    {
        ConsentStatusChanged,
        ConsentDialogLoaded,
        ConsentDialogFailed,
        ConsentDialogShown
    }
}
