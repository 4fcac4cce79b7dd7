using System.Collections.Generic;
using System;
using UnityEngine;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using BrataRen.MergeDragons.BrataRen;

/// <summary>
/// Static entry points for console cheat commands; the only state is the removal cache and flags
/// below.
/// </summary>
public class ConsoleCommands
{
	/// <summary>
	/// Holds definitions taken out by RemoveMatchObjectData so ReAddMatchObjectData can put them
	/// back.
	/// </summary>
	private static Dictionary<string, MatchObjectDefinition> dataCache = new Dictionary<string, MatchObjectDefinition>();

	private static bool m_keyPauseDownLastFrame;

	public static void RemoveMatchObjectData (string name)
	{
		MatchObjectDefinition definition;

		// Unknown names are ignored, and nothing is cached for them.
		if (MatchObjectDefinition.Definitions.TryGetValue(name, out definition))
		{
			// Only the first removed definition per name is kept; later removals never overwrite
			// it.
			if (! dataCache.ContainsKey(name))
				dataCache.Add(name, definition);

			MatchObjectDefinition.Definitions.Remove(name);
		}
	}

	public static void ReAddMatchObjectData (string name)
	{
		MatchObjectDefinition definition;

		// Restores only names removed through this class that are not defined again, so Add never
		// meets a duplicate key.
		if (dataCache.TryGetValue(name, out definition) && ! MatchObjectDefinition.Definitions.ContainsKey(name) )
		{
			MatchObjectDefinition.Definitions.Add(name, definition);
		}
	}

	public static void RemoveDreamflowerData ()
	{
		RemoveMatchObjectData ("Dreamflower_1");
	}

	public static void ReAddDreamflowerData ()
	{
		ReAddMatchObjectData ("Dreamflower_1");
	}

	// Spawning

	public static void SpawnAllObjects ()
	{
		if (Game.InLevelOrHome)
		{
			// Spawning happens only after the popup is confirmed, and only inside a level or home
			// area.
			PopupManager.Show (ModalGeneric2ButtonDefinition.Presets.Simple2Button ( "Spawn All?", "Do you really want to spawn ALL OBJECTS?",
			                                                                       "Do it!", true, SpawnAllObjects_Confirmed), PopupAdditionMode.STACK);
		}
	}

	private static void SpawnAllObjects_Confirmed ()
	{
		foreach (string currKey in MatchObjectDefinition.Definitions.Keys)
		{
			// Definitions that cannot spawn directly are skipped.
			if (! MatchObjectDefinition.Definitions[currKey].CanSpawnDirectly) continue;

			DrawnObject.CreateAtPointAndSwoopToFreeCell ( currKey, new Vector2 ( Board.Instance.CenterX, Board.Instance.CenterY ) ); 
		}
	}

	public static void SpawnAllDragons ()
	{
		if (Game.InLevelOrHome)
		{
			PopupManager.Show ( ModalGeneric2ButtonDefinition.Presets.Simple2Button ( "Spawn All Dragons?", "Do you really want to spawn ALL DRAGONS?",
			                                                                       "Do it!", true, SpawnAllDragons_Confirmed), PopupAdditionMode.STACK);
		}
	}

	private static void SpawnAllDragons_Confirmed ()
	{
		foreach (string currKey in MatchObjectDefinition.Definitions.Keys)
		{
			MatchObjectDefinition currDef = MatchObjectDefinition.Definitions[currKey];

			if ( ! currDef.CanSpawnDirectly )
				continue;

			// Monsters and eggs both count as dragons here.
			if (currDef.Type == MatchObjectDefinitionTypeID.Monster || currDef.IsEgg)
			{
				DrawnObject.CreateAtPointAndSwoopToFreeCell ( currKey, new Vector2 ( Board.Instance.CenterX, Board.Instance.CenterY ) );
			}
		}
	}

	public static void SpawnObjectType (string prefabSubstring)
	{
		SpawnObjectType ( prefabSubstring, 1 );
	}


