using UnityEngine;

/// <summary>
/// State machine that runs once: Idle until healed or tapped, then a countdown, the pulse VFX, a
/// 0.75 s wait, then neighbor healing. It ends in Done, where Update does nothing.
/// </summary>
public class Component_NeighborHealer : MonoBehaviour
{	
	// Private variables
	bool m_initialized = false;
	DrawnObject m_drawnObject = null;
	NeighborHealStateID m_state = NeighborHealStateID.Idle;
	Timer m_delayTimer = new Timer(10f); // Must be set before going
	
	bool IsSelfHealed { get { return !m_drawnObject.Dead; } }

	void Start()
	{
		m_drawnObject = GetComponent<DrawnObject>();
		if ( m_drawnObject == null ) 
		{ 
			GuiManager.ErrorMessage("Component_NeighborHealer couldn't find DrawnObject.");
			Destroy (this);
			return;
		}
		if ( m_drawnObject.IsIcon ) { Destroy( this ); return; }
	}

	void Init()
	{
		if ( IsSelfHealed ) 
		{
			m_state = NeighborHealStateID.CountDownBeforeVFX;
		}
		m_initialized = true;
	}
	
	void Update()
	{
		if ( Game.IsSimulationPaused() ) { return; }
		if ( m_drawnObject.IsDying() ) { return; }

		// Init runs on the first frame that is unpaused and not dying. That frame does nothing
		// else.
		if ( !m_initialized ) 
		{ 
			Init(); 
			return; 
		}
		if ( m_state == NeighborHealStateID.Idle ) { return; }

		/// Do the logic
		if ( m_state == NeighborHealStateID.CountDownBeforeVFX )
		{
			if ( m_delayTimer.Going ) { m_delayTimer.Update(Time.deltaTime); return; }

			m_state = NeighborHealStateID.PlayVFX;
			return;
		}

		if ( m_state == NeighborHealStateID.PlayVFX )
		{
			// VFX script checks tile which is broken then does effect
			Globals.CreateFromPrefabAt( "ParticleRoot_NeighborHealPulse", m_drawnObject.Root.transform.position );
			Singleton<AudioManager>.Instance.PlayAt( Singleton<AudioManager>.Instance.SFX_ActivateNeighborHealerWoosh, gameObject );
			m_state = NeighborHealStateID.CountDownToHeal;
			m_delayTimer.Set(0.75f);
			return; 
		}

		if ( m_state == NeighborHealStateID.CountDownToHeal )
		{
			if ( m_delayTimer.Going ) { m_delayTimer.Update(Time.deltaTime); return; }
			HealNeighbors();
			return;
		}
		if ( m_state == NeighborHealStateID.Done )
		{
			return;
		}
	}

	// This gets called by the metacells below us when one of them is healed
	public void NeighborWasHealed()
	{
		if ( m_drawnObject.IsDying() ) { return; }
		// An object that is already alive ignores this, so repeated neighbor heals never restart
		// the sequence.
		if ( IsSelfHealed ) { return; }

		HealSelf();
		m_state = NeighborHealStateID.CountDownBeforeVFX;
	}

	// This gets called the first time this dragon is tapped (from DrawnObjectTapSequence in the Interaction folder
	public void Tapped()
	{
		// only visualize the tapping state if we're in one of the idle qualified states
		if ( m_state < NeighborHealStateID.PlayVFX )
		{
			// Relies on enum order: only states declared before PlayVFX jump to it. Later states
			// are left alone, so a tap never replays the pulse or the heal.
			m_state = NeighborHealStateID.PlayVFX;
		}
	}

	void HealSelf()
	{
		if ( m_drawnObject.m_metaCell == null ) 
		{ 
			GuiManager.ErrorMessage("Neighbor Healer had a null meta cell. " + m_drawnObject);
			return;
		}
		// Only single-cell meta cells are healed. Any other area logs an error and leaves the
		// object unhealed.
		if ( m_drawnObject.m_metaCell.Area != 1 ) 
		{ 
			GuiManager.ErrorMessage("Neighbor Healer had a meta cell with area not 1. This case is not handled yet. " + m_drawnObject + ", " + m_drawnObject.m_metaCell);
			return;
		}
		m_drawnObject.m_metaCell.Anchor.TryInstantHeal();
	}

	void HealNeighbors()
	{
		m_drawnObject.TrySetToSetToDying(DeathReasonID.PurposeFulfilled); // has to be done first in case we kill any monsters right when we kill ourselves

		if ( m_drawnObject.m_metaCell.Anchor.TryInfiniteHealNeighbors() ) { Singleton<AudioManager>.Instance.PlayAt( Singleton<AudioManager>.Instance.SFX_ActivateNeighborHealer, gameObject ); }
		m_state = NeighborHealStateID.Done;
	}
}
