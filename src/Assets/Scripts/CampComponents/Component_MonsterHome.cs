/*
 * Manages the dragons inside one home building, kept in two lists: Sleepers, a queue woken one at
 * a time on a timer, and Relaxers, which leave at random. Each frame, Update makes the front
 * sleeper currentSleeper. TrySetNextSleeper then starts or restarts the shared
 * sleepAppointmentFinishTime for SleepSeconds, and when it finishes, SleeperDone releases that
 * dragon so the next frame picks the next one. Every departure goes through ExitHome, while
 * callers keep the lists in order. A premium speed-up sets m_spedUp, and the next sleeper update
 * wakes everyone with a capped bonus. Save data stores occupant GUIDs and the appointment, and
 * Start or UnSuspended credits time elapsed while away.
 */
using UnityEngine;
using System.Collections.Generic;
using System; 
using BrataRen;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI; 

/// <summary>
/// Component that belongs to the GameObject part of a MonsterHouse
/// </summary>
public class Component_MonsterHome : MonoBehaviour
{
	
	//
	// Editor-Assigned
	//
	
	public GameObject m_doorLocator;
	public GameObject m_chimneyLocator;


	//
	// Public Static
	//

	public static Component_MonsterHome FocusedHome = null; //only applicable in Manual Sleep Control mode


	//
	// Public
	//

	public List<Monster> Sleepers = new List<Monster>();
	public List<Monster> Relaxers = new List<Monster>();

	/// <summary>
	/// The cast truncates, so a Strength of 3.9 gives a capacity of 3.
	/// </summary>
	public int SoftCapacity  // "Soft" differentiates it from Spine's "Capacity" field, which also refers to the Electrical Capacity of these structures.
	{
		get { return (int) m_drawnObject.Strength; } // Strength is part of the DrawnObject class.
	}

	/// <summary>
	/// With capacity 3 and three sleepers this is false. EnterHome adds sleepers without consulting
	/// it, so callers must check it first.
	/// </summary>
	public bool HasSleepSpace { get { return Sleepers.Count < SoftCapacity; } }

	[HideInInspector]
	public DrawnObject m_drawnObject;

	[HideInInspector]
	public Monster currentSleeper;



	//
	// Private
	//

	private int m_ellispisCount;
	private int m_speedUpCost;
	/// <summary>
	/// Captured when the speed-up button is clicked and charged on confirm, so the price shown in
	/// the dialog is the price paid even though the remaining time keeps shrinking in between.
	/// </summary>
	private int m_agreedUponSpeedUpCost = 1; //don't want to risk local var being zero-initted.
	
	
	[HideInInspector]
	public TimeStamp sleepAppointmentFinishTime;	
	/// <summary>
	/// Each time it completes, Update_Sleepers advances the dot count on the sleep header.
	/// </summary>
	public Timer m_ellipsisTimer = new Timer(1.4f);


	private Component_ProgressMeter m_progressMeter;
	private Component_ProgressMeterRider m_progressMeterRider;
    
	/// <summary>
	/// Set by Event_SpeedUpConfirmed and consumed by Update_Sleepers. Update runs Update_Sleepers
	/// only while at least one sleeper is present, so the flag stays set until then.
	/// </summary>
	private bool m_spedUp;
	private const int k_BONUS_WORK_CAPACITY_WHEN_PAYING_TO_WAKE = 100;
	private const int k_NEW_PLAYER_BONUS_OVERALL_WORK_CAPACITY = 35;
	private const int k_NEW_PLAYER_BONUS_ENDS_AT_DRAGON_POWER = 10;
	private const int k_BONUS_WORK_CAPACITY_CAP_PER_DRAGON = 15;

	/// <summary>
	/// Premium currency per minute left on the current sleeper. For example, 10 minutes left costs
	/// 5 before queued sleepers are added.
	/// </summary>
	private float m_speedUpCostPerMinute = 0.5f; //see GetSpeedUpCost()
    
	private ParticleSystem m_zzzParticles;
	private ParticleSystem m_chimneySmoke;

	/// <summary>
	/// Prevent the more than one Monster Home sound effect from playing per frame
	/// </summary>
	private bool m_playedEnterExitSoundThisFrame;

	
    
	/// <summary>
	/// Created in Start only in manual wake/sleep mode for non-icon homes. Otherwise it stays null
	/// and UpdateSleepControl does nothing.
	/// </summary>
	GameObject m_sleepControl;
    

	// Properties
	//

	public float SleepSeconds
	{
		get
		{
			// FloatRegister2 is read as minutes and shortened by a percentage. For example, 10
			// minutes with a 20 percent reduction gives 600 * 0.8 = 480 seconds. Callers that
			// build appointments truncate this to int.
			return (m_drawnObject.Definition.FloatRegister2 * 60) * (1f - (GGAlarmClockManager.GetSleepReduction() / 100f));
		}
	}



	/// <summary>
	/// Both label properties return null until a progress meter rider exists. UpdateProgressMeter
	/// checks only ProgressBar_Time before writing both.
	/// </summary>
	UILabel ProgressBar_Header
	{
		get
		{
			if (m_progressMeterRider != null)
			{
				return m_progressMeterRider.OptionalLabel_1;
			}
			
			return null; 
		}
	}



	UILabel ProgressBar_Time
	{
		get
		{
			if (m_progressMeterRider != null)
			{
				return m_progressMeterRider.OptionalLabel_2;
			}
			
			return null;
		}
	}


	/// <summary>
	/// Indexed by m_ellispisCount, which cycles 0 to 3.
	/// </summary>
	static string[] k_ellipses = new string[]{ "", ".", "..", "..." };


	//
	// Lifecycle
	//
	
	void Awake ()
	{
		// Cached here because almost every other member, including InitFromSaveData and EnterHome,
		// reads it.
		m_drawnObject = GetComponent<DrawnObject>();
	}


