namespace BrataRen.Framework.Core.App
{
    /// <summary>
    /// Called once the app's services are configured and running; answers whether its own set-up succeeded.
    /// </summary>
    public delegate bool ConfigurationFunction();
}
