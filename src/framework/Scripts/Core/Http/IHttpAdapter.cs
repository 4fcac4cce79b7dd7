using System.Collections.Generic;

namespace BrataRen.Framework.Http {
	/// <summary>
	/// Gets the response of an HTTP call: its body as text and as bytes, the error kind, the error body and the response headers.
	/// </summary>
	public delegate void HttpResponseHandler(string i_responseAsText, HttpError i_httpError, byte[] i_responseAsBytes, string i_errorPayload, Dictionary<string, string> i_responseHTTPHeader);

	/// <summary>
	/// HTTP calls whose result comes back to a callback on the main thread.
	/// </summary>
	public interface IHttpAdapter {
		void Post(string i_url, byte[] i_data, HttpResponseHandler i_responseHandler, bool i_gzip = false, Dictionary<string, string> i_headers = null);
	}
}
