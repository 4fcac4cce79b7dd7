using BrataRen.Framework.Services;

namespace BrataRen.Framework.PushNotification {
	/// <summary>
	/// Registers the device for notifications (asking the player's permission) and tells whether it is granted.
	/// </summary>
	public interface IPushNotification : IService {
		void Register();
		bool HasPermission();
	}
}
