/*
 * Forwards clicks to the progress meter given by Init, and hides itself at Start when manual wake
 * and sleep is enabled in the app config.
 */
using UnityEngine;

using BrataRen.MergeDragons;

public class Component_SpeedUpButton : MonoBehaviour {

	private Component_ProgressMeter m_progressMeter;

	void Start() {
		gameObject.SetActive(!MergeDragonsAppConfig.MANUAL_WAKE_SLEEP_ENABLED);
	}
	
	public void Init( Component_ProgressMeter progressMeter ) {
		m_progressMeter = progressMeter;		
	}
	
	public void Clicked() {
		if ( m_progressMeter == null ) {
			GuiManager.ErrorMessage( "Component_SpeedUpButton didn't have m_progressMeter set." );
			return;
		}
	
		m_progressMeter.SpeedUpButtonClicked();
	}
}
