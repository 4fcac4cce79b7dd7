namespace BrataRen.Framework.Core.App
{
    /// <summary>
    /// Called once the app's services are configured and running.
    /// </summary>
    public delegate void ConfigurationFunction();
}
