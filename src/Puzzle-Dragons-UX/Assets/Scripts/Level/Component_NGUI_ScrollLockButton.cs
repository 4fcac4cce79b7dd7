using UnityEngine;

/// <summary>
/// The HUD button that locks and unlocks scrolling the camera in a level; it shows the lock state and applies
/// it to the camera.
/// </summary>
public class Component_NGUI_ScrollLockButton : MonoBehaviour
{
	public GameObject Icon_Locked;
	public GameObject Icon_Unlocked;

	/// <summary>A level finished loading: show and apply the saved lock state.</summary>
	public void Init_LevelLoaded()
	{
		Refresh();
	}

	public void Event_Pressed()
	{
		Game.Instance.ScrollLockActive = !Game.Instance.ScrollLock_SavedState;
		Refresh();
	}

	void Refresh()
	{
		bool locked = Game.Instance.ScrollLockActive;
		CameraManager.Instance.isLocked = locked;
		if (Icon_Locked != null) Icon_Locked.SetActive(locked);
		if (Icon_Unlocked != null) Icon_Unlocked.SetActive(!locked);
	}
}
