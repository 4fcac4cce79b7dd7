using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BrataRen.Framework.Http {
	/// <summary>
	/// HTTP calls as tasks, with a timeout in seconds.
	/// </summary>
	public class HttpAdapterAsyncImpl : IHttpAdapterAsync {
		readonly HttpClient client;

		public HttpAdapterAsyncImpl(float i_timeoutSeconds, bool i_keepAlive = true) {
			client = new HttpClient { Timeout = TimeSpan.FromSeconds(i_timeoutSeconds > 0 ? i_timeoutSeconds : 30f) };
			client.DefaultRequestHeaders.ConnectionClose = !i_keepAlive;
		}

		public Task<HttpResponseMessage> Get(string i_url, Dictionary<string, string> i_headers = null) {
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, i_url);
			if(i_headers != null) {
				foreach(KeyValuePair<string, string> header in i_headers) {
					request.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}
			return client.SendAsync(request);
		}
	}
}
