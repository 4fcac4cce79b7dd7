using System;

namespace BrataRen.Framework.Core {
	public static class CommonUtils {
		/// <summary>
		/// The name of an enum value, in lower case when asked (GGPlatform.ANDROID -> "android").
		/// </summary>
		public static string EnumToString(Enum i_value, bool i_toLower = false) {
			if(i_value == null) {
				return null;
			}
			string name = i_value.ToString();
			return i_toLower ? name.ToLowerInvariant() : name;
		}
	}
}
