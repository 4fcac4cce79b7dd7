using UnityEngine;

/// <summary>
/// Keeps a world object (UI particles) at the world position of a UI object as the camera moves; the object goes
/// when its UI target does.
/// </summary>
public class Component_FollowUITarget : MonoBehaviour
{
	private GameObject m_follower;
	private GameObject m_uiTarget;

	public void Init(GameObject follower, GameObject uiTarget)
	{
		m_follower = follower;
		m_uiTarget = uiTarget;
	}

	void LateUpdate()
	{
		if (m_follower == null) return;
		if (m_uiTarget == null)
		{
			Destroy(m_follower);
			return;
		}
		m_follower.transform.position = GuiManager.GetUIParticleWorldSpacePositionOfGUI(m_uiTarget);
	}
}
