using System.Collections;
using UnityEngine;

namespace BrataRen.Framework.CoroutineController {
	/// <summary>
	/// Starts and stops coroutines for code that is not a MonoBehaviour.
	/// </summary>
	public interface ICoroutineController {
		Coroutine Start(IEnumerator i_routine);
		void Stop(Coroutine i_coroutine);
	}
}
