using UnityEngine;

/// <summary>Destroys its GameObject a given number of seconds after Init (left-over particles and effects).</summary>
public class Component_AutoKillTimer : MonoBehaviour
{
	float m_secondsLeft = -1f;

	public void Init(float seconds)
	{
		m_secondsLeft = seconds;
	}

	void Update()
	{
		if (m_secondsLeft < 0f)
		{
			return;
		}
		m_secondsLeft -= Time.deltaTime;
		if (m_secondsLeft <= 0f)
		{
			m_secondsLeft = -1f;
			Destroy(gameObject);
		}
	}
}