	/// <summary>
	/// An exact ID spawns that object; any other string goes to SpawnMass as a substring, so one
	/// call can spawn many kinds.
	/// </summary>
	public static void SpawnObjectType (string prefabID, int numToSpawn)
	{
		if ( ! Game.InLevelOrHome ) return;

		if (MatchObjectDefinition.Definitions.ContainsKey ( prefabID ) )
		{
			if ( ! MatchObjectDefinition.Definitions[prefabID].CanSpawnDirectly ) return;

			// Bundled assets are loaded first and spawned in the callback; a null prefab spawns
			// nothing.
			if ( GGServices.GetAssetBundleService().IsAssetBundled ( prefabID ) )
			{
				PrefabDB.GetPrefabAsync<GameObject>( prefabID, ( GameObject prefab ) =>
					{
						if ( prefab != null )
						{
							// A numToSpawn of zero or less spawns nothing, here and in the loops
							// below.
							for (int i = 0; i < numToSpawn; i++)
							{
								DrawnObject.CreateAtPointAndSwoopToFreeCell ( prefabID, new Vector2 ( Board.Instance.CenterX, Board.Instance.CenterY ) );
							}
						}
					} );
			}
			else
			{
				for (int i = 0; i < numToSpawn; i++)
				{
					DrawnObject.CreateAtPointAndSwoopToFreeCell ( prefabID, new Vector2 ( Board.Instance.CenterX, Board.Instance.CenterY ) );
				}
			}
		}
		else  
		{
			// Did they want to spawn a mass of stuff?
			SpawnMass ( prefabID, numToSpawn );
		}
	}

	public static void SpawnMass (string prefabSubstring)
	{
		SpawnMass ( prefabSubstring, 1 );
	}

	public static void SpawnMass (string prefabSubstring, int numToSpawn)
	{
		if ( ! Game.InLevelOrHome ) return;
		
		foreach (string currPrefab in MatchObjectDefinition.Definitions.Keys)
		{			
			// Both conditions must hold; an empty substring matches every key.
			if (MatchObjectDefinition.Definitions [ currPrefab ].CanSpawnDirectly 
			    && currPrefab.Contains ( prefabSubstring ) )
			{
				for (int i = 0; i < numToSpawn; i++)
				{
					DrawnObject.CreateAtPointAndSwoopToFreeCell ( currPrefab, new Vector2 ( Board.Instance.CenterX, Board.Instance.CenterY ) );
				}
			}
		}	
	}

	/// <summary>
	/// Spawns the items from the list.
	/// </summary>
	/// <param name="ids">A comma-delim list of prefab IDs</param>
	/// <param name="counts">A comma-delim list of quantities for each prefab named in the above string (1st parameter)</param>
	public static void SpawnFromList (string ids, string counts)
	{
		// Both strings must be non-null. Split never returns an empty array, so the count array is
		// always built.
		string[] idList = ids.Split ( new char[] {','} );
		string[] countsList = counts.Split ( new char[] { ',' } );
		int[] countsListAsNumbers = null;

		if ( countsList.Length > 0)
		{
			countsListAsNumbers = new int[countsList.Length];

			for ( int i = 0; i < countsListAsNumbers.Length; i++)
			{
				 // Each entry must parse as an integer; an empty entry such as "1,,2" throws.
				 // Example: ids "A,B" with counts "2,3" spawns A twice and B three times.
				 countsListAsNumbers[i] = Convert.ToInt32( countsList[i] );
			}
		}

		SpawnFromList_Ex ( idList, countsListAsNumbers );
	}

	private static void SpawnFromList_Ex ( string[] ids, int[] counts )
	{
		if ( ids == null || counts == null )
		{
			GuiManager.ErrorMessage ( "Either the IDs string array or Counts int array were null." );
			return;		
		}

		// A count is needed for every ID; "A,B" with "1" is rejected and spawns nothing.
		if ( ids.Length != counts.Length )
		{
			GuiManager.ErrorMessage ( "Expected 2 arrays: string array of IDs, and int array of counts. They need to match in length. Lengths were not matching." );
			return;	
		}

		for (int i = 0; i < ids.Length; i++)
		{
			for (int j = 0; j < counts[i]; j++)
			{
				// These spawn at Vector2.zero, not at the board centre like the other spawn
				// commands.
				DrawnObject.CreateAtPointAndSwoopToFreeCell (ids [i], UnityEngine.Vector2.zero);	
			}
		}
	}

