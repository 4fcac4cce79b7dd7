/*
 * Turns a placed monument into a work sink. On its first Update it takes its work cost from a
 * per-level table and passes it to the WorkableOn on the same object. It also finds the next entry
 * in the "Dragonia Monuments" discovery chain. Each later Update replaces this object with that
 * next monument once the work is done. Tapping asks for confirmation before sending every
 * available dragon to work on it.
 */
using UnityEngine;
using BrataRen.MergeDragons.UI;

public class DragoniaMonument : MonoBehaviour 
{
	public DrawnObject m_owner;
	public WorkableOn m_workComponent;
	public static float[] WorkRequiredPerLevel = new float[] { 0, 10, 100, 200, 400, 1000, 2000, 3500, 5000, 7500, 10000, 15000, 25000, 50000 };
	private static string K_CHAIN_NAME = "Dragonia Monuments";
	private float m_workNeeded;

	/// <summary>
	/// Init runs lazily from Update, so the DrawnObject and WorkableOn must already be attached by
	/// the first frame.
	/// </summary>
	private bool m_initialized;

	private int m_chainPosition;
	private bool HasNextMonument { get { return m_nextMonumentDef != null; } }

	private MatchObjectDefinition m_nextMonumentDef;

	private void Init()
	{
		m_initialized = true;

		m_owner = GetComponent<DrawnObject>();
		m_workComponent = GetComponent<WorkableOn>();

		m_chainPosition = m_owner.Definition.ChainPosition;
		// Init Work Component
		if (WorkRequiredPerLevel.Length <= m_owner.Definition.ChainPosition)
		{
			m_workNeeded = WorkRequiredPerLevel[WorkRequiredPerLevel.Length - 1]; // Just go with the last one we can.
			GuiManager.ErrorMessage("Hit the end of the Work Required per Level array in DragonMonument component for Monument with chain position: " + m_owner.Definition.ChainPosition);
		}
		else
		{
			m_workNeeded = WorkRequiredPerLevel[m_owner.Definition.ItemLevel];
		}
		m_workComponent.Init(m_workNeeded);

		// Get what it will upgrade into.
		var chain = DiscoveryChain.DiscoveryChains[K_CHAIN_NAME];
		// For example, a monument at position 3 in a chain of 5 gets Chain[3], the fourth
		// monument.
		if (chain.ChainSize > m_chainPosition) // Chain position is 1-based so beware. Position in chain is index + 1.
			m_nextMonumentDef = chain.Chain[m_chainPosition];
	}

	void Update()
	{
		if (!m_initialized)
			Init();

		// For the last monument in the chain, HasNextMonument is false, so a finished monument
		// just stays in place.
		if (m_workComponent.Done && HasNextMonument)
		{
			m_owner.DestroyAndReplaceWith(m_nextMonumentDef);
		}
	}

	public void Tapped()
	{
		PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button("Send All Dragons?",
			"Send all of your active dragons to work on the monument? It will spend the rest of their actions, and then they will all go to sleep." + 
				" Better monuments increase Dragon Power.",
			"Send Dragons", true, Event_SendConfirmed));
	}

	public void Event_SendConfirmed()
	{
		Monster.SendAllAvailableToWorkOn(m_owner);
	}
	
}
