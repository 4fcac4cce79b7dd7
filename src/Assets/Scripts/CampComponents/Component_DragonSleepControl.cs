using UnityEngine;

/// <summary>
/// The in-world sleep control of a dragon home (manual wake/sleep A/B test): it floats above its home, PositionOffset
/// above the home's position, and its button wakes every dragon sleeping or resting there.
/// </summary>
public class Component_DragonSleepControl : MonoBehaviour
{
	public Vector3 PositionOffset = Vector3.zero;

	Component_MonsterHome m_home;

	public Component_MonsterHome Home { get { return m_home; } }

	public void AttachTo(Component_MonsterHome home)
	{
		m_home = home;
		FollowHome();
	}

	void LateUpdate()
	{
		if (m_home == null)
		{
			Destroy(gameObject);
			return;
		}
		FollowHome();
	}

	void FollowHome()
	{
		if (m_home != null)
		{
			transform.position = m_home.transform.position + PositionOffset;
		}
	}

	// NGUI button
	public void Event_WakeClicked()
	{
		if (m_home == null)
		{
			return;
		}
		m_home.SetFocused();
		m_home.ForceWakeAllDragons();
	}
}
