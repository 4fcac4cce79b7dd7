/*
 * Logs an error and deactivates its own GameObject as soon as it wakes.
 */
using UnityEngine;

namespace BrataRen.MergeDragons.DebugTools
{
	public class UIDebugChooseProfile : MonoBehaviour
	{
		void Awake()
		{
			Debug.LogError("disabling profile switcher");
			gameObject.SetActive(false);
		}
	}
}