	void Start()
	{
		// A loaded home credits sleep cycles that passed while the game was closed. This only does
		// something if InitFromSaveData already restored the appointment.
		if (m_drawnObject.LoadedFromSave) 
		{
			CheckForAppointmentProgress();
		}

		if( MergeDragonsAppConfig.MANUAL_WAKE_SLEEP_ENABLED &&
		    ! m_drawnObject.IsIcon )
		{
			// The control is parented to the in-world UI root and raised to the top of the
			// building before being attached to this home.
			m_sleepControl = GameObject.Instantiate( PrefabDB.GetPrefab( "NGUI_DragonSleepControl" ), Board.InWorldUIRoot.transform ) as GameObject;
			Component_DragonSleepControl dragonSleep = m_sleepControl.GetComponent<Component_DragonSleepControl>();
			dragonSleep.PositionOffset.y = m_drawnObject.m_originalHeightOffsetToTop;
			dragonSleep.AttachTo( this );
		}
	}



	void TryStartSleepParticles()
	{
		if (m_zzzParticles == null)
		{
			// The first call builds the effect at the door. Later calls only restart a stopped
			// system, and Clear discards leftover particles before replaying.
			GameObject particleObject = Globals.CreateFromPrefabAt("ParticleRoot_Zzz", m_doorLocator.transform.position);
			m_zzzParticles = particleObject.GetComponentInChildren<ParticleSystem>();
			//parent in heirarchy keeps particles locked to the drawn object
			m_zzzParticles.transform.parent = m_doorLocator.transform;
		}
		else if (m_zzzParticles.isStopped)
		{
			m_zzzParticles.Clear();
			m_zzzParticles.Play();
		}
	}



	void TryStopSleepParticles()
	{
		// Unity's object truth test also treats a destroyed particle system as absent.
		if (m_zzzParticles && m_zzzParticles.isPlaying)
		{
			m_zzzParticles.Stop();
		}
	}



	void TryStartSmokeParticles()
	{
		if (m_chimneySmoke == null)
		{
			GameObject particleObject = Globals.CreateFromPrefabAt("ParticleRoot_ChimneySmoke", m_chimneyLocator.transform.position);
			m_chimneySmoke = particleObject.GetComponentInChildren<ParticleSystem>();
			//parent in heirarchy keeps particles locked to the drawn object
			m_chimneySmoke.transform.parent = m_chimneyLocator.transform;
		}
		else if (m_chimneySmoke.isStopped)
		{
			m_chimneySmoke.Clear();
			m_chimneySmoke.Play();
		}
	}



	void TryStopSmokeParticles()
	{
		if (m_chimneySmoke && m_chimneySmoke.isPlaying)
		{
			m_chimneySmoke.Stop();
		}
	}



	void CheckForAppointmentProgress()
	{
		if (sleepAppointmentFinishTime == null)
		{
			return;
		}

		// The returned count is used directly as the number of sleepers to wake. Zero means
		// nothing to credit, and a negative count is reported and ignored.
		int cyclesNum = sleepAppointmentFinishTime.Appointment_GetElapsedCycles((int) SleepSeconds, true);
		if (cyclesNum == 0)
		{
			return;
		}
		
		if (cyclesNum < 0)
		{
			GuiManager.ErrorMessage("Energy Appointment wants to credit the player with negative energy. Something is wrong!");
			return;
		}
		
		Wake_N_Sleepers(cyclesNum);
	}



	/// <summary>
	/// The sound flag is reset first, so EnterHome and ExitHome calls after this point in the frame
	/// share a single enter/exit sound.
	/// </summary>
	void Update ()
	{
		//reset this var
		m_playedEnterExitSoundThisFrame = false;

		//update sleepers
		if (Sleepers.Count > 0)
		{
			Update_Sleepers();
		}
		
		//update relaxers
		if (Relaxers.Count > 0)
		{
			Update_Relaxers();
		}
		
		//handle particles
		Update_Particles();
		
		// The meter and sleep control are refreshed after the occupant updates, so they reflect
		// anyone who left this frame.
		UpdateProgressMeter();

		UpdateSleepControl();
	}



	void Update_Particles()
	{
		if (Sleepers.Count > 0)
		{
			TryStartSleepParticles();
		}
		else
		{
			TryStopSleepParticles();
		}
		
		if (Relaxers.Count > 0)
		{
			TryStartSmokeParticles();
		}
		else
		{
			TryStopSmokeParticles();
		}
	}



	void Update_Relaxers()
	{
		//motivation behind preventing eject when 2+ relax: if you want a particular dude, you don't want to have to spam tap the house to get him to come out
		if (Monster.WouldBoardBeTooFullOfActiveMonstersWithNMore(1) == false &&
			Globals.Chance(0.05f))
		{
			EjectARelaxer(false);
		}
	}



	/// <summary>
	/// Relaxers leave oldest first. Each one wanders after exiting, and a greeting shout plays half
	/// the time.
	/// </summary>
	public void EjectARelaxer(bool tryShout)
	{
		if (Relaxers.Count == 0)
		{
			return; 
		}
		
		Monster monster = Relaxers[0];
		Relaxers.RemoveAt(0);
		ExitHome( monster, true, true );
		
		//play a shout
		if (Globals.Chance(0.5f))
		{
			Shouts.Shout(ShoutCategoryID.Hi, ShoutPrefabID.FloatingTextPro_ShoutYelloPurple, monster);
		}
	}
	
	
	
	/// <summary>
	/// Tapping the building releases at most one relaxer per tap.
	/// </summary>
	public void Tapped()
	{
		//try to get them out
		EjectARelaxer(true);
	}





