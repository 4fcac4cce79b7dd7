/*
 * Loads goal definitions from a spreadsheet resource into a static list, then turns game actions
 * and board events into progress on the current level's star goals, and on its fog goals for
 * dragon power. Init subscribes two handlers to GameActionHandler.OnAction, and LoadGoals must run
 * before the lookups over AllGoals return anything. Most progress entry points first check
 * ProgressAllowed, which combines the level's own permission, a counter lock moved by
 * Disable/EnableGoalProgression, and the presence of a current level. Progress is applied either
 * as SatisfyOnce increments or as an absolute SetSatisfactionCount recounted from board state. The
 * UI region copies goal state into the InLevel_UIEventHandler button arrays and info panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons.Goals;
using BrataRen.MergeDragons;

public class GoalManager : Singleton<GoalManager>
{
	private const string k_DataResourceFileName = "_Data_Goals";
	private const string k_GoalsDataTabName = "Goals";
	/// <summary>
	/// Sentinel stored in a goal when the sheet gives no star index override.
	/// </summary>
	private const int k_NONE = -1;
	
	/// <summary>
	/// Flat list of every loaded goal row across all levels, in sheet order; emptied and refilled
	/// by LoadGoals.
	/// </summary>
	public static readonly List<Goal> AllGoals = new List<Goal>();
	/// <summary>
	/// Yields null when no level is loaded; ProgressAllowed treats that null as "not allowed",
	/// which keeps the gated handlers from iterating it.
	/// </summary>
	public static IEnumerable<Goal> StarGoals
	{
		get
		{
			var currentLevel = Game.Instance.CurrentLevel;
			if (currentLevel != null)
			{
				return currentLevel.Data.ActiveStarGoals;
			}
			return null;
		}
	}

	/// <summary>
	/// Values of the current level's fog goal dictionary, or null with no level; it becomes null
	/// under the same condition as StarGoals, so the StarGoals check in ProgressAllowed also covers
	/// it.
	/// </summary>
	public static IEnumerable<Goal> FogGoals
	{
		get
		{
			var currentLevel = Game.Instance.CurrentLevel;
			if (currentLevel != null)
			{
				return currentLevel.FogGoals.Values;
			}
			return null;
		}
	}

	/// <summary>
	/// Starts at 0; each Disable subtracts one and each Enable adds one, and progress is allowed
	/// only while it is 0 or more. Example: two Disables give -2, the first Enable gives -1 (still
	/// blocked), the second gives 0 (allowed).
	/// </summary>
	private static int s_progressAllowedLock = 0;
	/// <summary>
	/// The level's AllowGoalProgress is consulted only while the game state is InLevel with a level
	/// loaded; in other states only the lock and StarGoals decide.
	/// </summary>
	public static bool ProgressAllowed
	{
		get
		{
			if (Game.GameState == GameStateID.InLevel && Game.Instance.CurrentLevel != null)
			{
				if (!Game.Instance.CurrentLevel.AllowGoalProgress())
				{
					return false;
				}
			}

			return s_progressAllowedLock >= 0 && StarGoals != null;
		}
	}
	
	/// <summary>
	/// Every action raised through OnAction reaches both handlers, so each action is tested against
	/// prefab-matching goals and category-matching goals; each further call adds another
	/// subscription, and the action would then be processed once per subscription.
	/// </summary>
	public static void Init()
	{
		// Goal/Action Observers
		GameActionHandler.OnAction += PrefabBasedGoalAction;
		GameActionHandler.OnAction += CategoryBasedGoalAction;
	}

	public static void LoadGoals()
	{
		// Clearing first keeps repeated loads from adding the same rows twice.
		AllGoals.Clear();
		LoadSheet();
	}

	private static void LoadSheet()
	{
		// Builds the table from the named resource; rows whose "Level ID" cell is empty are
		// skipped without any error.
		var dataBase = new ExcelTextDatabase(new[] { k_DataResourceFileName });

		foreach (var row in dataBase.Rows)
		{
			if (row["Level ID"].String() == string.Empty)
				continue;
			
			LoadRowData(row);
		}
	}

	/// <summary>
	/// Reads one row by column header and appends a Goal to AllGoals. The optional Chain, Fog Group
	/// and Object Target Category columns fall back to NONE when their cell has no value; the enum
	/// columns are parsed from their cell text.
	/// </summary>
	protected static void LoadRowData(ExcelRow row)
	{
		var levelID = (string)row["Level ID"];
		var goalID = (string)row["Goal ID"];
		var textKey = (string)row["Key - Text"];
		var helpKey = (string)row["Key - Help"];
		var prefabName = (string)row["Object Target Prefab Name"];
		var iconName = (string)row["Icon Prefab"];
		var count = (int)row["Count"];
		int skipCost = (int)row["Skip Cost"];
		var goalType = Globals.GetEnumValue<GameActionTypeID>((string)row["Objective Type"]);
		var chain = GoalChainID.NONE;
		if (row["Chain"].HasValue)
		{
			chain = Globals.GetEnumValue<GoalChainID>((string)row["Chain"]);
		}
		FogGroupID fogID = FogGroupID.NONE;
		if (row["Fog Group"].HasValue)
		{
			fogID = Globals.GetEnumValue<FogGroupID>((string)row["Fog Group"]);
		}
		var category = CategoryID.NONE;
		if (row["Object Target Category"].HasValue)
		{
			category = Globals.GetEnumValue<CategoryID>((string)row["Object Target Category"]);
		}

		// The level check comes after all cells are parsed; a row naming an unknown level is
		// reported and dropped, so AllGoals never holds goals for levels that don't exist.
		if (!Level.Exists(levelID))
		{
			GuiManager.ErrorMessage("Trying to load goal for level that doesn't exist: " + levelID);
			return;
		}
		
		// The sheet column is 1-based and the stored index is 0-based: a cell value of 3 gives 2,
		// and an empty cell leaves k_NONE (-1).
		var goalOnePointSystemStarIndex = k_NONE;
		if (row["Override Star Index"].HasValue)
		{
			goalOnePointSystemStarIndex = (int)row["Override Star Index"] - 1;
		}
		
		var goal = new Goal(levelID, goalID, goalType, chain, fogID, textKey, helpKey, prefabName, category, iconName, count, goalOnePointSystemStarIndex, skipCost);
		AllGoals.Add(goal);
		
	}
	public static void DisableGoalProgression()
	{
		// Each call must be paired with a later EnableGoalProgression, or progress stays blocked.
		s_progressAllowedLock--;
	}
	public static void EnableGoalProgression()
	{
		// After adding one, the score check runs to pick up points earned while locked;
		// ScoreUpdated tests ProgressAllowed itself, so it does nothing if other locks are still
		// held.
		s_progressAllowedLock = s_progressAllowedLock + 1;
		ScoreUpdated();
	}
	/// <summary>
	/// Returns the first PremiumLand goal in load order across all levels, or null when none was
	/// loaded; the two methods below do the same for PremiumLand2 and PremiumLand3.
	/// </summary>
	public static Goal GetPremiumLandGoal()
	{
		foreach (var g in AllGoals)
		{
			if (g.GoalType == GameActionTypeID.PremiumLand)
				return g;
		}
		
		return null;
	}

	public static Goal GetPremiumLandGoal2()
	{
		foreach (var g in AllGoals)
		{
			if (g.GoalType == GameActionTypeID.PremiumLand2)
				return g;
		}
		
		return null;
	}

    public static Goal GetPremiumLandGoal3()
    {
		foreach (var g in AllGoals)
		{
			if (g.GoalType == GameActionTypeID.PremiumLand3)
				return g;
		}
		
		return null;
	}
    
    /// <summary>
    /// Recounts HaveHealedLand goals and skips the heal goals once the board is healed; it does not
    /// test ProgressAllowed.
    /// </summary>
    public static void RefreshActiveGoals()
    {
		HaveHealedLandTotal(StarGoals);
    }
    
    #region UI Management
    
    /// <summary>
    /// Goal i in the list drives button slot i. A null list is logged and ignored; each index is
    /// validated against the currently loaded level, not against levelIDRequestedBy.
    /// </summary>
    public static void SetLevelGoalsTextAndState(List<Goal> goals, string levelIDRequestedBy)
    {
        if (goals == null)
        {
            Globals.LogUnityMessage("Entering a level with no goals defined: " + levelIDRequestedBy);
            return;
        }
        
        for (int i = 0; i < goals.Count; i++)
        {
            SetGoalButtonState(goalIndex: i, goal: goals[i]);
        }
    }

    public static void SetGoalButtonState(int goalIndex, Goal goal)
    {
        // An index rejected by VerifyGoalIndex leaves that slot's buttons untouched.
        if (!VerifyGoalIndex(goalIndex))
        {
            return;
        }
		
		// Goal states can be complete before or after arriving at the level, so refresh state even after loading level
		if (goal.Complete)
		{
			Singleton<InLevel_UIEventHandler>.Instance.GoalButtons_Empty[goalIndex].SetActive(false);
            Singleton<InLevel_UIEventHandler>.Instance.GoalButtons_Full[goalIndex].SetActive(true);
		}
		else
		{
			Singleton<InLevel_UIEventHandler>.Instance.GoalButtons_Empty[goalIndex].SetActive(true);
            Singleton<InLevel_UIEventHandler>.Instance.GoalButtons_Full[goalIndex].SetActive(false);
			
			// In a home area any goal that was never viewed gets the "new" label; in an away level
			// it also requires that the level was never completed. The label is only switched on
			// here; SetGoalInfoPanelTextAndState switches it off.
			var showNewLabel = (Game.InAHomeArea && goal.EverViewed == false)
			                   || (Game.InAwayLevel && goal.EverViewed == false && Game.Instance.CurrentLevel.Data.EverCompleted == false);
			if (showNewLabel)
			{
				Singleton<InLevel_UIEventHandler>.Instance.GoalStarNewLabels[goalIndex].SetActive(true);
			}
		}
    }

    /// <summary>
    /// Applies two bounds: the UI array size (the Empty array length stands in for the Full and
    /// label arrays too) and the number of active star goals. Example: 3 UI slots and 2 active
    /// goals reject index 2 in the second test; a negative index passes the first test and fails
    /// the second.
    /// </summary>
    public static bool VerifyGoalIndex(int goalIndex)
    {
        if (Singleton<InLevel_UIEventHandler>.Instance.GoalButtons_Empty.Length <= goalIndex)
        {
            GuiManager.ErrorMessage("Trying to set data for goals in the UI, but the UI arrays in InLevel_UIEventHandler do not contain objects for this many goals. Trying to acess element index: " + goalIndex + ", but highest valid index is: " + (Singleton<InLevel_UIEventHandler>.Instance.GoalButtons_Empty.Length - 1));
            return false;
        }
        
        if (goalIndex < 0 || goalIndex >= Game.Instance.CurrentLevel.Data.ActiveStarGoals.Count)
        {
            GuiManager.ErrorMessage("Trying to set data for goals in the UI, but the index is out of bounds for the number of star goals that are active. Index: " + goalIndex);
            return false;
        }

        return true;
    }

    public static void SetGoalInfoPanelTextAndState(int goalIndex)
    {
        // The arrow is hidden before validation, so it goes away even when the index is rejected.
        BouncingArrow.Disable(HelpArrowTypeID.QuestStar);
        
        if (!VerifyGoalIndex(goalIndex))
        {
            return;
        }

        var goal = Game.Instance.CurrentLevel.Data.ActiveStarGoals[goalIndex];

        // Marking the goal viewed here is what stops SetGoalButtonState from showing the "new"
        // label again.
        goal.EverViewed = true;
        if (Singleton<InLevel_UIEventHandler>.Instance.GoalStarNewLabels[goalIndex].activeSelf)
        {
            Singleton<InLevel_UIEventHandler>.Instance.GoalStarNewLabels[goalIndex].SetActive(false);
        }
        
        var goalTitle = string.Empty;
		
        // Away levels number by slot (index 0 shows 1); home areas title by chain: NONE is
        // Creation, B is Action, any other chain is Flourish, each followed by ChainQuestNumber.
        if (!Game.InAHomeArea)
        {
            // Quest: #
            goalTitle = I2.Loc.ScriptLocalization.Script.Goal_QuestTitle + " " + (goalIndex + 1);
		}
        else if (goal.ChainID == GoalChainID.NONE)
        {
            // Creation: #
            goalTitle = I2.Loc.ScriptLocalization.Script.Goal_CreationTitle + " " + goal.ChainQuestNumber;
        }
        else if (goal.ChainID == GoalChainID.B)
        {
            // Action: #
            goalTitle = I2.Loc.ScriptLocalization.Script.Goal_ActionTitle + " " + goal.ChainQuestNumber;
		}
        else
        {
            // Flourish: #
            goalTitle = I2.Loc.ScriptLocalization.Script.Goal_FlourishTitle + " " + goal.ChainQuestNumber;
        }
        Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_GoalTitle.text = goalTitle;
        
        // Goal Help Text
        Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_HelpText.text = goal.HelpText;
        // Help text shows only while the goal is incomplete.
        Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_HelpText.gameObject.SetActive(goal.Complete == false);

        // Goal Skip Button
        Singleton<InLevel_UIEventHandler>.Instance.SkipQuestCostLabel.text = goal.SkipCostGems.ToString();
        Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_InfoPanel.SetActive(false);
        var displaySkipGoalsButton = goal.CanPayToSkip && !goal.Complete;
        Singleton<InLevel_UIEventHandler>.Instance.SkipQuestPanel.gameObject.SetActive(displaySkipGoalsButton);
        // With the skip button visible, the panel's bottom anchor moves from -877 to -993, 116
        // units lower, to fit it.
        Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_InfoPanel.GetComponent<UISprite>().bottomAnchor.absolute = (displaySkipGoalsButton == false ? -877 : -993);

        // Goal Text (if the goal has a single objective, use the wide goal text area that will line break after one line)
        var isSingleObjective = (goal.TimesToComplete == 1) && (goal.Complete == false);
        Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_GoalText.gameObject.SetActive(isSingleObjective == false);
        Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_GoalTextWide.gameObject.SetActive(isSingleObjective == true);
        if (isSingleObjective == true)
        {
            Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_GoalTextWide.text = goal.Text;
        }
        else
        {
            Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_GoalText.text = goal.Text;
        }

        var goalFoundInMasterList = false;

        // Reward details appear only in home areas and type-1 resource event areas; every other
        // level hides the reward container.
        if (Game.InAHomeArea || Game.InAnEventArea_Type1_ResourceCollection) // Home
        {
            Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_RewardContainerObj.SetActive(true);
            
            var prefabName = goal.GetNormalRewardPrefab();

            if (Game.Instance.CurrentLevel != null && prefabName != null)
            {
                var prefabNameString = prefabName;
	            // A prefab name that has no MatchObjectDefinition leaves goalFoundInMasterList
	            // false, and the reward name becomes "-".
	            var matchObject = MatchObjectDefinition.Definitions.ContainsKey(prefabNameString) ? MatchObjectDefinition.Definitions[prefabNameString] : null;

                if (matchObject != null)
                {
                    string rewardName = matchObject.Name + " " + matchObject.GetVisibleLevelTextShortParenthetical();
                    Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_RewardItemName.text = rewardName;
                    Component_NGUI_DrawnObjectIcon rewardIcon = Singleton<InLevel_UIEventHandler>.Instance.UniversalGoals_RewardIcon_DrawnObject;
                    // The icon is rebuilt only when none is drawn or the drawn prefab differs, so
                    // reopening the panel for the same reward reuses the existing icon.
                    if (rewardIcon.HasDrawnObject == false || rewardIcon.PrefabNameOfDrawnObject != prefabNameString)
                    {
                        DrawnObject.CreateIcon_ForNGUI(Game.Instance.CurrentLevel.Data.GoalRewardPrefab, rewardIcon, platform: true, isButtonState: true, renderOrder: RenderQueueModifierID.FRONT, dimOnDeactivate: true, sortOrderTransferType: SortOrderTransferTypeID.CollapseToZ);
                    }

                    goalFoundInMasterList = true;
                }
            }

            if (goalFoundInMasterList == false)
            {
                Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_RewardItemName.text = "-";
            }
        }
        else // Away Levels
        {
            Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_RewardContainerObj.SetActive(false);
        }

        // The count label shows only for incomplete goals needing more than one completion.
        if (goal.TimesToComplete > 1 && goal.Complete == false)
        {
            Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_ObjectiveCount.text = goal.CountLabelText;
            Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_ObjectiveCount.gameObject.SetActive(true);
        }
        else
        {
            Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_ObjectiveCount.gameObject.SetActive(false);
        }

        Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_CompleteStamp.SetActive(goal.Complete);
        LevelData levelData = Game.Instance.CurrentLevel.Data;
        // "Next" appears only on a completed goal whose chain still has uncompleted goals in the
        // level data.
        Singleton<InLevel_UIEventHandler>.Instance.Universal_Goals_NextGoalButton.SetActive(goal.Complete && levelData.HasUncompletedGoals(goal.ChainID));
        
        // Update Goal Icon Object
        if (goal.HasIcon)
        {
            Singleton<InLevel_UIEventHandler>.Instance.GoalIcon_Container.SetActive(true);
            Component_NGUI_DrawnObjectIcon iconObject = Singleton<InLevel_UIEventHandler>.Instance.GoalIcon_DrawnObject;
            // Same reuse rule as the reward icon: redraw only when the shown prefab changes.
            if (iconObject.HasDrawnObject == false || iconObject.PrefabNameOfDrawnObject != goal.IconPrefabName)
            {
                DrawnObject.CreateIcon_ForNGUI(goal.IconPrefabName, iconObject, false, true);
            }
        }
        else
        {
            Singleton<InLevel_UIEventHandler>.Instance.GoalIcon_Container.SetActive(false);
        }
    }
    #endregion

    /// <summary>
    /// OnAction handler; gated by ProgressAllowed, then matched by the object's definition prefab
    /// name.
    /// </summary>
    private static void PrefabBasedGoalAction(GameActionTypeID actionType, DrawnObject targetObject, int actionCount = 1)
    {
        if (!ProgressAllowed)
        {
            return;
        }
        
        PrefabBasedGoalAction(actionType, targetObject.Definition.PrefabName, StarGoals, actionCount);
    }

    /// <summary>
    /// Advances incomplete goals whose type equals the action and whose PrefabName equals the
    /// object's, calling SatisfyOnce actionCount times. Example: actionCount 3 gives three calls
    /// per matching goal; 0 or less gives none.
    /// </summary>
    private static void PrefabBasedGoalAction(GameActionTypeID actionType, string prefabNameOfObject, IEnumerable<Goal> goalsToCheck, int actionCount = 1)
    {
        foreach (Goal goal in goalsToCheck)
        {
            if (goal.Complete == true)
                continue;
			if (goal.GoalType != actionType)
				continue;
			if (goal.PrefabName != prefabNameOfObject)
				continue;
            
            for (int i = 0; i < actionCount; i++)
            {
                goal.SatisfyOnce();
            }
        }
    }

    /// <summary>
    /// OnAction handler for category goals; gated the same way as the prefab handler.
    /// </summary>
    private static void CategoryBasedGoalAction(GameActionTypeID actionType, DrawnObject targetObject, int actionCount = 1)
    {
        if (!ProgressAllowed)
        {
            return;
        }
        
        CategoryBasedGoalAction(actionType, targetObject, StarGoals, actionCount);
    }

    /// <summary>
    /// Goals with category NONE are left to the prefab matcher. ANY matches every object; otherwise
    /// the object must report membership through HasCategory. Each match calls SatisfyOnce
    /// actionCount times.
    /// </summary>
    private static void CategoryBasedGoalAction(GameActionTypeID actionType, DrawnObject targetObject, IEnumerable<Goal> goalsToCheck, int actionCount)
    {
        foreach (Goal goal in goalsToCheck)
        {
            if (goal.Complete)
                continue;
            if (goal.GoalType != actionType)
                continue;
            if (goal.TargetCategory == CategoryID.NONE)
                continue;
			
			// Helper method in DrawnObject to check category memberships
			if (goal.TargetCategory == CategoryID.ANY || targetObject.HasCategory(goal.TargetCategory) == true)
			{
                for (int i = 0; i < actionCount; i++)
                {
                    goal.SatisfyOnce();
                }
			}
		}
    }
	
    // General method for goal types that are only incremented by 1 and done SatisfyOnce each time
    public static void GenericSatisfyOnce_GoalChecker(IEnumerable<Goal> goalsToCheck, GameActionTypeID actionType)
    {
        foreach (var g in goalsToCheck)
        {
            if (g.Complete)
                continue;
			if (g.GoalType != actionType)
				continue;

			g.SatisfyOnce();
        }
    }

    /// <summary>
    /// Counts the single healed cell, then recounts the absolute healed-land totals.
    /// </summary>
    public static void HealLandCell()
    {
        if (!ProgressAllowed)
        {
            return;
        }
        
        GenericSatisfyOnce_GoalChecker(StarGoals, GameActionTypeID.HealLandCell);
        HaveHealedLandTotal(StarGoals);
    }

    public static void AllLandHealed()
    {
        if (!ProgressAllowed)
        {
            return;
        }

        // HealAllLand goals advance only while the level is in the Playing state.
        if (Game.Instance.CurrentLevel.State == LevelStateID.Playing)
        {
            GenericSatisfyOnce_GoalChecker(StarGoals, GameActionTypeID.HealAllLand);
        }
    }

    /// <summary>
    /// One match on dead land feeds three kinds of goal: the generic HealDeadLandWithMatch counter,
    /// and prefab and category MatchOnDeadLand goals. The two handler calls test ProgressAllowed
    /// again.
    /// </summary>
    public static void MatchOnDeadLand(DrawnObject obj)
    {
        if (!ProgressAllowed)
        {
            return;
        }

        GenericSatisfyOnce_GoalChecker(StarGoals, GameActionTypeID.HealDeadLandWithMatch);
        PrefabBasedGoalAction(GameActionTypeID.MatchOnDeadLand, obj, 1);
        CategoryBasedGoalAction(GameActionTypeID.MatchOnDeadLand, obj, 1);
    }

    public static void ZomblinKilled()
    {
        if (!ProgressAllowed)
        {
            return;
        }

        // Each call adds one kill to every incomplete KillZomblins goal.
        GenericSatisfyOnce_GoalChecker(StarGoals, GameActionTypeID.KillZomblins);
    }

    // This will verify that all the cells are currently healed, instead of just relying on another check for just when a land does get healed.
    private static void HaveHealedLandTotal(IEnumerable<Goal> goalsToCheck)
    {
        foreach (var g in goalsToCheck)
        {
            if (g.Complete)
                continue;
            if (g.GoalType != GameActionTypeID.HaveHealedLand)
                continue;

            // HaveHealedLand goals take the board's current living-cell count as an absolute
            // value, not an increment.
            var newCount = Singleton<Board>.Instance.LivingCells.Count;
            g.SetSatisfactionCount(newCount);
        }
        
        // Incomplete HealAllLand and HealLandCell goals are passed to Skip once the board reports
        // all land healed, excluding fogged premium cells.
        foreach (Goal g in goalsToCheck)
        {
            if (g.Complete)
                continue;
            if ((g.GoalType == GameActionTypeID.HealAllLand || g.GoalType == GameActionTypeID.HealLandCell))
            {
				// Excludes the fogged premiums that are technically dead, and filled with death
				if (Singleton<Board>.Instance.IsAllLandHealed_ExcludingFoggedPremium() == true)
				{
					g.Skip();
				}		
			}            
        }
    }

    /// <summary>
    /// Recounts Have goals from the whole board after a home area loads, without testing
    /// ProgressAllowed. An object counts when it is not dead, not an icon and not in the Keyhole
    /// state. A goal with no matching object list is skipped and keeps its previous count rather
    /// than dropping to 0.
    /// </summary>
    public static void HomeLoaded_RefreshHaveObjectGoals()
    {
        foreach (var g in StarGoals)
        {
            if (g.Complete)
                continue;
            if (g.GoalType != GameActionTypeID.Have)
                continue;

            var newCount = 0;
			if (g.TargetCategory == CategoryID.NONE)
			{
				// NONE category type, tracking individual prefab objects
				if (DrawnObject.DrawnObjectLists.ContainsKey(MatchObjectDefinition.Definitions[g.PrefabName]) == false)
					continue;
				
				var list = DrawnObject.DrawnObjectLists[MatchObjectDefinition.Definitions[g.PrefabName]];
				foreach (var obj in list)
				{
					if (obj.Dead == false && 
						obj.IsIcon == false && 
						obj.State != MatchStateID.Keyhole)
					{
						newCount++;
					}						 
				}
			}
			else
			{
				// Category based, tracking total amounts of category memebers of a particular type
				if (DrawnObject.CategoryObjects.ContainsKey(g.TargetCategory) == false)
					continue;
				
				var list = DrawnObject.CategoryObjects[g.TargetCategory];
				foreach (var obj in list)
				{
					if (obj.Dead == false && 
						obj.IsIcon == false && 
						obj.State != MatchStateID.Keyhole)
					{
						newCount++;
					}						 
				}
			}
			g.SetSatisfactionCount(newCount);
        }
    }
    
    /// <summary>
    /// Recounts from the full object lists instead of adding one, so objects that died or became
    /// keyholes since the last count are excluded. The new object's definition is read through the
    /// DrawnObjectLists indexer.
    /// </summary>
    public static void HaveObjects(DrawnObject newObj)
    {
        if (!ProgressAllowed)
        {
            return;
        }
        
        HaveObjects(newObj.Definition.PrefabName, DrawnObject.DrawnObjectLists[newObj.Definition], StarGoals);
		HaveObjects_CategoryBased(newObj, StarGoals);
    }

    /// <summary>
    /// Sets every incomplete Have goal for this prefab to the number of live, non-icon, non-Keyhole
    /// objects in the list.
    /// </summary>
    private static void HaveObjects(string prefabNameOfObject, List<DrawnObject> allOfThisType, IEnumerable<Goal> goalsToCheck)
    {
        foreach (var goal in goalsToCheck)
        {
            if (goal.Complete)
                continue;
            if (goal.GoalType != GameActionTypeID.Have)
                continue;
            if (goal.PrefabName != prefabNameOfObject)
                continue;

            var newCount = 0;
            foreach (var obj in allOfThisType)
            {
                if (obj.Dead == false && obj.IsIcon == false && obj.State != MatchStateID.Keyhole)
                {
                    newCount += 1;
                }					 
            }
            goal.SetSatisfactionCount(newCount);
        }
    }
	
	// Called when any drawn object is added to the board, no matter if it is of a prefab type mentioned in any goals or not
    private static void HaveObjects_CategoryBased(DrawnObject newObj, IEnumerable<Goal> goalsToCheck)
    {
        // The full category list is scanned only when the new object belongs to the goal's
        // category. A missing category list is reported, and that goal keeps its count.
        foreach (var goal in goalsToCheck)
        {
            if (goal.Complete)
                continue;
            if (goal.GoalType != GameActionTypeID.Have)
                continue;
			if (goal.TargetCategory == CategoryID.NONE)
				continue;
			// Check that the newly added object has the category mentioned by the goal, otherwise no need to scan for updated counts
			if (newObj.HasCategory(goal.TargetCategory) == false)
				continue;
				
			if (DrawnObject.CategoryObjects.ContainsKey(goal.TargetCategory) == false)
			{
				GuiManager.ErrorMessage(string.Format("Checking goal {0} for targetCategory {1} which the new object {2} has, but DrawnObject.CateogryObjects doesn't have a list of those category objects!", goal, goal.TargetCategory, newObj));
			}
			else
            {
                var allOfCategory = DrawnObject.CategoryObjects[goal.TargetCategory];
                var haveCount = 0;
                foreach (var obj in allOfCategory)
                {
                    if (obj.Dead == false && obj.IsIcon == false && obj.State != MatchStateID.Keyhole)
					{
						haveCount++;
					}					 
                }
                goal.SetSatisfactionCount(haveCount);
            }
		}
    }

    /// <summary>
    /// Gated by ProgressAllowed, which tests the star goals, while the progress itself is applied
    /// to fog goals.
    /// </summary>
    public static void DragonPowerChanged()
    {
        if (!ProgressAllowed)
        {
            return;
        }

        DragonPowerChanged(FogGoals);
    }

    private static void DragonPowerChanged(IEnumerable<Goal> goalsToCheck)
    {
        foreach (var goal in goalsToCheck)
        {
            if (goal.Complete)
                continue;
            // DragonPower and all three PremiumLand types track total dragon power as an absolute
            // count.
            if (goal.GoalType == GameActionTypeID.DragonPower || goal.GoalType == GameActionTypeID.PremiumLand || goal.GoalType == GameActionTypeID.PremiumLand2 || goal.GoalType == GameActionTypeID.PremiumLand3)
            {
                goal.SetSatisfactionCount(DrawnObject.TotalDragonPower);
            }
        }

        // Stats are sent to the friend service only in a home area with a camp profile set, and
        // only when power differs from the stored value. The other stats are copied from the
        // current user model, and both callbacks are empty, so the result of the call is ignored.
        if (Game.InAHomeArea && GGServices.GetFriendService().HasCampProfileBeenSet())
        {
            var userBeforeUpdate = GGServices.GetFriendService().GetMyUserModel();
            if (userBeforeUpdate.DragonPower != DrawnObject.TotalDragonPower)
            {
                GGServices.GetFriendService().SetUserStats(
                    DrawnObject.TotalDragonPower,
                    userBeforeUpdate.StarCount,
                    userBeforeUpdate.Score,
                    Monster.GetTotalDragonsDiscovered(),
                    userBeforeUpdate.BestLevelId,
                    () => { },
                    () => { }
                );
            }
        }
    }

    /// <summary>
    /// Gated entry; the overload below does no gating of its own.
    /// </summary>
    public static void ScoreUpdated()
    {
        if (!ProgressAllowed)
        {
            return;
        }
        
        ScoreUpdated(StarGoals);
    }

    public static void ScoreUpdated(IEnumerable<Goal> goalsToCheck)
    {
        foreach (var goal in goalsToCheck)
        {
            if (goal.Complete)
                continue;
            
            if (goal.GoalType == GameActionTypeID.Score)
            {
                // Score goals take the level's current point total as an absolute value.
                goal.SetSatisfactionCount(Game.Instance.CurrentLevel.Points);
            }
        }
    }

    /// <summary>
    /// Counts objects that have no Component_FilledWithDeath. Example: a required amount of 3 and
    /// four objects, one filled, gives 3, which completes the level. LevelCompleted is called again
    /// on each call that reaches the threshold.
    /// </summary>
    public static void CheckForLevelCompletion(List<DrawnObject> allOfThisType)
    {
        if (!ProgressAllowed)
        {
            return;
        }

        var objectCount = 0;
        foreach (DrawnObject obj in allOfThisType)
        {
            if (obj.GetComponent<Component_FilledWithDeath>() == null)
            {
                objectCount++;
            }
        }

        if (objectCount >= Game.Instance.CurrentLevel.Data.LevelCompletion_PrefabAmount)
        {
            Game.Instance.LevelCompleted();
            
            HideTomeTip();
        }
    }

    private static void HideTomeTip()
    {
        // The tip is hidden only when its component exists and is currently showing.
        if (Singleton<InLevel_UIEventHandler>.Instance.TomeTipWindowComponent != null && Singleton<InLevel_UIEventHandler>.Instance.TomeTipWindowComponent.IsShowing)
        {
            Singleton<InLevel_UIEventHandler>.Instance.TomeTipWindowComponent.m_transitioner.Hide();
        }
    }
    
    /// <summary>
    /// Resets the active star goals, the fog goals, and each chain list the level data reports as
    /// present.
    /// </summary>
    public static void ResetCurrentGoals()
    {
        LevelData data = Game.Instance.CurrentLevel.Data;
		
		foreach (var goal in data.ActiveStarGoals)
		{
			goal.Reset();
		}
		foreach (var goal in Game.Instance.CurrentLevel.FogGoals.Values)
		{
			goal.Reset();
		}
		if (data.HasGoalChainA == true)
		{
			foreach (var goal in data.GoalChainA)
			{
				goal.Reset();
			}
		}
		if (data.HasGoalChainB == true)
		{
			foreach (var goal in data.GoalChainB)
			{
				goal.Reset();
			}
		}
		if (data.HasGoalChainC == true)
		{
			foreach (var goal in data.GoalChainC)
			{
				goal.Reset();
			}
		}
    }

    public static void InitActiveGoalsWithSaveFileData(string levelID)
    {
        // Returns early if active star goals are already populated, so save data is applied only
        // while that set is empty.
        var levelData = LevelDataManager.LevelData[levelID];
        if (levelData.ActiveStarGoals != null && levelData.ActiveStarGoals.Count > 0)
        {
            return;
        }

        // With no save file, nothing is restored, but the active set is still updated below.
        var saveFile = Level.LoadSaveFileWithID(levelID);

        if(saveFile != null)
        {
            foreach (var savedGoal in saveFile.m_goals)
            {
                // Saved goals are matched by local ID; IDs missing from AllGoalsIDMap, or a null
                // map, are ignored.
                if (levelData.AllGoalsIDMap != null && levelData.AllGoalsIDMap.ContainsKey(savedGoal.m_localID))
                {
                    levelData.AllGoalsIDMap[savedGoal.m_localID].InitFromSaveData(savedGoal);
                }
            }
        }

        // Runs after restoring, so the active goal set is built from goals that already hold their
        // saved state.
        levelData.TryUpdateActiveGoalSetIfChainsExist();
    }
}
