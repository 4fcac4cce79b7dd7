/*
 * Holds the JSON fields shared by REST responses. A subclass supplies CreateValidationString,
 * whose hash GGRESTAdapterHelper compares with Header, and the base Validate accepts any non-empty
 * Status.
 */
using Newtonsoft.Json;

namespace BrataRen.Framework.Core {
	public abstract class GGRESTBaseResponse : IValidatable {
		[JsonProperty(PropertyName = "responseTimestamp")]
		public long ResponseTimestamp;

		[JsonProperty(PropertyName = "header")]
		public string Header;

		[JsonProperty(PropertyName = "status")]
		public string Status;

		protected GGRESTBaseResponse() { }
		protected GGRESTBaseResponse(string i_header, string i_status) {
			Header = i_header;
			Status = i_status;
		}

		public abstract string CreateValidationString(string i_sharedS);

		public virtual bool Validate() => (!string.IsNullOrEmpty(Status));
	}
}