	/// <summary>
	/// The sped-up path wakes the whole queue and returns early, skipping the timer and ellipsis
	/// work. Otherwise it either picks the next sleeper or checks the current one's timer.
	/// </summary>
	void Update_Sleepers()
	{
		if (m_spedUp)
		{
			SpedUp_WakeAllDragons();
			UpdateProgressMeterPresence();
			return;
		}
		
		if (currentSleeper == null)
		{
			TrySetNextSleeper();
		}
		else
		{
			Update_Sleeper();
		}
		
		
		//ellipses particles
		m_ellipsisTimer.Update(Time.deltaTime);
		if (m_ellipsisTimer.Done)
		{
			// Cycles 0, 1, 2, 3, 0, matching the four entries of k_ellipses.
			m_ellispisCount++;
			m_ellispisCount %= 4;
			m_ellipsisTimer.Reset();
		}
	}



	/// <summary>
	/// The total is taken before the lists are cleared. Sleepers exit without wandering, relaxers
	/// exit wandering, and the meter is removed because no sleeper remains.
	/// </summary>
	public int EjectAllMonstersWithoutRest()
	{
		int numberOfMonstersEjected = Sleepers.Count + Relaxers.Count;
		
		//remove sleepers
		foreach (Monster sleeper in Sleepers)
		{
			//we don't update his current work capacity, because he didn't
			//rest fully.  This is admittedly exploitable, but the time you
			//would need to fully exploit, is merely a few frames of delay,
			//as the Monster's collider won't be active while the monster is
			//in the home, thus he will become active very soon after being removed.
			ExitHome(sleeper, true, false);
		}
		// The lists are cleared after each loop because removing inside a foreach over a List
		// throws InvalidOperationException.
		Sleepers.Clear();
		currentSleeper = null;
		
		foreach (Monster relaxer in Relaxers)
		{
			ExitHome(relaxer, true, true);
		}
		Relaxers.Clear();

		UpdateProgressMeterPresence();
		
		return numberOfMonstersEjected;
	}


	/// <summary>
	/// Relaxers are checked before sleepers. A mismatched HomeCurrentlyInside is only reported, and
	/// the removal still happens.
	/// </summary>
	public void ForceDragonOutOfHome( Monster dragon, bool spreadOut = true, bool setToWander = true )
	{
		if( Relaxers.Contains( dragon ) )
		{
			if( dragon.HomeCurrentlyInside != this )
			{
				GuiManager.ErrorMessage("Trying to force a dragon out of a home that the Monster.HomeCurrentlyInside doesn't think it's in." );
			}
		
			Relaxers.Remove( dragon );
			ExitHome( dragon, spreadOut, setToWander );
		}
		else if( Sleepers.Contains( dragon ) )
		{
			if( dragon.HomeCurrentlyInside != this )
			{
				GuiManager.ErrorMessage("Trying to force a dragon out of a home that the Monster.HomeCurrentlyInside doesn't think it's in." );
			}

			// Clearing currentSleeper lets the next Update call TrySetNextSleeper, which restarts
			// the appointment for the new front sleeper.
			if( currentSleeper == dragon )
			{
				currentSleeper = null;
			}

			Sleepers.Remove( dragon );
			ExitHome( dragon, spreadOut, setToWander );
			UpdateProgressMeterPresence();
		}
		else
		{
			GuiManager.ErrorMessage("Trying to force a dragon out of a home that it's not in." );
		}
	}


	/// <summary>
	/// Returns how many dragons were woken, all with a full refresh and no wandering.
	/// </summary>
	public int WakeAllSleepers()
	{
		int numSleepers = Sleepers.Count;
		foreach (Monster sleeper in Sleepers)
		{
			sleeper.RefreshWorkCapacity(0); //full wake up, reset it to full
			ExitHome(sleeper, true, false);
		}
		Sleepers.Clear();
		currentSleeper = null;
		
		UpdateProgressMeterPresence();

		return numSleepers;
	}
	
	
	
	/// <summary>
	/// Example: 20 monsters give 100 / 20 = 5. A total dragon power of 4 adds (10 - 4) / 10 * 35 /
	/// 20 = 1.05, truncated to 1, plus 1, giving 2. That makes 7 per dragon, below the cap of 15.
	/// The meter is updated by the caller, Update_Sleepers.
	/// </summary>
	public void SpedUp_WakeAllDragons()
	{
		int bonusWorkCapacityPerDragonNormally = CalculateBonusWorkCapacityPerDragonForPurchaseWakeAll(Sleepers.Count);
		int bonusWorkCapacityPerDragonForNewUsers = GetNewPlayerBonusEnergyForSingleDragon();
		int finalBonusWorkCapacityPerDragon = bonusWorkCapacityPerDragonNormally + bonusWorkCapacityPerDragonForNewUsers;
		
		if( finalBonusWorkCapacityPerDragon > k_BONUS_WORK_CAPACITY_CAP_PER_DRAGON )
		{
			finalBonusWorkCapacityPerDragon = k_BONUS_WORK_CAPACITY_CAP_PER_DRAGON;
		}
		
		foreach (Monster sleeper in Sleepers)
		{
			sleeper.RefreshWorkCapacity(finalBonusWorkCapacityPerDragon);
			ExitHome( sleeper, true, false );
		}
		
		Sleepers.Clear();
		currentSleeper = null;
		m_spedUp = false;
        
		FloatingText.CreateInfoText(I2.Loc.ScriptLocalization.Script.Info_BonusEnergy, InfoTextColorID.Green, m_drawnObject);
	}



	//Sleep involves four values:
	// - Bonus work capacity
	// - Time bar length
	// - Cost to wake
	// - Amount of work capacity given for single dragon wake

