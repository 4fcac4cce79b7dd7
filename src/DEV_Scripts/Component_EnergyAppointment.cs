using UnityEngine;

/// <summary>
/// Keeps the energy "appointment" running while the world map, a level or the camp is open: every second it credits the energy
/// cycles that have elapsed on Currencies.s_nextEnergyTime. A cheat that moves the appointment asks for an
/// immediate update.
/// </summary>
public class Component_EnergyAppointment : MonoBehaviour
{
	const float k_checkIntervalSeconds = 1f;

	float m_secondsToNextCheck;

	void Update()
	{
		m_secondsToNextCheck -= Time.deltaTime;
		if (m_secondsToNextCheck > 0f)
		{
			return;
		}
		m_secondsToNextCheck = k_checkIntervalSeconds;
		UpdateAppointment();
	}

	public void Cheat_ApptChanged()
	{
		m_secondsToNextCheck = k_checkIntervalSeconds;
		UpdateAppointment();
	}

	void UpdateAppointment()
	{
		if (Currencies.s_nextEnergyTime != null)
		{
			Currencies.UpdateEnergyFromAppointment();
		}
	}
}
