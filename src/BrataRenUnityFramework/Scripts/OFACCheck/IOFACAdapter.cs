using System.Threading.Tasks;

namespace BrataRen.Framework.Services.OFACIntegrationSDK
{
	/// <summary>
	/// REST adapter of the OFAC (sanctions) check of the client's IP.
	/// </summary>
	public interface IOFACAdapter
	{
		Task<CheckIPResponse> CheckIP(CheckIPRequest i_request);
	}
}
