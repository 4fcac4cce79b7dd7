/*
 * Shows the to-win info panel while hovered and hides it when the hover ends.
 */
using UnityEngine;

public class Component_ToWinStar : MonoBehaviour {
	void OnHover( bool isOver ) {
		if ( isOver ) {
			Singleton<InLevel_UIEventHandler>.Instance.ShowToWinInfoPanel();
		}
		else {
			Singleton<InLevel_UIEventHandler>.Instance.HideToWinInfoPanel();
		}
	}
}