	int CalculateBonusWorkCapacityPerDragonForPurchaseWakeAll( int forNumDragons )
	{
		// Returns 0 when there are no monsters or no dragons, which also avoids dividing by zero.
		if( Monster.NumMonsters == 0 ||
		    forNumDragons == 0 )
		{
			return 0;
		}
		
		// The 100 bonus points are spread over all monsters, then clamped to 1..15. For example, 3
		// monsters give 33, which becomes 15, and 150 monsters give 0, which becomes 1.
		int finalValue = (int) ((float) k_BONUS_WORK_CAPACITY_WHEN_PAYING_TO_WAKE / (float) Monster.NumMonsters);

		finalValue = Mathf.Max( 1, finalValue );
		finalValue = Mathf.Min( k_BONUS_WORK_CAPACITY_CAP_PER_DRAGON, finalValue );
		
		return finalValue;
	}



	int GetNewPlayerBonusEnergyForSingleDragon()
	{
		if( Monster.NumMonsters == 0 ||
		    DrawnObject.TotalDragonPower >= k_NEW_PLAYER_BONUS_ENDS_AT_DRAGON_POWER )
		{
			return 0;
		}
		
		// The bonus shrinks linearly as total dragon power rises toward 10 and is shared among all
		// monsters. The +1 gives every qualifying player at least 1.
		int finalValue = (int) ((float) ( k_NEW_PLAYER_BONUS_ENDS_AT_DRAGON_POWER - DrawnObject.TotalDragonPower ) / (float) 10 * k_NEW_PLAYER_BONUS_OVERALL_WORK_CAPACITY / (float) Monster.NumMonsters) + 1;
		
		finalValue = Mathf.Min( k_BONUS_WORK_CAPACITY_CAP_PER_DRAGON, finalValue );
		return finalValue;
	}



	/// <summary>
	/// Wakes from the front of the queue and stops once numToWake dragons have left, or when the
	/// queue runs out. Returns the dragons that left.
	/// </summary>
	public List<Monster> Wake_N_Sleepers(int numToWake, int bonusEnergy = 0)
	{
		List<Monster> monsters = new List<Monster>();

		if (numToWake == 0)
		{
			return monsters; 
		}

		foreach (Monster sleeper in Sleepers)
		{
			sleeper.RefreshWorkCapacity(bonusEnergy); //normal wake, give "extra" energy
			ExitHome(sleeper, true, false);
			
			monsters.Add(sleeper);
			
			if (monsters.Count >= numToWake)
			{
				break; 
			}
		}


		//removing while iterating is bad, thus the "journal of things to remove"
		foreach (Monster monster in monsters)
		{
			Sleepers.Remove(monster);
		}


		// The new front sleeper becomes current directly, so the appointment is not restarted
		// here.
		currentSleeper = (Sleepers.Count > 0) ? Sleepers[0] : null;
		UpdateProgressMeterPresence();


		return monsters;
	}



	/// <summary>
	/// After SleeperDone clears currentSleeper, the meter is detached this frame and recreated on a
	/// later frame once TrySetNextSleeper has picked the next sleeper.
	/// </summary>
	void Update_Sleeper()
	{
		if (sleepAppointmentFinishTime != null && sleepAppointmentFinishTime.Done)
		{
			SleeperDone();
		}
		
		UpdateProgressMeterPresence();
	}



	/// <summary>
	/// The meter exists only while there is a current sleeper. Creating it wires the speed-up
	/// button and may show the rewarded video overlay. The early return means one call never both
	/// creates and destroys it.
	/// </summary>
	void UpdateProgressMeterPresence()
	{
		if (m_progressMeter == null)
		{
			//should we spawn one?
			if (currentSleeper != null && Sleepers.Count > 0)
			{
				m_progressMeter = m_drawnObject.AttachProgressBar("NGUI_InWorld_ProgressMeter_Sleep");
				m_progressMeterRider = m_progressMeter.ProgressBar.GetComponent<Component_ProgressMeterRider>();
				
				m_progressMeter.TryInitSpeedUpButton(Event_SpeedUpClicked);

				UpdateMonsterHomeRewardedVideoOverlay();
			}
			return;
		}
		else
		{
			//should we destroy it?
			if (currentSleeper == null || Sleepers.Count == 0)
			{
				if (m_progressMeter != null)
				{
					m_progressMeter.DetachProgressBar();
					m_progressMeter = null;
					m_progressMeterRider = null;
				}
			}
		}
	}



	/// <summary>
	/// Progress is the elapsed fraction: with SleepSeconds 480 and 120 seconds left it is 0.75.
	/// Labels are rewritten only when the slider value changes, so the ellipsis moves along with
	/// progress.
	/// </summary>
	void UpdateProgressMeter()
	{
		//shouldn't be here
		if (m_progressMeter == null || sleepAppointmentFinishTime == null)
		{
			return; 
		}
		
		//progress bar
		float secondsLeft = sleepAppointmentFinishTime.SecondsLeft;
		float progressAmount = (SleepSeconds - secondsLeft) / SleepSeconds;
		if (!Mathf.Approximately(m_progressMeter.ProgressBarSlider.value, progressAmount))
		{
			m_progressMeter.ProgressBarSlider.value = progressAmount;
		
			//header time
			string timeString = Timer.GetDisplayString(secondsLeft, false);
			string header = I2.Loc.ScriptLocalization.Script.Sleeping + k_ellipses[m_ellispisCount];
			if (Sleepers.Count > 1)
			{
				// For example, three sleepers show "(3) " before the localized sleeping text.
				header = "(" + Sleepers.Count + ") " + header; 
			}
			
			// some changes to prefab has changed the order of these labels, so let's just make this more resiliant to such changes in the future
			if (ProgressBar_Time != null)
			{
				ProgressBar_Time.text = timeString;
				ProgressBar_Header.text = header;
			}
		}
		
	}
	
