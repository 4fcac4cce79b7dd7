/*
 * A Goal tracks one level quest: how many times an action must be done, its localized text and
 * help text, and the reward it drops. The constructor files the goal into its level's LevelData,
 * as a fog goal, as a chain goal on home and event levels, or as an active star goal on normal
 * levels. Progress arrives through SatisfyOnce, SetSatisfactionCount or InitFromSaveData, and each
 * of these refreshes the "done / total" label. SatisfyOnce and a raised SetSatisfactionCount also
 * call TryComplete, which hands off to fog completion or to star completion. Star completion
 * drives the UI by the goal's position in the current level's ActiveStarGoals list.
 */
using System;
using UnityEngine;
using I2.Loc;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Goals;

public class Goal {
    #region Editor And Utility Functions
    /// <summary>
    /// A value of -1 or 0 means the goal cannot be skipped, because CanPayToSkip needs a value
    /// above zero.
    /// </summary>
    public int SkipCostGems = -1;
    public bool CanPayToSkip { 
        get { return SkipCostGems > 0; }
    }
    #endregion Editor And Utility Functions

    #region Properties
    public GameActionTypeID GoalType;
    public GoalChainID ChainID = GoalChainID.NONE;
    public int ChainQuestNumber;
    /// <summary>
    /// This is an index into PrefabDB.kPrefabNames_FallenStars. At -1 or out of range,
    /// GetNormalRewardPrefab falls back to the level's GoalRewardPrefab.
    /// </summary>
    private int OverrideStarRewardIndex = -1;
    public int TimesDoneSoFar;
    public int TimesToComplete = 1;
    public string LevelID = string.Empty;
    public string m_locKey_text = string.Empty;
    private string m_locKey_helpText = string.Empty;
    public string LocalID = string.Empty;
    private string m_countLabelText = string.Empty;
    private bool m_completed = false;
    public  bool EverViewed;
    public FogGroupID FogGroup;

    public string PrefabName;
    public CategoryID TargetCategory;
    public string IconPrefabName;

    public bool Complete { get { return m_completed; } }
    /// <summary>
    /// The bounds check keeps the array read in GetNormalRewardPrefab in range.
    /// </summary>
    public bool HasOverrideStar { get { return OverrideStarRewardIndex > -1 && OverrideStarRewardIndex < PrefabDB.kPrefabNames_FallenStars.Length; } }

    public string Text  {
        get {
            // With an empty key the property returns empty text and skips the localization lookup
            // and the placeholder substitution.
            if (m_locKey_text == string.Empty) {
                return string.Empty;
            }
            string temp = ScriptLocalization.Get(m_locKey_text);
            return DoSubstitutions(temp);
        }
    }

    public string HelpText {
        get {
            if (m_locKey_helpText == string.Empty) {
                return string.Empty;
            }
            string temp = ScriptLocalization.Get(m_locKey_helpText);
            return DoSubstitutions(temp);
        }
    }

    public bool IsFogGoal { get { return FogGroup != FogGroupID.NONE; } }
    /// <summary>
    /// The area is looked up on every access. The property returns null for a goal that is not a
    /// fog goal, or when the board's fog map has no area for this group.
    /// </summary>
    public Component_FogArea FogArea {
        get {
            if (IsFogGoal == false) { return null; }
            if (Singleton<Board>.Instance.m_fogMap.FogAreas.ContainsKey(FogGroup)) {
                return Singleton<Board>.Instance.m_fogMap.FogAreas[FogGroup];
            }
            return null;
        }
    }

    public string CountLabelText { get { return m_countLabelText; } }
    public bool HasIcon { get { return IconPrefabName != string.Empty; } }

    /// <summary>
    /// IndexOf searches the list on every access. When there is no current level, or the goal is
    /// not in ActiveStarGoals, the property reports an error and returns 0.
    /// </summary>
    public int UIIndex  {
        get  {
            if (Game.Instance.CurrentLevel == null || !Game.Instance.CurrentLevel.Data.ActiveStarGoals.Contains(this)) {
                GuiManager.ErrorMessage("Error trying to get Goal's UI Index. Current Level: " + Game.Instance.CurrentLevel + " Goal is in ActiveStarGoalsList: " + (Game.Instance.CurrentLevel != null && Game.Instance.CurrentLevel.Data.ActiveStarGoals.Contains(this)));
                return 0;
            }
            return Game.Instance.CurrentLevel.Data.ActiveStarGoals.IndexOf(this);
        }
    }
    #endregion Properties