	public static void SpawnFlowers ()
	{
		// Each ID goes through SpawnObjectType, so an ID missing from Definitions is treated as a
		// substring.
		SpawnObjectType ( "Dreamflower_5", 3 );
		SpawnObjectType ( "LifeTree_7", 3 );
		SpawnObjectType ( "Elder_Tree_9", 3 );
		SpawnObjectType ( "Elder_Tree_10", 3 );
		SpawnObjectType ( "Sp_Elder_Tree_7", 3 );
		SpawnObjectType ( "Green_Treen_9", 3 );
		SpawnObjectType ( "Green_Treen_4", 3 );
		SpawnObjectType ( "Green_Treen_5", 3 );
	}

	// 	Kills

	public static void DestroyAllObjects ()
	{
		foreach (DrawnObject d in DrawnObject.GetAllDrawnObjects ()) 
		{
			// Icons are left alive; everything else is asked to die with the cheat reason.
			if ( ! d.IsIcon )
				d.TrySetToSetToDying (DeathReasonID.CheatUsed);
		}
	}

	public static void SetPremium ( int amount )
	{
		// The cap is raised before the amount is set; keep this order so the new amount never
		// exceeds the cap. The same holds for the setters below.
		Currencies.MakeSureCapIsAtLeast ( CurrencyID.Premium, amount );
		Currencies.SetCurrencyAmount ( CurrencyID.Premium, amount, true );
	}
				

	public static void SetStone ( int amount )
	{
		Currencies.MakeSureCapIsAtLeast ( CurrencyID.Stone, amount );
		Currencies.SetCurrencyAmount ( CurrencyID.Stone, amount, true );
	}

	public static void SetCoins ( int amount )
	{
		// The coin commands act on the Emblems currency.
		Currencies.MakeSureCapIsAtLeast ( CurrencyID.Emblems, amount );
		Currencies.SetCurrencyAmount ( CurrencyID.Emblems, amount, true );
	}
		
	public static void SetEnergy ( int amount )
	{
		Currencies.MakeSureCapIsAtLeast ( CurrencyID.Energy, amount );
		Currencies.SetCurrencyAmount ( CurrencyID.Energy, amount, true );
	}

	public static void SetCapCoins ( int amount )
	{
		Currencies.DEBUG_CheatCapTo ( CurrencyID.Emblems, amount );
	}

	public static void SetCapStone ( int amount )
	{
		Currencies.DEBUG_CheatCapTo ( CurrencyID.Stone, amount );
	}

	public static void SetDragonPower ( int power )
	{
		DrawnObject.CheatDragonPowerTo ( power );
	}

	/// <summary>
	/// Shakes the camera for a given time, with an amount that equates to pixel distance.
	/// </summary>
	/// <param name="amount">Amount.</param>
	/// <param name="seconds">Seconds.</param>
	public static void ShakeCamera ( float amount, float seconds )
	{
		Tween.ShakeCamera ( amount, seconds );
	}

	/// <summary>
	/// All tiles become healed.
	/// </summary>
	public static void HealAllLand ()
	{
		// Does nothing outside a level.
		if ( Game.Instance.CurrentLevel == null ) return;

		// Iterates a copy, so healing may change DeadCells without breaking the loop.
		foreach (Cell c in Board.Instance.DeadCells.ToArray() )
		{
			c.DeathComponent.InstantHeal ( 1 );
		}
	}

	public static void HealTiles ( int numToHeal )
	{
		for ( int i = 0; i < numToHeal; i++)
		{
			// Not enough tiles to heal
			if ( Board.Instance.DeadCells.Count <= i ) return;

			Board.Instance.DeadCells[i].DeathComponent.InstantHeal (1);
		}
	}

	public static void KillTiles ( int numToKill )
	{
		for ( int i = 0; i < numToKill; i++)
		{
			// Not enough tiles to kill
			if ( Board.Instance.LivingCells.Count == 0 ) break;

			Board.Instance.LivingCells[0].MakeDead ( 1 );
		}
	}

	public static void Win ()
	{
		if ( Game.Instance.CurrentLevel == null ) return;
		// Home areas cannot be won.
		if ( Game.Instance.CurrentLevel.Data.IsAHomeArea ) return;

		// Land is healed before the level is completed.
		HealAllLand ();

		Game.Instance.LevelCompleted ();
	}

