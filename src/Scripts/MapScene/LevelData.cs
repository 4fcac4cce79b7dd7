/*
 * Holds one map level's configuration, read from a spreadsheet row, together with the player's
 * saved stats for that level, and answers questions about stars, goals, challenges and rewards.
 * The constructor reads every column and then loads the saved stats, so a new instance is already
 * populated. PostLoadProcess must run afterwards, once all levels are registered in
 * LevelDataManager.LevelData, to link parents and children. Goals are registered later through
 * TryVerifyUniqueLocalID_AndAddToGoalIDMap and AddChainGoal. TryUpdateActiveGoalSetIfChainsExist
 * then rebuilds ActiveStarGoals from the chains, and most star and goal counts are derived from
 * those lists.
 */
using UnityEngine;
using System.Collections.Generic;
using BrataRen;
using BrataRen.MergeDragons;
using I2.Loc;

using System;

public class LevelData {

  /// <summary>
  /// Scales TimeTarget_Good to give the default BestTime when a level has no save file. It has no
  /// initializer, so it must be assigned before any level is constructed, or that default is 0.
  /// </summary>
  public static float k_goodTimeMultForDefaultBestTime;
	public static int k_baseWinsToReward1; // This is for the first progress set of 3 winds.
	public static int k_baseWinsToReward2; // This is for the second progress set of 3 wins.
  public static int k_baseWinsToReward3; // This is for the third progress set of 3 wins.
  /// <summary>
  /// Added once to the base win requirement for every full cycle of three progress rewards
  /// collected. See GetTotalWinsNeededForThisProgressReward.
  /// </summary>
  public static int k_winRequirementIncrement;

  /// <summary>
  /// Progress rewards 2 and 3 are shared by all levels, while reward 1 comes from each level's own
  /// row.
  /// </summary>
  public static string k_levelProgressReward2 = string.Empty;
	public static string k_levelProgressReward3 = string.Empty;

	public static RangeI k_countRangePerNormalFreeItem;
	public static float k_chanceOfFreeEggChest;
	public static float k_chanceOfFreeEggVaultInsteadOfChest;


  private string m_locKey_levelBanner = string.Empty;
	private string m_locKey_nameOnMapOverride = string.Empty;

	public int LevelCompleteSoundIndex = 3;

	public int MaxStarsAchieved;
	public int HighScore;
	public float BestTime = -1f;
	public int TimesWon = 0; // This is NOT the same as stars. 
	/// <summary>
	/// Counts wins toward the next progress reward, as opposed to TimesWon, which counts every win.
	/// </summary>
	public int TimesWonSinceLastReward = 0; 
	/// <summary>
	/// Total progress rewards ever collected. Modulo 3 it selects reward 1, 2 or 3; divided by 3 it
	/// gives how many full cycles raised the win requirement.
	/// </summary>
	public int NumProgressRewardsCollected = 0;

	public string TomeTipID = string.Empty;
	public string LevelStartTipID = string.Empty;

	public string LevelProgressReward1 = string.Empty;
	

	public int TimesLost = 0;

	/// <summary>
	/// The "Chain #" value that replaces "{#}" in localized banner and map names. It stays empty
	/// for levels without that column.
	/// </summary>
	private string LevelChainNumber = string.Empty;

	public bool IsSecret = false;
	public bool IsTest = false;

	public int MusicTrackIndex = -1;

	public SaveData_HomeStats HomeStats;

	public int TimesExitedWithoutEnd = 0;


	public List<LevelData> Children = new List<LevelData>();
	public List<LevelData> Parents = new List<LevelData>();
	
	public UberDictionary<string, Goal> AllGoalsIDMap; // There can be multiple goal chains, and we need to be able to reference any goal by ID for special levels that open up upon Goal completion. We verify local values are unique and put it into this list.
	public UberDictionary <GoalChainID, List<Goal>> ChainGoals; // Some Levels have Goal Chains of 3.
	public List<Goal> ActiveStarGoals = new List<Goal>(); // Normal levels or when no one is looking, Goals are Stars. However, Goal Chains are a thing. This will always be the relevant 3 goals that display as stars.
	public UberDictionary<FogGroupID, Goal> FogGoals = new UberDictionary<FogGroupID, Goal>( "FogGoals", "LevelData.cs" );

	public string LevelID;
	public int MapVersion = -1;

	public string LevelCompletion_PrefabName;
	public int LevelCompletion_PrefabAmount;

	// Enemy scenario is optional
	public EnemyScenarioDefinition EnemyScenario = null;

	public WindLoot WindLootData = null;

	public PrefabRef _goalRewardPrefabRef = null;
	public string GoalRewardPrefab { get { return _goalRewardPrefabRef.Name; } }
	
	// This one has "T1, T2, or T3" on the end of these string names.
	public string[] TimedChests_BasicSize = null;
	public string[] TimedChests_BigSize = null;
	public string LevelLootPrefix;


	public bool IsAHomeArea;

	public EventTypeID EventType = EventTypeID.None;

	public bool Saves; // Ie - level start tutorial
	public bool StartsVisible = false;
	public float TimeTarget_Good;
	public float TimeTarget_Great; 
	public float TimeTarget_Epic;
	public int ScoreTarget_Good;
	public int ScoreTarget_Great;
	public int ScoreTarget_Epic;
	public int EnergyCost;
	public MatchObjectDefinition FreeRewardEgg = null;
	public MatchObjectDefinition RareRewardEgg = null;
	public MatchObjectDefinition FreeReward_Chance1 = null;
	public MatchObjectDefinition FreeReward_Chance2 = null;