	/// <summary>
	/// Only homes that built a sleep control take part. If nothing is focused, Monster picks a
	/// home, and then only the focused home shows its control.
	/// </summary>
	void UpdateSleepControl()
	{
		if( m_sleepControl != null )
		{
			if( FocusedHome == null )
			{
				Monster.SetHomeFocus();
			}

			m_sleepControl.SetActive( FocusedHome == this );
		}
	}



	/// <summary>
	/// Established players get a bonus of 0 here. The dragon exits at the door without spreading
	/// out, and it is set to wander only when the board is already too full. The appointment is not
	/// reset; TrySetNextSleeper does that on a later frame.
	/// </summary>
	void SleeperDone()
	{
		//undo increase resulting from restorative effect of sleep
		int bonusWorkCapacityForNewUsers = GetNewPlayerBonusEnergyForSingleDragon();
		currentSleeper.RefreshWorkCapacity( bonusWorkCapacityForNewUsers );

		Sleepers.Remove(currentSleeper);

		//move would board be too full?
		bool wouldBoardBeTooFull = Monster.IsBoardTooFullOfActiveMonsters(); //no "with n more", because we just
		//removed one from sleepers, and that has already happened.
		ExitHome(currentSleeper, false, wouldBoardBeTooFull);
		
		currentSleeper = null;
	}



	/// <summary>
	/// The front of the queue becomes current, and the appointment is created the first time or
	/// reset afterwards to a full SleepSeconds, truncated to whole seconds.
	/// </summary>
	void TrySetNextSleeper()
	{
		if (Sleepers.Count == 0)
		{
			return;
		}

		currentSleeper = Sleepers[0];
		
		//reset assess appointment
		if (sleepAppointmentFinishTime == null)
		{
			sleepAppointmentFinishTime = new TimeStamp((int) SleepSeconds);
		}
		else
		{
			sleepAppointmentFinishTime.ResetTo((int) SleepSeconds);
		}
	}



	/// <summary>
	/// Call this when a creature (dragon) is ready to enter and hide out in this home
	/// </summary>
	public void EnterHome(Monster monster, HomeEnterReasonID reason, bool loadedFromSave)
	{
		// During a load, the first sleeper becomes current at once if a saved appointment exists.
		// That stops TrySetNextSleeper from resetting the restored timer.
		switch (reason)
		{
		case HomeEnterReasonID.Sleep:
			Sleepers.Add(monster);
			
			if (loadedFromSave && Sleepers.Count == 1 && sleepAppointmentFinishTime != null)
			{
				currentSleeper = monster;
			}
                
			break;
		case HomeEnterReasonID.Relax:
			Relaxers.Add(monster);
                
			//game tips
			TomeTip.ShowGameTip(GameTipTypeID.Tip_DragonsChill);
                
			break;

		default:
			GuiManager.ErrorMessage("Unhandled HomeEnterReasonID in EnterHome: " + reason);
			break;
		}
        
        
		//
		// Shared by all
		//
        
		//parenting and activation
		monster.HomeCurrentlyInside = this;
		// The dragon is hidden while inside. ExitHome reactivates it.
		monster.SetActiveState(false);

        
		//SFX
		if (m_playedEnterExitSoundThisFrame == false && Game.Instance.CurrentLevel.LoadComplete) 
		{
			// No sound plays until the level has finished loading, so restoring many occupants
			// stays silent.
			Singleton<AudioManager>.Instance.PlayAt(Singleton<AudioManager>.Instance.SFX_MonsterEnterHome, m_drawnObject.Root);
			m_playedEnterExitSoundThisFrame = true;
		}
        
        
		//
		// Post-Create-only Stuff
		//

		if (loadedFromSave == false && Game.Instance.CurrentLevel.LoadComplete) 
		{
			//stop moving towards home (only really useful for relaxers, but doesn't hurt sleepers)
			Tween.StopTweensOn(monster);

			//what about game tips that show when all are asleep?
			ShowSleepGameTips();
			
			// Tween stopping, tips and the video overlay apply only to live entries, not to
			// restored occupants.
			UpdateMonsterHomeRewardedVideoOverlay();
		}
        
        
	}
    
	/// <summary>
	/// Acts only once no monster is active. In manual mode it needs 5 or more sleepers in this
	/// home. Otherwise it tries the all-asleep tip above one sleeper, then the many-sleep tip at 5
	/// or more. If no tip was shown, it shows the asleep headline, fades the music and notifies
	/// wind loot.
	/// </summary>
	void ShowSleepGameTips()
	{
		//only show these tips once level finishes loading, and active monsters is zero
		if (Monster.ActiveMonsters.Count != 0)
		{
			return; 
		}
		
		//show all asleep only if there's at least two sleepers
		bool showed = false;
		
		if( MergeDragonsAppConfig.MANUAL_WAKE_SLEEP_ENABLED )
		{
			if (Sleepers.Count >= 5)
			{
				showed = TomeTip.ShowGameTip(GameTipTypeID.Tip_WakeTest_AllAsleep);
			}
		}
		else
		{
			if (Sleepers.Count > 1)
			{
				showed = TomeTip.ShowGameTip(GameTipTypeID.Tip_AllAsleep);
			}
			
			if (showed == false &&
			    Sleepers.Count >= 5)
			{
				showed = TomeTip.ShowGameTip(GameTipTypeID.Tip_ManySleep);
			}
		}
		
		if (showed == false)
		{
			Singleton<InLevel_UIEventHandler>.Instance.Headline_DragonsAsleep_Transitioner.Show(false ); 
			Singleton<InLevel_UIEventHandler>.Instance.Headline_DragonsAsleep_WorldMapArrowReminder.Show();
			
			MusicManager.AudioPlayer.FadeOut(5, 0, true);

			if (Game.Instance.CurrentLevel.Data.WindLootData != null)
			{
				Game.Instance.CurrentLevel.Data.WindLootData.AllCampMonstersAsleep();
			}
		}
	}
    
    
	/// <summary>
	/// Unlike Wake_N_Sleepers, losing the current sleeper here picks and restarts the next one
	/// immediately, so the meter can update in the same call.
	/// </summary>
	public void ForceWakeUpDragon(Monster monster)
	{
		monster.RefreshWorkCapacity(0);//full wake up, reset it to full
		ExitHome( monster, true, false );
        
		Sleepers.Remove(monster);
		if (currentSleeper == monster)
		{
			currentSleeper = null;
            
			//this should result in another monster becoming the current sleeper
			TrySetNextSleeper();

			UpdateProgressMeterPresence();
		}
        
		FloatingText.CreateInfoText( string.Format( I2.Loc.ScriptLocalization.Script.Rewarded_Woke_Up_N_Dragons, 1 ), InfoTextColorID.Blue, m_drawnObject);
	}

