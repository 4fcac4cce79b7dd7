/*
 * Loads per-level rows from the "_Data_Levels" sheet into a static dictionary keyed by level ID,
 * then derives player-wide figures from it: levels won, level and home star totals, camp dragon
 * power, the best home and its discount, and the pick-and-choose reward count. LoadLevelData or
 * ReloadFromSave has to run first, because every query reads the dictionary and the star totals
 * are set only by ReTallyNumStarsEarned. Home queries read live scene state while in a home area
 * or level, and otherwise fall back to saved HomeStats.
 */
using System.Collections.Generic;
using BrataRen.MergeDragons;

public class LevelDataManager
{
	const string k_DataResourceFileName = "_Data_Levels";
	public static UberDictionary<string, LevelData> LevelData = new UberDictionary<string, LevelData>("LevelData", "LevelDataManager.cs");

	/// <summary>
	/// Filled in sheet order during LoadSheet; that order decides which level
	/// GetLevelThatDestroysZomblinTowerOfTypeAtIndex returns.
	/// </summary>
	public static List<LevelData> LevelsThatDestroyZomblinTowers = new List<LevelData>();

	public static void LoadLevelData()
	{
		LoadSheet();
		ReTallyNumStarsEarned();
	}

	// left here for editor so we can see changes between loads
	public static void ReloadFromSave()
	{
		LevelData.Clear();
		LoadSheet();
		ReTallyNumStarsEarned();
	}

	private static void LoadSheet()
	{
		List<ExcelRow> rowsData = new ExcelTextDatabase(new string[] { k_DataResourceFileName }).Rows;
		foreach (ExcelRow row in rowsData)
		{
			string levelID = row["Level ID"].String();
			// Rows with an empty level ID are skipped.
			if (levelID != string.Empty)
			{
				LevelData levelData = new LevelData(row);
				LevelData.Add(levelID, levelData);

				if (levelData.HasZomblinTower)
				{
					LevelsThatDestroyZomblinTowers.Add(levelData);
				}
			}
		}

		// Posts process separate from constructors
		foreach (LevelData data in LevelData.Values)
		{
			// Runs only once every row has been added to the dictionary.
			data.PostLoadProcess();
		}
	}

	public static int GetNumLevelsWon()
	{
		int num = 0;
		foreach (LevelData levelData in LevelData.Values)
		{
			if (levelData.EverCompleted)
			{
				num++;
			}
		}

		return num;
	}

	/// <summary>
	/// Counts only levels whose tower matches, in load order, and returns the zero-based match.
	/// With A(X), B(Y), C(X), type X at index 1 gives C, and index 2 gives null.
	/// </summary>
	public static LevelData GetLevelThatDestroysZomblinTowerOfTypeAtIndex(string towerType, int indexOfTowerType)
	{
		int curIndex = 0;
		foreach (LevelData level in LevelsThatDestroyZomblinTowers)
		{
			if (level.ZomblinTowerID == towerType)
			{
				if (curIndex == indexOfTowerType)
				{
					return level;
				}
				curIndex += 1;
			}
		}

		return null;
	}

	/// <summary>
	/// Instance indexer over the static dictionary. A missing ID shows an error message and returns
	/// null.
	/// </summary>
	public LevelData this[string indexer]
	{
		get
		{
			if (LevelData.ContainsKey(indexer))
			{
				return LevelData[indexer];
			}
			else
			{
				GuiManager.ErrorMessage("Trying to access data for a level [" + indexer + "] that doesn't have data.");
				return null;
			}
		}
	}

	public static void ReTallyNumStarsEarned()
	{
		int levelTotal = 0;
		int homeTotal = 0;
		foreach (LevelData level in LevelData.Values)
		{
			// The home currently loaded uses its live goal count from the running level instead of
			// its saved HomeStats.
			if (level.IsAHomeArea && Game.InAHomeArea && Game.Instance.CurrentLevel.ID == level.LevelID)
			{
				homeTotal += Game.Instance.CurrentLevel.Data.GoalsCompleteInAllChains;
			}
			else if (level.IsAHomeArea && level.HomeStats != null)
			{
				homeTotal += level.HomeStats.m_starsEarned;
			}
			else
			{
				// Non-home levels, and home areas without HomeStats, add their CombinedStarTotal.
				levelTotal += level.CombinedStarTotal;
			}
		}

		TotalLevelStarsEarned = levelTotal;

		// Compares against the previous home total, so this must come before the assignment below.
		// Stats are pushed only when home stars rose and a camp profile is set.
		if (TotalHomeStarsEarned < homeTotal && GGServices.GetFriendService().HasCampProfileBeenSet())
		{
			GGUserModel.Player myUser = GGServices.GetFriendService().GetMyUserModel();
			GGServices.GetFriendService().SetUserStats(myUser.DragonPower, homeTotal, myUser.Score, myUser.DragonsDiscovered, myUser.BestLevelId, () => { }, () => { });
		}

		TotalHomeStarsEarned = homeTotal;

		// Shop pips and the in-level home star tally are refreshed only after both totals are
		// stored.
		Currencies.UpdateShopPips();

		if (Singleton<InLevel_UIEventHandler>.Exists)
		{
			Singleton<InLevel_UIEventHandler>.Instance.ForceUpdateHomeStarTally(true);
		}
	}