	public MatchObjectDefinition PremiumReward = null;
	public float PremiumRewardChance = 0.0f;
	public MatchObjectDefinition FreeCoin1 = null;
	public RangeI FreeCoin_CountRange;

	public bool HasFreeRewards { get {
			return FreeRewardEgg != null;
		} }
	public bool HasPickAndChooseRewards { get {
			return FreeReward_Chance1 != null && HasFreeRewards;
		} }

	public bool CreationLootDisabled = false;	
	public MatchObjectDefinition EliteReward_Nest = null;
	public MatchObjectDefinition ExaltedReward_Nest = null;
	public int MaxFreeLoot = 0;

	public bool ShowArrowOnTomeTip;

	public Vector3 StartCameraVars;
	public float StartZoom4x3Override = 0.0f;
	public const float StartZoomMultiplierIf4x3 = 1.267f;
	public bool HasStartCameraVars = false;
	public bool HasTomeTip { get {
			return TomeTipID != string.Empty;
		} }
	/// <summary>
	/// Level IDs from the sheet that this level unlocks. They are only resolved into Children and
	/// Parents in PostLoadProcess.
	/// </summary>
	private string [] m_levelUnlockIDs = null;

	public bool HasProgressRewards { get {
			return IsALevel && LevelProgressReward1 != string.Empty;
		} }
	public bool IsChallenge = false;

	public ChallengeLevelData ChallengeData_Version1 = null;
	public ChallengeLevelData[] ChallengeData = null;
	public float ChallengeTimeLimitSecondsPurchase = 60.0f;
	public List<string> ShopTags = null;

	public string RewardPrefabNameEarned = string.Empty;

	// ---------  Calculated
	public int CombinedStarTotal { get { // This is here because we need it in multiple class that don't know anything about each other. I don't want to cyclically depend on anything to pass it in, and I don't want to implement functional programming (delegates).
			// ChallengeStars is 0 unless the version 2 challenge flag is on, so challenge levels
			// add nothing extra otherwise.
			if( IsChallenge )
				return MaxStarsAchieved + ChallengeStars;
			return MaxStarsAchieved;
		}
	}

	private const string k_NUMBER_SIGN = "{#}";
	/// <summary>
	/// With version 2 challenges active, TimesWon of 1 shows 1 star. Any TimesWon of 3 or more caps
	/// ChallengeStars at 3 and falls through to MaxStarsAchieved.
	/// </summary>
	public int DisplayStars { get {		// To fix breaking the Perfect final map completion screen Star count, we make Challenge Perfect 
			if( IsChallenge && MergeDragonsAppConfig.CHALLENGE_LEVELS_ENABLED && MergeDragonsAppConfig.CHALLENGE_LEVEL_VERSION_2_ACTIVE )
			{
				if( ChallengeStars > 2 )
					return MaxStarsAchieved; // When we are displaying behind flair, 3 stars, do it regularly.
				return ChallengeStars; // 1, 2, and passed already 1 and 2 count regardless of Main Star count.
			}
			return MaxStarsAchieved; // Base version.
		} }
	public int ChallengeStars{ get {
			if( !MergeDragonsAppConfig.CHALLENGE_LEVEL_VERSION_2_ACTIVE )
				return 0;
			// Each win counts as one challenge star, capped at three, one per difficulty tier.
			return Mathf.Min( TimesWon, 3 );
		} }
	public bool EverCompleted { get {
      return TimesWon > 0;
    } }
	public int TimesPlayed { get { 
      return TimesWon + TimesLost;
    } }

	private const string k_levelDataTagSuffix = "_stats";
	/// <summary>
	/// For LevelID "L1" these give "L1_stats.txt", "L1_stats_TEMP.txt" and "L1_stats_BACKUP.txt".
	/// The home stats names below follow the same pattern with "_homeStats".
	/// </summary>
	public string SaveFileName { get { return this.LevelID + k_levelDataTagSuffix + ".txt"; } }
	public string TempSaveFileName { get { return this.LevelID + k_levelDataTagSuffix + "_TEMP.txt"; } }
	public string BackupSaveFileName { get { return this.LevelID + k_levelDataTagSuffix + "_BACKUP.txt"; } }


	private const string k_homeStatsFileSuffix = "_homeStats";
	public string HomeStatsSaveFileName { get { return this.LevelID + k_homeStatsFileSuffix + ".txt"; } }
	public string TempHomeStatsSaveFileName { get { return this.LevelID + k_homeStatsFileSuffix + "_TEMP.txt"; } }
	public string BackupHomeStatsSaveFileName { get { return this.LevelID + k_homeStatsFileSuffix + "_BACKUP.txt"; } }