	/// <summary>
	/// Sleepers get only the new-player bonus, relaxers get a refresh of 0, and none of them
	/// wanders after leaving.
	/// </summary>
	public void ForceWakeAllDragons()
	{
		foreach (Monster monster in Sleepers)
		{
			monster.RefreshWorkCapacity(GetNewPlayerBonusEnergyForSingleDragon());
			ExitHome(monster, true, false);
		}

		Sleepers.Clear();
		currentSleeper = null;

		UpdateProgressMeterPresence();

		foreach (Monster monster in Relaxers)
		{
			monster.RefreshWorkCapacity(0);//full wake up, reset it to full
			ExitHome(monster, true, false);
		}
		Relaxers.Clear();
	}
    
    
	/// <summary>
	/// sleepAppointmentFinishTime must be non-null here. With more than 60 seconds left, every
	/// sleeper is a candidate and the highest WorkCapacity wins, with earlier sleepers keeping
	/// ties. Otherwise only currentSleeper qualifies. Returns null with no sleepers.
	/// </summary>
	public Monster GetBestMonster()
	{
		Monster bestMonster = null;
        
		bool skipCurrentSleeper = sleepAppointmentFinishTime.Appointment_SecondsUntil() > 60;
        
		foreach (var monster in Sleepers)
		{
			if (currentSleeper == monster || skipCurrentSleeper)
			{
				if (bestMonster == null)
				{
					bestMonster = monster;
				}
				else
				{
					if (monster.MonsterDef.WorkCapacity > bestMonster.MonsterDef.WorkCapacity)
					{
						bestMonster = monster;
					}
				}
			}
		}
        
		return bestMonster;
	}



	/// <summary>
	/// Runs ForceWakeAllDragons on every home in the level, and does nothing when no home category
	/// exists.
	/// </summary>
	public static void AwakeAllDragons()
	{
		List<Component_MonsterHome> allHomes = GetAllMonsterHomes();

		if(allHomes == null)
		{
			return;
		}

		foreach(Component_MonsterHome home in allHomes)
		{
			home.ForceWakeAllDragons();
		}
	}
    
    
	/// <summary>
	/// Stops if rewarded video is disabled, any monster is still active, or today's watch limit is
	/// used. Otherwise it needs an available ad and no other video button showing before choosing a
	/// home across the level.
	/// </summary>
	private static void UpdateMonsterHomeRewardedVideoOverlay()
	{
		if (!MergeDragonsAppConfig.REWARDED_VIDEO_ENABLED || 
		    Monster.ActiveMonsters.Count > 0) //all asleep
		{
			return; 
		}

		// For example, with a threshold of 3 and 3 watches the difference is 0, so no overlay is
		// shown.
		if (MergeDragonsAppConfig.RV_DRAGON_SLEEP_DAILY_THRESHOLD - Game.Instance.player.rvDragonSleepWatchCount <= 0)
		{
			return; 	
		}

		//is an ad already showing?
		bool canShowVideo = GGAds.CanShowRewardedVideo();
		bool activeRewardedVideoExists = Component_SleepingBar.activeRewardedVideoButton != null;
		if (canShowVideo == true && activeRewardedVideoExists == false)
		{
			//show the HUGE overlay AdTile on a Dragon's SleepBar
			List<Component_MonsterHome> allHomes = GetAllMonsterHomes();
			Component_MonsterHome videoCanditateHome = GetRewardedVideoCandidateHome(allHomes);	
			if (videoCanditateHome != null)
			{
				ShowRewardedVideoOverlay(videoCanditateHome);
			}
		}
		
	}



	/// <summary>
	/// Needs the candidate's progress meter to exist, and shows nothing in manual wake/sleep mode.
	/// </summary>
	private static void ShowRewardedVideoOverlay(Component_MonsterHome videoCanditateHome)
	{
		Component_ProgressMeterRider progressMeterRider = videoCanditateHome.m_progressMeterRider;
		
		if (progressMeterRider == null)
		{
			return; 
		}
		
		Component_SleepingBar sleepBar = progressMeterRider.GetComponent<Component_SleepingBar>();
		if (sleepBar != null)
		{
			if( !MergeDragonsAppConfig.MANUAL_WAKE_SLEEP_ENABLED )
			{
				sleepBar.ShowRewardedVideoButton(videoCanditateHome);
			}
		}
	}


	
	/// <summary>
	/// Collects every sleeper in the level mapped to its home, then sorts by WorkCapacity from high
	/// to low. It returns the home of the first one whose appointment has more than 60 seconds
	/// left. Dictionary.Add throws if a monster appears in two homes.
	/// </summary>
	private static Component_MonsterHome GetRewardedVideoCandidateHome(List<Component_MonsterHome> allHomes)
	{
		if (allHomes == null)
		{
			return null; 
		}

		List<Monster> allSleepers = new List<Monster>();
		Dictionary<Monster, Component_MonsterHome> monsterToHomeMap = new Dictionary<Monster, Component_MonsterHome>();
		foreach (Component_MonsterHome home_i in allHomes)
		{
			if (home_i.Sleepers.Count > 0)
			{
				allSleepers.AddRange(home_i.Sleepers);
			}

			foreach (Monster monster in home_i.Sleepers)
			{
				monsterToHomeMap.Add(monster, home_i);
			}

		}

		//sort by dragon power descending
		allSleepers.Sort(
		 	delegate(Monster d1, Monster d2) 
			{
			    return d2.MonsterDef.WorkCapacity.CompareTo(d1.MonsterDef.WorkCapacity); 
			} );

		//select the first monster that's asleep for some time
		foreach (Monster monster_i in allSleepers)
		{
			if (monsterToHomeMap.ContainsKey(monster_i))
			{
				Component_MonsterHome home_i = monsterToHomeMap[monster_i];
				if (home_i.sleepAppointmentFinishTime != null && home_i.sleepAppointmentFinishTime.Appointment_SecondsUntil() > 60)
				{
					return home_i; 
				}
			}
		}

		return null; 
	}



