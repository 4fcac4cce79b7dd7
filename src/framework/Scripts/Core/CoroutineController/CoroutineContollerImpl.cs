using System.Collections;
using BrataRen.Framework.SceneAttach;
using UnityEngine;

namespace BrataRen.Framework.CoroutineController {
	/// <summary>
	/// Runs the coroutines on SceneAttachment's host object.
	/// </summary>
	public class CoroutineContollerImpl : ICoroutineController {
		public Coroutine Start(IEnumerator i_routine) => SceneAttachment.AttachCoroutine(i_routine);

		public void Stop(Coroutine i_coroutine) => SceneAttachment.DetachCoroutine(i_coroutine);
	}
}
