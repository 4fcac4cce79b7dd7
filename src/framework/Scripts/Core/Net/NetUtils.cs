/*
 * Checks reachability by starting a Unity Ping on a coroutine and polling it once per frame,
 * storing the result in static properties. Initialized becomes true when the first check ends,
 * Connected holds its outcome and LastCheckTimestamp its end time in epoch seconds. Because the
 * result arrives later on the coroutine, callers should wait for the callback rather than read
 * Connected right after CheckConnection.
 */
using System.Collections;
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.Logger;
using UnityEngine;

namespace BrataRen.Framework.Core.Net {
	public static class NetUtils {
		#region Public properties
		public static bool Initialized { get; private set; }
		public static bool Connected { get; private set; }
		public static long LastCheckTimestamp { get; private set; }
		#endregion

		#region Private properties
		static readonly LogWriter logger = GGLogger.GetLogWriter(typeof(NetUtils), false);
		#endregion

		#region Constructors
		static NetUtils() {
            Connected = false;
            Initialized = false;
            LastCheckTimestamp = 0;
		}
		#endregion

		#region Public methods
		public static void CheckConnection(ICoroutineController i_coroutineController, System.Action<bool> i_statusCallback = null) {
			i_coroutineController.Start(checkConnection(i_statusCallback));
		}
		#endregion

		#region Private methods
		static IEnumerator checkConnection(System.Action<bool> i_statusCallback = null) {
			float startTime = Time.timeSinceLevelLoad;
			Ping ping = new Ping("8.8.8.8");

			while(true) {
				if(ping.isDone) {
					logger.Info("Client connection status: CONNECTED!");
					i_statusCallback?.Invoke(true);
					Initialized = true;
					Connected = true;
                    LastCheckTimestamp = TimeUtils.GetEpochTimestamp();
                    break;
				}
				else if((Time.timeSinceLevelLoad - startTime) > 10) {
					logger.Info("Client connection status: DISCONNECTED!");
					i_statusCallback?.Invoke(false);
					Initialized = true;
					Connected = false;
                    LastCheckTimestamp = TimeUtils.GetEpochTimestamp();
                    break;
				}

				yield return new WaitForEndOfFrame();
			}
		}
		#endregion
	}
}
