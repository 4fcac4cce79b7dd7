using System;
using UnityEngine;

namespace BrataRen.Framework.Core {
	/// <summary>
	/// What the app knows about its own build and the device's locale. The build number comes from the
	/// GG_BUILD_NUMBER environment variable (the build sets it), else 0.
	/// </summary>
	public static class AppSettings {
		public static string version => Application.version;
		public static string bundleIdentifier => Application.identifier;

		public static int buildNumber {
			get {
				int number;
				return int.TryParse(Environment.GetEnvironmentVariable("GG_BUILD_NUMBER"), out number) ? number : 0;
			}
		}

		/// <summary>
		/// The device's locale as language_COUNTRY (for example "en_US"), from the system culture.
		/// </summary>
		public static string CurrentLocale {
			get {
				string name = System.Globalization.CultureInfo.CurrentCulture.Name;
				if(string.IsNullOrEmpty(name)) {
					return "en_US";
				}
				string[] parts = name.Split('-');
				return parts.Length > 1 ? parts[0] + "_" + parts[parts.Length - 1] : parts[0] + "_" + parts[0].ToUpperInvariant();
			}
		}
	}
}
