namespace BrataRen.Framework.Services
{
	/// <summary>
	/// A service run by the ServiceLocator: Awake once every service is registered and its dependencies injected,
	/// Start after every service woke up, Destroy when the locator shuts it down.
	/// </summary>
	public interface IService
	{
		void Awake();
		void Start();
		void Destroy();
	}
}