	public static void SpawnNextEnemy ()
	{
		// The enemy commands below all need a level that has an enemy scenario.
		if ( Game.Instance.CurrentLevel == null ) return; // in home camp

		if ( Game.Instance.CurrentLevel.Data.EnemyScenario == null ) 
		{
			Globals.LogUnityMessage ( "This level has no Enemy Scenario Director!" );
			return;
		}

		EnemyDirector.Instance.Cheat_SpawnNextEnemy ();
	}

	public static void NextOnslaught ()
	{
		if ( Game.Instance.CurrentLevel == null ) return; // in home camp

		if ( Game.Instance.CurrentLevel.Data.EnemyScenario == null ) 
		{
			Globals.LogUnityMessage ( "This level has no Enemy Scenario Director!" );
			return;
		}

		EnemyDirector.Instance.ForceNextOnslaught ();
	}

	public static void ForceAnEnemy ()
	{
		if ( Game.Instance.CurrentLevel == null ) return; // in home camp

		if ( Game.Instance.CurrentLevel.Data.EnemyScenario == null ) 
		{
			Globals.LogUnityMessage ( "This level has no Enemy Scenario Director!" );
			return;
		}

		EnemyDirector.Instance.ForceAnEnemy ();
	}

	public static void EnemiesOff ()
	{
		if ( Game.Instance.CurrentLevel == null ) return; // in home camp

		if ( Game.Instance.CurrentLevel.Data.EnemyScenario == null ) 
		{
			Globals.LogUnityMessage ( "This level has no Enemy Scenario Director!" );
			return;
		}

		// The flag is set before existing enemies are killed. The loop iterates a copy, so deaths
		// may change Enemy.Enemies.
		DEBUG.EnemiesOff = true;
	
		Globals.LogUnityMessage ( "Enemies are OFF." );
		
		foreach (Enemy e in Enemy.Enemies.ToArray()) 
		{
			e.TrySetToSetToDying ( DeathReasonID.CheatUsed );
		}
	}

	public static void EnemiesOn ()
	{
		if ( Game.Instance.CurrentLevel == null ) return; // in home camp

		if ( Game.Instance.CurrentLevel.Data.EnemyScenario == null ) 
		{
			Globals.LogUnityMessage ( "This level has no Enemy Scenario Director!" );
			return;
		}

		// Only clears the flag; enemies killed by EnemiesOff are not brought back.
		DEBUG.EnemiesOff = false;

		Globals.LogUnityMessage ( "Enemies are back ON again." );
	}

	public static void TestPurchase ()
	{
		// Needs billing ready and at least one pack defined; it buys the pack with the test ID.
		if (Billing.Ready && PremiumCurrencyPackDefinition.Definitions.Count != 0)
		{
			TestPurchase ( k_testUnityIAPPurchaseID );
		}
	}

	public static void TestPurchase ( string itemID )
	{
		// The ID must be a key of DefinitionMap; an unknown ID only shows an error.
		if (! PremiumCurrencyPackDefinition.DefinitionMap.ContainsKey ( itemID ) )
		{
			GuiManager.ErrorMessage ( "Could not find purchasable item definition with Unity IAP ID: " + itemID);
		}
		else
		{
			Billing.Instance.TryMakePurchase ( PremiumCurrencyPackDefinition.DefinitionMap [itemID] );
		}
	}

	public static void ShowRatingDialog ()
	{
		UniRate.Instance.PromptIfNetworkAvailable();
	}

	public static void TryShowRatingDialog ()
	{
		if ( ! Game.Instance.TryShowRatingDialog () )
		{
			GuiManager.ErrorMessage ( "The requirements for showing the Rating prompt have not been met yet." );
		}
	}

	public static void ResetRatingDialog ()
	{
		UniRate.Instance.Reset();
	}

	public static void SetEnergySecsLeft( int secondsLeft ) 
	{
		Currencies.s_nextEnergyTime = new TimeStamp ( secondsLeft );

		// The appointment component is refreshed only if one exists in the scene.
		Component_EnergyAppointment appointmentComp = GameObject.FindObjectOfType <Component_EnergyAppointment> ();

		if ( appointmentComp != null )
		{
			appointmentComp.Cheat_ApptChanged ();
		}	
	}

