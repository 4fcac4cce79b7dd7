/*
 * Checks one IP address against a remote risk service and turns the reply into a CheckIPResponse.
 * CheckIP puts the IP into a small JSON message, encodes it as URL-safe Base64, signs it with
 * HMAC-SHA1, and sends both as GET parameters to the endpoint chosen by getAPIEndpoint. It then
 * maps the JSON reply. Transport and parse failures are not thrown to the caller; they come back
 * as an error response whose Action is "unknown".
 */
using BrataRen.Framework.Logger;
using JetBrains.Annotations;
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using BrataRen.Framework.Core;
using BrataRen.Framework.Http;
using UnityEngine;

namespace BrataRen.Framework.Services.OFACIntegrationSDK
{
	public class OFACWellezoAdapter : IOFACAdapter
	{
		private readonly IHttpAdapterAsync httpAdapter;
		[NotNull] private readonly LogWriter logger = GGLogger.GetLogWriter(typeof(OFACWellezoAdapter), false);
		/// <summary>
		/// Reply model: Action and Reason carry meaning only when Success is true, and Error
		/// supplies the reason otherwise.
		/// </summary>
		private class WellezoOFACResponse
		{
			[JsonProperty(PropertyName = "success")]
			public bool Success;

			[JsonProperty(PropertyName = "prob_cb")]
			public string ProbCB;
			
			[JsonProperty(PropertyName = "action")]
			public string Action;
			
			[JsonProperty(PropertyName = "reason")]
			public string Reason;

			[JsonProperty(PropertyName = "error")]
			public string Error;
		}

		public OFACWellezoAdapter()
		{
			this.httpAdapter = new HttpAdapterAsyncImpl(5f, true);
		}

		public async Task<CheckIPResponse> CheckIP(CheckIPRequest i_request)
		{
			// encode the request to json, then to base64
			string requestJson = "{\"ip_address\": \"" + i_request.IP + "\"}";
			// Base64 is made URL-safe (+ becomes -, / becomes _, trailing = padding is dropped) so
			// it can sit in the query string unescaped. The signature below gets the same
			// treatment: a 20-byte HMAC-SHA1 digest encodes to 28 characters ending in one "=",
			// which leaves 27.
			string message =
				Convert.ToBase64String(Encoding.UTF8.GetBytes(requestJson)).Replace("+", "-").Replace("/", "_")
					.Replace("=", string.Empty);
			// hash the message
			string signature = HMACSHA1Encode_2(message, "YOUR_SHARED_SECRET").Replace("+", "-").Replace("/", "_")
				.Replace("=", string.Empty);

			CheckIPResponse response = null;
			WellezoOFACResponse ofacResponseObject = null;
			try
			{
				string requestURL =
					AttachGetParamsToURL(getAPIEndpoint() + "/riskservice/riskservice", message, signature);
				HttpResponseMessage httpResponseMessage = await httpAdapter.Get(requestURL);
				// A non-success status throws here, so HTTP errors take the same catch path as
				// parse failures.
				httpResponseMessage.EnsureSuccessStatusCode();
				string result = await httpResponseMessage.Content.ReadAsStringAsync();
				ofacResponseObject = JsonConvert.DeserializeObject<WellezoOFACResponse>(result);
			}
			catch (Exception e)
			{
				// an exception occurs when the http error status is not OK or if the response string fields are not mapped to JSON properly
				response = new CheckIPResponse()
				{
					Status = "error",
					ResponseStatus = false,
					Action = "unknown",
					Reason = "MALFORMED_RESPONSE",
					Detail = e.Message
				};
				return response;
			}

			// Guards against deserialization yielding no object; that case produces the same error
			// shape as the catch block.
			if (ofacResponseObject != null)
			{
				// When Success is false, Action is forced to "unknown" and Reason comes from
				// Error, so ClientOFACStatus reports "error".
				response = new CheckIPResponse()
				{
					Status = ofacResponseObject.Success ? "ok" : "error",
					ResponseStatus = ofacResponseObject.Success,
					Action = ofacResponseObject.Success ? ofacResponseObject.Action : "unknown",
					Reason = ofacResponseObject.Success ? ofacResponseObject.Reason : ofacResponseObject.Error
				};
			}
			else
			{
				// This is a safeguard but will probably never happen, but who knows...
				response = new CheckIPResponse()
				{
					Status = "error",
					ResponseStatus = false,
					Action = "unknown",
					Reason = "MALFORMED_RESPONSE",
					Detail = "Response object is null."
				};
			}

			return response;
		}

		/// <summary>
		/// Both key and input are taken as UTF-8, and the result is standard Base64 with +, / and =
		/// still present; CheckIP applies the URL-safe conversion afterwards.
		/// </summary>
		public static string HMACSHA1Encode_2(string i_inputString, string i_key)
		{
			HMACSHA1 myHMACSHA1 = new HMACSHA1(Encoding.UTF8.GetBytes(i_key));
			byte[] myByteData = Encoding.UTF8.GetBytes(i_inputString);
			return Convert.ToBase64String(myHMACSHA1.ComputeHash(myByteData));
		}

		private static string getAPIEndpoint()
		{
			// A non-empty MD_OFAC_URL environment variable overrides the per-environment choice.
			// Trailing slashes are trimmed so appending "/riskservice/riskservice" never doubles
			// the slash.
			string url = System.Environment.GetEnvironmentVariable("MD_OFAC_URL");
			if (!string.IsNullOrEmpty(url)) return url.TrimEnd('/');
			// STAGING and DEV share one fixed endpoint; PROD and any unlisted environment return
			// null.
			switch (Core.App.GGApp.Environment)
			{
				case GGEnvironment.PROD:
					return null;
				case GGEnvironment.STAGING:
				case GGEnvironment.DEV:
					return "https://secureapi.payments.example/risk";
				default:
					return null;
			}
		}

		/// <summary>
		/// Values are appended without escaping, which relies on message and signature already
		/// being URL-safe Base64.
		/// </summary>
		private static string AttachGetParamsToURL(string i_url, string i_message, string i_sig)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(i_url)
				.Append("?")
				.Append("client=").Append("YOUR_CLIENT_ID")
				.Append("&msg=").Append(i_message)
				.Append("&sig=").Append(i_sig);
			return sb.ToString();
		}
	}
}