	/// <summary>
	/// Home areas and event levels count every goal across chains A, B and C, not just the goals
	/// currently shown as stars.
	/// </summary>
	public int MaxStars { get {
			if( IsAHomeArea || IsEventLevel )
				return GoalChainTotalCount;
			return ActiveStarGoals.Count;
		} }
	/// <summary>
	/// For home areas and event levels this returns a new list built in chain order A, B, C.
	/// </summary>
	public List<Goal> AllStarGoals { get {
			if( IsAHomeArea || IsEventLevel )
			{
				List<Goal> returnvalue = new List<Goal>();
				if( HasGoalChainA )
					returnvalue.AddRange( GoalChainA );
				if( HasGoalChainB )
					returnvalue.AddRange( GoalChainB );
				if( HasGoalChainC )
					returnvalue.AddRange( GoalChainC );
				return returnvalue;
			}
			// Normal levels return the live ActiveStarGoals list itself, so changes a caller makes
			// to it change this level's star goals.
			return ActiveStarGoals; // free rule of 3.
		} }
	public int GoalsCompleteInCurrentStarSet{ get { return CountCompleteGoalsInList( ActiveStarGoals ); } }
	public int GoalsCompleteTotal { get {
			if( IsAHomeArea || IsEventLevel )
				return GoalsCompleteInAllChains;
			return GoalsCompleteInCurrentStarSet;
		} }
	/// <summary>
	/// Each chain getter returns null, not an empty list, when no goal was ever added to that
	/// chain. Code using the list must check for null, as the Count and Has helpers below do.
	/// </summary>
	public List<Goal> GoalChainA { get { 
			if( ChainGoals == null || !ChainGoals.ContainsKey( GoalChainID.A ) )
				return null;
			return ChainGoals[GoalChainID.A]; } }
	public List<Goal> GoalChainB { get { 
			if( ChainGoals == null || !ChainGoals.ContainsKey( GoalChainID.B ) )
				return null;
			return ChainGoals[GoalChainID.B]; } }
	public List<Goal> GoalChainC { get { 
			if( ChainGoals == null || !ChainGoals.ContainsKey( GoalChainID.C ) )
				return null;
			return ChainGoals[GoalChainID.C]; } }

	public bool HasGoalChainA { get { return GoalChainA != null && GoalChainA.Count > 0; } }
	public bool HasGoalChainB { get { return GoalChainB != null && GoalChainB.Count > 0; } }
	public bool HasGoalChainC { get { return GoalChainC != null && GoalChainC.Count > 0; } }
	public bool HasAnyGoalChains { get { return HasGoalChainA || HasGoalChainB || HasGoalChainC; } }
	public int GoalChainCountA { get { if( GoalChainA == null ) return 0; return GoalChainA.Count; } }
	public int GoalChainCountB { get { if( GoalChainB == null ) return 0; return GoalChainB.Count; } }
	public int GoalChainCountC { get { if( GoalChainC == null ) return 0; return GoalChainC.Count; } }
	public int GoalChainTotalCount { get { return GoalChainCountA + GoalChainCountB + GoalChainCountC; } }

	public int GoalsCompleteInChainA { get { return CountCompleteGoalsInList( GoalChainA ); } }
	public int GoalsCompleteInChainB { get { return CountCompleteGoalsInList( GoalChainB ); } }
	public int GoalsCompleteInChainC { get { return CountCompleteGoalsInList( GoalChainC ); } }
	public int GoalsCompleteInAllChains { get { return GoalsCompleteInChainA + GoalsCompleteInChainB + GoalsCompleteInChainC; } }
	public string LevelChainNumberString { get { return this.LevelChainNumber; } }

	/// <summary>
	/// The banner localization key is optional. When present, its localized text goes through the
	/// "{#}" chain number substitution.
	/// </summary>
	public string LevelBanner { get {
			if( m_locKey_levelBanner == string.Empty) // ok to leave it empty, return empty
				return string.Empty;
			return DoLevelNameAndBannerSubstitutions( ScriptLocalization.Get( m_locKey_levelBanner ) ); } }
	private string NameOnMapOverride { get {
			if( m_locKey_nameOnMapOverride == string.Empty) // ok to leave it empty, return empty
				return string.Empty;
			return DoLevelNameAndBannerSubstitutions( ScriptLocalization.Get( m_locKey_nameOnMapOverride ) ); } }
	/// <summary>
	/// Returns a localization key rather than text, falling back to the banner key when there is no
	/// map name override key.
	/// </summary>
	public string M_LocKey_OnMap { get {
			if( m_locKey_nameOnMapOverride == string.Empty)  // if the override term is not present, return normal.
				return m_locKey_levelBanner;
			return m_locKey_nameOnMapOverride; } }
	/// <summary>
	/// Falls back to the banner when the override key is absent or its localized and substituted
	/// text is empty.
	/// </summary>
	public string NameOnMap { get {
			if( NameOnMapOverride == string.Empty)
				return LevelBanner;
			return NameOnMapOverride; } }

		public bool HasWinCondition { get {
			return LevelCompletion_PrefabName != string.Empty;
		} }
		public bool HasEnemyScenario { get {
				return EnemyScenario != null;
			} }
		public bool HasTimedChests { get { return TimedChests_BasicSize != null && TimedChests_BigSize != null; } }
	public bool IsALevel { get { return !IsAHomeArea; } }
	public bool IsEventLevel { get { return EventType != EventTypeID.None; } }
	public bool IsEventLevel_Type1_ResourceCollection { get { return EventType == EventTypeID.Type1_ResourceCollection; } }
	public bool IsEventLevel_Type2_ScorePuzzle { get { return EventType == EventTypeID.Type2_ScorePuzzle; } }

	public string ZomblinTowerID = string.Empty;
	public bool HasZomblinTower { get { return this.ZomblinTowerID != string.Empty; } }

	// --------- PUBLIC INTERFACE


	// ------------------------ PUBLIC METHODS 


