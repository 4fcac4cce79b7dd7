using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Logger
{
	/// <summary>
	/// Hands out one LogWriter per class or module name.
	/// </summary>
	public static class GGLogger
	{
		public const string DEFAULT_MOCK_LOG_COLOR = "#00bfffff";

		/// <summary>Lines below this level are dropped by every writer.</summary>
		public static LogLevel MinimumLevel = LogLevel.Debug;

		static readonly Dictionary<string, LogWriter> writers = new Dictionary<string, LogWriter>();

		public static LogWriter GetLogWriter(Type i_type, bool i_verbose = true)
		{
			return GetLogWriter(i_type != null ? i_type.Name : "GGLogger", i_verbose);
		}

		public static LogWriter GetLogWriter(string i_name, bool i_verbose = true)
		{
			string key = i_name + (i_verbose ? "" : "#quiet");
			lock(writers) {
				LogWriter writer;
				if(!writers.TryGetValue(key, out writer)) {
					writer = new LogWriter(i_name, i_verbose);
					writers[key] = writer;
				}
				return writer;
			}
		}
	}
}
