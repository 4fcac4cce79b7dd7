using System;

namespace BrataRen.Framework.Core {
	/// <summary>
	/// An error of the framework, with its numeric code from GGErrorRepository.
	/// </summary>
	public class GGException : Exception {
		public int ErrorCode { get; private set; }

		public GGException(int i_errorCode, string i_message, Exception i_innerException)
			: base(i_message, i_innerException) {
			ErrorCode = i_errorCode;
		}
	}
}