    #region Setup\Shutdown
    public Goal(string levelName, 
                string localID, 
                GameActionTypeID goalType, 
                GoalChainID chain, 
                FogGroupID fogGroupID, 
                string textLocKey, 
                string helpLocKey, 
                string prefabName, 
                CategoryID targetCategory, 
                string iconPrefab, 
                int numberOfRepetitionsRequired, 
                int overrideStarIndex, 
                int skipCostGems) {
        this.LevelID = levelName;
        this.LocalID = localID;
        this.GoalType = goalType;
        this.m_locKey_text = textLocKey;
        this.m_locKey_helpText = helpLocKey;
        this.PrefabName = prefabName;
        this.TargetCategory = targetCategory;
        this.IconPrefabName = iconPrefab;
        this.FogGroup = fogGroupID;
        this.ChainID = chain;
        this.OverrideStarRewardIndex = overrideStarIndex;
        this.SkipCostGems = skipCostGems;

        // Setting both fields only raises an error message, and construction carries on.
        if (PrefabName != string.Empty && TargetCategory != CategoryID.NONE) {
            GuiManager.ErrorMessage("A goal has both a Target Prefab Name AND and a Target Category ID. It can only have one or the other." + this.ToString());
        }

        // With zero or a negative count, TimesToComplete stays at 1 and the count label stays
        // empty until progress or Reset updates it.
        if (numberOfRepetitionsRequired > 0) {
            this.TimesToComplete = numberOfRepetitionsRequired;
            UpdateCountText();
        }

        // The level must already exist in LevelDataManager.LevelData, since both of these calls
        // index it by levelName.
        LevelDataManager.LevelData[levelName].TryVerifyUniqueLocalID_AndAddToGoalIDMap(this);
        AddGoalToLevelData(levelName, fogGroupID);
        // Debug builds check Text, through ToString, and HelpText for braces left over, which mark
        // a placeholder that DoSubstitutions did not replace.
        if (Debug.isDebugBuild) {
            string goalString = this.ToString();
            if (goalString.Contains("{") || goalString.Contains("}")) {
                GuiManager.ErrorMessage("Found a goal with { or } still in the text: " + goalString);
            }

            string helpText = this.HelpText;
            if (helpText.Contains("{") || helpText.Contains("}")) {
                GuiManager.ErrorMessage("Found a goal with { or } still in the help text: " + helpText);
            }

            if (DEBUG.PrintGoalsOnLoad) {
                UnityEngine.MonoBehaviour.print(goalString);
            }
        }
    }

    /// <summary>
    /// Fog goals are keyed by FogGroup. Chain goals count toward TotalHomeStarsPossible, and plain
    /// star goals count toward TotalLevelStarsPossible. A goal rejected by either error branch is
    /// filed nowhere, so later UIIndex reads on it report an error.
    /// </summary>
    private void AddGoalToLevelData(string levelName, FogGroupID fogGroupID) {
        LevelData ld = LevelDataManager.LevelData[levelName];

        if (fogGroupID != FogGroupID.NONE) {
            ld.FogGoals.Add(this.FogGroup, this);
            return;
        }

        if (ld.IsAHomeArea || ld.IsEventLevel) {
            if (ChainID == GoalChainID.NONE) {
                GuiManager.ErrorMessage("Home Levels require that the normal goals have a Chain ID set.");
                return;
            }
            ld.AddChainGoal(this);
            LevelDataManager.TotalHomeStarsPossible += 1;
            return;
        }

        if (ChainID != GoalChainID.NONE) {
            GuiManager.ErrorMessage("Normal Levels aren't supposed to have goals with Chain IDs set! They are only supposed to have a max of 3 goals!");
            return;
        }

        ld.ActiveStarGoals.Add(this);
        LevelDataManager.TotalLevelStarsPossible += 1;
    }
    #endregion Setup\Shutdown


    public void Reset() {
        m_completed = false;
        EverViewed = false;
        TimesDoneSoFar = 0;
        UpdateCountText();
    }

    /// <summary>
    /// The counter keeps rising past TimesToComplete, but the label freezes at the total. For
    /// example, with 3 needed a fourth call leaves the label at "3 / 3".
    /// </summary>
    public void SatisfyOnce() {
        TimesDoneSoFar += 1;
        if (TimesDoneSoFar <= TimesToComplete) {
            UpdateCountText();
        }
        TryComplete();
    }