	/// <summary>
	/// Returns null rather than an empty list when the category is missing, and skips drawn objects
	/// without this component.
	/// </summary>
	public static List<Component_MonsterHome> GetAllMonsterHomes()
	{
		//get all monster homes
		if (!DrawnObject.CategoryObjects.ContainsKey(CategoryID.MonsterHouse))
		{
			return null; 
		}
		
		List<DrawnObject> objects = DrawnObject.CategoryObjects[CategoryID.MonsterHouse];
		if (objects == null)
		{
			return null; 
		}
		
		List<Component_MonsterHome> homes = new List<Component_MonsterHome>();
		foreach (DrawnObject home in objects)
		{
			Component_MonsterHome component = home.GetComponent<Component_MonsterHome>();
			if (component != null)
			{
				homes.Add(component); 
			}
		}
		
		return homes;
	}
    
    
	/// <summary>
	/// Leaves both occupant lists untouched, so callers must remove the monster themselves. The
	/// monster is reactivated at the door, plays its appear animation and is released from the
	/// home. With spreadOut it moves to a free cell.
	/// </summary>
	public void ExitHome(Monster monster, bool spreadOut, bool setToWander)
	{
		ObjectAnim.PlaySpawnedSomething(m_drawnObject);

		//SFX
		if (m_playedEnterExitSoundThisFrame == false) 
		{
			Singleton<AudioManager>.Instance.PlayAt(Singleton<AudioManager>.Instance.SFX_MonsterExitHome, m_drawnObject.Root);
			m_playedEnterExitSoundThisFrame = true;
		}
        
        
		//prepare the drawn object for exit
		monster.SetActiveState(true);
		monster.SetDrawnPosition(m_doorLocator.transform.position);
        
        
		//play the appear animation
		ObjectAnim.PlayNewObjectAppear(monster, true);

		
		//move it forward
		monster.ExitedHome(setToWander, m_drawnObject);

		
		//housecleaning
		monster.HomeCurrentlyInside = null;
        

		//move it to a good "spread out" position, if applicable
		if (spreadOut)
		{
			Globals.SwoopDropToFreeMetaCell(monster);
		}
        
        
		//try and start some music
		Singleton<MusicManager>.Instance.TryStartOrContinueTrack();
        
        
	}
    
    
	/// <summary>
	/// Example: 600 seconds left and 3 sleepers with SleepSeconds 480 give 0.5 * 10 + 2 * 8 = 21.
	/// Results at or below zero become 1, so 0 is returned only when the home is empty.
	/// </summary>
	int GetSpeedUpCost()
	{
		if (Sleepers.Count == 0)
		{
			return 0; 
		}

		int cost = (int) (m_speedUpCostPerMinute * (sleepAppointmentFinishTime.SecondsLeft / 60) + 
		                  (Sleepers.Count - 1) * (SleepSeconds / 60));
		if (cost <= 0)
		{
			cost = 1;
		}
		return cost; 
	}

	
	/// <summary>
	/// A cost of 0 means there are no sleepers. It is logged and no dialog is shown. The dialog's
	/// confirm button calls Event_SpeedUpConfirmed.
	/// </summary>
	public void Event_SpeedUpClicked()
	{
		m_agreedUponSpeedUpCost = GetSpeedUpCost();
		if (m_agreedUponSpeedUpCost == 0)
		{
			Globals.RecordException("Invalid sleep speed up cost", String.Format("cost: {0}; currentSleeper not null: {1}; Sleeper Count: {2}", m_agreedUponSpeedUpCost, currentSleeper != null, Sleepers.Count)); 
			return; 
		}

		PopupManager.Show(ModalDialogDefinition.Presets.PurchaseConfirmation(I2.Loc.ScriptLocalization.Script.Dialog_WakeAll_Title, I2.Loc.ScriptLocalization.Script.Dialog_WakeAll_Body, CurrencyID.Premium, m_agreedUponSpeedUpCost, true, null, false, Event_SpeedUpConfirmed), PopupAdditionMode.STACK);

	}
    
    
	/// <summary>
	/// Affordability is checked again against the stored price. The actual wake happens on the next
	/// sleeper update, which reads m_spedUp.
	/// </summary>
	public void Event_SpeedUpConfirmed()
	{
		if (Currencies.CanAfford(CurrencyID.Premium, m_agreedUponSpeedUpCost) == false) 
		{
			GuiManager.ErrorMessage("Somehow confirmed a speed up when the player can't afford it. Cost: " + m_agreedUponSpeedUpCost + " " + CurrencyID.Premium);
			return; 
		}
        
		m_spedUp = true;
        
        
		if (m_progressMeter != null)
		{
			m_progressMeter.ActivateSpeedUp();
		}
        
		//FX 
		Globals.CreateFromPrefabAt("ParticleRoot_SpeedUp", m_drawnObject.DrawnObjectPosition);
		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_WakeDragons, 1.0f);
		Currencies.Charge(CurrencyID.Premium, m_agreedUponSpeedUpCost, EnumEconSpendType.WAKE_UP, m_drawnObject.Definition, (long)m_drawnObject.GUID);

