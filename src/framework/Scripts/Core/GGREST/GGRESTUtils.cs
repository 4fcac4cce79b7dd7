/*
 * Holds helpers for REST calls. They turn failed HTTP replies into GGRESTErrorResponse objects,
 * deserialize JSON without throwing on malformed input, and build colored log text. The generic
 * error they fall back to has code 10000 and status "error", with the raw response text as its
 * message.
 */
using System;
using Newtonsoft.Json;

using System.Text;
using BrataRen.Framework.Http;
using BrataRen.Framework.Core;

namespace BrataRen.Framework.Core {
	public static class GGRESTUtils {
		#region Public methods
		public static void FixRequestPlatform(GGRESTBaseRequest i_request) {
		}

		/// <summary>
		/// Returns null when there is no HTTP error. Otherwise it prefers the JSON error payload.
		/// It falls back to a generic error from the response text when the payload is empty,
		/// deserializes to null or fails to parse. A parsed payload is returned without calling its
		/// Validate.
		/// </summary>
		public static GGRESTErrorResponse ParseErrorResponse(string i_responseText, HttpError i_httpError, string i_errorPayload) {
			GGRESTErrorResponse errorResponse = null;

			if(i_httpError != HttpError.NO_ERROR) {
				if(!string.IsNullOrEmpty(i_errorPayload)) {
					try {
						errorResponse = JsonConvert.DeserializeObject<GGRESTErrorResponse>(i_errorPayload);
						if(errorResponse == null) {
							return CreateGenericResponseParseError(i_responseText);
						}
						else {
							return errorResponse;
						}
					}
					catch(Exception) {
						return CreateGenericResponseParseError(i_responseText);
					}
				}
				else {
					errorResponse = CreateGenericResponseParseError(i_responseText);
				}
			}

			return errorResponse;
		}

		/// <summary>
		/// Malformed JSON yields default(T), which is null for the response classes; exceptions
		/// other than JsonException are not caught.
		/// </summary>
		public static T TryDeserialize<T>(string i_responseText) {
			try {
				return JsonConvert.DeserializeObject<T>(i_responseText);
			}
			catch(JsonException) {
				return default(T);
			}
		}

		/// <summary>
		/// Header is null, so this object never passes validateAPIResponse. An empty response text
		/// gives the message "Cannot parse error response".
		/// </summary>
		public static GGRESTErrorResponse CreateGenericResponseParseError(string i_responseText) {
			GGRESTErrorResponse errorResponse = new GGRESTErrorResponse {
				Header = null,
				Status = "error",
				ErrorCode = 10000,
				ErrorMessage = (string.IsNullOrEmpty(i_responseText)) ? "Cannot parse error response" : i_responseText
			};

			return errorResponse;
		}

		/// <summary>
		/// Returns a headline wrapped in a color tag, followed by tab-indented EndpointURL,
		/// RequestData and SDKVersion lines.
		/// </summary>
		public static string CreateCallLogString(string i_serviceName, string i_httpMethod, string i_apiEndpoint, string i_endpointURL, string i_requestData, string i_sdkVersion) {
			StringBuilder sb = new StringBuilder();
			return sb.Append("<color=#ff8c00ff>")
				.Append("Calling ")
				.Append(i_serviceName)
				.Append(" service [")
				.Append(i_httpMethod)
				.Append("] \"")
				.Append(i_endpointURL)
				.Append("\"</color> ")
				.Append("\n\t--EndpointURL: ").Append(i_endpointURL)
				.Append("\n\t--RequestData: ").Append(i_requestData)
				.Append("\n\t--SDKVersion: ").Append(i_sdkVersion).ToString();
		}

		/// <summary>
		/// Uses the same layout for replies; the headline names the API endpoint, and HttpError is
		/// appended by its enum name.
		/// </summary>
		public static string CreateResponseLogString(string i_serviceName, string i_apiEndpoint, string i_endpointURL, string i_responseData, HttpError i_httpError, string i_errorPayload) {
			StringBuilder sb = new StringBuilder();
			return sb.Append("<color=#ff8c00ff>")
				.Append("Response to ")
				.Append(i_serviceName)
				.Append(" service \"")
				.Append(i_apiEndpoint)
				.Append("\"</color> ")
				.Append("\n\t--EndpointURL: ").Append(i_endpointURL)
				.Append("\n\t--ResponseData: ").Append(i_responseData)
				.Append("\n\t--HTTPError: ").Append(i_httpError)
				.Append("\n\t--ErrorPayload: ").Append(i_errorPayload).ToString();
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Appends each parameter followed by "-", then i_sharedS, and returns Base64 of the hex
		/// MD5, the form validateAPIResponse compares. For example, params "a" and "b" hash "a-b-"
		/// plus i_sharedS. Returns null when no parameters are given.
		/// </summary>
		static string createHeaderHash(string i_sharedS, params string[] i_params) {
			string result = null;
			if(i_params != null && i_params.Length > 0) {
				StringBuilder sb = new StringBuilder();
				foreach(string param in i_params) {
					sb.Append(param).Append("-");
				}

				sb.Append(i_sharedS);

				string headerToCalculateMD5Hash = MD5Tool.CalculateMD5Hash(sb.ToString());
				result = Convert.ToBase64String(Encoding.UTF8.GetBytes(headerToCalculateMD5Hash));
			}

			return result;
		}
		#endregion
	}
}