	public static void RelaxAll ( bool relax )
	{
		DEBUG.ForceAllMonstersToRelax = relax;
	}

	public static void SleepAll ( bool sleep )
	{
		DEBUG.ForceAllMonstersToSleep = sleep;
	}

	public static void WakeAll ()
	{
		// Both force flags are cleared first; with no houses the method returns after that, and
		// the flags stay cleared.
		DEBUG.ForceAllMonstersToSleep = false;
		DEBUG.ForceAllMonstersToRelax = false;

		if ( ! DrawnObject.CategoryObjects.ContainsKey ( CategoryID.MonsterHouse ) ) return; // no homes

		foreach ( DrawnObject currHomeObj in  DrawnObject.CategoryObjects[CategoryID.MonsterHouse] )
		{
			currHomeObj.Home.SpedUp_WakeAllDragons ();
			currHomeObj.Home.EjectAllMonstersWithoutRest();
		}
	}

	/// <summary>
	/// Sets the number of times we won since last reward (i.e. # of plays since reward obtained)
	/// </summary>
	/// <param name="timesWon">Times won.</param>
	public static void SetTimesWonSinceLastReward (int timesWon)
	{
		if (Game.Instance.CurrentLevel != null)
		{
			Game.Instance.CurrentLevel.Data.TimesWonSinceLastReward = timesWon;
		}
	}

	public static void DiscoverAll ()
	{
		foreach ( MatchObjectDefinition def in MatchObjectDefinition.Definitions.Values )
		{
			// Marks every definition discovered; nothing is saved here.
			def.m_discoveryState =  DiscoveryItemStateID.Discovered;
		}

	}

	public static void UnfogAll ()
	{
		foreach ( Component_FogArea areaComp in Board.Instance.m_fogMap.FogAreas.Values )
		{
			areaComp.DEBUG_UnfogInstantly ();
		}
	}

	public static void ToggleCameraDebug()
	{
		// The state flag copies the coords flag, so after a toggle both always share one value.
		DEBUG.CameraDebugCoordsEnabled = ! DEBUG.CameraDebugCoordsEnabled;
		DEBUG.CameraDebugStateEnabled = DEBUG.CameraDebugCoordsEnabled;

		// Only the labels of the current scene are updated; elsewhere only the flags change.
		if (Game.InLevelOrHome) 
		{
			InLevel_UIEventHandler.Instance.Label_Debug_CameraText.gameObject.SetActive ( DEBUG.CameraDebugCoordsEnabled );
			InLevel_UIEventHandler.Instance.Label_Debug_CameraState.gameObject.SetActive ( DEBUG.CameraDebugStateEnabled );
		}
		else if (Game.InWorld)
		{
			WorldMap_UIEventHandler.Instance.Label_Debug_CameraText.gameObject.SetActive ( DEBUG.CameraDebugCoordsEnabled );
			WorldMap_UIEventHandler.Instance.Label_Debug_CameraState.gameObject.SetActive ( DEBUG.CameraDebugStateEnabled );
		}
	}

	public static void ToggleLevelUnlocks()
	{
		if (Game.InWorld) 
		{
			WorldMap_UIEventHandler.Instance.UnlockAllLevelsButtonClicked ();
		}
	}

	/// <summary>
	/// Shows the pre-rate dialog
	/// </summary>
	public static void ShowPreRateDialog()
	{
		Game.Instance.ShowPreRateDialog ();
	}

	/// <summary>
	/// (Cheat Functions) Shops the reset one time purchases.
	/// </summary>
	public static void Shop_ResetOneTimePurchases()
	{
		ShopSaveManager.Debug_ResetOneTimePurchases();
	}

	/// <summary>
	/// (Cheat Functions) Shops the reset unlocks.
	/// </summary>
	public static void Shop_ResetUnlocks()
	{
		ShopSaveManager.Debug_ResetShopUnlocks();
	}

