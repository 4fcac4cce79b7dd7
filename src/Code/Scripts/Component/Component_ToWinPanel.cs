using UnityEngine;

public class Component_ToWinPanel : MonoBehaviour {
	public Component_NGUI_DrawnObjectIcon m_drawnIcon_winObject;
	public UILabel 			  m_label_count;
	public UILabel 			  m_label_objectName;

	public Component_NGUI_UITransition m_transitioner;
	
	/// <summary>
	/// Set on first Show; the panel is filled once and never refreshed.
	/// </summary>
	private bool 			  m_initialized = false;

	public void Show() {
		BouncingArrow.Disable( HelpArrowTypeID.LevelWinGoal );
		TryInit();	// the objective is a progress meter, so we need to start it before updating it to current state
		m_transitioner.Show() ;	
	}

	public void Hide() {
		m_transitioner.HideWithParams() ;	
	}
	
	void TryInit() {
		if ( m_initialized ) {
			// Once is enough, the player can't change the level objectives in this version of the game
			return;
		}
		
		// Set before the checks, so a level without a win condition logs its error only once.
		m_initialized = true;

		if ( !Game.Instance.CurrentLevel.Data.HasWinCondition ) {
			// This can happen on an event level, if we don't have an event to set up for it
			gameObject.SetActive( false );
			GuiManager.ErrorMessage( "To Win info panel trying to show, but this level has no win objective." );
			return;
		}
		
		DrawnObject scaringMonster = DrawnObject.CreateIcon_ForNGUI( Game.Instance.CurrentLevel.Data.LevelCompletion_PrefabName, m_drawnIcon_winObject, false, true );
		// A being with positive x scale is mirrored, e.g. x 1 becomes -1; an already negative
		// scale is left as is.
		if ( scaringMonster.IsABeing && ( scaringMonster.transform.localScale.x > 0f ) ) {
			scaringMonster.transform.localScale = new Vector3( ( -1f * scaringMonster.transform.localScale.x ), scaringMonster.transform.localScale.y, scaringMonster.transform.localScale.z );
		}
		m_label_count.text = Game.Instance.CurrentLevel.Data.LevelCompletion_PrefabAmount.ToString();
		m_label_objectName.text = MatchObjectDefinition.Definitions[ Game.Instance.CurrentLevel.Data.LevelCompletion_PrefabName ].Name;
	}
}