    /// <summary>
    /// This only sets the flag, with no label refresh, UI completion or fog-area notification.
    /// </summary>
    public void ForceComplete() {
        m_completed = true;
    }

    /// <summary>
    /// This fills the count and completes in the UI at once, with a delay of 0 against 1.5 for
    /// normal completion. It neither checks CanPayToSkip nor deducts gems.
    /// </summary>
    public void Skip() {
        TimesDoneSoFar = TimesToComplete;
        m_completed = true;
        UpdateCountText();
        CompleteGoalInUI(0);
        if (Game.InAHomeArea) {
            GGAlarmClockManager.OnStarCountUpdated();
            GGServices.GetGameStatsService().Update("hometotalstar", Game.Instance.CurrentLevel.Data.GoalsCompleteInAllChains);
        }
    }

    public void Debug_ForceComplete() {
        m_completed = true;
    }
        
    /// <summary>
    /// A lower count updates the label but does not clear m_completed or check completion. A higher
    /// count is clamped and then tested, so a saved 7 against 5 needed becomes 5 and completes. An
    /// equal count does nothing.
    /// </summary>
    public void SetSatisfactionCount(int numberComplete) {
        if (numberComplete < TimesDoneSoFar) {
            TimesDoneSoFar = numberComplete;
            UpdateCountText();
        } else if (numberComplete != TimesDoneSoFar) {
            TimesDoneSoFar = numberComplete;
            if (TimesDoneSoFar > TimesToComplete) {
                TimesDoneSoFar = TimesToComplete; // Can happen if we add more goals to a level that currently exists, if someone playing it has an old goal
            }
            UpdateCountText();
            TryComplete();
        }
    }

    /// <summary>
    /// The early return on m_completed makes the completion effects fire only once.
    /// </summary>
    private void TryComplete() {
        if (m_completed) {
            return;
        }
        if (IsFogGoal) {
            TryComplete_FogGoal();
            return;
        }
        TryComplete_StarGoal();
    }

    private void TryComplete_StarGoal() {
        if (GoalManager.VerifyGoalIndex(UIIndex) == false) {
            return;
        }

        if (TimesDoneSoFar < TimesToComplete) {
            // Only Score goals keep the progress display rather than hiding it at once.
            bool instantHide = (GoalType != GameActionTypeID.Score);
            Singleton<InLevel_UIEventHandler>.Instance.GoalProgressedButNotComplete(UIIndex, instantHide, this);
        } else {
            // The flag is set before the UI and stat calls, so any re-entry into TryComplete
            // returns early. Home areas push the star total to stats, and event levels send an
            // analytics event keyed by LocalID.
            m_completed = true;
            CompleteGoalInUI(1.5f);
            GGAlarmClockManager.OnStarCountUpdated();
            LevelData ld = Game.Instance.CurrentLevel.Data;
            if (ld.IsAHomeArea) {
                GGServices.GetGameStatsService().Update("hometotalstar", ld.GoalsCompleteInAllChains);
            } else if (ld.IsEventLevel) {
                GGAnalyticsHelper.SendEventQuestEvent(LocalID);
            }
        }
    }

    private void TryComplete_FogGoal() {
        // Fog goals need no UI index. Reaching the count completes the goal and notifies its fog
        // area when one exists.
        if (TimesDoneSoFar >= TimesToComplete) {
            m_completed = true;
            if (FogArea != null) {
                FogArea.GoalComplete();
            }
        }
    }

    /// <summary>
    /// This acts only when GoalManager.StarGoals contains this goal, and it plays the UI completion
    /// without setting m_completed.
    /// </summary>
    public void Debug_TryCompleteGoalInUI() {
        foreach (Goal iGoal in GoalManager.StarGoals) {
            if (iGoal == this) {
                CompleteGoalInUI(1.5f);
                GGAlarmClockManager.OnStarCountUpdated();
                LevelData ld = Game.Instance.CurrentLevel.Data;
                if (ld.IsAHomeArea) {
                    GGServices.GetGameStatsService().Update("hometotalstar", ld.GoalsCompleteInAllChains);
                }
                return;
            }
        }
    }

    private void CompleteGoalInUI(float delay) {
        if (GoalManager.VerifyGoalIndex(UIIndex)) {
            Singleton<InLevel_UIEventHandler>.Instance.CompleteGoal(UIIndex, this, delay);
        }
    }

