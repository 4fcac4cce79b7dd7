using System.Collections.Generic;

namespace BrataRen.Framework.Http {
	/// <summary>
	/// The named values sent with a request.
	/// </summary>
	public class RequestParameter {
		public readonly Dictionary<string, string> Values = new Dictionary<string, string>();

		public RequestParameter Add(string i_key, string i_value) {
			Values[i_key] = i_value;
			return this;
		}
	}
}
