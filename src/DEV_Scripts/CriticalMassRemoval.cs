/*
 * Limits how many chest particles, misc particles and floating orb animation components stay
 * alive. Each instance registers in Start into one of three static lists chosen by m_removalType.
 * Once a list grows past K_REMOVE_AT_COUNT, its flag is set, and every later registration of that
 * type destroys its target at once. For misc particles and orb animations, crossing the limit also
 * destroys every target already listed. SceneChangeCleanup empties the lists and clears the flags
 * so counting starts again.
 */
using BrataRen.MergeDragons;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CriticalMassRemoval : MonoBehaviour
{
	//serialized
	public Component m_componentToRemoveForOptimization;
	public GameObject m_objectToRemoveForOptimization;
	
	/// <summary>
	/// Shared by all instances; these hold the targets registered since the last
	/// SceneChangeCleanup.
	/// </summary>
	private static List < GameObject > MiscParticles = new List<GameObject>();
	private static List < GameObject > ChestParticles = new List<GameObject>();
	private static List < Component > OrbFloatingAnims = new List<Component>();

	private static bool m_miscParticleLimitHit = false;
	private static bool m_chestParticleLimitHit = false;
	private static bool m_orbAnimLimitHit = false;

	public MassRemovalTypeID m_removalType;

	/// <summary>
	/// Example: the 16th registration makes Count 16, which is greater than 15, so the limit is hit
	/// on that call.
	/// </summary>
	public const int K_REMOVE_AT_COUNT = 15;

	public static void SceneChangeCleanup()
	{
		MiscParticles.Clear();
		ChestParticles.Clear();
		OrbFloatingAnims.Clear();

		m_miscParticleLimitHit = false;
		m_chestParticleLimitHit = false;
		m_orbAnimLimitHit = false;
	}

	void Start()
	{
		Register();
	}

	private void Register()
	{
		if (m_removalType == MassRemovalTypeID.ChestParticles)
		{
			Register_ChestParticles();
		}
		else if (m_removalType == MassRemovalTypeID.OrbFloatingAnim)
		{
			Register_OrbFloatingAnims();
		}
		else if (m_removalType == MassRemovalTypeID.MiscParticles)
		{
			Register_MiscParticles();
		}
		else if ( m_removalType == MassRemovalTypeID.NONE)
		{
			GuiManager.ErrorMessage("Found a CriticalMassRemoval component on " + gameObject.name + " without having a removal type set on it.");
		}
	}

	private void Register_ChestParticles()
	{
		if (!VerifyObject())
			return;

		if (m_chestParticleLimitHit)
		{
			Destroy(m_objectToRemoveForOptimization);
			return;
		}

		ChestParticles.Add(m_objectToRemoveForOptimization);

		// Only the flag is set here, so chest targets already listed are kept alive.
		if (ChestParticles.Count > K_REMOVE_AT_COUNT)
			m_chestParticleLimitHit = true;
	}

	private void Register_OrbFloatingAnims()
	{
		if (!VerifyComponent())
			return;

		if (m_orbAnimLimitHit)
		{
			Destroy(m_componentToRemoveForOptimization);
			return;
		}
		
		OrbFloatingAnims.Add(m_componentToRemoveForOptimization);

		if (OrbFloatingAnims.Count <= K_REMOVE_AT_COUNT)
			return;

		m_orbAnimLimitHit = true;
		
		// This includes the target just added, so all 16 are destroyed when the limit is crossed.
		foreach(Component c in OrbFloatingAnims)
		{
			Destroy(c);
		}

		OrbFloatingAnims.Clear();
	}

	private void Register_MiscParticles()
	{
		if (!VerifyObject())
			return;

		if (m_miscParticleLimitHit)
		{
			Destroy(m_objectToRemoveForOptimization);
			return;
		}

		MiscParticles.Add(m_objectToRemoveForOptimization);

		if (MiscParticles.Count <= K_REMOVE_AT_COUNT)
			return;
		
		m_miscParticleLimitHit = true;

		foreach(GameObject p in MiscParticles)
		{
			Destroy(p);
		}

		MiscParticles.Clear();
	}

	private bool VerifyObject()
	{
		if (m_objectToRemoveForOptimization == null)
		{
			GuiManager.ErrorMessage("Needed m_objectToRemoveForOptimization to be set for the CriticalMassRemoval component on " + gameObject.name);
			// Only this component is removed; its GameObject stays.
			Destroy(this);
			return false;
		}

		return true;
	}

	private bool VerifyComponent()
	{
		if (m_componentToRemoveForOptimization == null)
		{
			GuiManager.ErrorMessage("Needed m_componentToRemoveForOptimization to be set for the CriticalMassRemoval component on " + gameObject.name);
			Destroy(this);
			return false;
		}

		return true;
	}
}
