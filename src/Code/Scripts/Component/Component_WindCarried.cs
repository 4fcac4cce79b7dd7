/*
 * Places a drawn object at a random point in a rectangle derived from screen ratios. While idle
 * and unpaused, it moves rightward at the speed from Init, and it is destroyed once it is far
 * enough right of the board.
 */
using UnityEngine;

public class Component_WindCarried : MonoBehaviour {
	private const float k_killWhenThisFarPastBoardRatio = 0.35f;

	private static Vector2 k_WindDirection = new Vector2( 1f, 0f );

	private DrawnObject m_drawnObject;
	private float		m_speed;
	
	void Awake() {
		m_drawnObject = GetComponent<DrawnObject>();
		
		Rect worldRect = GuiManager.GetWorldSpaceRectOfScreenByRatio( -0.3f, 0.75f, -0.1f, 0.45f );

		// We need to deal with the sprite's size to make sure it ends up on the screen 
		float deltaY = m_drawnObject.transform.localPosition.y + m_drawnObject.Renderer.bounds.size.y;
	
		// deltaY shifts the y range down by the object's local y plus its sprite height.
		m_drawnObject.SetRootPosition( Globals.Random( worldRect.xMin, worldRect.xMax ), Globals.Random( ( worldRect.yMin - deltaY ), ( worldRect.yMax - deltaY ) ) );
	}
	
	public void Init( float speed ) {
		m_speed = speed;
	}

	void Update() {
		if ( !Game.IsSimulationPaused() ) {
			if ( m_drawnObject.Idle() ) {
				m_drawnObject.MoveRootPositionAtSpeedInDirection( k_WindDirection, m_speed );
			}

			CheckForDeath();		
		}
	}

	void CheckForDeath() {
		float x = m_drawnObject.X;
		// For example, bounds max x 10 and width 20 give 10 + 0.35 * 20 = 17.
		float maxX = Singleton<Board>.Instance.m_bounds.max.x + k_killWhenThisFarPastBoardRatio * Singleton<Board>.Instance.m_bounds.size.x;
		
		if ( x > maxX ) {
			m_drawnObject.DestroyDrawnObject();
		}
	}
}