		Track.SpendGems(Game.Instance.CurrentLevel.Data.LevelID, m_agreedUponSpeedUpCost, "Sleep Speed Up");
		Track.SpendGems_SpeedUpSleep(m_agreedUponSpeedUpCost);
	}





	//
	// SAVES
	//
	


	public static void Application_UnSuspended()
	{
		// Friend camps are skipped, and so is a level with no homes.
		if (!DrawnObject.CategoryObjects.ContainsKey(CategoryID.MonsterHouse) || Game.GameState == GameStateID.InFriendCamp)
		{
			return;
		}
		
		
		var homes = DrawnObject.CategoryObjects[CategoryID.MonsterHouse];
		Component_MonsterHome componentHome = null;
		foreach (var home in homes)
		{
			if (home != null)
			{
				componentHome = home.GetComponent<Component_MonsterHome>();	
			}

			if (componentHome == null)
			{
				GuiManager.ErrorMessage("Monster Home Component is NULL when it should not be.");
				continue;
			}
            
			componentHome.UnSuspended();
		}
	}
    
    
	/// <summary>
	/// Uses the same crediting as Start, so sleep time passed while the app was suspended is paid
	/// out on resume.
	/// </summary>
	public void UnSuspended()
	{
		CheckForAppointmentProgress();
	}






	/// <summary>
	/// For gift wrapping
	/// </summary>
	/// <returns>The seconds left plus slept.</returns>
	public float GetSleepSecondsLeftForAllOccupants()
	{
		// Example: 120 seconds left on the current sleeper, 3 sleepers and SleepSeconds 480 give
		// 120 + 2 * 480 = 1080.
		float timeAccumulator = 0;
		
		if (currentSleeper != null && sleepAppointmentFinishTime != null && sleepAppointmentFinishTime.Going)
		{
			timeAccumulator += sleepAppointmentFinishTime.SecondsLeft;
		}
		
		
		if (Sleepers.Count > 1)
		{
			int extraSleepers = Sleepers.Count - 1;
			timeAccumulator += extraSleepers * SleepSeconds;
		}
        
		return timeAccumulator;
	}





	

	/// <summary>
	/// Empty lists are saved as null, and the appointment is saved only while sleepers exist.
	/// </summary>
	public SaveData_MonsterHome GetSaveDataObject()
	{
		SaveData_MonsterHome saveData = new SaveData_MonsterHome();
        
		//sleepers
		if (Sleepers != null &&
		    Sleepers.Count > 0)
		{
			saveData.m_sleeperGuids = new List<ulong>();
			foreach (var sleeper in Sleepers)
			{
				saveData.m_sleeperGuids.Add(sleeper.GUID);
			}
		}
        
		//relaxers
		if (Relaxers != null && 
		    Relaxers.Count > 0)
		{
			saveData.m_relaxerGuids = new List<ulong>();
			foreach (var relaxer in Relaxers)
			{
				saveData.m_relaxerGuids.Add(relaxer.GUID);
			}
		}
        
		//sleep time appointment
		if (sleepAppointmentFinishTime != null &&
		    Sleepers != null &&
		    Sleepers.Count > 0)
		{
			saveData.m_existsSleepAppt = true;
			saveData.m_sleepTimeAppointment = sleepAppointmentFinishTime.GetSaveDataObject();
		}
		else
		{
			saveData.m_existsSleepAppt = false;
		}
        
		return saveData;
	}
    
    
    
	/// <summary>
	/// Monsters are not added here. Their GUIDs are mapped to this home's GUID in Monster's loading
	/// maps; duplicates are warned about and the first mapping is kept. The restored appointment
	/// lets EnterHome resume it and Start credit elapsed time.
	/// </summary>
	public void InitFromSaveData(SaveData_MonsterHome data)
	{
		//sleepers guids map [monster to home]
		if (data.m_sleeperGuids != null)
		{
			foreach (var sleeperGuid in data.m_sleeperGuids)
			{
				if (!Monster.LoadingSleeperToHomeGuidMap.ContainsKey(sleeperGuid))
				{
					Monster.LoadingSleeperToHomeGuidMap.Add(sleeperGuid, m_drawnObject.GUID);
				}
				else
				{
					Debug.LogWarning("Tried to add duplicate monster to Monster.LoadingSleeperToHomeGuidMap: " + sleeperGuid);
				}
			}
		}
        
		//relaxers guids map [monster to home]
		if (data.m_relaxerGuids != null)
		{
			foreach (var relaxerGuid in data.m_relaxerGuids)
			{
				if (!Monster.LoadingRelaxerToHomeGuidMap.ContainsKey(relaxerGuid))
				{
					Monster.LoadingRelaxerToHomeGuidMap.Add(relaxerGuid, m_drawnObject.GUID);
				}
				else
				{
					Debug.LogWarning("Tried to add duplicate monster to Monster.LoadingRelaxerToHomeGuidMap: " + relaxerGuid);
				}
			}
		}
        
        
		//sleep time appointment
		if (data.m_existsSleepAppt)
		{
			sleepAppointmentFinishTime = new TimeStamp(data.m_sleepTimeAppointment);
		}
	}

	/// <summary>
	/// Makes this the one home whose sleep control UpdateSleepControl shows.
	/// </summary>
	public void SetFocused()
	{
		FocusedHome = this;
	}
}
