/*
 * Holds the JSON fields shared by REST requests, each mapped to a camelCase name, and both
 * constructors stamp RequestTimestamp with the current epoch seconds. Validate needs non-empty app
 * id, app version, user id, platform and SDK version; Segments and Header may stay empty.
 */
using Newtonsoft.Json;

namespace BrataRen.Framework.Core {
	public abstract class GGRESTBaseRequest : IValidatable {
		[JsonProperty(PropertyName = "requestTimestamp")]
		public long RequestTimestamp;

		[JsonProperty(PropertyName = "header")]
		public string Header;

		[JsonProperty(PropertyName = "appId")]
		public string AppID;

		[JsonProperty(PropertyName = "appVersion")]
		public string AppVersion;

		[JsonProperty(PropertyName = "userId")]
		public string UserID;

		[JsonProperty(PropertyName = "platform")]
		public string Platform;

		[JsonProperty(PropertyName = "segments")]
		public string Segments;

		[JsonProperty(PropertyName = "sdkVersion")]
		public string SDKVersion;

		protected GGRESTBaseRequest() {
			RequestTimestamp = TimeUtils.GetEpochTimestamp();
		}

		/// <summary>
		/// SDKVersion is not set here, so the request fails Validate until it is assigned.
		/// </summary>
		protected GGRESTBaseRequest(string i_appID, string i_appVersion, string i_userID, string i_platform, string i_segments) {
			RequestTimestamp = TimeUtils.GetEpochTimestamp();
			AppID = i_appID;
			AppVersion = i_appVersion;
			UserID = i_userID;
			Platform = i_platform;
			Segments = i_segments;
		}

		public virtual bool Validate() => (!string.IsNullOrEmpty(AppID) && !string.IsNullOrEmpty(AppVersion) && !string.IsNullOrEmpty(UserID)
			&& !string.IsNullOrEmpty(Platform) && (!string.IsNullOrEmpty(SDKVersion)));
	}
}
