using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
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
			return send(new HttpRequestMessage(HttpMethod.Get, i_url), i_headers);
		}

		/// <summary>
		/// POSTs a JSON body. A 4xx/5xx answer is not an exception: its body stays readable in the returned message.
		/// </summary>
		public Task<HttpResponseMessage> Post(string i_url, byte[] i_data, Dictionary<string, string> i_headers = null) {
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, i_url) { Content = new ByteArrayContent(i_data ?? new byte[0]) };
			request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
			return send(request, i_headers);
		}

		Task<HttpResponseMessage> send(HttpRequestMessage i_request, Dictionary<string, string> i_headers) {
			if(i_headers != null) {
				foreach(KeyValuePair<string, string> header in i_headers) {
					i_request.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}
			return client.SendAsync(i_request);
		}
	}
}