	public LevelData( ExcelRow row )
	{
		// Reads the level's columns in a fixed order. LevelChainNumber and the banner key must be
		// read before the sound index check, because its error message builds LevelBanner from
		// them. Saved stats load last because their defaults depend on TimeTarget_Good.
		LevelID = (string) row["Level ID"];
		MapVersion = (int) row["Ver"];

		if( row["Chain #"].HasValue ) // does not always exist for non-chains.
			LevelChainNumber = (string) row["Chain #"];

		LevelCompletion_PrefabName = (string) row["Level Completion: Prefab Needed"];
		LevelCompletion_PrefabAmount = (int) row["Level Completion: Prefab Count"];

		MusicTrackIndex =  (int) row["Music"];

		m_locKey_levelBanner = (string) row["Key - Banner"];
		m_locKey_nameOnMapOverride = (string) row["Key - Map Name Override"];

		// Read in 'as a home area' bool.
		IsAHomeArea = (bool) row["Is a Home Area"];


		//
		// C H A L L E N G E     S E T U P
		//

		IsChallenge = (bool) row["Challenge?"];



		//
		//	Other one offs setups
		//

		IsSecret = (bool) row["Secret?"];
		IsTest = (bool) row["Test?"];
		Saves = ! (bool) row["Don't Save?"];
		StartsVisible =(bool) row["Starts Visible"];


		LevelLootPrefix = (string) row["Level Loot Prefix"];
		// The stored cost is what ChaliceTestManager returns for this level ID given the sheet's
		// "Energy Cost", not necessarily the sheet value itself.
		EnergyCost = BrataRen.MergeDragons.ChaliceTestManager.GetChaliceCostForLevel( this.LevelID, (int) row["Energy Cost"] );

		TomeTipID = (string) row["Tome Tip"];
		ShowArrowOnTomeTip = (bool) row["Show Arrow on Tome Tip"];
		LevelStartTipID = (string) row["Level Start Tip"];


		// When the optional-challenge flag is set and the row has an AB unlock list, that list
		// replaces the normal "Level Unlocks" column.
		if( MergeDragonsAppConfig.CHALLENGE_LEVELS_OPTIONAL && row["Level Unlocks Challenge AB"].HasValue )
			m_levelUnlockIDs = (string []) row["Level Unlocks Challenge AB"];
		else
			m_levelUnlockIDs = (string []) row["Level Unlocks"];

		if( row["Event Type"].HasValue )
			EventType = (EventTypeID) (int) row["Event Type"];

		ZomblinTowerID = (string) row["Zomblin Tower ID"];

		LevelCompleteSoundIndex = (int) row["Level Complete Sound Index"];

		// Valid indices are 1 to 5, matching the five sounds in PlayLevelCompleteSound. Any other
		// value is forced to 1, but only real levels with a completion prefab that are not
		// resource collection events report an error.
		if( LevelCompleteSoundIndex < 1 || LevelCompleteSoundIndex > 5 )
		{
			if( IsALevel && EventType != EventTypeID.Type1_ResourceCollection && this.LevelCompletion_PrefabName != string.Empty )
				GuiManager.ErrorMessage( "Unsupported Level Complete Music Index: " + LevelCompleteSoundIndex + ", in level titled: " + LevelBanner );
			
			// Fix level complete music playback on maps that don't have sounds.
			LevelCompleteSoundIndex = 1;
		}

		if( row["Goal Reward Prefab"].HasValue )
			_goalRewardPrefabRef = new PrefabRef( (string) row["Goal Reward Prefab"] );
		// Pull Shop Tags
		if( row["Shop Tags"].HasValue )
		{
			// When the column is absent or casts to null, ShopTags stays null rather than becoming
			// an empty list.
			string [] tagArray = ((string [ ]) row["Shop Tags"]);
   			if( tagArray != null )
   			{
   				ShopTags = new List<string>();
      			ShopTags.AddRange( tagArray );
   			}
    	}


		//
		// Skip reading in the "playable" stats for home levels, that way we should never have to worry about the values being undefined improperly.
		//
		if( !IsAHomeArea ) 
		{
			// Home areas skip these columns, so their time and score targets stay 0. That also
			// makes their default BestTime 0 and passes 0 targets to any challenge tiers below.
			TimeTarget_Good = Timer.GetSeconds( 0.0f, (float) row["Good Mins"], (float) row["Good Secs"] );
			TimeTarget_Great = Timer.GetSeconds( 0.0f, (float) row["Great Mins"], (float) row["Great Secs"] );
			TimeTarget_Epic = Timer.GetSeconds( 0.0f, (float) row["Epic Mins"], (float) row["Epic Secs"] );
			
			ScoreTarget_Good = (int) row["Good Score"];
			ScoreTarget_Great = (int) row["Great Score"];
			ScoreTarget_Epic = (int) row["Epic Score"];
		}

		if( IsChallenge )
		{
        	// Challenge tiers use the "1", "2" and "3" column suffixes and pair with the Good,
        	// Great and Epic time targets in that order. All tiers share the "v1" time limit,
        	// which also feeds the separate version 1 challenge data.
        	float challengeTimeLimitSeconds = Timer.GetSeconds( 0.0f, (float) row["v1 Mins"], (float) row["v1 Secs"] );

        	this.ChallengeData = new ChallengeLevelData[3];
        	this.ChallengeData[0] = new ChallengeLevelData( row, "1", this.TimeTarget_Good, ChallengeLevelDifficultyID.Level1, challengeTimeLimitSeconds );
        	this.ChallengeData[1] = new ChallengeLevelData( row, "2", this.TimeTarget_Great, ChallengeLevelDifficultyID.Level2, challengeTimeLimitSeconds );
        	this.ChallengeData[2] = new ChallengeLevelData( row, "3", this.TimeTarget_Epic, ChallengeLevelDifficultyID.Level3, challengeTimeLimitSeconds );

        	this.ChallengeData_Version1 = new ChallengeLevelData();
        	this.ChallengeData_Version1.Init( challengeTimeLimitSeconds, (string) row["v1 Reward"], (int) row["v1 Dupe Cost"], ChallengeLevelDifficultyID.Level1, challengeTimeLimitSeconds ); 
		}
		if( row["Challenge Secs Inc"].HasValue )
			this.ChallengeTimeLimitSecondsPurchase = (float) row["Challenge Secs Inc"];

		//
		//	basic
		//
		if( row["Start X"].HasValue && row["Start Y"].HasValue && row["Zoom 16x9"].HasValue )
		{
			this.StartCameraVars.x = (float) row["Start X"];
			this.StartCameraVars.y = (float) row["Start Y"];
			this.StartCameraVars.z = (float) row["Zoom 16x9"];
			this.StartZoom4x3Override = (float) row["Zoom 4x3"];
			this.HasStartCameraVars = true;
		}
		if( row["Enemy Scenario ID"].HasValue )
		{
			string enemyScenarioPrefabName = (string) row["Enemy Scenario ID"];
			this.EnemyScenario = EnemyScenarioDefinition.Scenarios[enemyScenarioPrefabName];
		}

		// Wind loot
		if( row["Wind Loot"].HasValue )
			WindLootData = new WindLoot( row );

		// Timed Chests
		if( row["Timed Chest Prefix"].HasValue )
		{
			string pre = (string) row["Timed Chest Prefix"];
			// A prefix "P_" produces "P_T1", "P_T2", "P_T3" and "P_T1_Big", "P_T2_Big",
			// "P_T3_Big". HasTimedChests needs both arrays.
			TimedChests_BasicSize = new string[3] { pre + "T1", pre + "T2", pre + "T3" };
			TimedChests_BigSize = new string[3] { pre + "T1_Big", pre + "T2_Big", pre + "T3_Big" };
		}
		// Reward Eggs

		if( row["Basic Reward Egg"].HasValue )
			FreeRewardEgg = MatchObjectDefinition.Definitions[(string) row["Basic Reward Egg"]];
		if( row["Rare Reward Egg"].HasValue )
			RareRewardEgg = MatchObjectDefinition.Definitions[(string) row["Rare Reward Egg"]];
		// Free coin

		if( row["Free Coin 1"].HasValue )
			FreeCoin1 = MatchObjectDefinition.Definitions[(string) row["Free Coin 1"]];
		if( row["Free Coin Count Range"].HasValue )
			FreeCoin_CountRange = (RangeI) row["Free Coin Count Range"];

		// Pick and Choose Rewards
		if( row["Free Reward Chance 1"].HasValue )
			FreeReward_Chance1 = MatchObjectDefinition.Definitions[(string) row["Free Reward Chance 1"]];
		if( row["Free Reward Chance 2"].HasValue )
			FreeReward_Chance2 = MatchObjectDefinition.Definitions[(string) row["Free Reward Chance 2"]];
  		if( row["Premium Loot"].HasValue )
		{
			PremiumReward = MatchObjectDefinition.Definitions[(string) row["Premium Loot"]];
			// The chance is read only when premium loot is named, so without it
			// PremiumRewardChance stays 0.
			PremiumRewardChance = (float) row["Premium Loot Chance"];
		}

		if( row["Disable Creation Loot?"].HasValue )
			CreationLootDisabled = (bool) row["Disable Creation Loot?"];

		if( row["Elite Reward: Egg Nest"].HasValue )
			EliteReward_Nest = MatchObjectDefinition.Definitions[(string) row["Elite Reward: Egg Nest"]];
		if( row["Exalted Reward: Egg Nest"].HasValue )
			ExaltedReward_Nest = MatchObjectDefinition.Definitions[(string) row["Exalted Reward: Egg Nest"]];

		MaxFreeLoot = (int) row["Max Free Loot"];


		// A level with a basic reward egg is expected to also name both the Elite and Exalted egg
		// nests, and reports an error if either is missing.
		if( HasFreeRewards )
		{
			if( EliteReward_Nest == null || ExaltedReward_Nest == null )
				GuiManager.ErrorMessage( "Level " + LevelID + " Has rewards, but not all the Elite / Exalted Egg Nest Rewards are set." );
		}

		//
		// V I S U A L   R E W A R D S
		//
		LevelProgressReward1 = (string) row["Progress Reward 1"];

		// Now load saved level data.
		LoadSaveFileData();
		// Load saved home stats, if any exist.
		TryLoadHomeStats();
	}

