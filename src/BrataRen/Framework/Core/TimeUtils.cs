/*
 * Converts between UTC DateTime values and whole Unix-epoch seconds. Because of the floor, times
 * before the epoch round down: half a second before it gives -1.
 */
using System;
using UnityEngine;

namespace BrataRen.Framework.Core {
	public static class TimeUtils {
		static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		[Obsolete("This method is deprecated, please use GetEpochTimestamp instead")]
		public static long GetTime() => GetEpochTimestamp();

		public static DateTime GetCurrentDate() => DateTime.UtcNow;

		public static long GetEpochTimestamp() => ToEpochSeconds(DateTime.UtcNow);

		public static DateTime FromEpochSeconds(long totalSeconds) => Epoch.AddSeconds(totalSeconds);

		/// <summary>
		/// DateTime subtraction ignores Kind, so a local-time argument is counted as though it were
		/// UTC.
		/// </summary>
		public static long ToEpochSeconds(DateTime timestamp) => (long)Math.Floor((timestamp - Epoch).TotalSeconds);
	}
}
