using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using BrataRen.Framework.CoroutineController;

namespace BrataRen.Framework.Http {
	/// <summary>
	/// Sends the request in the background and hands the response to the callback from a coroutine,
	/// so that the callback runs on the main thread during a frame.
	/// </summary>
	public class HttpAdapterUnityImpl : IHttpAdapter {
		#region Private fields
		static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
		readonly ICoroutineController coroutineController;
		readonly float timeoutSeconds;
		#endregion

		#region Constructor
		public HttpAdapterUnityImpl(ICoroutineController i_coroutineController, float i_timeoutSeconds) {
			coroutineController = i_coroutineController;
			timeoutSeconds = i_timeoutSeconds;
		}
		#endregion

		#region Public methods
		public void Post(string i_url, byte[] i_data, HttpResponseHandler i_responseHandler, bool i_gzip = false, Dictionary<string, string> i_headers = null) {
			if(string.IsNullOrEmpty(i_url)) {
				i_responseHandler?.Invoke(null, HttpError.NETWORK_ERROR, null, "No URL given", new Dictionary<string, string>());
				return;
			}

			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, i_url);
			byte[] body = i_data ?? new byte[0];
			if(i_gzip) {
				body = compress(body);
			}
			request.Content = new ByteArrayContent(body);
			request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
			if(i_gzip) {
				request.Content.Headers.ContentEncoding.Add("gzip");
			}
			if(i_headers != null) {
				foreach(KeyValuePair<string, string> header in i_headers) {
					if(!request.Headers.TryAddWithoutValidation(header.Key, header.Value)) {
						request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
					}
				}
			}

			Task<HttpResult> task = send(request, timeoutSeconds);
			coroutineController.Start(waitAndAnswer(task, i_responseHandler));
		}
		#endregion

		#region Private methods
		class HttpResult {
			public string Text;
			public byte[] Bytes;
			public HttpError Error;
			public string ErrorPayload;
			public Dictionary<string, string> Headers = new Dictionary<string, string>();
		}

		static async Task<HttpResult> send(HttpRequestMessage i_request, float i_timeoutSeconds) {
			HttpResult result = new HttpResult();
			using(CancellationTokenSource cancel = new CancellationTokenSource(TimeSpan.FromSeconds(i_timeoutSeconds > 0 ? i_timeoutSeconds : 30f))) {
				try {
					using(HttpResponseMessage response = await client.SendAsync(i_request, cancel.Token).ConfigureAwait(false)) {
						result.Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						result.Text = System.Text.Encoding.UTF8.GetString(result.Bytes);
						foreach(KeyValuePair<string, IEnumerable<string>> header in response.Headers) {
							result.Headers[header.Key] = string.Join(",", header.Value);
						}
						foreach(KeyValuePair<string, IEnumerable<string>> header in response.Content.Headers) {
							result.Headers[header.Key] = string.Join(",", header.Value);
						}
						if(response.IsSuccessStatusCode) {
							result.Error = HttpError.NONE;
						}
						else {
							result.Error = HttpError.HTTP_ERROR;
							result.ErrorPayload = result.Text;
						}
					}
				}
				catch(OperationCanceledException) {
					result.Error = HttpError.TIMEOUT;
					result.ErrorPayload = null;
				}
				catch(Exception e) {
					result.Error = HttpError.NETWORK_ERROR;
					result.ErrorPayload = null;
					result.Text = e.Message;
				}
			}
			return result;
		}

		static IEnumerator waitAndAnswer(Task<HttpResult> i_task, HttpResponseHandler i_responseHandler) {
			// As a UnityWebRequest does, the answer comes in a later frame, never within the Post call.
			do {
				yield return null;
			} while(!i_task.IsCompleted);
			HttpResult result = i_task.Result;
			i_responseHandler?.Invoke(result.Text, result.Error, result.Bytes, result.ErrorPayload, result.Headers);
		}

		static byte[] compress(byte[] i_data) {
			using(MemoryStream output = new MemoryStream()) {
				using(GZipStream gzip = new GZipStream(output, CompressionMode.Compress)) {
					gzip.Write(i_data, 0, i_data.Length);
				}
				return output.ToArray();
			}
		}
		#endregion
	}
}
