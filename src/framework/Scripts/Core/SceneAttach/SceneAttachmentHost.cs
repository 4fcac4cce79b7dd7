using UnityEngine;

namespace BrataRen.Framework.SceneAttach {
	/// <summary>
	/// The component on SceneAttachment's hidden object that runs the attached coroutines, and ends the services when the app quits.
	/// </summary>
	public class SceneAttachmentHost : MonoBehaviour {
		/// The app quits: the services end, as they began, outside any scene.
		void OnApplicationQuit() {
			BrataRen.Framework.Services.ServiceLocator.Instance.DestroyServices();
		}
	}
}
