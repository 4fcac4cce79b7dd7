using System.Collections;
using UnityEngine;

namespace BrataRen.Framework.SceneAttach {
	/// <summary>
	/// Runs coroutines for code that is not a MonoBehaviour, on a hidden host object that survives scene loads.
	/// </summary>
	public static class SceneAttachment {
		#region Private fields
		const string HOST_NAME = "SceneAttachment";
		static SceneAttachmentHost host;
		#endregion

		#region Public methods
		public static Coroutine AttachCoroutine(IEnumerator i_routine) {
			if(i_routine == null) {
				return null;
			}
			return GetHost().StartCoroutine(i_routine);
		}

		public static void DetachCoroutine(Coroutine i_coroutine) {
			if(i_coroutine != null && host != null) {
				host.StopCoroutine(i_coroutine);
			}
		}

		public static SceneAttachmentHost GetHost() {
			if(host == null) {
				GameObject hostObject = new GameObject(HOST_NAME);
				Object.DontDestroyOnLoad(hostObject);
				host = hostObject.AddComponent<SceneAttachmentHost>();
			}
			return host;
		}
		#endregion
	}
}
