/*
 * Serializes a typed request to UTF-8 JSON, posts it through the configured HTTP adapter, and
 * hands each reply to one of two handlers. Transport errors go through
 * GGRESTUtils.ParseErrorResponse. A successful reply is deserialized and checked by
 * validateAPIResponse, which recomputes a hash from CreateValidationString and SharedS and
 * compares it with Header. A reply that fails the check is reported as a generic parse error, not
 * as a success.
 */
using System;
using System.Text;
using Newtonsoft.Json;

using BrataRen.Framework.Logger;
using BrataRen.Framework.Http;
using BrataRen.Framework.Core;

namespace BrataRen.Framework.Core.GGREST {
	public static class GGRESTAdapterHelper {
		public static void DoRESTPost<REQUEST_TYPE, RESPONSE_TYPE>(AdapterConfig i_adapterConfig, string i_endpoint, REQUEST_TYPE i_request,
			Action<RESPONSE_TYPE, string> i_successResponseHandler, Action<GGRESTErrorResponse, string> i_errorResponseHandler)
			where REQUEST_TYPE : GGRESTBaseRequest where RESPONSE_TYPE : GGRESTBaseResponse {
			// Bad arguments throw synchronously with code 10006 and never reach either handler, so
			// callers must catch this separately.
			if(!isInfoValid(i_adapterConfig) || i_request == null || i_successResponseHandler == null || i_errorResponseHandler == null) {
				throw GGExceptionHelper.CreateException(10006, typeof(GGRESTAdapterHelper), new[] { "none" });
			}

			GGRESTUtils.FixRequestPlatform(i_request);
			string postData = JsonConvert.SerializeObject(i_request);
			// A null or empty serialization is posted as a null body, not as zero bytes.
			byte[] byteData = (string.IsNullOrEmpty(postData)) ? null : Encoding.UTF8.GetBytes(postData);
			// This is plain concatenation, so URL must end with any separator it needs: "base/"
			// plus "login" gives "base/login".
			string fullURL = i_adapterConfig.URL + i_endpoint;

			i_adapterConfig.HttpAdapter.Post(fullURL, byteData, (string i_responseAsText, HttpError i_httpError, byte[] i_responseAsBytes, string i_errorPayload, System.Collections.Generic.Dictionary<string, string> i_responseHTTPHeader) => {
				if(i_httpError != HttpError.NO_ERROR) {
					GGRESTErrorResponse errorResponse = GGRESTUtils.ParseErrorResponse(i_responseAsText, i_httpError, i_errorPayload);
					if(errorResponse != null) {
						i_errorResponseHandler(errorResponse, i_responseAsText);
					}
					else {
						i_errorResponseHandler(GGRESTUtils.CreateGenericResponseParseError(i_responseAsText), i_responseAsText);
					}
					return;
				}

				// Malformed JSON gives null here, which validateAPIResponse rejects, so a bad body
				// reaches the error handler instead of throwing.
				RESPONSE_TYPE response = GGRESTUtils.TryDeserialize<RESPONSE_TYPE>(i_responseAsText);
				if(!validateAPIResponse(response, i_adapterConfig.SharedS)) {
					//In this case the response is not an error response but a successfulresponse type.
					//If the validation is not passed is like the header validation has failed so this request won't succeed.
					i_errorResponseHandler(GGRESTUtils.CreateGenericResponseParseError(i_responseAsText), i_responseAsText);
					return;
				}

				//If the status is not explicitly into the response, and the http call is successful = its "ok"
				if(string.IsNullOrEmpty(response.Status)) {
					response.Status = "ok";
				}
				
				i_successResponseHandler(response, i_responseAsText);
			});
		}

		/// <summary>
		/// Returns true only when the response is non-null, passes its own Validate and has a
		/// non-empty Header equal to the expected hash of CreateValidationString(i_sharedS). A null
		/// or empty validation string, as GGRESTErrorResponse returns, always fails.
		/// </summary>
		public static bool validateAPIResponse(GGRESTBaseResponse i_successResponse, string i_sharedS) {
			bool result = false;

			if(i_successResponse != null && i_successResponse.Validate()) {
				if(!string.IsNullOrEmpty(i_successResponse.Header)) {
					string headerToCalculateMD5Hash = i_successResponse.CreateValidationString(i_sharedS);
					if(!string.IsNullOrEmpty(headerToCalculateMD5Hash)) {
						string md5Calculated = MD5Tool.CalculateMD5Hash(headerToCalculateMD5Hash);
						// The 32-character hex digest text is Base64-encoded rather than the raw
						// bytes, giving a 44-character header value.
						string headerCheckValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(md5Calculated));
						if(headerCheckValue == i_successResponse.Header) {
							result = true;
						}
					}
				}
			}

			return result;
		}

		static bool isInfoValid(AdapterConfig i_adapterConfig) => (i_adapterConfig != null && i_adapterConfig.Validate());
	}
}