	/// <summary>
	/// (Cheat Functions) Shops the reset timed shop memory of what you purchased.
	/// </summary>
	public static void Shop_ResetTimedShop()
	{
		ShopSaveManager.Debug_ResetTimedShopEntries();
		// Saved at once so the reset survives a restart.
		GGSaveLoad.SavePlayerData ( SaveData_PlayerData.GetSaveDataObject () );
		Debug.LogWarning ("[BrataRen] DEBUG -- reset timed shop entries");
	}

	/// <summary>
	/// (Cheat Functions) Resets the entire daily pass.
	/// </summary>
	public static void DailyPass_Clear()
	{
		DailyPass.Debug_ClearDailyPass();
	}


	/// <summary>
	/// (Cheat Functions) Resets the current day the gift for that day is collected. Useful for testing out claiming that day again.
	/// </summary>
	public static void DailyPass_ClearToday()
	{
		DailyPass.Debug_SetTodayAsNotCollected();
	}


	/// <summary>
	/// (Cheat Functions) Sets the number of days left in the sale.
	/// </summary>
	/// <param name="numDaysLeft">Number of days that should be left in the sale. (Set to 0 to have the daily pass end)</param>
	public static void DailyPass_SetDaysLeft( int numDaysLeft )
	{
		DailyPass.Debug_SetDaysLeft( numDaysLeft );
	}

	/// <summary>
	/// (Cheat Functions) Deletes all the save files.
	/// </summary>
	public static void DeleteAllSaves()
	{
		SaveLoad.DELETE_ALL_SAVES (); 
	}

	/// <summary>
	/// (Cheat Functions) Sets the number of total stars from levels.
	/// </summary>
	/// <param name="numStars">Number of stars.</param>
	public static void SetStars(int numStars)
	{
		LevelDataManager.TotalLevelStarsEarned = numStars;
		Currencies.UpdateShopPips ();
	}

	/// <summary>
	/// (Cheat Functions) Completes a given number of camp quests.
	/// </summary>
	/// <param name="numStars">Number of stars/quests.</param>
	public static void AddCampStars(int numStars)
	{
		if ( ! Game.InAHomeArea )
		{
			Debug.Log ( "NOTICE: Add Camp Stars must be called while in Camp." );
			return;
		}

		foreach ( Goal currGoal in GoalManager.AllGoals )
		{
			// The middle test means LevelID equals "Level_Home". Only incomplete, non-fog home
			// goals count. A numStars of zero or less still completes one goal.
			if (!currGoal.Complete && !(currGoal.LevelID != "Level_Home") && !currGoal.IsFogGoal)
			{
				currGoal.ForceComplete ();
				currGoal.Debug_TryCompleteGoalInUI();
				numStars--;

				// Returning here skips the tally refresh, which runs only when fewer goals were
				// found than requested.
				if (numStars <= 0) return;
			}
		}

		InLevel_UIEventHandler.Instance.ForceUpdateHomeStarTally(true);
	}

	public static void AddCampStars_ForChain(string chainID, int numStars)
	{
		if ( ! Game.InAHomeArea )
		{
			Debug.Log ( "NOTICE: Cheating camp quest stars must be called while in Camp." );
			return;
		}

		GoalChainID chainEnum = GoalChainID.NONE;

		try
		{	
			// Any exception from the parse is reported as a bad chain argument.
			chainEnum = Globals.GetEnumValue <GoalChainID> ( chainID );
		}
		catch 
		{
			GuiManager.ErrorMessage ( "The first argument should be A or B or C to specify a chain, the second argument is the number of quests to complete." );
			return;
		}

		foreach ( Goal currGoal in GoalManager.AllGoals )
		{
			if (!currGoal.Complete && !(currGoal.LevelID != "Level_Home") && !currGoal.IsFogGoal && currGoal.ChainID == chainEnum)
			{
				currGoal.ForceComplete ();
				currGoal.Debug_TryCompleteGoalInUI();
				numStars--;

				if (numStars <= 0) return;
			}
		}

		InLevel_UIEventHandler.Instance.ForceUpdateHomeStarTally(true);
	}

