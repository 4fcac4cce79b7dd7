using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.GameBackend;

namespace BrataRen.Framework.PushNotification {
	/// <summary>
	/// The device's notification registration. There is no operating system prompt here: Register grants the
	/// permission, as Android does for apps that declare it, and the grant is kept in the persistency service.
	/// </summary>
	public class PushNotificationService : AbstractService, IPushNotification {
		#region Constants
		const string KEY_PERMISSION_GRANTED = "sttg/pushnotification/permission";
		#endregion

		#region Private fields
		[ServiceDependency(typeof(IPersistencyService))]
		IPersistencyService persistencyService;
		bool permissionGranted;
		#endregion

		#region Constructor
		public PushNotificationService() : base(null) {
		}

		/// <summary>
		/// The notification service of the platform the app runs on.
		/// </summary>
		public static IPushNotification GetPlatformService() {
			return new PushNotificationService();
		}
		#endregion

		#region IService
		public void Awake() {
			permissionGranted = persistencyService != null && persistencyService.GetBool(KEY_PERMISSION_GRANTED, false);
		}

		public void Start() {
			if(permissionGranted) {
				GCM.Register(registerClient);
			}
		}

		public void Destroy() {
		}
		#endregion

		#region IPushNotification
		public void Register() {
			if(permissionGranted) {
				return;
			}
			permissionGranted = true;
			persistencyService?.SetBool(KEY_PERMISSION_GRANTED, true, true);
			bjc.Info("Registered for notifications.");
			GCM.Register(registerClient);
		}

		public bool HasPermission() {
			return permissionGranted;
		}
		#endregion

		/// <summary>
		/// Hands the device's push id to the backend, as PushNotificationGBSModule.RegisterClient asks: when the game
		/// starts and when the player registers.
		/// </summary>
		void registerClient(string i_pushId) {
			GameBackend.PushNotificationModule?.RegisterClient(i_pushId, id => bjc.Info("Push registration id: " + id), ex => bjc.Warning(ex.Message));
		}
	}
}
