namespace BrataRen.Framework.PushNotification
{
    /// <summary>
    /// Push notifications of the platform: asking the player's permission and registering the device.
    /// </summary>
    public interface IPushNotification : BrataRen.Framework.Services.IService
    {
        /// <summary>Asks for the permission (once) and registers the device for push notifications.</summary>
        void Register();

        bool HasPermission();
    }
}
