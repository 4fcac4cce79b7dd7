/*
 * Makes a drawn object spawn loot nearby on a repeating random timer. DrawnObject calls Init to
 * set m_spawnDef. Start then draws the first interval and may attach a progress meter. Update
 * counts down only while a level or home is running outside score puzzles and the object can
 * spawn. TrySpawn spends one spawn charge per successful pulse until none remain, and then the
 * component disables itself.
 */
using UnityEngine;

public class Component_Spawner : MonoBehaviour {

	public SpawnBehaviorDefinition m_spawnDef;

	private DrawnObject m_drawnObject;
	private float 		m_timeToNextSpawn;
	private float 		m_initialTimeToNextSpawn;

	private Component_ProgressMeter m_progressMeter;

	// Initialized by DrawnObject from definition on
	public void Init( DrawnObject drawnObject ) {
		m_drawnObject	= drawnObject;
		m_spawnDef 		= drawnObject.Definition.SpawnDefinition;		
	}

	void Start() {
		ResetSpawnTimer();
		TryAddProgressMeter();
	}

	void ResetSpawnTimer() {
		// Each pulse draws a fresh interval, and the first value is kept so the meter can show the
		// fraction elapsed.
		m_timeToNextSpawn 		 = m_spawnDef.SpawnPulseSecondsRange.Random();
		m_initialTimeToNextSpawn = m_timeToNextSpawn;
	}

	void TryAddProgressMeter() {
		if ( Game.InLevelOrHome && m_spawnDef.ShowProgressBar ) {
			if ( m_drawnObject.HasProgressMeter ) {
				GuiManager.ErrorMessage( "Trying to attach a Spawner Progress Meter to an object that already has a progress meter." );
				return;
			}
			
			m_progressMeter = m_drawnObject.AttachProgressBar( "NGUI_InWorld_ProgressMeter_Emit" );
		}
	}
	
	void Update() {
		if ( Game.IsSimulationPaused() 
		  || !Game.InLevelOrHome
		  || Game.InAnEventArea_Type2_ScorePuzzle 					// no spawning in these puzzles
	    ) {
			return;
		}

		if ( !m_spawnDef.HasInfiniteSpawns && m_drawnObject.m_spawnChargesLeft <= 0 ) {
			// Disabling the component stops Update, so this object spawns nothing more.
			enabled = false;
			return;
		}
		
		if ( m_drawnObject.CanSpawnObjectsRightNow() ) {
			m_timeToNextSpawn -= Time.deltaTime;
			if ( m_timeToNextSpawn <= 0f ) {
				TrySpawn();
			}
			
			UpdateSpawnProgressMeter();
		}	
	}
	
	void UpdateSpawnProgressMeter() {
		if ( m_progressMeter == null ) {
			return;
		}		

		// For example, with 10 s drawn and 4 s left this is (10 - 4) / 10 = 0.6, so the bar fills
		// as the spawn approaches.
		float spawnProgress = 0f + ( ( m_initialTimeToNextSpawn - m_timeToNextSpawn ) / ( m_initialTimeToNextSpawn ) );	// full starts at 'emit now'
		if ( !Mathf.Approximately( m_progressMeter.ProgressBarSlider.value, spawnProgress ) ) {
			m_progressMeter.ProgressBarSlider.value = spawnProgress;
		}
	}
	
	void TrySpawn() {
		// Decide how many to spawn
		int spawnCount = m_spawnDef.SpawnCountPerPulse.Random();
		
		// Holds only the last attempt's result, so the animation and charge apply only when every
		// attempt in the pulse succeeded. A spawn count of zero resets the timer and uses no
		// charge.
		bool spawnSiccessfull = false;
		for ( int index = 0; index < spawnCount; index++ ) {
			spawnSiccessfull = SpawnSomething();
			if ( !spawnSiccessfull ) {
				// Something blocked us stop trying to add more i.e. maybe there was no room for as many as we hoped
				break;
			}			
		}
		
		
		if ( spawnSiccessfull ) {		
			ObjectAnim.PlaySpawnedSomething( m_drawnObject );
			
			if ( !m_spawnDef.HasInfiniteSpawns ) {
				m_drawnObject.m_spawnChargesLeft = m_drawnObject.m_spawnChargesLeft - 1;
			}
		}

		ResetSpawnTimer();
	}

	bool SpawnSomething() {
		if ( m_spawnDef.SpawnNearby_LootTable == null ) {
			return false;
		}
	
		// A null result counts as a failed spawn and ends the pulse's loop.
		DrawnObject newObject = m_spawnDef.SpawnNearby_LootTable.TryDropWithinRadius( m_drawnObject, m_spawnDef.SpawnRadius, !m_spawnDef.SuppressSpawnSwoop );

		if ( newObject != null ) {
			if ( m_spawnDef.SFX_SpawnItem != null ) {
				Singleton<AudioManager>.Instance.PlayAt( m_spawnDef.SFX_SpawnItem, newObject.gameObject );
			}
			else {
				Singleton<AudioManager>.Instance.PlayAt( Singleton<AudioManager>.Instance.SFX_ObjectGrowsOrMiscAppears, newObject.gameObject );
			}
		}
		
		return ( newObject != null );
	}
}
