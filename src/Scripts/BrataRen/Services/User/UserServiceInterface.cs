/*
 * User service contract exposing the user id, IDFA and device id strings and a first-install
 * check.
 */
namespace BrataRen.Framework.Services.User
{
	public interface IUserService : IService
	{
		string GetUserID();
		string GetIDFA();
		bool IsFirstInstall();
		string GetDeviceID();
	}
}
