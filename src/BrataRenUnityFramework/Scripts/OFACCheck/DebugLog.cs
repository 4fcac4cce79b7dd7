namespace BrataRen.Framework.Core
{
	/// <summary>
	/// Framework debug messages: written to the log only in development builds (Debug.isDebugBuild), so the
	/// services can trace their steps without flooding a release log.
	/// </summary>
	public static class DebugLog
	{
		public static void Debug(string message)
		{
			if (UnityEngine.Debug.isDebugBuild)
			{
				UnityEngine.Debug.Log("[BrataRen] " + message);
			}
		}
	}
}
