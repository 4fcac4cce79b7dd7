using System.Collections.Generic;

namespace BrataRen.Framework.Context
{
	/// <summary>
	/// The app-wide configuration store: named contexts ("ctx/coreapp", "AnalyticsService", ...) each holding
	/// key/value data that services read at boot.
	/// </summary>
	public class Context
	{
		private static Context instance;
		private readonly Dictionary<string, Dictionary<string, object>> contexts = new Dictionary<string, Dictionary<string, object>>();

		public static Context GetInstance()
		{
			return instance ?? (instance = new Context());
		}

		public void CreateContext(string contextName)
		{
			if (!string.IsNullOrEmpty(contextName) && !contexts.ContainsKey(contextName))
			{
				contexts[contextName] = new Dictionary<string, object>();
			}
		}

		public bool HasContext(string contextName)
		{
			return !string.IsNullOrEmpty(contextName) && contexts.ContainsKey(contextName);
		}

		public bool ContainsData(string contextName, string dataKey)
		{
			Dictionary<string, object> data;
			return dataKey != null && contextName != null && contexts.TryGetValue(contextName, out data) && data.ContainsKey(dataKey);
		}

		public object GetData(string contextName, string dataKey)
		{
			Dictionary<string, object> data;
			object value;
			if (dataKey != null && contextName != null && contexts.TryGetValue(contextName, out data) && data.TryGetValue(dataKey, out value))
			{
				return value;
			}
			return null;
		}

		/// <summary>
		/// Puts a value into a context (creating the context if needed). An existing value is replaced only when updateIfExists is set.
		/// </summary>
		public void PutData(string contextName, string dataKey, object data, bool updateIfExists = false)
		{
			if (string.IsNullOrEmpty(contextName) || dataKey == null)
			{
				return;
			}
			CreateContext(contextName);
			Dictionary<string, object> values = contexts[contextName];
			if (!values.ContainsKey(dataKey) || updateIfExists)
			{
				values[dataKey] = data;
			}
		}

		public void RemoveData(string contextName, string dataKey)
		{
			Dictionary<string, object> data;
			if (dataKey != null && contextName != null && contexts.TryGetValue(contextName, out data))
			{
				data.Remove(dataKey);
			}
		}
	}
}
