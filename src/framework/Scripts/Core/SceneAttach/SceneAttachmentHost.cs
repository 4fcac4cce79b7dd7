using UnityEngine;

namespace BrataRen.Framework.SceneAttach {
	/// <summary>
	/// The component on SceneAttachment's hidden object that runs the attached coroutines.
	/// </summary>
	public class SceneAttachmentHost : MonoBehaviour {
	}
}
