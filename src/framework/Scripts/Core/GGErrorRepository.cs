using System.Collections.Generic;

namespace BrataRen.Framework.Core {
	/// <summary>
	/// The messages of the framework's error codes; {0}, {1}... take the error's arguments.
	/// </summary>
	public static class GGErrorRepository {
		static readonly Dictionary<int, string> messages = new Dictionary<int, string> {
			{ 10000, "Unknown error." },
			{ 10001, "GGApp configuration is not valid." },
			{ 10002, "GGApp is already initialised." },
			{ 10003, "A service could not be booted: {0}." },
			{ 10004, "Service {0} was created without one of its mandatory callbacks." },
			{ 10005, "Context is not valid: {0}." },
			{ 10006, "REST adapter configuration or request is not valid [{0}]." }
		};

		public static string GetErrorMessage(int i_errorCode) {
			string message;
			return messages.TryGetValue(i_errorCode, out message) ? message : null;
		}
	}
}