	/// <summary>
	/// With version 2 active, TimesWon of 0, 1 or 2 selects the next challenge tier to play, and 3
	/// or more wins returns null because all tiers are done. Otherwise it returns the single
	/// version 1 data. ChallengeData is only built for challenge levels.
	/// </summary>
	public ChallengeLevelData GetChallengeV2Data()
	{
		if( MergeDragonsAppConfig.CHALLENGE_LEVEL_VERSION_2_ACTIVE )
		{
			if( TimesWon < 3 )
				return ChallengeData[TimesWon];
			else
				return null;
		}
		else
			return ChallengeData_Version1;
	}

	/// <summary>
	/// Invalid requests fall back to 600 seconds, a null reward or a dupe cost of 0 after
	/// IsValidChallengeIndex has reported the error.
	/// </summary>
	public float GetChallengeTimeLimit( int challengeIndex )
	{
		if( IsValidChallengeIndex( challengeIndex ) )
			return ChallengeData[challengeIndex].TimeLimit;
		return 600.0f;
	}
	public MatchObjectDefinition GetChallengeReward( int challengeIndex )
	{
		if( IsValidChallengeIndex( challengeIndex ) )
			return ChallengeData[challengeIndex].Reward;
		return null;
	}
	public int GetChallengeRewardDupeCost( int challengeIndex )
	{
		if( IsValidChallengeIndex( challengeIndex ) )
			return ChallengeData[challengeIndex].RewardDupeCostGems;
		return 0;
	}

