/*
 * Stores a callback when shown, and on OK runs it once, clears it and fades the panel out.
 */
using UnityEngine;

public class Component_NGUI_VideoFailed : MonoBehaviour
{
	public Component_NGUI_UITransition transition;
	
	private System.Action callback;

	public void Show(System.Action callback)
	{
		this.callback = callback;
	}

	public void OnOkay()
	{
		if (this.callback != null)
		{
			this.callback();
			this.callback = null;
		}

		this.transition.Hide();
	}
}
