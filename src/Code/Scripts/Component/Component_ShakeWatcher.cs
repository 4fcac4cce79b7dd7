using UnityEngine;

// This script is here to track shake amount per frame: created so InLevel_UpdatingGems can detect slide/merge state changes.

public class Component_ShakeWatcher : MonoBehaviour {
	public Vector2 ShakeAmountThisFrame = Vector2.zero;

	Vector2 m_lastFramePosition;

	void Start() {
		// Seeds the baseline so the first Update measures from the start position, not from zero.
		RecordPosition();
	}

	void Update() {
		// Local-position change since last frame, e.g. (1,2) to (1.5,2) gives (0.5,0); z is
		// ignored.
		ShakeAmountThisFrame = new Vector2( 
			( gameObject.transform.localPosition.x - m_lastFramePosition.x ),
			( gameObject.transform.localPosition.y - m_lastFramePosition.y )
		);

		RecordPosition();
	}

	void RecordPosition() {
		m_lastFramePosition = new Vector2( gameObject.transform.localPosition.x, gameObject.transform.localPosition.y );
	}	
}
