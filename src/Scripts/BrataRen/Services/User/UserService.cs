using System;
using BrataRen.Framework.Services.Database;

namespace BrataRen.Framework.Services.User
{
	/// <summary>
	/// The player's identity on this device: a user id (the servogram id), an advertising id and a device id,
	/// made on the first launch and kept in the persistency service.
	/// </summary>
	public class UserService : AbstractService, IUserService
	{
		private const string KEY_USER_ID = "sttg/userservice/userid";
		private const string KEY_IDFA = "sttg/userservice/idfa";
		private const string KEY_DEVICE_ID = "sttg/userservice/deviceid";

		[ServiceDependency(typeof(IPersistencyService))]
		private IPersistencyService persistencyService;

		private string userId;
		private string idfa;
		private string deviceId;
		private bool firstInstall;

		public UserService() : base(null)
		{
		}

		#region IService
		public void Awake()
		{
			userId = persistencyService.GetString(KEY_USER_ID, null);
			firstInstall = string.IsNullOrEmpty(userId);
			if (firstInstall)
			{
				userId = Guid.NewGuid().ToString("N");
				persistencyService.SetString(KEY_USER_ID, userId, true);
			}
			idfa = readOrCreate(KEY_IDFA);
			deviceId = readOrCreate(KEY_DEVICE_ID);
			bjc.Info("User " + userId + (firstInstall ? " (first install)" : ""));
		}

		public void Start()
		{
		}

		public void Destroy()
		{
		}
		#endregion

		#region IUserService
		public string GetUserID()
		{
			return userId;
		}

		public string GetIDFA()
		{
			return idfa;
		}

		public bool IsFirstInstall()
		{
			return firstInstall;
		}

		public string GetDeviceID()
		{
			return deviceId;
		}
		#endregion

		private string readOrCreate(string i_key)
		{
			string value = persistencyService.GetString(i_key, null);
			if (string.IsNullOrEmpty(value))
			{
				value = Guid.NewGuid().ToString();
				persistencyService.SetString(i_key, value, true);
			}
			return value;
		}
	}
}
