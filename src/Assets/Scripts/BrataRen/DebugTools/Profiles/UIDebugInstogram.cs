/*
 * Logs the profile-switcher error and deactivates its own GameObject on Awake.
 */
using UnityEngine;

namespace BrataRen.MergeDragons.DebugTools
{
	public class UIDebugInstogram : MonoBehaviour
	{
		void Awake()
		{
			Debug.LogError("disabling profile switcher");
			gameObject.SetActive(false);
		}
	}
}