	public static int GetTotalDragonPowerInAllCamps()
	{
		int dragonPower = 0;
		foreach (LevelData level in LevelData.Values)
		{
			if (level.IsAHomeArea && level.HomeStats != null)
			{
				dragonPower += level.HomeStats.m_dragonPower;
			}
		}

		return dragonPower;
	}

	public static string GetIdOfBestHome()
	{
		// Default result when no home outranks it.
		string bestHomeId = "MonsterHouse_1";
		if (Game.InAHomeArea || Game.GameState == GameStateID.InLevel)
		{
			// A null home list is treated as empty. A strict greater-than keeps the earlier home
			// on an ItemLevel tie.
			foreach (Component_MonsterHome home in Component_MonsterHome.GetAllMonsterHomes() ?? new List<Component_MonsterHome>())
			{
				if (home.m_drawnObject.Definition.ItemLevel > MatchObjectDefinition.Definitions[bestHomeId].ItemLevel)
				{
					bestHomeId = home.m_drawnObject.Definition.PrefabName;
				}
			}
			return bestHomeId;
		}
		// Outside a level, returns the saved best home ID of the first home area with HomeStats.
		foreach (LevelData level in LevelData.Values)
		{
			if (level.IsAHomeArea && level.HomeStats != null)
			{
				return level.HomeStats.m_bestHomeId;
			}
		}

		return bestHomeId;
	}

	public static int GetBestHomeDiscount()
	{
		int discount = 0;
		if (Game.InAHomeArea || Game.GameState == GameStateID.InLevel)
		{
			string bestHomeId = GetIdOfBestHome();
			// Live discount is the best home definition's FloatRegister3, truncated to int.
			return (int)MatchObjectDefinition.Definitions[bestHomeId].FloatRegister3;
		}
		foreach (LevelData level in LevelData.Values)
		{
			if (level.IsAHomeArea && level.HomeStats != null)
			{
				return level.HomeStats.m_homeSleepDiscount;
			}
		}

		return discount;
	}

	// this does the player have a level completed
	public const string LevelIDThatRewardsUnlockOn = "Level_Grasslands_3";
	public static bool UnlockedRewardsYet()
	{
		// A missing ID logs an error and treats rewards as unlocked.
		if (!LevelData.ContainsKey(LevelIDThatRewardsUnlockOn))
		{
			GuiManager.ErrorMessage("Could not find Level ID " + LevelIDThatRewardsUnlockOn + " in the LevelData dictionary.");
			return true;
		}

		// Playing that level already counts as unlocked.
		if (Game.InLevelOrHome && Game.Instance.CurrentLevel.ID == LevelIDThatRewardsUnlockOn)
		{
			return true;
		}

		return LevelData[LevelIDThatRewardsUnlockOn].EverCompleted;
	}

	public static int TotalStarsEarned
	{
		get { return TotalLevelStarsEarned + TotalHomeStarsEarned; }
	}

	public static int TotalStarsPossible
	{
		get { return TotalLevelStarsPossible + TotalHomeStarsPossible; }
	}

	/// <summary>
	/// Earned totals are set by ReTallyNumStarsEarned; nothing here assigns the possible totals.
	/// </summary>
	public static int TotalLevelStarsEarned = 0;
	public static int TotalLevelStarsPossible = 0;
	public static int TotalHomeStarsEarned = 0;
	public static int TotalHomeStarsPossible = 0;

	public const int k_minPickAndChooseRewardsAllowed = 2;
	public const int k_maxPickAndChooseRewardsAllowed = 10;

	public static int GetNumPickAndChooseRewardsAllowed()
	{
		int num2Choice = 2;
		int num3Choice = 3;
		int num4Choice = 4;
		int num5Choice = 5;
		int num6Choice = 6;
		int num7Choice = 7;
		int num8Choice = 8;
		int num9Choice = 9;
		// Thresholds run on the combined star total: 0 gives 2, 24 gives 3, 50 gives 5, 199 gives
		// 8, and 300 or more gives the maximum of 10.
		if (TotalStarsEarned < 1)
		{
			return num2Choice;
		}
		else if (TotalStarsEarned < 25)
		{
			return num3Choice;
		}
		else if (TotalStarsEarned < 50)
		{
			return num4Choice;
		}
		else if (TotalStarsEarned < 75)
		{
			return num5Choice;
		}
		else if (TotalStarsEarned < 100)
		{
			return num6Choice;
		}
		else if (TotalStarsEarned < 150)
		{
			return num7Choice;
		}
		else if (TotalStarsEarned < 200)
		{
			return num8Choice;
		}
		else if (TotalStarsEarned < 300)
		{
			return num9Choice;
		}
		else
		{
			return k_maxPickAndChooseRewardsAllowed;
		}
	}
}