	/// <summary>
	/// Reports an error and returns false when the challenge data was never built or the index is
	/// outside 0 to Length - 1.
	/// </summary>
	private bool IsValidChallengeIndex( int challengeIndex )
	{
		if( ChallengeData == null )
			GuiManager.ErrorMessage( "Requesting data about a challenge, but ChallengeData is null." );
		else
		{
			if( challengeIndex >= 0 && challengeIndex < ChallengeData.Length )
				return true;
			else
				GuiManager.ErrorMessage( "Challenge Index " + challengeIndex + " is out of bounds. Indices of 0, 1, or 2 should be valid, where 0 is the first challenge, 1 is second, 2 is the 3rd and last." );
		}
		return false;
	}

	/// <summary>
	/// Needs LevelDataManager.LevelData to already hold every level, since it looks up each unlock
	/// ID there. It links both directions, adding the target to Children and this level to the
	/// target's Parents. Each call appends again, so running it twice duplicates links.
	/// </summary>
	public void PostLoadProcess() // At the moment, we only use this to sort out the Parent/Children registry. Because the Level Data Manager handles how these files are sorted, we do not know about the "next"/"Parent" map yet when building this one, so we nee to do a second pass.
	{
		if( m_levelUnlockIDs == null )
			return;

		string targetLevel = string.Empty;
		for( int i = 0; i < m_levelUnlockIDs.Length; i++ )
		{
			targetLevel = m_levelUnlockIDs[i];
			if( LevelDataManager.LevelData.ContainsKey( targetLevel ) )
			{
				Children.Add( LevelDataManager.LevelData[ targetLevel ] );
				LevelDataManager.LevelData[ targetLevel ].Parents.Add( this );

			}
			else
				GuiManager.ErrorMessage( "Level Data for level " + LevelID + " specifies a Level Unlock that is not a valid ID: " + targetLevel );
		}
	}
	/// <summary>
	/// Maps star progress to an index into Component_FilledWithDeath.LowToHighDeadLevels, where
	/// more progress gives a lower index. With 4 entries and MaxStars 3, a completed level with 2
	/// stars gives (2+1)/4 = 0.75, flipped to 0.25, times 4 = 1. A never-completed level with 0
	/// stars gives 4, and a completed level with 3 stars gives 0.
	/// </summary>
	public int GetMapLocationDeadLevel() {

			int lowDeadLevelCount = Component_FilledWithDeath.LowToHighDeadLevels.Count;

			// With no stars possible the ratio would divide by MaxStars + 1 = 1, but this returns
			// the extremes directly: 0 if ever completed, else the full list count.
			if( MaxStars <= 0  ) // Prevent /0
				return EverCompleted ? 0 : lowDeadLevelCount; // 0 is low, 3 is high stats. sometimes this code gets hit with 0max stars.

			float percentToIncrement = EverCompleted ? 1.0f : 0.0f; // Treat ever complete  as a bonus!
			float progressRatio_toBestPossible = ( MaxStarsAchieved + percentToIncrement ) / (float) ( MaxStars + 1 ); // no - 1 because level stats doesn't count as a star. But one, because never completed should still increment your progress.
			
			progressRatio_toBestPossible = 1.0f - progressRatio_toBestPossible; // Flip it from the opposite original perf where we are trying to counter.

			// The int cast truncates toward zero, so partial steps round down to the lower dead
			// level.
			return (int) ( progressRatio_toBestPossible * lowDeadLevelCount );
	}

