using System;

namespace BrataRen.Framework.Services.OFACIntegrationSDK
{
	/// <summary>
	/// OFAC check: whether purchases are "enabled" or "blocked" for the client's IP.
	/// </summary>
	public interface IOFACIntegrationService : IService
	{
		void CheckIP(string i_ipToCheck, Action<string> i_successCallback, Action i_errorCallback);

		void CheckStatusForClient(Action<string> i_successCallback, Action i_errorCallback);
	}
}
