/*
 * Turns an object around its Y axis to face the way it moves horizontally. Each LateUpdate it
 * compares the position with the last frame's to choose a target. It then turns 900 degrees per
 * second until it snaps to 0 (Left) or 180 (Right), keeping its original X and Z rotation.
 */
using UnityEngine;


	
public class GGRotator : MonoBehaviour
{
	/// <summary>
	/// At 60 fps this is 15 degrees a frame, so a full 180-degree turn takes 0.2 s.
	/// </summary>
	private const float k_degreesPerSecond = 900f;
	
	/// <summary>
	/// Clearing this only stops new flips from being detected; a flip already under way still
	/// finishes.
	/// </summary>
	[HideInInspector] public bool 	Enabled = true;

	private Vector3 	m_previousPosition;
	private Quaternion 	m_unflippedRotation;
	[HideInInspector] public FacingDirectionID	m_facing;


	private bool	InTheMiddleOfAFlip
	{
		get { return (( m_facing==FacingDirectionID.FlippingLeft ) || ( m_facing==FacingDirectionID.FlippingRight )); }
	}


	private void	Start()
	{
		m_previousPosition = transform.position;
        m_unflippedRotation = transform.localRotation;
	}


	private	void	FlipIfNeeded()
	{
		FlipIfNeeded_BasedOnMovement();
	}


	private	void	FlipIfNeeded_BasedOnMovement()
	{
		// Only horizontal movement counts. Zero movement leaves the facing unchanged, and a
		// reversal during a flip switches the flip's direction.
		float	deltaX	= ( transform.position - m_previousPosition ).x;

		if (( deltaX > 0f ) && ( m_facing!=FacingDirectionID.Right ))
		{
			m_facing	= FacingDirectionID.FlippingRight;
		}
		else if (( deltaX < 0f ) && ( m_facing!=FacingDirectionID.Left ))
		{
			m_facing	= FacingDirectionID.FlippingLeft;
		}
	}


	private	void	ContinueFlip()
	{
		float	currentDegrees	= transform.localEulerAngles.y;
		float	newDegrees		= k_degreesPerSecond * Time.deltaTime;
		bool	finished		= false;

		if ( m_facing==FacingDirectionID.FlippingRight )
		{
			newDegrees	= k_degreesPerSecond * Time.deltaTime;
			
			// Snaps to exactly 180 once the next step would reach or pass it, so the angle never
			// overshoots.
			if (currentDegrees+newDegrees>=180f)
			{
				transform.eulerAngles	= new Vector3( m_unflippedRotation.eulerAngles.x, 180f, m_unflippedRotation.eulerAngles.z );
				m_facing				= FacingDirectionID.Right;
				finished				= true;
			}
		}
		else if ( m_facing==FacingDirectionID.FlippingLeft )
		{
			newDegrees	*= -1f;
			
			if (currentDegrees+newDegrees<=0f)
			{
				transform.eulerAngles	= new Vector3( m_unflippedRotation.eulerAngles.x, 0f, m_unflippedRotation.eulerAngles.z );
				m_facing				= FacingDirectionID.Left;
				finished				= true;
			}
		}
		else
		{
			// Only reached if this is called while not flipping; LateUpdate calls it only during a
			// flip.
			GuiManager.ErrorMessage( "We are in Component_RotatesWithMovement::ContinueFlip() and the current flipping direction isn't Right or Left!. One of those is expected." );
			return;
		}

		if (!finished)
		{
			SetYRotation( newDegrees );

		}
	}


	private void	SetYRotation( float newDegrees )
	{
		transform.eulerAngles	= new Vector3( m_unflippedRotation.eulerAngles.x, transform.eulerAngles.y + newDegrees, m_unflippedRotation.eulerAngles.z );
	}


	private void	LateUpdate()
	{
		if( Enabled )
		{
			FlipIfNeeded();
		}

		if ( InTheMiddleOfAFlip )
		{
			ContinueFlip();
		}
		
		// Stored after the flip logic, so the next frame's delta covers just one frame of
		// movement.
		m_previousPosition = transform.position;
	}
}
