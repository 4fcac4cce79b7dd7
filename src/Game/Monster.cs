/*
 * Drives each dragon's behaviour on the board as a per-frame state machine keyed by MonsterState:
 * Idle picks an action, and Harvest, Build, WorkOn, Attack, Sleep and Relax each walk an en-route,
 * arrive and use cycle against m_actionTarget. Static lists (Monsters, ActiveMonsters,
 * BestBuilders) are shared across all instances; they are filled in MainInitialization, emptied
 * per instance in DestroyDrawnObject and cleared wholesale in Monster_SceneChangeCleanup. Player
 * input enters through drop, double-tap and send-all helpers, which first interrupt a dragon with
 * SetToIdleIfInterruptible and then route it through DroppedOnPotentialActionObject. Work capacity
 * is only spent inside a home area and is saved and restored with the carried item and sleeping or
 * relaxing home.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using static BrataRen.MergeDragons.LevelUtils;

using I2.Loc;

using BrataRen.MergeDragons.Goals;

using BrataRen.MergeDragons;

public class Monster : Being
{
	// Public:

	private RangeF k_idleTimeRange								= new RangeF( 2.5f, 5.5f ); 
	private RangeF k_idleTimeRangeJustHarvested					= new RangeF( 0.5f, 1.5f ); // so they're not flying off immediately
	public string FirstName										= string.Empty;
	/// <summary>
	/// Roll used by TryShowGreeting outside home areas; inside a home area the greeting always
	/// plays.
	/// </summary>
	public const float k_chanceOfDragonGreeting					= .30f;
	public static int s_baseNumConcurrentHarvesters				= 0; // this varies with team level
	public static int s_earnedAdditionalConcurrentHarvesters	= 0;
	private const string k_dragonNameBaseLocKey					= "DragonName/Name_";
	/// <summary>
	/// Upper bound passed to Globals.RandomInt when JustBorn builds a name key such as
	/// "DragonName/Name_" plus the drawn index.
	/// </summary>
	private const int	 k_maxDragonNameIndex					= 279;
	private const float	 k_userDirectedMoveSpeedMultiplier		= 5f;
	/// <summary>
	/// Threshold for IsBoardTooFullOfActiveMonsters: at 16 or more active dragons the board counts
	/// as crowded.
	/// </summary>
	private const int	 k_maxActiveMonsters					= 16;
	/// <summary>
	/// Actions left before the dragon must sleep; decremented only in home areas by
	/// TryUseAWorkCapacity and never allowed below zero.
	/// </summary>
	public int m_workCapacityLeft								= 0;
	/// <summary>
	/// Starting capacity that GetTotalWorkCapacity sums; set together with the remaining value on
	/// creation, refresh and load.
	/// </summary>
	private int m_workCapacityInitial							= 0;
	public MonsterStateID MonsterState							= MonsterStateID.None;
	/// <summary>
	/// Countdown for the current harvest, seeded on arrival from the target's HarvestSeconds
	/// divided by this dragon's HarvestSpeedMultiplier.
	/// </summary>
	public float m_harvestSecondsLeft							= 0;
	private Component_ProgressMeter _meter;

	private const float k_wanderChanceIfOverDeadTiles				= 0.2f;
	private const float k_relaxChanceWhenBoardTooFullOfMonsters		= 0.33f;
	private const float k_buildChanceForNonBuilder					= 0.3f;
	/// <summary>
	/// Delay that holds a dragon in StartUsingObject while the go-inside animation plays before it
	/// actually enters the home.
	/// </summary>
	private Timer m_monsterStateDelay		= new Timer( 1f );
	public string m_homeLevelID				= string.Empty;
	public string m_currentLevelID			= string.Empty; // is different from the homeLevelID if the monster isn't home

	public static bool Cheat_AllAutonomyOn	= true;

	/// <summary>
	/// Membership test on the shared ActiveMonsters list, so it costs a linear scan on each call.
	/// </summary>
	public bool IsActive { get { return ActiveMonsters.Contains( this ); } }

	/// <summary>
	/// True once dragons in Harvest plus dragons in DropItem reach the allowed total; with a base
	/// of 2 and 1 earned, a third harvesting or carrying dragon blocks any further autonomous
	/// harvests.
	/// </summary>
	public bool HarvesterCapHit
	{
		get
		{
			return CountNumInState( MonsterStateID.Harvest ) + CountNumInState( MonsterStateID.DropItem ) >= NumConcurrentHarvestersAllowed;
		}
	}
	
	/// <summary>
	/// Stricter cap used only in a home area when TotalDragonPower is exactly 2: one harvesting or
	/// carrying dragon is enough to block another.
	/// </summary>
	public bool HarvesterCapForHomeStartHit
	{
		get
		{
			return CountNumInState( MonsterStateID.Harvest ) + CountNumInState( MonsterStateID.DropItem ) >= 1;
		}
	}

	public MonsterDefinition MonsterDef { get { return Definition as MonsterDefinition; } }
	/// <summary>
	/// An empty home ID means the dragon was never initialised in a home area.
	/// </summary>
	public bool HasAHome { get { return m_homeLevelID != string.Empty; } }
	public bool IsHome { get { return HasAHome && m_homeLevelID == Game.Instance.CurrentLevel.ID; } }
	public bool AwayFromHome { get { return HasAHome && m_homeLevelID != Game.Instance.CurrentLevel.ID; } }
	/// <summary>
	/// A dragon counts as summoned whenever it has a home level and the current level is a
	/// different one.
	/// </summary>
	public bool Summoned { get { return AwayFromHome; } }

	public Enemy EnemyTarget { get { return m_actionTarget.AsEnemy; } }

	/// <summary>
	/// Remembers the target and action of the last user-directed order so TryFindHarvestTarget can
	/// prefer the same target or the same kind of object later.
	/// </summary>
	private DragonIntent m_userCampIntent = new DragonIntent();

	private Timer m_workOnTimer		= new Timer( 0.5f );

	public bool InAHome
	{
		get
		{
			return MonsterState == MonsterStateID.Sleep || MonsterState == MonsterStateID.Relax;
		}
	}

	// Monsters themselves:
	public static List<Monster>	Monsters		= new List<Monster>();
	/// <summary>
	/// Subset of Monsters that are awake and visible; its count drives the crowding checks and
	/// AllMonstersAlseep.
	/// </summary>
	public static List<Monster> ActiveMonsters	= new List<Monster>();
	/// <summary>
	/// Kept sorted by BuildSpeedMultiplier from highest to lowest by InsertInBestBuildersList, so
	/// GetMostEligibleBuilder tries the fastest builders first.
	/// </summary>
	public static List<Monster>	BestBuilders	= new List<Monster>();
	public static int NumMonsters { get { return Monsters.Count; } }
	/// <summary>
	/// True only when no dragon is active while total dragon power is still above zero, meaning
	/// dragons exist but all are tucked away.
	/// </summary>
	public static bool AllMonstersAlseep { get { return ActiveMonsters.Count == 0 && DrawnObject.TotalDragonPower > 0; } }

	public static int NumConcurrentHarvestersAllowed { get { return s_baseNumConcurrentHarvesters + s_earnedAdditionalConcurrentHarvesters; } }

	// Static: -----------------------

	public static UberDictionary<ulong, ulong> LoadingSleeperToHomeGuidMap	= new UberDictionary<ulong, ulong>( "LoadingSleeperToHomeGuidMap", "Monster.cs" );
	/// <summary>
	/// Maps a saved dragon's GUID to the GUID of the home it was relaxing in; each entry is
	/// consumed once by InitMonsterFromSaveData_TryRestoreSleepingOrRelaxingState, as is the
	/// sleeper map above.
	/// </summary>
	public static UberDictionary<ulong, ulong> LoadingRelaxerToHomeGuidMap	= new UberDictionary<ulong, ulong>( "LoadingRelaxerToHomeGuidMap", "Monster.cs" );

	// Unity Monobehaviours:
	protected override void Awake()
	{
		base.Awake();

		// Built with the normal idle range; CarryAndDrop later jumps this timer into the shorter
		// just-harvested range.
		m_idleTimer = new Timer( k_idleTimeRange );
	}

	public static void LevelLoadComplete()
	{
		GoalManager.DragonPowerChanged();
	}

	public override void MainInitialization()
	{
		// Start also calls this, so the flag makes a second call a no-op and keeps the dragon from
		// being added to the static lists twice.
		if ( m_initialized )
		{
			return;
		}

		base.MainInitialization();
		
		// Icons and draw-only copies, such as UI previews, and anything created with no level
		// loaded are kept out of the shared lists and the state machine.
		if ( this.MatchState != MatchStateID.Icon && this.MatchState != MatchStateID.DrawOnly && Game.Instance.CurrentLevel != null )
		{
			Monsters.Add( this );
			InsertInBestBuildersList();

			InitLevelIDs();
			// Must run before JustBorn, because the hatch bonus in
			// TryAddExtraActionsOnBeingHatched adds on top of the definition capacity set here.
			InitLocalMonsterDataFromDefinition();
			FindTemporaryHomeObject();
			// Only sets Idle when no state has been assigned yet, so a state already in place is
			// left alone.
			if ( MonsterState == MonsterStateID.None ) SetToIdle();

			if ( !LoadedFromSave )
			{
				JustBorn();
			}

			TriggerObjSpawnEvent();
		}
	}

	protected override void Start()
	{
		base.Start();
		MainInitialization();
	}

	private void JustBorn()
	{
		// A newborn dragon is active straight away; loaded dragons are added to ActiveMonsters in
		// InitMonsterFromSaveData instead.
		ActiveMonsters.Add( this );
		TryShowGreeting();

		Singleton< MusicManager >.Instance.TryStartOrContinueTrack();

		// Name:
		if ( FirstName == string.Empty )
		{
			// Picks a random localised name key; the name is only rolled when the dragon has none
			// yet.
			string dragonNameLocKey	= k_dragonNameBaseLocKey + Globals.RandomInt( 0, k_maxDragonNameIndex );
			FirstName				= ScriptLocalization.Get( dragonNameLocKey );

			// first time completing a level? Just hatched a dragon on the map select screen? Give the dragon a blank to be personalized
			if ( LevelDataManager.GetNumLevelsWon() == 0 ) 
			{
				FirstName = string.Empty;
			}
		}

		TryAddExtraActionsOnBeingHatched();
	}

	private void FindTemporaryHomeObject()
	{
		// Skips outside home areas, when the dragon already has a valid home object, or when the
		// level has no MonsterHouse category at all.
		if ( !Game.InAHomeArea || ( m_beingHomeObject != null && m_beingHomeObject.Verify() ) || !DrawnObject.CategoryObjects.ContainsKey( CategoryID.MonsterHouse ) )
		{
			return;
		}

		List< DrawnObject > homeObjs = DrawnObject.CategoryObjects[ CategoryID.MonsterHouse ];

		if ( homeObjs.Count != 0 )
		{
			// A random home is chosen; if it fails Verify the dragon is simply left without one.
			DrawnObject homeObj = Globals.RandomElement( homeObjs );

			if ( homeObj != null && homeObj.Verify() )
			{
				m_beingHomeObject = homeObj;
			}
		}
	}

	private void TryAddExtraActionsOnBeingHatched()
	{
		// Only level-1 dragons hatched in a home area get the bonus, and fewer existing dragon
		// power gives more actions: with a definition capacity of 3 and TotalDragonPower 4, the
		// dragon gets 3 + 6 = 9 actions, and the initial value becomes 9 too.
		if ( Game.InAHomeArea && Definition.ItemLevel == 1 )
		{
			if ( DrawnObject.TotalDragonPower < 2 )
			{
				m_workCapacityLeft += 8;
			}
			else if ( DrawnObject.TotalDragonPower < 3 )
			{
				m_workCapacityLeft += 7;
			}
			else if ( DrawnObject.TotalDragonPower < 5 )
			{
				m_workCapacityLeft += 6;
			}
			else if ( DrawnObject.TotalDragonPower < 7 )
			{
				m_workCapacityLeft += 6;
			}
			else if ( DrawnObject.TotalDragonPower < 10 )
			{
				m_workCapacityLeft += 6;
			}
			else
			{
				m_workCapacityLeft += 5;
			}

			m_workCapacityInitial = m_workCapacityLeft;
		}
	}

	private void InitLocalMonsterDataFromDefinition()
	{
		// Loaded dragons keep the capacity restored from save data instead of being reset to the
		// definition.
		if ( !LoadedFromSave )
		{
			m_workCapacityLeft		= MonsterDef.WorkCapacity;
			m_workCapacityInitial	= MonsterDef.WorkCapacity;
		}
	}

	private void InsertInBestBuildersList()
	{
		// Inserts before the first entry whose speed is lower or equal, so ties put the newer
		// dragon first: speeds [3, 2, 1] plus a new 2 become [3, new 2, 2, 1]; a new slowest
		// dragon falls through to the end.
		for ( int dragon = 0; dragon < BestBuilders.Count; dragon++ )
		{
			if ( BestBuilders[ dragon ].MonsterDef.BuildSpeedMultiplier <= MonsterDef.BuildSpeedMultiplier )
			{
				BestBuilders.Insert( dragon, this );
				return;
			}
		}

		BestBuilders.Add( this );
	}

	public void InitLevelIDs()
	{
		// The current level is always recorded, while the home level is set only the first time
		// the dragon is in a home area, so a summoned dragon keeps its original home.
		m_currentLevelID = Game.Instance.CurrentLevel.Data.LevelID;

		if ( Game.Instance.CurrentLevel.Data.IsAHomeArea && m_homeLevelID == string.Empty )
		{
			m_homeLevelID = Game.Instance.CurrentLevel.Data.LevelID;
		}

		OwnedMonsterManager.UpdateMonsterData( this );
	}

	public static int TryGetCampTotalStars()
	{
		if ( !LevelDataManager.LevelData.ContainsKey( "Level_Home" ) ) // if this is loading, the design data won't be ready yet
		{
			GuiManager.ErrorMessage( "Could not find level with ID: Level_Home" );
			return 0;
		}

		// "Level_Home" is looked up directly; a missing HomeStats gives 0 stars rather than
		// failing.
		LevelData campData = LevelDataManager.LevelData[ "Level_Home" ];

		if ( campData.HomeStats == null )
		{
			return 0;
		}

		return campData.HomeStats.m_starsEarned;
	}

	// Shows greeting like bonfire collection -> the dragon you will hatch flies off screen and says HI
	private void TryShowGreeting()
	{
		// Greetings play only for newly created dragons in a level or home; the home area always
		// greets, other levels roll the 30% chance.
		if ( !LoadedFromSave && Game.InLevelOrHome )
		{
			if ( Game.InAHomeArea || Globals.Chance( k_chanceOfDragonGreeting ) )
			{
				StartCoroutine( Co_ShowGreeting() );
			}
		}
	}

	public IEnumerator Co_ShowGreeting()
	{
		// Waits two seconds, so the dragon may have been destroyed or picked up meanwhile; the
		// checks below skip the shout in those cases.
		yield return new WaitForSeconds( 2f );

		if ( this != null && Verify() && !Selected )
		{
			Shouts.Shout( ShoutCategoryID.Hi, ShoutPrefabID.FloatingTextPro_ShoutYelloPurple, this );
		}
	}

	// UPDATES:
	protected override void Update()
	{
		base.Update();

		// Dragons are driven only while a level is loaded, the simulation is not paused and the
		// object is a live match piece rather than an icon or preview.
		if ( Game.Instance.CurrentLevel != null && !Game.IsSimulationPaused() && MatchState == MatchStateID.Match )
		{
			MonsterUpdate();
		}
	}

	private void MonsterUpdate()
	{
		// Cleared at the start of each dragon's update; PlayUserDirectedFeedback plays its sound
		// and particles only while it is false.
		s_playedUserDirectedFeedbackThisFrame = false;

		if ( MonsterState == MonsterStateID.Idle )
		{
			MonsterUpdate_Idle();
		}
		else if ( MonsterState == MonsterStateID.Harvest )
		{
			MonsterUpdate_Harvest();
		}
		else if ( MonsterState == MonsterStateID.Build )
		{
			MonsterUpdate_Build();
		}
		else if ( MonsterState == MonsterStateID.WorkOn )
		{
			MonsterUpdate_WorkOn();
		}
		else if ( MonsterState == MonsterStateID.DropItem )
		{
			BeingUpdate_DropItem();
		}
		else if ( MonsterState == MonsterStateID.Attack )
		{
			MonsterUpdate_Attack();
		}
		else if ( MonsterState == MonsterStateID.Wander )
		{
			BeingUpdate_Wander();
		}
		else if ( MonsterState == MonsterStateID.Sleep )
		{
			MonsterUpdate_SleepOrRelax( HomeEnterReasonID.Sleep );
		}
		else if ( MonsterState == MonsterStateID.Relax )
		{
			MonsterUpdate_SleepOrRelax( HomeEnterReasonID.Relax );
		}
		else
		{
			// Any state without a branch here, including None, is reported and the dragon does
			// nothing this frame.
			GuiManager.ErrorMessage( "Unhandled Monster State: " + MonsterState );
		}
	}

	public override void SetToIdle()
	{
		base.SetToIdle();
		MonsterState		= MonsterStateID.Idle;
		// Every return to Idle also hands control back to the autonomous chooser, ending any
		// user-directed order.
		AutonomyLevel		= AutonomyLevelID.Autonomous;
	}

	public static void Save_TryForceAllMonstersToIdle()
	{
		// Passes false, so dragons carrying an item or inside a home keep their state while
		// saving.
		foreach ( Monster monster in Monsters )
		{
			monster.SetToIdleIfInterruptible( false );
		}
	}

	/// <summary>
	/// Returns whether the dragon was moved to Idle. Carrying dragons are only interrupted when
	/// forced drops are allowed and the drop succeeds; sleepers and relaxers are never interrupted;
	/// harvest, build, work-on and attack first release their target; Idle and Wander pass straight
	/// through; any other state is reported and refused.
	/// </summary>
	public bool SetToIdleIfInterruptible( bool allowForceDropOfItem )
	{
		if ( MonsterState == MonsterStateID.DropItem )
		{
			if ( !allowForceDropOfItem )
			{
				return false;
			}

			if ( !TryForceDropCarriedItem( false ) )
			{
				return false;
			}
		}
		else if ( MonsterState == MonsterStateID.Sleep || MonsterState == MonsterStateID.Relax )
		{
			return false;
		}
		else if ( MonsterState == MonsterStateID.Harvest )
		{
			StopHarvesting();
		}
		else if ( MonsterState == MonsterStateID.Build )
		{
			StopBuilding();
		}
		else if ( MonsterState == MonsterStateID.WorkOn )
		{
			StopWorkingOn();
		}
		else if ( MonsterState != MonsterStateID.Idle && MonsterState != MonsterStateID.Wander )
		{
			if ( MonsterState != MonsterStateID.Attack )
			{
				GuiManager.ErrorMessage( "Unhandled state in Monster.cs::SetToIdleIfInterruptible()" );
				return false;
			}
			else
			{
				StopAttacking();
			}
		}

		SetToIdle();

		return true;
	}
	private void MonsterUpdate_Idle()
	{
		if ( Cheat_AllAutonomyOn )
		{
			// In a home area the dragons act on their own only when camp autonomy is on; elsewhere
			// they always do.
			if ( Game.CampAutonomyOn || !Game.InAHomeArea )
			{
				m_idleTimer.Update( Time.deltaTime );

				// A selected or highlighted dragon never picks an action, but its timer keeps
				// running so it acts as soon as it is released.
				if ( !Selected && !Highlighted && m_idleTimer.Done )
				{
					ChooseAnAutonomousAction();
				}
			}
		}
	}

	public override string GetDescriptionForInfoBar()
	{
		// Outside home areas actions are not counted, so the unlimited text is shown.
		string desc = ScriptLocalization.Script.Dragon_ActionsLeft_Unlimited;

		if ( Game.Instance.CurrentLevel.Data.IsAHomeArea )
		{
			desc = ScriptLocalization.Script.Dragon_ActionsLeft_Counted;
			// With 4 actions left and a WorkCapacity of 6, the counted text gets 4 in place of {0}
			// and 6 in place of {1}.
			desc = desc.Replace( "{0}", m_workCapacityLeft.ToString() );
			desc = desc.Replace( "{1}", MonsterDef.WorkCapacity.ToString() );
		}

		return desc + " " + Definition.DescriptionShort_Base;
	}

	public static Monster GetMostEligibleBuilder()
	{
		// First loop inits idle, wandering guys-it will favor seleciton of them over interrupting a
		//	Monster hat is carrying or already doing an action.

		foreach ( Monster dragon in BestBuilders )
		{
			// First pass takes only dragons that are free: state machine idle and wandering or
			// idle. Passing false to SetToIdleIfInterruptible leaves carrying dragons alone.
			if ( dragon.IsFreeToBuild() && dragon.SetToIdleIfInterruptible( false ) )
			{
				return dragon;
			}
		}

		foreach ( Monster dragon in BestBuilders )
		{
			// Second pass accepts any dragon whose state machine is idle and that is not in a
			// home, which means interrupting a harvest, build, work-on or attack.
			if ( dragon.CanInterruptToBuild() && dragon.SetToIdleIfInterruptible( false ) )
			{
				return dragon;
			}
		}

		return null;
	}

	protected override void SetToWander()
	{
		base.SetToWander();
		MonsterState = MonsterStateID.Wander;
	}

	public override void Select()
	{
		base.Select();
		// Picking a dragon up cancels what it was doing, forcing a drop of a carried item if
		// needed, so it can be given a new order.
		SetToIdleIfInterruptible( true );

		SetLabel( FirstName );
	}

	public override void Deselect()
	{
		base.Deselect();
		ClearLabel();
	}

	// Monster assigns itself a task	
	private void ChooseAnAutonomousAction()
	{
		// Tries attack, then sleep or relax in home areas, then build, then harvest, then a filler
		// wander or idle; each stage runs only if the ones before chose nothing.
		bool chosenAction = false;

		// First priority: Attack Enemies
		List< DrawnObject > potentials = GetPotentialEnemyTargets();

		// GetPotentialEnemyTargets already filters by range and availability, so the closest of
		// those is attacked.
		if ( potentials.Count > 0 )
		{
			DrawnObject enemy = GetClosestEnemy( potentials );
			InitiateAttackOn( enemy );
			chosenAction = true;
		}

		// Second priority: no action left? Zzzzzzzzzzzz Sleep in Home or Relax
		if ( !chosenAction && Game.InAHomeArea )
		{
			// An exhausted dragon in a home area must sleep; if no home is usable it falls back to
			// a filler action and skips the build and harvest stages entirely.
			if ( m_workCapacityLeft <= 0 || DEBUG.ForceAllMonstersToSleep )
			{
				chosenAction = TrySendToSleep();

				if ( !chosenAction )
				{
					PickFillerAction();
					return;
				}
			}
			else if ( ( IsBoardTooFullOfActiveMonsters() && Globals.Chance( k_relaxChanceWhenBoardTooFullOfMonsters ) ) || DEBUG.ForceAllMonstersToRelax )
			{
				chosenAction = TrySendToRelax();
			}
		}

		// Third priority:
		// 		A: Builder-type dragon? Build stuff if you find a build task available
		// 		B: Otherwise a random chance to build if there are tasks
		if ( !chosenAction )
		{
			// Builders always look for build work; other dragons look only on a 30% roll.
			if ( ( MonsterDef.MonsterType == MonsterTypeID.Builder || Globals.Chance( k_buildChanceForNonBuilder ) ) )
			{
				if ( Buildings.BuildingAvailableForWork() )
				{
					chosenAction = Buildings.TryReserveABuildTarget( this, AutonomyLevelID.Autonomous );
				}
			}

			// Fourth priority: harvest
			if ( !chosenAction && MonsterDef.Harvests && !HarvesterCapHit )
			{
				// Harvesting is allowed outside home areas, in a home area unless TotalDragonPower
				// is exactly 2, or at power 2 only while no other dragon is harvesting or
				// carrying.
				if ( !Game.InAHomeArea || ( Game.InAHomeArea && DrawnObject.TotalDragonPower != 2 ) || ( Game.InAHomeArea && DrawnObject.TotalDragonPower == 2 && !HarvesterCapForHomeStartHit ) )
				{
					if ( !Singleton< Board >.Instance.BoardTooFullForBeingToHarvest )
					{
						chosenAction = TryFindHarvestTarget();
					}
					else
					{
						// A full board blocks harvesting because the product needs space; the
						// dragon shows a warning and falls through to a filler action.
						FloatingText.CreateInfoText( ScriptLocalization.Script.Info_NeedMoreSpace, InfoTextColorID.Red, this );
					}
				}
			}
		}

		// Final Priority: just idle up around here~
		if ( !chosenAction )
		{
			PickFillerAction();
		}
	}

	private void PickFillerAction()
	{
		// Over a dead tile the dragon mostly stays idle (80%) and only sometimes wanders (20%);
		// elsewhere it always wanders.
		if ( IsOverDeadTile() )
		{
			if ( Globals.Chance( k_wanderChanceIfOverDeadTiles ) )
			{
				SetToWander();
			}
			else
			{
				SetToIdle();
			}
		}
		else
		{
			SetToWander();
		}
	}

	public bool HasWorkCapacityAvailable()
	{
		// Outside a home area capacity is never consumed, so this is always true there.
		if ( m_workCapacityLeft <= 0 && Game.InAHomeArea )
		{
			return false;
		}

		return true;
	}

	// Picked up a CardObject and dropped it onto a potential target
	protected override void DroppedOnPotentialActionObject( DrawnObject potentialTarget, bool showFeedbackTextIfAvailable )
	{
		if ( MonsterState != MonsterStateID.Idle )
		{
			return; // don't interrupt if the Monster is doing any non-Idle task
		}

		// Attack an enemy
		if ( potentialTarget.Definition.DragonBreakable && potentialTarget.AvailableForGeneralUse() )
		{
			GameActionHandler.RegisterAction( GameActionTypeID.DropDragonOn, potentialTarget );

			InitiatePlayerDirectedAttackOn( potentialTarget );
		}
		else // (by our previous in-house def: is a Friendly or Building and not a squirrel)
		{
			if ( !HasWorkCapacityAvailable() )
			{
				if ( showFeedbackTextIfAvailable )
				{
					FloatingText.CreateInfoText( ScriptLocalization.Script.Info_TooTired, InfoTextColorID.Red, this );
				}
			}
			else
			{
				// Build is tried before harvest and work-on, so an object that can be both built
				// and harvested is built.
				if ( potentialTarget.TryReserveForBuild( this ) )
				{
					GameActionHandler.RegisterAction( GameActionTypeID.DropDragonOn, potentialTarget );

					InitiateBuildOnReservedObject( potentialTarget, AutonomyLevelID.UserDirected );
					PlayUserDirectedFeedback();
				}
				// I flipped the order of harvest and build above for special cases, like making someone build the volcano on deck and harvest a fiery ship
				else if ( potentialTarget.TryReserveForHarvest( this, AutonomyLevelID.UserDirected ) )
				{
					GameActionHandler.RegisterAction( GameActionTypeID.DropDragonOn, potentialTarget );

					InitiateHarvestOnReservedObject( potentialTarget, AutonomyLevelID.UserDirected );
					PlayUserDirectedFeedback();
				}
				else if ( potentialTarget.WorkOnIsAvailable() )
				{
					GameActionHandler.RegisterAction( GameActionTypeID.DropDragonOn, potentialTarget );

					InitiateWorkOnObject( potentialTarget, AutonomyLevelID.UserDirected );

					PlayUserDirectedFeedback();
				}
			}
		}
	}

	/// <summary>
	/// Sound and particles are tied to the per-frame flag, while the shout is an independent 5%
	/// roll per order.
	/// </summary>
	private void PlayUserDirectedFeedback()
	{
		if ( !s_playedUserDirectedFeedbackThisFrame )
		{
			Singleton< AudioManager >.Instance.PlayAt( Singleton< AudioManager >.Instance.SFX_MonsterUserDirectedActionDrop, DrawnObjectPosition );
			Globals.CreateFromPrefabAt( "ParticleRoot_UserDirectedAction", m_actionTarget.transform.position );
		}

		if ( Globals.Chance( 0.05f ) )
		{
			Shouts.Shout( ShoutCategoryID.UserDirect, ShoutPrefabID.FloatingTextPro_ShoutYelloPurple, this );
		}
	}

	/// <summary>
	/// Checks destroy, build and harvest in the same order as the drop handling; work-on targets
	/// are not highlighted here. Returns true when a highlight with its action text is shown.
	/// </summary>
	protected override bool UpdateDragTargetFeedback( DrawnObject dropTarget )
	{
		bool isPossibleTarget	= false;
		string feedbackKey		= string.Empty;

		if ( MonsterState != MonsterStateID.Idle )
		{
			isPossibleTarget = false;
		}
		else if ( dropTarget.Definition.DragonBreakable && dropTarget.AvailableForGeneralUse() ) 
		{
			isPossibleTarget = true;
			feedbackKey		= ScriptLocalization.Script.ActionText_Destroy;

			ClearLabel();
		}
		else if ( dropTarget.Build_IsAvailable() )
		{
			isPossibleTarget = true;
			feedbackKey		= ScriptLocalization.Script.ActionText_Build;

			ClearLabel();
		}
		else if ( dropTarget.Harvest_IsAvailable( AutonomyLevelID.UserDirected ) )
		{
			isPossibleTarget = true;
			feedbackKey		= ScriptLocalization.Script.ActionText_Harvest;

			ClearLabel();
		}
		
		if ( isPossibleTarget )
		{
			ShowDropTargetHighlight( dropTarget, feedbackKey );
			return true;
		}
		else
		{
			HideDropTargetHighlightAndInfo();
			return false;
		}
	}

	private void MonsterUpdate_Build()
	{
		// A target that went bad mid-task releases the reservation and returns the dragon to Idle.
		if ( BadActionTarget() )
		{
			StopBuilding();
			SetToIdle();
			return;
		}

		float moveSpeed;

		if ( BeingSubState_UseObjectState == BeingSubState_UseObjectStateID.EnRoute )
		{
			moveSpeed = MonsterDef.WalkSpeed;

			if ( AutonomyLevel == AutonomyLevelID.UserDirected )
			{
				// User-directed orders travel five times the walk speed so the player sees a quick
				// response.
				moveSpeed *= k_userDirectedMoveSpeedMultiplier;
			}

			Update_EnRoute( moveSpeed );
		}
		else if ( BeingSubState_UseObjectState == BeingSubState_UseObjectStateID.JustArrivedAtObject )
		{
			BeingSubState_UseObjectState = BeingSubState_UseObjectStateID.UsingObject;
			MonsterAnim.PlayBuild( this );
			// One action is spent per build visit, at arrival, not per second of building.
			TryUseAWorkCapacity();
		}
		else if ( BeingSubState_UseObjectState == BeingSubState_UseObjectStateID.UsingObject )
		{
			// Someone moved the object (like a drag reorder) while it's being built
			if ( m_actionTarget.Selected )
			{
				// The target being selected means the player picked it up, so building stops
				// rather than following it.
				StopBuilding();
				SetToIdle();
				return;
			}

			// Progress per frame is the frame time times the build speed; a multiplier of 2 over a
			// 0.5-second frame adds 1.0.
			float buildSpeed = Time.deltaTime * MonsterDef.BuildSpeedMultiplier;
			m_actionTarget.Constructible.AddProgress( buildSpeed );

			if ( m_actionTarget.Constructible.Done )
			{
				StopBuilding();
				SetToIdle();
			}
		}
	}

	private void StopBuilding()
	{
		MonsterAnim.StopBuild( this );

		if ( m_actionTarget != null )
		{
			m_actionTarget.ReleaseFromUse( this );
			m_actionTarget = null;
		}
	}

	/// <summary>
	/// Every autonomous dragon with capacity that is wandering, idle, carrying or harvesting is
	/// interrupted and routed through DroppedOnPotentialActionObject, which may pick build, harvest
	/// or work-on for the target. The warning appears only when nobody was sent and nobody is
	/// already using or attacking the target.
	/// </summary>
	public static void SendAllAvailableToWorkOn( DrawnObject target )
	{
		if ( !target.WorkOnIsAvailable() )
		{
			return;
		}

		int numSentToWorkOn = 0;

		foreach ( Monster dragon in Monsters )
		{
			if ( dragon.MonsterState == MonsterStateID.Wander || dragon.MonsterState == MonsterStateID.Idle || dragon.MonsterState == MonsterStateID.DropItem || dragon.MonsterState == MonsterStateID.Harvest )
			{
				if ( dragon.AutonomyLevel == AutonomyLevelID.Autonomous && dragon.HasWorkCapacityAvailable() )
				{
					if ( dragon.SetToIdleIfInterruptible( true ) )
					{
						dragon.DroppedOnPotentialActionObject( target, true );
						target.Deselect();
						++numSentToWorkOn;

						Stats.orderCount++;
					}
				}
			}
		}

		if ( numSentToWorkOn == 0 && !target.HasUsers && !target.HasDragonAttackers )
		{
			FloatingText.CreateInfoText( ScriptLocalization.Script.Info_NoDragonsAvailable, InfoTextColorID.Red, target );
		}
	}

	private void MonsterUpdate_WorkOn()
	{
		if ( BadActionTarget() )
		{
			StopWorkingOn();
			SetToIdle();
			return;
		}

		float moveSpeed;

		if ( BeingSubState_UseObjectState == BeingSubState_UseObjectStateID.EnRoute )
		{
			moveSpeed = MonsterDef.WalkSpeed;

			if ( AutonomyLevel == AutonomyLevelID.UserDirected )
			{
				moveSpeed *= k_userDirectedMoveSpeedMultiplier;
			}

			Update_EnRoute( moveSpeed );
		}
		else if ( BeingSubState_UseObjectState == BeingSubState_UseObjectStateID.JustArrivedAtObject )
		{
			// A missing workable component is reported but the dragon still enters UsingObject.
			if ( m_actionTarget.WorkableComponent == null )
			{
				GuiManager.ErrorMessage( "Dragon is trying to Work On an object that has now WorkableOn component: " + m_actionTarget.name );
			}

			BeingSubState_UseObjectState = BeingSubState_UseObjectStateID.UsingObject;
			MonsterAnim.PlayBuild( this );
			// Work-on spends one action on arrival and another each time the work timer completes
			// while capacity remains.
			TryUseAWorkCapacity();
			m_workOnTimer.Reset();
		}
		else if ( BeingSubState_UseObjectState == BeingSubState_UseObjectStateID.UsingObject )
		{
			m_workOnTimer.Update( Time.deltaTime );

			// Someone moved the object (like a drag reorder) while it's being worked on
			if ( m_actionTarget.Selected )
			{
				StopWorkingOn();
				SetToIdle();
				return;
			}

			// Apply the work at a constant rate, regardless of board size (use original time)
			float progSpeed = Time.deltaTime / m_workOnTimer.OriginalTime; // want these to be close to 1 so they don't take too long in a big board
			m_actionTarget.WorkableComponent.AddWorkProgress( Definition.VisibleLevel * progSpeed );

			// need to do another action?
			if ( m_workOnTimer.Done )
			{
				// Keeps working in timed rounds until capacity runs out, then stops and goes idle.
				if ( m_workCapacityLeft > 0 )
				{
					m_workOnTimer.Reset();
					TryUseAWorkCapacity();
				}
				else 
				{
					StopWorkingOn();
					SetToIdle();
				}
			}
		}
	}

	private void StopWorkingOn()
	{
		MonsterAnim.StopBuild( this );

		if ( m_actionTarget != null )
		{
			// Unlike building and harvesting, no release call is made on the target here; the
			// reference is just dropped.
			m_actionTarget = null; // no one is using this object
		}
	}

	// Called from Monster_Idle_UpdateChooser:
	private bool TryFindHarvestTarget()
	{
		List<DrawnObject> harvestablesShuffled;

		// Find things I told them I wanted to harvest earlier:
		if ( m_userCampIntent.ItemsAvailableForIntent( MonsterStateID.Harvest ) )
		{
			if ( m_userCampIntent.Target != null && m_userCampIntent.Target.Verify() && m_userCampIntent.Target.TryReserveForHarvest( this, AutonomyLevelID.Autonomous ) )
			{
				InitiateHarvestOnReservedObject( m_userCampIntent.Target, AutonomyLevelID.Autonomous );
				return true;
			}

			// try to harvest any object of the same type that floats up
			harvestablesShuffled = Globals.RandomizedListCopy( DrawnObject.DrawnObjectLists[ m_userCampIntent.TargetDef ] );

			if ( TryFindHarvestTarget_FromList( harvestablesShuffled ) )
			{
				return true;
			}
		}

		// failing that, harvest something new that floats up:
		harvestablesShuffled = Globals.RandomizedListCopy( DrawnObject.Harvestables );

		if ( TryFindHarvestTarget_FromList( harvestablesShuffled ) )
		{
			return true;
		}

		return false;
	}
	private bool TryFindHarvestTarget_FromList( List< DrawnObject > harvestablesToTry )
	{
		foreach ( DrawnObject harvestObj in harvestablesToTry )
		{
			// Returns at the first object whose harvest reservation succeeds; an empty list
			// returns false.
			if ( harvestObj.TryReserveForHarvest( this, AutonomyLevelID.Autonomous ) )
			{
				InitiateHarvestOnReservedObject( harvestObj, AutonomyLevelID.Autonomous );
				return true;
			}
		}

		return false;
	}

	private void InitiateHarvestOnReservedObject( DrawnObject target, AutonomyLevelID autonomyLevel )
	{
		// The three Initiate methods share this shape: set target and state, start en route, and
		// record the order in m_userCampIntent only when the player gave it.
		m_actionTarget			= target;
		MonsterState			= MonsterStateID.Harvest;
		BeingSubState_UseObjectState	= BeingSubState_UseObjectStateID.EnRoute;
		AutonomyLevel			= autonomyLevel;

		if ( autonomyLevel == AutonomyLevelID.UserDirected )
		{
			m_userCampIntent.Set( target, MonsterStateID.Harvest );
		}
	}

	public void InitiateBuildOnReservedObject( DrawnObject target, AutonomyLevelID autonomyLevel )
	{
		m_actionTarget			= target;
		MonsterState			= MonsterStateID.Build;
		BeingSubState_UseObjectState	= BeingSubState_UseObjectStateID.EnRoute;
		AutonomyLevel			= autonomyLevel;

		if ( autonomyLevel == AutonomyLevelID.UserDirected )
		{
			m_userCampIntent.Set( target, MonsterStateID.Build );
		}
	}

	public void InitiateWorkOnObject( DrawnObject target, AutonomyLevelID autonomyLevel )
	{
		m_actionTarget			= target;
		MonsterState			= MonsterStateID.WorkOn;
		BeingSubState_UseObjectState	= BeingSubState_UseObjectStateID.EnRoute;
		AutonomyLevel			= autonomyLevel;

		if ( autonomyLevel == AutonomyLevelID.UserDirected )
		{
			m_userCampIntent.Set( target, MonsterStateID.WorkOn );
		}
	}
	
	private void MonsterUpdate_Harvest()
	{
		if ( BadActionTarget() )
		{
			StopHarvesting();
			SetToIdle();
			return;
		}

		if ( BeingSubState_UseObjectState == BeingSubState_UseObjectStateID.EnRoute )
		{
			float moveSpeed = MonsterDef.WalkSpeed;

			if ( AutonomyLevel == AutonomyLevelID.UserDirected )
			{
				moveSpeed *= k_userDirectedMoveSpeedMultiplier;
			}

			Update_EnRoute( moveSpeed );
		}
		else if ( BeingSubState_UseObjectState == BeingSubState_UseObjectStateID.JustArrivedAtObject )
		{
			// With HarvestSeconds 6 and a HarvestSpeedMultiplier of 1.5, the dragon harvests for 6
			// / 1.5 = 4 seconds.
			m_harvestSecondsLeft = m_actionTarget.Definition.HarvestSeconds;
			m_harvestSecondsLeft /= MonsterDef.HarvestSpeedMultiplier;

			BeingSubState_UseObjectState = BeingSubState_UseObjectStateID.UsingObject;

			// The meter is attached only on arrival, so UpdateHarvestProgressMeter does nothing
			// while the dragon is en route.
			_meter = AttachProgressBar( "NGUI_InWorld_ProgressMeter_Harvest", false );

			MonsterAnim.PlayHarvest( this );
		}
		else if ( BeingSubState_UseObjectState == BeingSubState_UseObjectStateID.UsingObject )
		{
			// Someone moved the object (like a drag reorder) while it's being harvested
			if ( m_actionTarget.Selected )
			{
				StopHarvesting();
				SetToIdle();
				return;
			}

			m_harvestSecondsLeft -= Time.deltaTime;

			if ( m_harvestSecondsLeft <= 0.0f )
			{
				FinishHarvest();
			}
		}

		// Runs on every harvest frame, including en-route frames and the frame the harvest
		// finishes.
		UpdateHarvestProgressMeter();
	}

	private void FinishHarvest()
	{
		// Order matters: the bar is removed, the product created and picked up (switching to
		// DropItem), one action spent, and finally the harvest reservation released while the
		// state stays DropItem.
		DetachProgressBar();

		DrawnObject product = m_actionTarget.Harvest();
		CarryAndDrop( product );

		TryUseAWorkCapacity();

		StopHarvesting();
	}

	private void StopHarvesting()
	{
		MonsterAnim.StopHarvest( this );

		if ( m_actionTarget != null )
		{
			m_actionTarget.ReleaseFromHarvestReservation( this );
			m_actionTarget = null;
		}
	}

	public override void CarryAndDrop( DrawnObject carryObject )
	{
		// The state is switched to DropItem before the base carry starts.
		MonsterState = MonsterStateID.DropItem;
		base.CarryAndDrop( carryObject );

		// look the other way after harvest
		m_idleTimer.TimeTravelTo( k_idleTimeRangeJustHarvested.Random() );
	}

	protected override void JustDroppedCarryItem( DrawnObject carryItem, bool wasForcedByPlayerInteraction )
	{
		// An autonomous drop of something still under construction chains straight into building
		// it; drops forced by the player do not.
		if ( !wasForcedByPlayerInteraction && carryItem.Constructible != null && carryItem.TryReserveForBuild( this ) )
		{
			InitiateBuildOnReservedObject( carryItem, AutonomyLevelID.Autonomous );
		}
	}

	private void UpdateHarvestProgressMeter()
	{
		if ( _meter == null || _meter.ProgressBarSlider == null || m_actionTarget == null )
		{
			return;
		}

		float harvestSeconds	= m_actionTarget.Definition.HarvestSeconds / MonsterDef.HarvestSpeedMultiplier;
		// Fraction done, recomputed from the same formula as the countdown: 5 total seconds with 2
		// left gives (5 - 2) / 5 = 0.6.
		float progress			= ( harvestSeconds - m_harvestSecondsLeft ) / harvestSeconds;

		// The slider is written only when the value actually changes.
		if ( !Mathf.Approximately( _meter.ProgressBarSlider.value, progress ) )
		{
			_meter.ProgressBarSlider.gameObject.SetActive( true );
			_meter.ProgressBarSlider.value = progress;
		}
	}

	public static void TrySendDragonToInteractWithTarget_FromDoubleTap( DrawnObject target )
	{
		// Targets with nothing a user-directed dragon could do are ignored silently.
		if ( !target.HasActionsAvailable( AutonomyLevelID.UserDirected ) )
		{
			return;
		}

		Monster availableDragon = FindAvailableDragon();

		if ( availableDragon != null )
		{
			// The chosen dragon is already idle, so the drop handler will accept the order.
			availableDragon.DroppedOnPotentialActionObject( target, true );
			target.Deselect();

			Stats.orderCount++;

			return;
		}

		if ( !target.HasUsers && !target.HasDragonAttackers )
		{
			FloatingText.CreateInfoText( ScriptLocalization.Script.Info_NoDragonsAvailable, InfoTextColorID.Red, target );
		}
	}
	
	// Already in the right state
	private static Monster FindAvailableDragon()
	{
		// idle and wander dragons first
		foreach ( Monster dragon in Monsters )
		{
			if ( dragon.MonsterState == MonsterStateID.Wander || dragon.MonsterState == MonsterStateID.Idle )
			{
				if ( dragon.AutonomyLevel == AutonomyLevelID.Autonomous && dragon.HasWorkCapacityAvailable() )
				{
					if ( dragon.SetToIdleIfInterruptible( true ) )
					{
						return dragon;
					}
				}
			}
		}

		// Then any other interruptible dragon that isn't attacking:
		foreach ( Monster dragon in Monsters )
		{
			if ( dragon.MonsterState != MonsterStateID.Attack && dragon.AutonomyLevel == AutonomyLevelID.Autonomous && dragon.HasWorkCapacityAvailable() )
			{
				if ( dragon.SetToIdleIfInterruptible( true ) )
				{
					return dragon;
				}
			}
		}

		// Wake a sleeper if manual waking is enabled
		if ( MergeDragonsAppConfig.MANUAL_WAKE_SLEEP_ENABLED )
		{
            foreach ( Monster dragon in Monsters )
            {
                // The first home that yields a woken dragon supplies the result.
                if ( dragon.InAHome && dragon.HomeCurrentlyInside != null )
                {
                    List< Monster > dragonsReadyToPlay = dragon.HomeCurrentlyInside.Wake_N_Sleepers( 1, 0 );
                    if ( dragonsReadyToPlay.Count > 0 )
                    {
                        return dragonsReadyToPlay[ 0 ];
                    }
                }
            }
        }

		return null;
	}

	// Sleep/Relax Update Functions:
	private void MonsterUpdate_SleepOrRelax( HomeEnterReasonID sleepOrRelax )
	{
		// A bad target or being picked up or highlighted drops the dragon back to Idle instead of
		// entering the home.
		if ( BadActionTarget() )
		{
			SetToIdle();
			return;
		}
		
		if ( Selected || Highlighted )
		{
			SetToIdle();
			return;
		}

		if ( BeingSubState_UseObjectState == BeingSubState_UseObjectStateID.EnRoute )
		{
			// Trips to a home always use the plain walk speed, even when the player sent the
			// dragon.
			Update_EnRoute( MonsterDef.WalkSpeed );
		}
		else if ( BeingSubState_UseObjectState == BeingSubState_UseObjectStateID.JustArrivedAtObject )
		{
			// If the board isn't too crowded, why bother?
			if ( sleepOrRelax == HomeEnterReasonID.Relax && !IsBoardTooFullOfActiveMonsters() && !DEBUG.ForceAllMonstersToRelax ) 
			{
				SetToIdle();
				return;
			}

			m_monsterStateDelay.Set( MonsterAnim.k_PlayGoInside_AnimTime );          
			BeingSubState_UseObjectState = BeingSubState_UseObjectStateID.StartUsingObject;

			MonsterAnim.PlayGoInside( this, m_actionTarget.Home );
		}
		else if ( BeingSubState_UseObjectState == BeingSubState_UseObjectStateID.StartUsingObject )
		{
			m_monsterStateDelay.Update( Time.deltaTime );

			// The dragon enters the home only after the go-inside animation delay has run out.
			if ( !m_monsterStateDelay.Going )
			{
				m_actionTarget.Home.EnterHome( this, sleepOrRelax, false );
				BeingSubState_UseObjectState = BeingSubState_UseObjectStateID.UsingObject;
			}
		}
		else if ( BeingSubState_UseObjectState == BeingSubState_UseObjectStateID.UsingObject )
		{
			// Wait for wakeup trigger to change MonsterState again
		}
	}

	// UPDATE
	public void RefreshWorkCapacity( int bonusEnergy = 0 )
	{
		// Capacity resets to the definition plus any bonus, and the initial value follows:
		// WorkCapacity 5 with a bonus of 2 gives 7 and 7.
		m_workCapacityLeft		= MonsterDef.WorkCapacity;
		m_workCapacityLeft		+= bonusEnergy;
		m_workCapacityInitial	= m_workCapacityLeft;
	}

	private void TryUseAWorkCapacity()
	{
		if ( Game.InAHomeArea )
		{
			m_workCapacityLeft--;
		}

		// Clamped so repeated spending at zero never goes negative.
		if ( m_workCapacityLeft < 0 )
		{
			m_workCapacityLeft = 0;
		}
	}

	public void SetActiveState( bool active )
	{
		Root.SetActive(active);
		
		if (active)
		{
			// Guarded so repeated activation never adds the dragon to the list twice.
			if (!ActiveMonsters.Contains(this))
			{
				ActiveMonsters.Add(this);
			}
		}
		else
		{
			ActiveMonsters.Remove(this);
		}
	}
	
	public void ForceSleep()
	{
		// A relaxing dragon inside a home is moved from relaxers to sleepers in place; one already
		// asleep is left as is.
		if ( InAHome && HomeCurrentlyInside != null )
		{
			if ( HomeCurrentlyInside.Relaxers.Contains( this ) )
			{
				HomeCurrentlyInside.Relaxers.Remove( this );
				HomeCurrentlyInside.Sleepers.Add( this );
				MonsterState = MonsterStateID.Sleep;
			}
		}
		else
		{
			// Elsewhere the dragon is interrupted, forcing a drop if needed, and sent to the home
			// with the least sleep time left.
			SetToIdleIfInterruptible( true );
			TrySendToSleep();
		}
	}

	public bool TrySendToSleep()
	{
		if ( !DrawnObject.CategoryObjects.ContainsKey( CategoryID.MonsterHouse ) )
		{
			Debug.LogWarning( "Monster could not find any Monster Homes in this level!" );
			return false;
		}

		List< DrawnObject > homeObjs = DrawnObject.CategoryObjects[ CategoryID.MonsterHouse ];

		if ( homeObjs.Count == 0 )
		{
			GuiManager.ErrorMessage( "Monster found a list of Monster Homes, but nothing was in it for this level!" );
			return false;
		}

		// Find home with smallest sleep time remaining and set destination to that
		Component_MonsterHome homeToEnter	= null;
		float minSleepTime					= float.MaxValue;

		// Picks the home whose occupants have the fewest sleep seconds left; equal times are
		// settled by coin flip, and the first home is always taken as the starting pick so a
		// result always exists.
		foreach ( DrawnObject homeObj in homeObjs )
		{
			float sleepTime = homeObj.Home.GetSleepSecondsLeftForAllOccupants();
			if ( homeToEnter == null || sleepTime < minSleepTime || ( sleepTime == minSleepTime && Globals.CoinFlip() ) ) // CoinFlip() lets us stagger departures and arrivals
			{
				homeToEnter		= homeObj.Home;
				minSleepTime	= sleepTime;
			}
		}

		m_actionTarget		= homeToEnter.m_drawnObject;
		MonsterState		= MonsterStateID.Sleep;
		BeingSubState_UseObjectState	= BeingSubState_UseObjectStateID.EnRoute;
		AutonomyLevel		= AutonomyLevelID.Autonomous;

		return true;
	}
	
	public void ExitedHome( bool setToWander, DrawnObject homeObject )
	{
		// Remembered as the dragon's home object, as FindTemporaryHomeObject does, before it
		// resumes wandering or idling.
		m_beingHomeObject = homeObject;

		if ( setToWander )
		{
			SetToWander();
		}
		else
		{
			SetToIdle();
		}
	}

	private bool TrySendToRelax()
	{
		if ( !DrawnObject.CategoryObjects.ContainsKey( CategoryID.MonsterHouse ) )
		{
			Debug.LogWarning( "Monster could not find any Monster Homes in this level!" );
			return false;
		}

		List< DrawnObject > homeObjs = DrawnObject.CategoryObjects[ CategoryID.MonsterHouse ];

		if ( homeObjs.Count == 0 )
		{
			GuiManager.ErrorMessage( "Monster found a list of Monster Homes, but nothing was in it for this level!" );
			return false;
		}

		// Relaxing goes to a random home, unlike sleeping, which picks the home with the least
		// remaining sleep.
		DrawnObject randomHome = Globals.RandomElement( homeObjs );

		if ( randomHome == null || !randomHome.Verify() )
		{
			GuiManager.ErrorMessage( "Got a Monster Home from a category list, but it was null: " + randomHome );
			return false;
		}

		m_actionTarget		= randomHome;
		MonsterState		= MonsterStateID.Relax;
		BeingSubState_UseObjectState = BeingSubState_UseObjectStateID.EnRoute;
		AutonomyLevel		= AutonomyLevelID.Autonomous;

		return true;
	}

	private void InitiateAttackOn( DrawnObject enemy )
	{
		// Faces the target and starts the projectile launcher at once, before the dragon has moved
		// into position.
		SetFlipTarget( enemy ); // look at them wherever they are
		MonsterState							= MonsterStateID.Attack;
		BeingSubstate_InBattleState				= BeingSubstate_InBattleID.GetIntoPosition;
		m_actionTarget							= enemy;
		m_projectileLauncher.StartShootingAt( m_actionTarget );
		ChooseDesiredAttackPosition();
	}

	public static void TrySendAttackerToTarget( DrawnObject target )
	{
		foreach ( Monster dragon in Monsters )
		{
			// don't interrupt dragons who are already planning to attack
			if ( dragon.MonsterState != MonsterStateID.Attack && dragon.SetToIdleIfInterruptible( true ) )
			{
				dragon.InitiatePlayerDirectedAttackOn( target );
				return;
			}
		}
	}
	
	public static void TrySendAllAttackersToTarget( Enemy enemy )
	{
		// Sends every interruptible dragon that is not already attacking, not just the first.
		foreach ( Monster dragon in Monsters )
		{
			// don't interrupt dragons who are already planning to attack
			if ( dragon.MonsterState != MonsterStateID.Attack && dragon.SetToIdleIfInterruptible( true ) )
			{
				dragon.InitiatePlayerDirectedAttackOn( enemy );
			}
		}
	}
	
	public void InitiatePlayerDirectedAttackOn( DrawnObject target )
	{
		InitiateAttackOn( target );

		// Battle-cry shout on a 15% roll per order.
		if ( Globals.Chance( 0.15f ) )
		{
			Shouts.Shout( ShoutCategoryID.BattleCry, ShoutPrefabID.FloatingTextPro_ShoutYelloPurple, this );
		}

		// A target:
		GameObject targetGo		= Globals.CreateFromPrefab( "RedTarget" );
		// The marker is reparented under the target's parent, then placed at local x 0 and z -1,
		// keeping the y from the target's drawn centre.
		targetGo.transform.position	= new Vector3(0,  target.DrawnCenter.y, 0);
		targetGo.transform.parent	= target.transform.parent;
		targetGo.transform.localPosition = new Vector3( 0, targetGo.transform.localPosition.y, -1.0f);

		Singleton< AudioManager >.Instance.PlayAt( Singleton< AudioManager >.Instance.SFX_TargetEnemy, targetGo.transform.position );

		// Recorded as the user's intent like other user-directed orders.
		m_userCampIntent.Set( target, MonsterStateID.Attack );
	}
	
	private void MonsterUpdate_Attack()
	{
		if ( BadActionTarget() )
		{
			StopAttacking();
			SetToIdle();
			return;
		}

		if ( BeingSubstate_InBattleState == BeingSubstate_InBattleID.GetIntoPosition )
		{
			BeingUpdate_Attack_GetIntoPosition( EnemyTarget, MonsterDef.FastSpeed );
		}
		else if ( BeingSubstate_InBattleState == BeingSubstate_InBattleID.JustArrivedAtTarget )
		{
			// Runs once on arrival, telling the target a dragon has started attacking before the
			// attack loop begins.
			m_actionTarget.Attackers_DragonStartedAttacking();
			BeingUpdate_Attack_JustArrivedAtTarget();
		}
		else if ( BeingSubstate_InBattleState == BeingSubstate_InBattleID.Attacking )
		{
			BeingUpdate_Attack_Attacking( MonsterDef.FastSpeed );
		}
		else
		{
			GuiManager.ErrorMessage( "Unhandled Attack State in Monster: " + BeingSubstate_InBattleState );
			SetToIdle();
		}
	}

	private void StopAttacking()
	{
		// Reverses InitiateAttackOn and the arrival step: the target is told the attack ended, the
		// facing is cleared and shooting stops.
		m_actionTarget.Attackers_DragonFinishedAttacking();
		ClearFlipTarget();
		m_projectileLauncher.StopShootingAt( m_actionTarget );
	}

	private List<DrawnObject> GetPotentialEnemyTargets()
	{
		// Enemies take priority; breakable objects are considered only when no enemy can be
		// attacked.
		List<DrawnObject> objs = new List<DrawnObject>();

		// try enemies first
		for ( int i = 0; i < Enemy.Enemies.Count; i++ )
		{
			if ( CanAutonomouslyAttack( Enemy.Enemies[ i ] ) )
			{
				objs.Add( Enemy.Enemies[ i ] );
			}
		}

		if ( objs.Count != 0 )
		{
			return objs;
		}

		// failing that, go on the offensive and kill another dragon!
		for ( int i = 0; i < DrawnObject.LivingDragonBreakables.Count; i++ )
		{
			if ( CanAutonomouslyAttack( DrawnObject.LivingDragonBreakables[ i ] ) )
			{
				objs.Add( DrawnObject.LivingDragonBreakables[ i ] );
			}
		}

		return objs;
	}

	public DrawnObject GetClosestEnemy( List<DrawnObject> objs )
	{
		DrawnObject closestObj	= null;
		float closestObjDistance	= float.MaxValue;

		foreach (DrawnObject obj in objs)
		{
			// Compares squared distances; the first of several equally close objects wins, and an
			// empty list returns null.
			float distance = (obj.Position2D - Position2D).SqrMagnitude();
			if (distance < closestObjDistance)
			{
				closestObjDistance = distance;
				closestObj = obj;
			}
		}

		return closestObj;
	}

	private bool CanAutonomouslyAttack( DrawnObject target )
	{
		// Enemies can only be attacked if they are attackable right now (for multi-stage enemies)
		if ( target.IsAnEnemy )
		{
			if ( !target.AsEnemy.BeingIsAttackable() )
			{
				return false;
			}
		}
		else if ( !target.AvailableForGeneralUse() )
		{
			return false;
		}

		if ( !InRangeToAttack( target ) )
		{
			return false;
		}

		return true; // not locked by another dragon and not an egg etc...
	}

	// API for Dragon Book:
	public static void SetBestDragons( out string bestDragon1, out string bestDragon2, out string bestDragon3 )
	{
		Monster bestie1 = null;
		Monster bestie2 = null;
		Monster bestie3 = null;
		// Copies Monsters so picking and removing the top three leaves the shared list untouched;
		// fewer than three dragons leaves the missing names empty.
		List< Monster > remainingDragons = new List<Monster>( Monsters );

		bestie1 = GetAndRemoveBestDragonFrom( remainingDragons );
		bestie2 = GetAndRemoveBestDragonFrom( remainingDragons );
		bestie3 = GetAndRemoveBestDragonFrom( remainingDragons );

		bestDragon1 = ( bestie1 == null ) ? string.Empty : bestie1.Definition.PrefabName;
		bestDragon2 = ( bestie2 == null ) ? string.Empty : bestie2.Definition.PrefabName;
		bestDragon3 = ( bestie3 == null ) ? string.Empty : bestie3.Definition.PrefabName;
	}
	
	private static Monster GetAndRemoveBestDragonFrom( List<Monster> pool )
	{
		Monster bestDragon = null;

		foreach ( Monster dragon in pool )
		{
			if ( bestDragon == null )
			{
				bestDragon = dragon;
			}
			else if ( dragon.MonsterDef.DragonPower > bestDragon.MonsterDef.DragonPower )
			{
				bestDragon = dragon;
			}
			else if ( dragon.MonsterDef.DragonPower == bestDragon.MonsterDef.DragonPower && Globals.CoinFlip() )
			{
				bestDragon = dragon;
			}
		}

		if ( bestDragon != null )
		{
			pool.Remove( bestDragon );
		}

		return bestDragon;
	}

	// Static:
	public static void Monster_SceneChangeCleanup()
	{
		if ( Monsters != null )
		{
			Monsters.Clear();
		}

		if ( ActiveMonsters != null )
		{
			ActiveMonsters.Clear();
		}

		if ( BestBuilders != null )
		{
			BestBuilders.Clear();
		}

		// Dragon power is reset together with the lists so a new scene starts from zero.
		DrawnObject.TotalDragonPower = 0;
	}

	public override void DestroyDrawnObject( DeathReasonID deathReason )
	{
		// Active harvests and builds are stopped first so their reservations on the target are
		// released before the dragon goes.
		if ( MonsterState == MonsterStateID.Harvest )
		{
			StopHarvesting();
		}
		else if ( MonsterState == MonsterStateID.Build )
		{
			StopBuilding();
		}

		if ( !Monsters.Contains( this ) )
		{
			// A missing entry is only reported for real board dragons that were not destroyed
			// immediately.
			if ( MatchState != MatchStateID.Icon && !m_destroyedImmediately )
			{
				GuiManager.ErrorMessage( "Trying to remove Monster from Monsters List, but it isn't there: " + name + " " + GUID );
			}
		}
		else
		{
			Monsters.Remove( this );
		}

		if ( ActiveMonsters.Contains( this ) )
		{
			ActiveMonsters.Remove( this );
		}

		if ( !BestBuilders.Contains( this ) )
		{
			if ( MatchState != MatchStateID.Icon && !m_destroyedImmediately )
			{
				GuiManager.ErrorMessage( "Trying to remove Monster from Best Builders List, but it isn't there: " + name + " " + GUID );
			}
		}
		else
		{
			BestBuilders.Remove( this );
		}

		if ( deathReason != DeathReasonID.UnSummoned ) // when unsummoned, remove from the list later, since it's possible a dragon may still be BEING unsummoned = deselected = unsummoned again if unsummoned a second time too quickly
		{
			OwnedMonsterManager.TryRemoveMonster( this );
		}

		base.DestroyDrawnObject( deathReason );
	}

	// Static: 
	public static bool IsBoardTooFullOfActiveMonsters()
	{
		return ActiveMonsters.Count >= k_maxActiveMonsters;
	}
	
	public static bool WouldBoardBeTooFullOfActiveMonstersWithNMore( int numToAdd )
	{
		// With 14 active dragons, adding 2 gives 16, which already counts as too full.
		return ActiveMonsters.Count + numToAdd >= k_maxActiveMonsters;
	}
	// /Static

	// State query:
	public bool IsFreeToBuild()
	{
		// Both the base state machine and the dragon state must be idle or wandering for a dragon
		// to be free.
		if ( State != StateMachineStateID.Idle )
		{
			return false;
		}

		if ( MonsterState == MonsterStateID.Wander || MonsterState == MonsterStateID.Idle )
		{
			return true;
		}

		return false;
	}

	public bool CanInterruptToBuild()
	{
		if ( State != StateMachineStateID.Idle )
		{
			return false;
		}

		// Dragons sleeping or relaxing in a home are never pulled out to build.
		if ( InAHome )
		{
			return false;
		}

		return true;
	}
	// /State query:

	// Save
	public override bool ShouldSave()
	{
		return base.ShouldSave();
	}

	protected override bool CanBringHome()
	{
		return base.CanBringHome();
	}

	// Static: 
	public static int CountNumInState( MonsterStateID monsterState )
	{
		int num = 0;

		for ( int i = 0; i < Monsters.Count; i++ )
		{
			// Linear scan of all dragons, run for each harvester cap check.
			if ( Monsters[ i ].MonsterState == monsterState )
			{
				num++;
			}
		}

		return num;
	}

	public static int GetTotalWorkCapacity()
	{
		int total = 0;

		for ( int i = 0; i < Monsters.Count; i++ )
		{
			// Sums starting capacities, which on load equal the saved remaining values.
			total += Monsters[ i ].m_workCapacityInitial;
		}

		return total;
	}
	// Static: 
	public static int GetTotalRemainingWorkCapacity()
	{
		int remainingTotal = 0;
		
		for ( int i = 0; i < Monsters.Count; i++ )
		{
			remainingTotal += Monsters[ i ].m_workCapacityLeft;
		}
	
		return remainingTotal;
	}

	// Overrides:
	public override bool TryClaimForMatch( DrawnObject requesterToIgnore )
	{
		// Summoned dragons and dragons inside a home cannot be claimed for a merge.
		if ( AwayFromHome )
		{
			return false;
		}

		if ( InAHome )
		{
			return false;
		}

		return base.TryClaimForMatch( requesterToIgnore ); 
	}

	public static int GetTotalDragonsDiscovered()
	{
		int count = 0;

		foreach ( MatchObjectDefinition def in MatchObjectDefinition.Definitions.Values )
		{
			// Counts monster definitions that are discovered or just discovered and unlockable.
			if ( def.m_discoveryState == DiscoveryItemStateID.Discovered || def.m_discoveryState == DiscoveryItemStateID.JustDiscoveredAndUnlockable )
			{
				if ( def.IsAMonsterDef )
				{
					count++;
				}
			}
		}

		return count;
	}

	public override bool IsMergeableFromDragonBookUI()
	{
		if ( !Definition.Matchable )
		{
			return false;
		}

		// cannot merge while matched or pending merge (line is in dotween setup and does some actions after they grab card off of screen during the match confirm window)
		if ( MatchPartners != null && MatchPartners.Count > 0 )
		{
			return false;
		}

		// can always merge a sleeping dragon
		if ( HomeCurrentlyInside != null )
		{
			return true;
		}

		return base.IsMergeableFromDragonBookUI();
	}

	public void TryEjectFromHome()
	{
		// Only dragons currently inside a home are forced out; others are left untouched.
		if ( !( HomeCurrentlyInside == null ) )
		{
			HomeCurrentlyInside.ForceDragonOutOfHome( this );
		}
	}

	public void InitMonsterFromSaveData( SaveData_Monster data )
	{
		m_currentLevelID	= data.m_currentLevelID;
		m_homeLevelID		= data.m_homeLevelID;
		FirstName			= data.m_name;
		// Loaded dragons are treated as active, even those about to be put back into a home.
		ActiveMonsters.Add( this );

		// A dragon saved while carrying resumes carrying and is not put back into a home.
		if ( data.m_exists_carryObject )
		{
			GoIntoCarryOfSavedCarryObject( data.m_carryObject );
		}
		else 
		{
			InitMonsterFromSaveData_TryRestoreSleepingOrRelaxingState();
		}

		m_workCapacityLeft		= data.m_workCapacityLeft;
		// The initial value is set to the saved remaining value, since only the remaining count is
		// saved.
		m_workCapacityInitial	= data.m_workCapacityLeft;
	}

	private void InitMonsterFromSaveData_TryRestoreSleepingOrRelaxingState()
	{
		if ( !Game.InAHomeArea )
		{
			// Homes exist only in home areas, so nothing is restored elsewhere.
			return;
		}

		DrawnObject home = null;

		// Go back into sleeping or relaxing states?
		if ( LoadingSleeperToHomeGuidMap.ContainsKey( GUID ) )
		{
			ulong homeGuid = LoadingSleeperToHomeGuidMap[ GUID ];
			// The entry is removed once used, and a home GUID that no longer resolves leaves the
			// dragon in its current state.
			LoadingSleeperToHomeGuidMap.Remove( GUID );

			home = DrawnObject.TryGetFromGuidMap( homeGuid );

			if ( home != null )
			{
				MonsterState		= MonsterStateID.Sleep;
				BeingSubState_UseObjectState = BeingSubState_UseObjectStateID.UsingObject;
				home.Home.EnterHome( this, HomeEnterReasonID.Sleep, true );
			}
		}
		else if ( LoadingRelaxerToHomeGuidMap.ContainsKey( GUID ) )
		{
			ulong homeGuid = LoadingRelaxerToHomeGuidMap[ GUID ];
			LoadingRelaxerToHomeGuidMap.Remove( GUID );

			home = DrawnObject.TryGetFromGuidMap( homeGuid );

			if ( home != null )
			{
				MonsterState		= MonsterStateID.Relax;
				BeingSubState_UseObjectState = BeingSubState_UseObjectStateID.UsingObject;
				home.Home.EnterHome( this, HomeEnterReasonID.Relax, false ); // can skip minimum time requirement
			}
		}
	}

	private void GoIntoCarryOfSavedCarryObject( SaveData_DrawnObject savedCarryObject )
	{
		// If the carried item cannot be rebuilt from its save data, the dragon is left without it.
		DrawnObject carryObject = LoadFromSave_Entity( savedCarryObject, false );

		if ( carryObject == null )
		{
			return;
		}

		CarryAndDrop( carryObject );
	}

	public SaveData_Monster GetMonsterSaveDataObject()
	{
		SaveData_Monster monsterData = new SaveData_Monster();

		monsterData.m_currentLevelID	= m_currentLevelID;
		monsterData.m_homeLevelID		= m_homeLevelID;
		monsterData.m_name				= FirstName;

		// Only the carried item, names, level IDs and remaining capacity are saved; sleeping and
		// relaxing homes are stored through the loading GUID maps instead.
		monsterData.m_exists_carryObject = m_carryObject != null;

		if ( monsterData.m_exists_carryObject )
		{
			monsterData.m_carryObject = m_carryObject.GetSaveDataObject();
		}

		monsterData.m_workCapacityLeft = m_workCapacityLeft;

		return monsterData;
	}

	public static void SetHomeFocus()
	{
		// Bring a fire to the front when you select your base camp:
		if ( !DrawnObject.CategoryObjects.ContainsKey( CategoryID.MonsterHouse ) )
		{
			return;
		}

		List< DrawnObject > homeObjects = DrawnObject.CategoryObjects[ CategoryID.MonsterHouse ];

		if ( homeObjects.Count == 0 )
		{
			return;
		}

		Component_MonsterHome focusedHome = null;
		float arbitraryHomeFocusRatingHighestSoFar = 0;

		foreach ( DrawnObject homeObject in homeObjects )
		{
			// Only fire 1 Home "comes forward" rather than making everything spin around.
			//	If no one is home, higher fire level comes to the front.
			//	The more people are sitting in front of it, the more likely it will come forward.
			float arbitraryHomeFocusRating = ( float ) homeObject.Home.Sleepers.Count + 0.01f * homeObject.Definition.ItemLevel;

			// Strict comparison keeps the first of several equally rated homes.
			if ( focusedHome == null || arbitraryHomeFocusRatingHighestSoFar < arbitraryHomeFocusRating )
			{
				focusedHome = homeObject.Home;
				arbitraryHomeFocusRatingHighestSoFar = arbitraryHomeFocusRating;
			}
		}

		if ( focusedHome != null )
		{
			focusedHome.SetFocused();
		}
	}

	/// <summary>
	/// Shared by all dragons; checked in PlayUserDirectedFeedback and cleared in MonsterUpdate.
	/// </summary>
	private static bool s_playedUserDirectedFeedbackThisFrame = false;
}
