namespace BrataRen.Framework.Http {
	/// <summary>
	/// How an HTTP call ended. The callers spell "no error" as NONE, NO_ERROR or None: the same value.
	/// </summary>
	public enum HttpError {
		NONE = 0,
		NO_ERROR = NONE,
		None = NONE,
		TIMEOUT = 1,
		NETWORK_ERROR = 2,
		HTTP_ERROR = 3
	}
}
