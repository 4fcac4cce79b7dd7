using System.Text;

namespace BrataRen.Framework.Logger
{
	/// <summary>
	/// Writes the log lines of one class or module, prefixed with its name, to the Unity log.
	/// A writer that is not verbose drops the Debug lines.
	/// </summary>
	public class LogWriter
	{
		#region Public properties
		public string Name { get; private set; }
		public bool Verbose { get; private set; }
		#endregion

		#region Constructor
		public LogWriter(string i_name, bool i_verbose = true)
		{
			Name = i_name;
			Verbose = i_verbose;
		}
		#endregion

		#region Public methods
		public void Debug(string i_message) => Log(LogLevel.Debug, i_message, null);
		public void Info(string i_message) => Log(LogLevel.Info, i_message, null);
		public void Warning(string i_message) => Log(LogLevel.Warning, i_message, null);
		public void Error(string i_message) => Log(LogLevel.Error, i_message, null);
		public void Critical(string i_message) => Log(LogLevel.Critical, i_message, null);

		public void Log(LogLevel i_level, string i_message, string i_color)
		{
			if(i_level < GGLogger.MinimumLevel || (i_level == LogLevel.Debug && !Verbose)) {
				return;
			}

			string line = Format(i_level, i_message, i_color);
			switch(i_level) {
				case LogLevel.Warning:
					UnityEngine.Debug.LogWarning(line);
					break;
				case LogLevel.Error:
				case LogLevel.Critical:
					UnityEngine.Debug.LogError(line);
					break;
				default:
					UnityEngine.Debug.Log(line);
					break;
			}
		}
		#endregion

		#region Private methods
		string Format(LogLevel i_level, string i_message, string i_color)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append('[').Append(i_level.ToString().ToUpperInvariant()).Append("] [").Append(Name).Append("] ");
			if(!string.IsNullOrEmpty(i_color)) {
				sb.Append("<color=").Append(i_color).Append('>').Append(i_message).Append("</color>");
			}
			else {
				sb.Append(i_message);
			}
			return sb.ToString();
		}
		#endregion
	}
}
