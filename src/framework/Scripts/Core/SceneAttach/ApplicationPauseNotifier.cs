using System;
using UnityEngine;

namespace BrataRen.Framework.SceneAttach {
	/// <summary>
	/// Raises OnApplicationPauseStatus(true) when the app goes to the background and (false) when it comes back.
	/// </summary>
	public class ApplicationPauseNotifier : MonoBehaviour {
		public event Action<bool> OnApplicationPauseStatus;

		void OnApplicationPause(bool i_paused) {
			OnApplicationPauseStatus?.Invoke(i_paused);
		}
	}
}
