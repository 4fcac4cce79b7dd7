using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BrataRen.Framework.Http {
	/// <summary>
	/// HTTP calls as tasks.
	/// </summary>
	public interface IHttpAdapterAsync {
		Task<HttpResponseMessage> Get(string i_url, Dictionary<string, string> i_headers = null);
		Task<HttpResponseMessage> Post(string i_url, byte[] i_data, Dictionary<string, string> i_headers = null);
	}
}