    public void UpdateCountText() {
        // For example, 2 done out of 5 gives "2 / 5". The fog area's own label is refreshed only
        // while in a level or home.
        m_countLabelText = TimesDoneSoFar + " / " + TimesToComplete;
        if (Game.InLevelOrHome && FogArea != null) {
            FogArea.UpdateCountText();
        }
    }

    public override string ToString()
    {
        return string.Format("Quest: Type={0} > {1} on level {2}", GoalType, Text, LevelID);
    }

    public void DropReward() {
        bool purpleFell = false;
        DrawnObject ro = null;
        // A purple star drops only when the level's reward prefab is in the NormalFallenStars
        // category and PurpleStarManager allows one.
        if (MatchObjectDefinition.Definitions[Game.Instance.CurrentLevel.Data.GoalRewardPrefab].Categories.Contains(CategoryID.NormalFallenStars) && PurpleStarManager.CanCreatePurpleStar()) {
            ro = DrawnObject.CreateInFreeCell("Purple_Star_1", PrefabDB.GetPrefab("ParticleRoot_EarthImpact"), true, true, false, default(Vector3), -0.5f, false);
            Singleton<AudioManager>.Instance.PlayAt(Singleton<AudioManager>.Instance.SFX_StarImpact, ro.Root);
            purpleFell = true;
        }

        string normalRewardDrop = GetNormalRewardPrefab();
        if (!string.IsNullOrEmpty(normalRewardDrop)) {
            // When a purple star has fallen and the normal reward is also a fallen star, the
            // normal drop is skipped, so only one fallen star lands. A reward that is not a fallen
            // star still drops next to the purple star.
            if (!purpleFell || !MatchObjectDefinition.Definitions[normalRewardDrop].Categories.Contains(CategoryID.NormalFallenStars)) {
                ro = DrawnObject.CreateInFreeCell(normalRewardDrop, PrefabDB.GetPrefab("ParticleRoot_EarthImpact"), true, true, false, default(Vector3), -0.5f, false);
                Singleton<AudioManager>.Instance.PlayAt(Singleton<AudioManager>.Instance.SFX_StarImpact, ro.Root);
            }
        }
    }

    public string GetNormalRewardPrefab() {
        if (HasOverrideStar) {
            return PrefabDB.kPrefabNames_FallenStars[OverrideStarRewardIndex];
        }
        return Game.Instance.CurrentLevel.Data.GoalRewardPrefab;
    }

    /// <summary>
    /// Name placeholders are filled only when PrefabName has a definition. {Lvl} becomes the level
    /// label plus the visible level, or "?" when the definition has none. For example, "Merge {#}
    /// {PLURAL}" with TimesToComplete 3 becomes "Merge 3 " followed by the plural name.
    /// </summary>
    private string DoSubstitutions(string targetString) {
        bool hasDef = MatchObjectDefinition.Definitions.ContainsKey(PrefabName);
        var def = hasDef ? MatchObjectDefinition.Definitions[PrefabName] : null;
        string matchLevel = "?";
        if (def != null) {
            if (def.HasVisibleLevel) {
                matchLevel = def.VisibleLevel.ToString();
            }
            if (PrefabName != string.Empty) {
                targetString = targetString.Replace("{NAME}", def.Name);
            }

            if (PrefabName != string.Empty && targetString.Contains("{PLURAL}")) {
                targetString = targetString.Replace("{PLURAL}", def.NamePlural);
            }
        }
        if (hasDef) {
            targetString = targetString.Replace("{Lvl}", ScriptLocalization.Script.ObjectLevelLabel + " " + matchLevel);            
        }
        targetString = targetString.Replace("{#}", TimesToComplete.ToString());
        targetString = targetString.Replace("{DNW}", ScriptLocalization.Script.Goal_DoesNotWork);
        return targetString;
    }

    /// <summary>
    /// Progress is saved with LocalID so that it can be matched back to the goal.
    /// </summary>
    public SaveData_Goal GetSaveDataObject() {
        return new SaveData_Goal() { m_localID = LocalID, m_timesDoneSoFar = TimesDoneSoFar, m_completed = Complete, m_everViewed = EverViewed };
    }

    public void InitFromSaveData(SaveData_Goal data) {
        TimesDoneSoFar = data.m_timesDoneSoFar;
        m_completed = data.m_completed;
        EverViewed = data.m_everViewed;
        // Only the label is refreshed here. TryComplete is not called, so a restored goal fires no
        // completion UI, stats or fog notifications.
        if (TimesToComplete > 0) {
            UpdateCountText();
        }
    }
}