	public static void SkipQuestFromChain(int chainId)
	{
		if (Game.Instance.CurrentLevel == null) 
		{
			Debug.Log ("CurrentLevel is null");
			return;
		}

		// A null entry means that chain has no active goal.
		Goal goal = Game.Instance.CurrentLevel.Data.ActiveStarGoals [chainId];
		if (goal == null) 
		{
			Debug.Log ("goal is null for chain ID: " + chainId);
			return;
		}

		goal.Skip ();

	}
	/// <summary>
	/// (Cheat Functions) Enable free world panning (outside the bounds).
	/// </summary>
	public static void WorldMapFreePan ()
	{
		DEBUG.CameraBoundsUnlocked = ! DEBUG.CameraBoundsUnlocked;
	}

	/// <summary>
	/// (Cheat Functions) Sets the time scale (lower/raise the speed of time, eg 2 = 2x speed & 1/2 real time)
	/// </summary>
	/// <param name="timeScale">Time scale.</param>
	public static void TimeScale (float timeScale)
	{
		// Example: 2 runs game time at double speed; 0 stops scaled time.
		Time.timeScale = timeScale;
	}

	/// <summary>
	/// (Cheat Functions) Disables quest progression.
	/// </summary>
	public static void DisableGoalProgress()
	{
		GoalManager.DisableGoalProgression ();
	}

	/// <summary>
	/// (Cheat Functions) Enables quest progression!
	/// </summary>
	public static void EnableGoalProgress()
	{
		GoalManager.EnableGoalProgression();
	}

	/// <summary>
	/// (Cheat Functions) Toggles the UI camera on/off.
	/// </summary>
	public static void ToggleUI ()
	{
		GuiManager.UIRoot.SetActive ( ! GuiManager.UIRoot.activeSelf );
	}

	/// <summary>
	/// (Cheat Functions) Toggles the autonomous behaviour of all monsters in a given level.
	/// </summary>
	public static void ToggleAutonomy()
	{
		Monster.Cheat_AllAutonomyOn = ! Monster.Cheat_AllAutonomyOn;
	}

	public static void ToggleMatching ()
	{
		DEBUG.DisableMatching = ! DEBUG.DisableMatching;
	}

	public static void SimulateAndroidBackButtonPress ()
	{
		// Only sets the flag for other code to read; nothing here clears it.
		TEST_SimulateAndroidBackButtonPress = true;
	}

	public static bool TEST_SimulateAndroidBackButtonPress = false;

	public static void DeleteSavedVictoryChests ()
	{
		BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory.VictoryChestManager.DeleteChestsInventory();
		// Saved straight after deleting so the empty inventory persists.
		BrataRen.MergeDragons.GGSaveLoad.SavePlayerData ( SaveData_PlayerData.GetSaveDataObject () );
	}


	/// <summary>
	/// Resets the tutorial (events mostly)
	/// </summary>
	public static void ResetTutorial()
	{
		TomeTip.ResetAllProgress ();

		GGSaveLoad.ClearTutorialData ();
	
		Track.ResetTutorial ();
	}

	public static bool TEST_CHALLENGES_MODE_ENABLED = false;

	/// <summary>
	/// (CHEAT) Toggle this to not win, or win (based on real game logic, unlike winning) to test
	/// out how these nounced challenges appear / flow.
	/// </summary>
	public static void ToggleChallengesTestMode ()
	{
		TEST_CHALLENGES_MODE_ENABLED = ! TEST_CHALLENGES_MODE_ENABLED;
	}

	public static bool TEST_ALWAYS_PROGRESSION_DUPE = false;

	/// <summary>
	/// (CHEAT) Toggle this on to have the prog dupe always activated instead of cheating the frequency.
	/// </summary>
	public static void ToggleAlwaysProgressionDupe ()
	{
		TEST_ALWAYS_PROGRESSION_DUPE = ! TEST_ALWAYS_PROGRESSION_DUPE;
	}

	public static void DumpTimerData ()
	{
		// An empty string, the default when the key is missing, is logged as NULL.
		string timesData = GGServices.GetDB().GetString ( "md__timermanager", string.Empty ); 

		if (! string.IsNullOrEmpty ( timesData ) )
		{
			Debug.Log ( "DumpTimerData:\n" + timesData );
		}
		else
		{
			Debug.Log ( "DumpTimerData: NULL" );
		}
	}