	/// <summary>
	/// Indices 1 to 4 select their own sound and everything else plays sound 5. The constructor
	/// keeps the index within 1 to 5.
	/// </summary>
	public void PlayLevelCompleteSound() {
		float volume = 1.0f;
		if( LevelCompleteSoundIndex == 1 )
			Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_LevelComplete_1, volume );
		else if( LevelCompleteSoundIndex == 2 )
			Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_LevelComplete_2, volume );
		else if( LevelCompleteSoundIndex == 3 )
			Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_LevelComplete_3, volume );
		else if( LevelCompleteSoundIndex == 4 )
			Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_LevelComplete_4, volume );
		else
			Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_LevelComplete_5, volume );
	}

	public GameObject GetRandomEggReward() { 
		MatchObjectDefinition def = GetRandomEggRewardDef();
		if( def == null )
			return null;
		return def.Prefab;
	}
	/// <summary>
	/// With both eggs set, each has an even chance through Globals.CoinFlip. With only one set,
	/// that one is returned, and with neither the result is null.
	/// </summary>
	public MatchObjectDefinition GetRandomEggRewardDef() {
		if( FreeRewardEgg != null && RareRewardEgg != null ) { // if they both exist.
			return Globals.CoinFlip() ? FreeRewardEgg : RareRewardEgg;
		}
		if( FreeRewardEgg != null )
			return FreeRewardEgg;
		if( RareRewardEgg != null )
			return RareRewardEgg;
		return null;
  }


	/// <summary>
	/// The map is created lazily on the first goal. When a local ID repeats, the first goal is kept
	/// and the later one is rejected with an error.
	/// </summary>
	public void TryVerifyUniqueLocalID_AndAddToGoalIDMap( Goal goal ) {
		if( AllGoalsIDMap == null )
			AllGoalsIDMap = new UberDictionary<string, Goal>( "ChainGoalIDMap", "LevelData.cs" );
		if( AllGoalsIDMap.ContainsKey( goal.LocalID ) ) {
			GuiManager.ErrorMessage( "HUMAN ERROR: 2+ goals in level " + this.LevelID + " have the same local ID of " + goal.LocalID );
			return;
		}
		AllGoalsIDMap.Add( goal.LocalID, goal );
	}
	/// <summary>
	/// Only home areas and event levels accept chain goals. Goals must be added in chain order,
	/// because ChainQuestNumber is the goal's 1-based position in its chain at the time it is
	/// added; for example, the third goal added to chain B gets 3.
	/// </summary>
	public void AddChainGoal( Goal goal ) {
		if( goal.ChainID == GoalChainID.NONE ) {
			GuiManager.ErrorMessage( "Trying to add a Chain Goal, but the goal does not have a chain set: " + goal.ToString() );
			return;
		}
			if( !( IsAHomeArea || IsEventLevel ) ) {
				GuiManager.ErrorMessage( "Trying to add a Chain Goal to a non-home level: " + goal.ToString() );
				return;
			}
		if( ChainGoals == null )
			ChainGoals = new UberDictionary<GoalChainID, List<Goal>>( "ChainGoals", "LevelData.cs" );
		if( !ChainGoals.ContainsKey( goal.ChainID ) )
			ChainGoals.Add( goal.ChainID, new List<Goal>() );
		ChainGoals[goal.ChainID].Add( goal );
		goal.ChainQuestNumber = ChainGoals[goal.ChainID].Count;
	}
	/// <summary>
	/// Gives the same count as GoalsCompleteTotal: all chains for home and event levels, otherwise
	/// only the active star set.
	/// </summary>
	public int GetNumStarGoalsComplete() {
		if( IsAHomeArea || IsEventLevel )
			return GoalsCompleteInChainA + GoalsCompleteInChainB + GoalsCompleteInChainC;
  


		return GoalsCompleteInCurrentStarSet;
	}
	/// <summary>
	/// A chain that was never created counts as having no uncompleted goals.
	/// </summary>
	public bool HasUncompletedGoals( GoalChainID chainId ) {
		if( ChainGoals == null || !ChainGoals.ContainsKey( chainId ) )
			return false;
		List<Goal> list = ChainGoals[chainId];
		return list.Count > CountCompleteGoalsInList( list ); // if there are more goals than completed ones.
	}
	private int CountCompleteGoalsInList( List<Goal> goalList ) {
		int returnvalue = 0;
		if( goalList == null )
			return 0;
		foreach( Goal g in goalList ) {
			if( g.Complete )
				++returnvalue;
		}
		return returnvalue;
	}
	/// <summary>
	/// For home and event levels, ActiveStarGoals is rebuilt with at most one goal per chain, the
	/// first incomplete one, in A, B, C order. For example, A = [done, open, open], B all done and
	/// C = [open] give [A's second goal, C's first goal]. Normal levels keep their list unchanged.
	/// </summary>
	public void TryUpdateActiveGoalSetIfChainsExist() // Call this on any Goal completion.
	{
		if( IsAHomeArea || IsEventLevel ) {
			ActiveStarGoals.Clear();
			if( HasGoalChainA )
				PutNextChainGoalIntoStarSlot( GoalChainA );
			if( HasGoalChainB )
				PutNextChainGoalIntoStarSlot( GoalChainB );
			if( HasGoalChainC )
				PutNextChainGoalIntoStarSlot( GoalChainC );
		}
	}
	private void PutNextChainGoalIntoStarSlot( List<Goal> orderedChainGoals ) {
		foreach( Goal goal in orderedChainGoals ) {
			if( !goal.Complete ) {
				ActiveStarGoals.Add( goal );
				return; // We only have to add one to fil it up.
			}
		}
		// If we don't find any, it means all our goals are complete. That's okay, it just means we won't add anymore goals to Active Start Goals.
	}

	/// <summary>
	/// Replaces every "{#}" with the chain number, so "Level {#}" with chain number "4" becomes
	/// "Level 4". In debug builds, any brace left over afterwards, or a "{#}" with no chain number
	/// to fill it, is reported.
	/// </summary>
	private string DoLevelNameAndBannerSubstitutions( string targetString ) {
		if( LevelChainNumber == string.Empty ) { // if there is no replacement required
			if( Debug.isDebugBuild ) {
				if( targetString.Contains( k_NUMBER_SIGN ) )
					GuiManager.ErrorMessage( "Level contains replacement string, but has no Level Chain Number set: " + targetString + " in level ID " + LevelID );
				else if( targetString.Contains( "{" ) || targetString.Contains( "}" ) )
					GuiManager.ErrorMessage( "Level contains malformed string, with odd brace: " + targetString + " in level ID " + LevelID );
			}
			return targetString;
		}

		targetString = targetString.Replace( k_NUMBER_SIGN, LevelChainNumber );
		if( Debug.isDebugBuild ) {
			if( targetString.Contains( "{" ) || targetString.Contains( "}" ) )
				GuiManager.ErrorMessage( "Level contains malformed string, with odd brace: " + targetString + " in level ID " + LevelID );
		}

		return targetString;
	}


	//
	//
	//  SAVING AND LOADING LevelData.
	//
	//


  public SaveData_LevelStats GetSaveDataObject() {
		// Snapshots the same eight stats that InitWithSaveFileData restores, so a new saved stat
		// must be added in both places.
		return new SaveData_LevelStats ()
    {
			m_timesWon = TimesWon,
			m_timesLost = TimesLost,
			m_maxStarsAchieved = MaxStarsAchieved,
			m_highScore = HighScore,
			m_bestTime = BestTime,
			m_timesWonSinceLastReward = TimesWonSinceLastReward,
			m_numProgressRewardsCollected = NumProgressRewardsCollected,
			m_timesExitedWithoutEnd = TimesExitedWithoutEnd,
		};
	}
	/// <summary>
	/// A missing save gives fresh zeroed stats, plus a BestTime derived from the Good time target.
	/// </summary>
	public void LoadSaveFileData() {
		SaveData_LevelStats data = GGSaveLoad.LoadLevelStats( LevelID );
		if( data == null ) {
			NoSaveFile_SetDefaults();
			return;
		}
		InitWithSaveFileData( data );
	}

	/// <summary>
	/// Only home areas load home stats. When nothing is found, HomeStats keeps its current value,
	/// which is null on a new instance.
	/// </summary>
	public void TryLoadHomeStats() {
		if( IsAHomeArea ) {
			SaveData_HomeStats data = GGSaveLoad.LoadHomeStats( this.LevelID );
			if( data != null ) {
				this.HomeStats = data;
			}
		}
	}
	private void InitWithSaveFileData( SaveData_LevelStats data )
	{
		TimesWon = data.m_timesWon;
		TimesLost = data.m_timesLost;
		MaxStarsAchieved = data.m_maxStarsAchieved;
		HighScore = data.m_highScore;
		BestTime = data.m_bestTime;
		TimesWonSinceLastReward = data.m_timesWonSinceLastReward;
		NumProgressRewardsCollected = data.m_numProgressRewardsCollected;
		TimesExitedWithoutEnd = data.m_timesExitedWithoutEnd;
	}
	private void NoSaveFile_SetDefaults() {
		InitWithSaveFileData( new SaveData_LevelStats() );
		// Overrides the BestTime that came from a fresh SaveData_LevelStats. For example, a
		// multiplier of 1.5 and a Good target of 60 seconds give a default BestTime of 90.
		this.BestTime = k_goodTimeMultForDefaultBestTime * TimeTarget_Good;
	}

	// -------------- LEVEL PROGRESS-----




	// returns an empty string if there are no rewards.
	public string GetProgressRewardPrefabName() {
		// Returns an empty string for home areas and for levels with no "Progress Reward 1".
		// Otherwise reward 1 is level-specific and rewards 2 and 3 are the shared static names.
		if( !HasProgressRewards )
			return string.Empty;


		int number = GetCurrentProgressRewardNumber();

		if( number == 2 )
			return k_levelProgressReward2;
		if( number == 3 )
			return k_levelProgressReward3;

		return LevelProgressReward1; // 1 and default
	}
	public string GetProgressRewardPrefab() {
		return GetProgressRewardPrefabName();
	}
	public int GetCurrentProgressRewardNumber() {
		// Cycles 1, 2, 3, 1 as rewards are collected: 0 collected gives 1, 2 gives 3, and 3 gives
		// 1 again.
		return ( ( NumProgressRewardsCollected ) % 3 ) + 1;
	}
	public int GetProgressToProgressReward() {
		return TimesWonSinceLastReward;
	}
	/// <summary>
	/// For levels without progress rewards the divisor is int.MaxValue, so the percent is
	/// effectively 0.
	/// </summary>
	public float GetProgressPercentToProgressReward() {
		return TimesWonSinceLastReward / (float) GetTotalWinsNeededForThisProgressReward();
	}
	public int GetWinsNeededForNextReward() {
		return GetTotalWinsNeededForThisProgressReward() - TimesWonSinceLastReward;
	}
	/// <summary>
	/// The requirement for each reward slot grows by k_winRequirementIncrement after every full
	/// cycle of three. With 4 rewards collected, the slot is 2 and one cycle is complete, so this
	/// returns k_baseWinsToReward2 plus one increment. Levels without progress rewards return
	/// int.MaxValue, so their requirement is never met.
	/// </summary>
	public int GetTotalWinsNeededForThisProgressReward() {
		if( !HasProgressRewards )
			return int.MaxValue;
		
		int timesComplete = NumProgressRewardsCollected / 3;
		int incrementAmount = k_winRequirementIncrement;

		int timesToAddWins = timesComplete * incrementAmount;

		int progressRewardNumber = GetCurrentProgressRewardNumber();
		if( progressRewardNumber == 1 ) // first reward etc.
			return k_baseWinsToReward1 + timesToAddWins;
		if( progressRewardNumber == 2 )
			return k_baseWinsToReward2 + timesToAddWins;
		return k_baseWinsToReward3 + timesToAddWins;

	}
}
