/*
 * Holds an error reply's code, message and extra payload text; Validate also requires ErrorCode to
 * be zero or more and ErrorMessage to be non-empty.
 */
using Newtonsoft.Json;

namespace BrataRen.Framework.Core {
	public class GGRESTErrorResponse : GGRESTBaseResponse {
		[JsonProperty(PropertyName = "errorCode")]
		public int ErrorCode;

		[JsonProperty(PropertyName = "errorMessage")]
		public string ErrorMessage;

		[JsonProperty(PropertyName = "additionalPayload")]
        public string AdditionalPayload;

		public GGRESTErrorResponse() { }
		public GGRESTErrorResponse(string i_header, string i_status, int i_erorCode, string i_errorMessage, string i_additionalPayload) : base(i_header, i_status) {
			ErrorCode = i_erorCode;
			ErrorMessage = i_errorMessage;
			AdditionalPayload = i_additionalPayload;
		}

		/// <summary>
		/// Returning null makes validateAPIResponse reject this type, so it never passes as a
		/// successful response.
		/// </summary>
		public override string CreateValidationString(string i_sharedS) => null;

		public override bool Validate() => (base.Validate() && ErrorCode >= 0 && !string.IsNullOrEmpty(ErrorMessage));
	}
}
