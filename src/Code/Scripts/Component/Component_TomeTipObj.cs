using UnityEngine;

public class Component_TomeTipObj : MonoBehaviour {
	public GameObject m_bouncingArrow;
	public DrawnObject m_drawnObject;
	public GameObject m_blockAllInputObject;

	public TomeTip m_tomeTip;

	/// <summary>
	/// Without a tome tip the component disables itself and m_tomeTip stays null, which Start and
	/// DrawnObjectTapped check.
	/// </summary>
	void Awake() {
		if ( Game.Instance.CurrentLevel.Data.HasTomeTip ) {
			m_tomeTip 			= TomeTip.Tips[ Game.Instance.CurrentLevel.Data.TomeTipID ];

			// Only show arrow if not yet seen
			if ( m_tomeTip.EverViewed ) {
				m_bouncingArrow.SetActive( false );
			}
			
			if ( !Game.TutorialOn && !m_tomeTip.ForceEvenIfTutorialIsOff ) {
				m_bouncingArrow.SetActive( false );
			}
			
			else {
				m_bouncingArrow.SetActive( Game.Instance.CurrentLevel.Data.ShowArrowOnTomeTip );
			}			

		}
		else {
			GuiManager.ErrorMessage( "TomeTipObj is reporting that there is no TomeTip set for this level in Level Data!" );
			enabled = false;
		}
	}
	
	void Start() {
		if ( m_tomeTip != null ) {
			UpdateQuestionMarkAndEffectsState();
		}
	}
	
	public void UpdateQuestionMarkAndEffectsState() {
		// No matter what, if the game state is saying the tute is off, deactivate the question mark and go
		bool show = false;
		// Once the tip has been viewed the question mark stays hidden, whatever the tutorial
		// state.
		if ( !m_tomeTip.EverViewed ) {
			// Show the question mark only, the particle effect should already be running since it is looping and the next
			// time u clicked the tutorial gameobject not sure what effect the enable disable would have on it
			if ( Game.TutorialOn || m_tomeTip.ForceEvenIfTutorialIsOff ) {
				show = true;
			
				// This method only turns the input blocker on; it never turns it off.
				if ( m_tomeTip.LockInput ) {
					m_blockAllInputObject.SetActive( true );
				}
			}
		}

		// Show/hide the question mark, not the particle effect
		m_drawnObject.ObjContainer.SetActive( show );
	}
	
	/// <summary>
	/// Does nothing when Awake found no tip for this level.
	/// </summary>
	public void DrawnObjectTapped() {
		if ( m_tomeTip != null ) {
			m_tomeTip.Show( this );
			BouncingArrow.Disable( HelpArrowTypeID.TomeTipPointer );
		}
	}
	
	// Called by tip when it is sucssefully done
	public void CompletedTheTip() {
		// Deselect this object
		m_drawnObject.Deselect();

		// For the Welcome Tip, destroy the object
		if ( m_tomeTip.DeleteOnDone ) {
			m_drawnObject.DestroyDrawnObject( DeathReasonID.PurposeFulfilled );
		}
	}
}
