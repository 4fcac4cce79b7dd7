using UnityEngine;
using I2.Loc;
using Script = I2.Loc.ScriptLocalization.Script;


/// <summary>
/// Progress meter different from event timers because it will not update 
/// once it gets to it's end. When it expires it either destroys itself
/// or shows its expired state
/// </summary>
public class ProgressMeter_TimeDown : MonoBehaviour
{
	public GameObject m_sprite_clock;
	public GameObject m_sprite_skull; 

	public UILabel m_label_header;

	public UILabel m_label_timer;
	public UISlider m_meter;

	public float m_duration;
	public float m_secondsLeft;

	private bool m_expired;
	private TimeDownEndStateID m_endState = TimeDownEndStateID.ShowExpired;
	
	private void Update()
	{
		if ( m_expired )
		    return;

        // Expiry needs negative time; at exactly zero the label goes blank but the meter still
        // updates.
        if ( m_secondsLeft < 0 )
        {
            // Set first so the end state runs only once.
            m_expired = true;
            m_meter.value = 0.0f;

	        if ( m_endState == TimeDownEndStateID.Destroy )
		        Destroy( gameObject );
	        else
				SetExpiredState();

            return;
        }

        m_label_timer.text = ( m_secondsLeft > 0 ) 
	        ? Timer.GetDisplayString( m_secondsLeft, false ) 
	        : string.Empty;

		m_meter.value = ProgressValue( m_secondsLeft, m_duration );
	}
	

	private static float ProgressValue( float secondsLeft, float duration )
	{
		// Zero duration shows a full meter rather than dividing by zero; 30 of 120 seconds gives
		// 0.25.
		if ( duration == 0.0f )
			return 1.0f;

		return secondsLeft / duration;
	}

	private void SetExpiredState()
	{
		m_label_header.text = Script.Expired;
		m_label_timer.text = Script.ContentsPerished;

		m_sprite_clock.SetActive( false );
		m_sprite_skull.SetActive( true );
	}

}
