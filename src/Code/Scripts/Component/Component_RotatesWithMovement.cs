/*
 * Turns a drawn object to face left or right by rotating it around Y over several frames. Each
 * LateUpdate drops a destroyed FlipTarget and picks a direction. The direction comes from the x
 * sign of the object's own movement since last frame, or from where FlipTarget lies. Then it
 * advances any flip in progress. m_facing is the shared state: FlipIfNeeded only ever sets a
 * Flipping value, and ContinueFlip turns it into Right (y 180) or Left (y 0) when the rotation
 * reaches that end.
 */
using UnityEngine;

public class Component_RotatesWithMovement : MonoBehaviour {
	
	[HideInInspector] public FacingDirectionID m_facing;               // this is seriazlied by DrawnObject
	const float k_degreesPerSecond = 900f;
	
	private DrawnObject m_drawnObject;
	private Vector3     m_previousPosition;
	/// <summary>
	/// Start records the starting rotation, and its x and z are reused on every later rotation so
	/// only y changes.
	/// </summary>
	private Quaternion  m_unflippedRotation;
	
	[HideInInspector] public bool        Enabled    = true;                 // note: munchable heroes turn this off temporarily when they are being eaten
	[HideInInspector] public DrawnObject FlipTarget = null;                 // e.g. Rolling Baskets flip toward the Turning Wings, which they carry
			
	bool InTheMiddleOfAFlip { get { return (m_facing == FacingDirectionID.FlippingLeft || m_facing == FacingDirectionID.FlippingRight ); } }
	
	void Start() {
		m_drawnObject       = GetComponent<DrawnObject>();
		m_previousPosition  = m_drawnObject.transform.position;
		m_unflippedRotation = m_drawnObject.transform.localRotation;
	}
	
	void FlipIfNeeded() {
		if ( m_drawnObject.ShouldCheckForSpriteFlip() ) {
			if ( FlipTarget != null ) {
				FlipIfNeeded_BasedOnTarget();
			}
			else {
				FlipIfNeeded_BasedOnMovement();			
			}	
		}
	}
	
	void FlipIfNeeded_BasedOnMovement() {
		Vector2 newMovement = ( m_drawnObject.Root.transform.position - m_previousPosition );
		
		// Zero x movement leaves m_facing as it is, and a flip already heading to the same side is
		// simply set again.
		if ( newMovement.x > 0f ) {
			if ( m_facing != FacingDirectionID.Right ) {
				m_facing = FacingDirectionID.FlippingRight;
			}
		}
		
		else if ( newMovement.x < 0f ) {
			if ( m_facing != FacingDirectionID.Left ) {
				m_facing = FacingDirectionID.FlippingLeft;
			}
		}
	}
	
	void FlipIfNeeded_BasedOnTarget() {
		Vector2 movement = ( FlipTarget.Position2D - m_drawnObject.Position2D );
		
		if ( movement.x > 0f ) {
			if ( m_facing != FacingDirectionID.Right ) {
				m_facing = FacingDirectionID.FlippingRight;
			}
		}
		
		else if ( movement.x < 0f ) {
			if ( m_facing != FacingDirectionID.Left ) {
				m_facing = FacingDirectionID.FlippingLeft;
			}
		}
	}
	
	void ContinueFlip() {
		//            y	 | y' = y + this.rotate
		// Right   	180	 | 180 + 5 = 185  -> Max = 180
		// Left     0	 | 0   + 5 =   5  -> Max = 0
		
		// L-R			180  |  180 - 5 = 175  -> Max = 0
		// R-L   	  0  |    0 - 5 = -5   -> Max = 180

		float currentYDegrees = m_drawnObject.transform.localEulerAngles.y;
		// At 900 degrees per second and a 1/60 s frame this is 15 degrees, so a full 180 degree
		// turn takes about 12 frames.
		float rotateAmount    = ( k_degreesPerSecond * Time.deltaTime );
		
		bool flipIsComplete = false;
		
		// L-R
		if ( m_facing == FacingDirectionID.FlippingRight ) {
			rotateAmount = ( k_degreesPerSecond * Time.deltaTime );
			// Instead of overshooting, the last step snaps y exactly to 180 and ends the flip.
			if ( ( currentYDegrees + rotateAmount ) >= 180f ) {
				m_drawnObject.transform.eulerAngles = new Vector3( m_unflippedRotation.eulerAngles.x, 180f, m_unflippedRotation.eulerAngles.z);
				m_facing = FacingDirectionID.Right;
				flipIsComplete = true;
			}
		}
		// R-L
		else if ( m_facing == FacingDirectionID.FlippingLeft ) {
			rotateAmount *= -1f;
			if ( ( currentYDegrees + rotateAmount ) <= 0f ) {
				m_drawnObject.transform.eulerAngles = new Vector3( m_unflippedRotation.eulerAngles.x, 0f, m_unflippedRotation.eulerAngles.z);
				m_facing = FacingDirectionID.Left;
				flipIsComplete = true;
			}
		}
		else {
			GuiManager.ErrorMessage( "We are in Component_RotatesWithMovement::ContinueFlip() and the current flipping direction isn't Right or Left!. One of those is expected." );
		
			return;
		}
	
		if ( !flipIsComplete ) {
			SetYRotation( rotateAmount );
		}
	}
	
	/// <summary>
	/// Adds newDegrees to the current world y rather than setting it, keeping the unflipped x and
	/// z.
	/// </summary>
	void SetYRotation( float newDegrees ) {
		m_drawnObject.transform.eulerAngles = new Vector3( m_unflippedRotation.eulerAngles.x, m_drawnObject.transform.eulerAngles.y + newDegrees, m_unflippedRotation.eulerAngles.z );
	}

	void LateUpdate() {	
		VerifyFlipTarget();
		
		if( Enabled ) {			
			FlipIfNeeded();
		}
		
		// Checked outside the Enabled test, so a flip already started still finishes while Enabled
		// is off.
		if ( InTheMiddleOfAFlip ) {
			ContinueFlip();
		}
		
		// Stored after the checks so the next frame's movement is measured against this frame's
		// root position.
		m_previousPosition = m_drawnObject.Root.transform.position;
	}
	
	void VerifyFlipTarget() {
		if ( FlipTarget != null && FlipTarget.gameObject == null ) {
			FlipTarget = null;	// This means they have destroyed the target drawn object
		}
	}
}