	public static void RemoveTimersFromDisk ()
	{
		List<string> timers = GGServices.GetTimerService().GetTimerIDList ();

		// A null or empty list is a no-op.
		if (timers != null && timers.Count > 0 )
		{
			for (int i = 0; i < timers.Count; i++)
			{
				GGServices.GetTimerService().RemoveTimer ( timers[i] );
			}
		}
	}


	public static void ShowTutorial ( string id )
	{
		// Whether we like it or not, we are using the Show Tutorial command. Make an exception, and allow lots of these to appear.	
		bool originalSetting = DEBUG.Tips_AllowRepeats;
		DEBUG.Tips_AllowRepeats = true;

		TomeTip.ShowDialog ( id ); 

		// Restore the original setting.
		DEBUG.Tips_AllowRepeats = originalSetting;
	}


	// Daily Chest

	public static void SpawnNextDailyChest ()
	{
		GGDailyChestsManager.FastForwardToNextChest ();
	}

	/// <summary>
	/// Wins the next level.
	/// </summary>
	public static void WinNextLevel()
	{
		if (!WorldMapManager.Exists || !WorldMap_UIEventHandler.Exists)
		{
			Debug.LogWarning(" ==> DEBUG ==> Failed to auto-win level: world map does not exist.");
			return;
		}

		// We At least need a level to win...
		string selectedLevelID = WorldMap_UIEventHandler.Instance.LevelInfoPanelScript.GetCurrentLevelID();
		if (string.IsNullOrEmpty(selectedLevelID))
		{
			WorldMapLocation winLevel = WorldMapManager.Instance.GetHighestUnlockedLevel();
			if (winLevel == null)
			{
				Debug.LogWarning(" ==> DEBUG ==> Failed to auto-win level: couldn't choose a level!");
				return;
			}
			selectedLevelID = winLevel.m_levelID;
		}

		LevelData currLevelData;
		if (!LevelDataManager.LevelData.TryGetValue(selectedLevelID, out currLevelData))
		{
			Debug.LogWarningFormat(" ==> DEBUG ==> Failed to auto-win level {0}: level data not found!", selectedLevelID);
			return;
		}

		// Levels that were already won are refused.
		if (currLevelData.TimesWon > 0)
		{
			Debug.LogWarningFormat(" ==> DEBUG ==> Failed to auto-win level {0}: level was already completed!", selectedLevelID);
			return;
		}

		Debug.Log(" ==> DEBUG ==> auto-win selected level: " + selectedLevelID);

		// Win it now
		if (currLevelData.TimesWon == 0)
		{
			Game.Instance.m_levelIDJustCompletedForFirstTime = selectedLevelID;
		}

		// Fixed values: one win, best time 1.0, high score 100, one star.
		currLevelData.TimesWon = 1;
		currLevelData.BestTime = 1.0f;
		currLevelData.HighScore = 100;
		currLevelData.MaxStarsAchieved = 1;

		// Save to level data, too
		LevelDataManager.LevelData[selectedLevelID] = currLevelData;

		// Save our changes to the level data to disk
		SaveData_LevelStats currLevelStats = currLevelData.GetSaveDataObject();
		// The save object gets the same values before it is written to disk.
		currLevelStats.m_timesWon = currLevelData.TimesWon;
		currLevelStats.m_bestTime = currLevelData.BestTime;
		currLevelStats.m_highScore = currLevelData.HighScore;
		currLevelStats.m_maxStarsAchieved = currLevelData.MaxStarsAchieved;
		GGSaveLoad.SaveLevelStats(currLevelStats, currLevelData.LevelID);

		// The world map is reloaded so it shows the win.
		Game.Instance.Request_LoadWorldMap(true);
	}

	/// <summary>
	/// (Deprecated) Sets the life tank currency to X seconds away from refill.
	/// </summary>
	/// <param name="secondsLeft">Seconds left.</param>
	public static void SetLifeSecsLeft ( int secondsLeft ) 
	{
		// Only logs an error; the argument is not used.
		Debug.LogError ( "'Life' currency is deprecated!" );
	}

	/// <summary>
	/// The ID used by the parameterless TestPurchase.
	/// </summary>
	private const string k_testUnityIAPPurchaseID = "tiny";
}
