/*
 * Loads dialog tips from two spreadsheet databases into two dictionaries and shows them page by
 * page in the in-level or world-map tip window. Tips picks one dictionary by the PEPPE_ENABLED
 * flag. Loading runs Init (or the first LoadTips), then repeated LoadTips calls until
 * AllDataLoaded, then CleanUpAfterLoad. A row with a Dialog ID starts a tip, and a following row
 * without one adds a page to that tip through s_lastTipCreated. Show, Advance and GoBackOnePage
 * move through the pages. Finishing the last page adds the tip's ID to TipsShownBefore, which is
 * saved and restored through SaveData_Tutorial.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Debug=UnityEngine.Debug;
using BrataRen.MergeDragons;
using I2.Loc;

/// <summary>
/// A single dialog: its settings, its pages and the viewer's progress through them. Static members
/// hold the shared loading state and the tip tables.
/// </summary>
public class TomeTip 
{
	//----------------------------------------------	
	// Loading/Data Parsing
	//----------------------------------------------
	
	const string k_DataResourceFileName = "_Data_Dialogs";
    const string k_DataResourceFileNamePeppe = "_Data_Dialogs Peppe";

    /// <summary>
    /// The flag is read on every access, so both tip sets stay loaded and lookups follow the flag's
    /// current value.
    /// </summary>
    public static UberDictionary<string,TomeTip>					Tips
	{
		get
		{
			return MergeDragonsAppConfig.PEPPE_ENABLED ? tipsPeppe : tipsRegular;
		}
	}
    /// <summary>
    /// Both tables are built with the same arguments; they differ only in which database fills them
    /// during LoadTips.
    /// </summary>
    static UberDictionary<string, TomeTip> tipsRegular = new UberDictionary<string, TomeTip>("Tips", "TomeTip.cs");
    static UberDictionary<string, TomeTip> tipsPeppe = new UberDictionary<string, TomeTip>("Tips", "TomeTip.cs");

    /// <summary>
    /// IDs of tips whose last page was reached; OnlyOnce and EverShown test this list, and it is
    /// the data that gets saved.
    /// </summary>
    public static List<string>										TipsShownBefore = new List<string>();

	/// <summary>
	/// Upper limit on rows handled per LoadTips call, so that a large sheet is read over several
	/// calls.
	/// </summary>
	const int														k_rowsToLoadPerFrame = 5000;

	/// <summary>
	/// Component that opened the most recent tip; Advance notifies it when that tip is finished.
	/// </summary>
	public static Component_TomeTipObj								s_mostRecentTomeTipObjectComponent = null;

    /// <summary>
    /// Table that receives rows in the current loading pass: tipsRegular first, then tipsPeppe.
    /// </summary>
    static UberDictionary<string, TomeTip> dictionary;
    static ExcelTextDatabase regularDbCached;
    static ExcelTextDatabase peppeDbCached;
    /// <summary>
    /// Row count of both databases together, used as the divisor for the load percentage.
    /// </summary>
    static int totalEntries;

    /// <summary>
    /// Databases are created only when missing. Each call points loading back at the regular
    /// database and the regular table.
    /// </summary>
    public static void Init()
    {
        if (regularDbCached == null)
            regularDbCached = new ExcelTextDatabase(new[] { k_DataResourceFileName });
        if (peppeDbCached == null)
            peppeDbCached = new ExcelTextDatabase(new[] { k_DataResourceFileNamePeppe });

        totalEntries = regularDbCached.Rows.Count + peppeDbCached.Rows.Count;
        dbForLoad = regularDbCached;
        dictionary = tipsRegular;
    }

    public static void LoadTips(out DataLoadStateID loadState, out float scriptLoadPercent)
    {
        // Covers a first call without Init and a call after CleanUpAfterLoad has dropped the
        // databases.
        if (regularDbCached == null || peppeDbCached == null)
            Init();

        loadState = DataLoadStateID.AllDataLoaded;
        // Each LoadRow call moves forward one row; the loop stops early when the current database
        // runs out.
        for (int i = 0; i < k_rowsToLoadPerFrame; i++)
        {
            loadState = LoadRow(s_currentLoadRow);
            if (loadState == DataLoadStateID.AllDataLoaded)
            {
                // When the regular pass ends, loading moves to the second database, starts again
                // at row 0 and reports MoreDataToLoad so the caller keeps calling.
                // s_lastTipCreated is cleared so rows of the second file are not added to the last
                // tip of the first.
                if (dbForLoad == regularDbCached)
                {
                    loadState = DataLoadStateID.MoreDataToLoad;
                    dbForLoad = peppeDbCached;
                    dictionary = tipsPeppe;
                    s_currentLoadRow = 0; // start the iteration over
                    s_lastTipCreated = null;
                    break;
                }
                else
                    break;
            }
        }

        // The cursor is relative to the current database but the divisor covers both. With 600 and
        // 400 rows, the first pass reaches 600/1000 = 0.6, and the value drops to 0 when the
        // second pass starts.
        scriptLoadPercent = (float)s_currentLoadRow / totalEntries;
    }

    /// <summary>
    /// Drops only the loading references; the two tip tables and their tips stay. A later LoadTips
    /// would rebuild the databases through Init.
    /// </summary>
    public static void CleanUpAfterLoad()
    {
        dbForLoad = null;
        dictionary = null;
        regularDbCached = null;
        peppeDbCached = null;
        totalEntries = 0;
    }

    static ExcelTextDatabase dbForLoad = null;
	static int												s_currentLoadRow = 0;
	
	public static DataLoadStateID LoadRow(int index)
    {
        // The cursor moves forward even for skipped rows, and rows with an empty body key produce
        // no tip and no page. Past the end, the method returns AllDataLoaded without moving the
        // cursor.
        if (index < dbForLoad.Rows.Count)
        {
            ExcelRow row = dbForLoad.Rows[index];
            s_currentLoadRow++;

            if (row["Key - Body"].String() != string.Empty)
            {
                LoadRow(row);
            }

            return DataLoadStateID.MoreDataToLoad;
        }
        else
        {
            return DataLoadStateID.AllDataLoaded;
        }
    }

	/// <summary>
	/// Tip that continuation rows, those with an empty Dialog ID, are added to.
	/// </summary>
	public static TomeTip											s_lastTipCreated = null;

	/// <summary>
	/// A row with a Dialog ID creates a tip and stores it under that ID. A row without one becomes
	/// the next page of the previous tip. An empty Arrow ID cell leaves the arrow as NONE.
	/// </summary>
	public static void LoadRow(ExcelRow row)
	{
		// Step 1: Populate this instance from the ExcelRow
		string dialogID = (string)row["Dialog ID"];
		string inLevelID = (string)row["Show In World Map After Level"];
		string speakerPrefab = (string)row["Speaker Prefab"];
		string focalPrefab = (string)row["Focal Object Prefab"];
		string headerKey = (string)row["Key - Header"];
		string textKey = (string)row["Key - Body"];
		string cinematicsID = (string)row["Cinematics ID"];
		bool autoWin = (bool)row["Auto Win?"];
		bool onlyOnce = (bool)row["Once Only?"];
		bool lockInput = (bool)row["Lock Input?"];
		bool deleteOnDone = (bool)row["Delete on Done?"];
		bool force = (bool)row["Force?"];

		HelpArrowTypeID arrowID = HelpArrowTypeID.NONE;
		if (row["Arrow ID"].HasValue)
			arrowID = Globals.GetEnumValue<HelpArrowTypeID>((string)row["Arrow ID"]);

		if (dialogID != string.Empty)
		{
			TomeTip newTip = new TomeTip(dialogID, inLevelID, speakerPrefab, focalPrefab, arrowID, headerKey, textKey, cinematicsID, autoWin, onlyOnce, lockInput, deleteOnDone, force);
			dictionary.Add(dialogID, newTip);
			s_lastTipCreated = newTip;
		}
		else
		{
			// Needs a row earlier in the same pass to have created a tip.
			s_lastTipCreated.AddStep(speakerPrefab,focalPrefab,arrowID,headerKey,textKey);
		}
	}

    //----------------------------------------------	
    // State
    //----------------------------------------------	
    public string m_showInWorldMapAfterLevel = string.Empty;
    public string m_locKey_header = string.Empty;
    public string m_cinematicsID = string.Empty;
    public string ID = "UNSET";
    public int NumSteps;
	public bool AutoWin;
	public bool OnlyOnce;
	public bool LockInput;
	public bool DeleteOnDone;
	public bool ForceEvenIfTutorialIsOff;
    /// <summary>
    /// Page on display; a single-page tip keeps its only page here.
    /// </summary>
    public TomeTipStep CurrentStep;
    public List<TomeTipStep> Steps; // only used when there are multiple pages
    /// <summary>
    /// Steps is created only by AddStep, so a non-null list means at least two pages.
    /// </summary>
    public bool HasMultiplePages { get => Steps != null; }
    public int NumPages { get => HasMultiplePages ? Steps.Count : 1; }
    /// <summary>
    /// Page numbers start at 1, so the last page's number equals NumPages.
    /// </summary>
    public bool OnLastPage { get => CurrentStep.PageNumber == NumPages; }
    public bool DialogComplete;
	public bool EverViewed;
    


    public TomeTip(string tomeID, string showInWorldMapAfterLevel, 
                   string speakerPrefab, string focalObjectPrefab, 
                   HelpArrowTypeID arrowID, string locKeyHeader, string locKeytext, 
                   string cinematicsId, 
                   bool autoWin, bool onlyOnce, bool lockInput, bool deleteOnDone, bool force)
    {
        m_showInWorldMapAfterLevel = showInWorldMapAfterLevel;
        m_locKey_header = locKeyHeader;
        m_cinematicsID = cinematicsId;
        this.ID = tomeID;
        NumSteps = 1;
		this.AutoWin = autoWin;
		this.OnlyOnce = onlyOnce;
		this.LockInput=lockInput;
		this.DeleteOnDone=deleteOnDone;
		this.ForceEvenIfTutorialIsOff=force;
		// The first page is always numbered 1.
		CurrentStep = new TomeTipStep(speakerPrefab, focalObjectPrefab, arrowID, locKeyHeader, locKeytext, NumSteps);
    }

    /// <summary>
    /// Clears the shown list and EverViewed in both tables; DialogComplete and the current page are
    /// left as they are.
    /// </summary>
    public static void ResetAllProgress()
    {
        TipsShownBefore.Clear();
        foreach (var tip in tipsRegular.Values)
        {
            tip.ClearProgress();
        }
        foreach (var tip in tipsPeppe.Values)
        {
            tip.ClearProgress();
        }
    }

	// This tells whether a tutorial is currently showing
	public static bool AnyTutorialShowing()
	{
		// Checks only the in-level window, not the world-map one.
		return Singleton<InLevel_UIEventHandler>.Instance.TomeTipWindowComponent.IsShowing;
	}
	
	
	void ClearProgress()
	{
		EverViewed = false;
	}
	
	public void AddStep(string speakerPrefab, string focalObjectPrefab, HelpArrowTypeID arrowID, string locKeyHeader, string locKeyText)
	{
        // On the first extra page, the original CurrentStep is put at index 0, so each page sits
        // at index PageNumber - 1. Two AddStep calls leave pages 1, 2 and 3 at indices 0, 1 and 2.
        if (Steps == null)
        {
            Steps = new List<TomeTipStep>();
            Steps.Add(CurrentStep);
        }

        NumSteps++;
        TomeTipStep step = new TomeTipStep(speakerPrefab, focalObjectPrefab, arrowID, locKeyHeader, locKeyText, NumSteps);
        Steps.Add(step);
    }

    public static bool ShowDialog(string id)
    {
		// An unknown ID returns false without an error; it then passes the tutorial check and
		// shows with no component.
		if(!Tips.ContainsKey(id))
			return false;

		TomeTip theTip = Tips[id];
		if(!Game.TutorialOn && !theTip.ForceEvenIfTutorialIsOff)
			return false;		

        return theTip.Show(null);
    }

    public static bool ShowGameTip(string tipID)
    {
        return ShowDialog(tipID);
    }

    /// <summary>
    /// The lookup key is the enum's name; a missing entry shows an error message and returns null.
    /// </summary>
    public static TomeTip GetTip(GameTipTypeID id)
    {
        TomeTip tip;
        if(!Tips.TryGetValue(id.ToString(), out tip))
        {
            GuiManager.ErrorMessage("Trying to show gameTip that isn't in the Tips Dictionary: " + id);
			return null;
		}
		return tip;
	}

	/// <summary>
	/// True only when the tip exists and its ID is in the shown list.
	/// </summary>
	public static bool EverShown(GameTipTypeID id)
	{
		if(GetTip(id)==null)
			return false;

		return TipsShownBefore.Contains(id.ToString());
	}

	public static bool ShowGameTip(GameTipTypeID tipID)
	{
        if (GetTip(tipID) == null)
            return false;

		TomeTip theTip = Tips[tipID.ToString()];
		if(!Game.TutorialOn && !theTip.ForceEvenIfTutorialIsOff)
			return false;
		
		return theTip.Show();
	}

    public bool Show()
    {
        return Show(null);
    }

    /// <summary>
    /// Returns false when tutorials are off, unless the player asked for the tip or it is forced.
    /// It also returns false for an OnlyOnce tip already shown, unless the debug flag allows
    /// repeats, and while a tip window is open in the current scene.
    /// </summary>
    public bool Show(Component_TomeTipObj tomeTipObjectComponent, bool tipRequestedManuallyByPlayer = false, bool showCinematic = true)
    {
        if (!Game.TutorialOn && !tipRequestedManuallyByPlayer && !ForceEvenIfTutorialIsOff)
        {
            return false;
        }
        else if (OnlyOnce && TipsShownBefore.Contains(ID) && !DEBUG.Tips_AllowRepeats)
        {
            return false;
        }
        else if (Game.InLevelOrHome && Singleton<InLevel_UIEventHandler>.Instance.TomeTipWindowComponent.IsShowing)
        {
            return false;
        }
        else if (Game.InWorld && Singleton<WorldMap_UIEventHandler>.Instance.TomeTipWindowComponent.IsShowing)
        {
            return false;
        }

        // For a Before cinematic, the cinematic plays first and then calls Show again with
        // showCinematic false so the dialog opens afterwards. If the current page's header key is
        // empty, only the cinematic plays. Either way the method returns true at once.
        if (showCinematic && !string.IsNullOrEmpty(m_cinematicsID))
        {
            var cinematicData = CinematicsData.CinematicsDefinitions[m_cinematicsID];
            var isCinematicOnly = CurrentStep.m_locKey_header == string.Empty;
            if (cinematicData.CinematicsTiming == CinematicsData.Timing.Before)
            {
                TryToShowCinematics(CinematicsData.Timing.Before, () =>
                {
                    if (!isCinematicOnly)
                    {
                        Show(tomeTipObjectComponent, tipRequestedManuallyByPlayer, false);
                    }
                });
                return true;
            }
        }

        s_mostRecentTomeTipObjectComponent = tomeTipObjectComponent;
        DialogComplete = false;

        // Multi-page tips always open at page 1.
        if (HasMultiplePages)
        {
            CurrentStep = Steps[0];
        }

        if (Game.InLevelOrHome)
        {
            Singleton<InLevel_UIEventHandler>.Instance.TomeTipWindowComponent.SetData(this);
            Singleton<InLevel_UIEventHandler>.Instance.TomeTipWindowComponent.m_transitioner.Show();
		}
        else if (Game.InWorld)
        {
            Singleton<WorldMap_UIEventHandler>.Instance.TomeTipWindowComponent.SetData(this);
            Singleton<WorldMap_UIEventHandler>.Instance.TomeTipWindowComponent.m_transitioner.Show();
		}

		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OpenTomeTip);

        // The event carries the level ID in a level or home scene and "World Map" otherwise.
        GGAnalyticsHelper.SendTutorialEvent(Game.InLevelOrHome ? Game.Instance.CurrentLevel.ID : "World Map", ID, CurrentStep.PageNumber);
        return true;
    }

    public void Advance()
    {
        // On the last page the tip is marked finished: the level is told, the ID is saved, the
        // opening component is updated, and an AutoWin tip completes the level.
        if (OnLastPage)
        {
            DialogComplete = true;
            EverViewed = true;
            if (Game.Instance.CurrentLevel != null)
                Game.Instance.CurrentLevel.TomeTipFinishedShowing();
			SaveCompletedState();

            if (s_mostRecentTomeTipObjectComponent != null)
            {
                s_mostRecentTomeTipObjectComponent.UpdateQuestionMarkAndEffectsState();
                s_mostRecentTomeTipObjectComponent.CompletedTheTip();
            }

            if (AutoWin && Game.Instance.CurrentLevel != null)
            {
                Game.Instance.CurrentLevel.SetState(LevelStateID.Complete);
            }
        }
        else
        {
            // Steps[PageNumber] is the next page because indices are PageNumber - 1: from page 2
            // this gives index 2, page 3. The header carries over unless the new page has its own
            // header key.
            CurrentStep = Steps[CurrentStep.PageNumber];
            if (CurrentStep.m_locKey_header != string.Empty)
            {
                m_locKey_header = CurrentStep.m_locKey_header;
            }

        }
        // Runs on both branches, so finishing the tip also sends an event and plays the page
        // sound.
        GGAnalyticsHelper.SendTutorialEvent(Game.InLevelOrHome ? Game.Instance.CurrentLevel.ID : "World Map", ID,
            CurrentStep.PageNumber);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_PageFlipSound, BundlePlayTypeID.Random);
    }

    internal void GoBackOnePage()
    {
        // Does nothing on page 1. From page 3, index 3 - 2 = 1 gives page 2.
        if (CurrentStep.PageNumber > 1)
        {
            CurrentStep = Steps[CurrentStep.PageNumber - 2];
            if (CurrentStep.m_locKey_header != string.Empty)
            {
                m_locKey_header = CurrentStep.m_locKey_header;
            }
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_PageFlipSound, BundlePlayTypeID.Random);

            GGAnalyticsHelper.SendTutorialEvent(Game.InLevelOrHome ? Game.Instance.CurrentLevel.ID : "World Map", ID,
                CurrentStep.PageNumber);
        }
    }

	public static SaveData_Tutorial GetSaveDataObject()
	{
		SaveData_Tutorial saveData_Tuts = new SaveData_Tutorial();
		// The save object holds the same list instance, not a copy.
		saveData_Tuts.m_tipsShownBefore = TipsShownBefore;
		return saveData_Tuts;
	}

    /// <summary>
    /// Replaces the shown list with the saved one and sets EverViewed on matching tips in both
    /// tables. This has an effect only for tips already loaded, since missing IDs are skipped.
    /// </summary>
    public static void InitFromSaveData(SaveData_Tutorial data)
    {
        TipsShownBefore = data.m_tipsShownBefore;

        foreach (var shownTipId in TipsShownBefore)
        {
            if (tipsRegular.ContainsKey(shownTipId))
            {
                tipsRegular[shownTipId].EverViewed = true;
            }

            if (tipsPeppe.ContainsKey(shownTipId))
            {
                tipsPeppe[shownTipId].EverViewed = true;
            }
        }
    }

	void SaveCompletedState()
	{
		// The list guard means the tracking call goes out only the first time a tip is finished.
		if(!TipsShownBefore.Contains(ID))
		{
			TipsShownBefore.Add(ID);
			Track.TutorialStepComplete(ID);
		}
	}

	/// <summary>
	/// Follow-up work when a tip closes: the double-tap tip in one particular level points an arrow
	/// at a flower, one world-map tip jumps to the highest unlocked level, and a tip with an After
	/// cinematic plays it and then shows the quest bubble on the world map.
	/// </summary>
	public void TomeTipFinishedShowing()
	{
		if(Game.InAwayLevel && Game.Instance.CurrentLevel.Data.LevelID=="Level_Grasslands_1")
		{
			if(GameTipTypeID.Tip_DoubleTap.ToString().Equals(ID))
			{
				ShowDoubleTapArrowOnFlower();
			}
		}

        if (ID == "PEPPE_KalaCallForHelp" && Game.InWorld && MergeDragonsAppConfig.PEPPE_ENABLED)
        {
            Singleton<WorldMapManager>.Instance.JumpToHighestUnlockedLevel();
        }

        if (string.IsNullOrEmpty(m_cinematicsID) == false)
        {
            TryToShowCinematics(CinematicsData.Timing.After, () =>
            {
                if (Game.InWorld)
                {
                    Singleton<WorldMapManager>.Instance.ShowEzraQuestBubble();
                }
            });
        }
	}

	/// <summary>
	/// Plays the cinematic only when its timing matches the requested one, so Show uses this for
	/// Before and TomeTipFinishedShowing uses it for After. The controller comes from the level UI
	/// in a level or home scene and from the world-map UI otherwise.
	/// </summary>
	void TryToShowCinematics(CinematicsData.Timing timing, System.Action onCinematicComplete = null)
	{
		
		var cinematicData = CinematicsData.CinematicsDefinitions[m_cinematicsID];
		if (cinematicData.CinematicsTiming == timing)
		{
			if (Game.InLevelOrHome)
			{
				Singleton<InLevel_UIEventHandler>.Instance.GGCinematicController.TryStartCinematic(cinematicData, onCinematicComplete);
			}
			else
			{
				Singleton<WorldMap_UIEventHandler>.Instance.GGCinematicController.TryStartCinematic(cinematicData, onCinematicComplete);
			}
		}
	}

	/// <summary>
	/// Gathers the objects of two flower definitions and stops at the first one that accepts the
	/// double-tap arrow.
	/// </summary>
	void ShowDoubleTapArrowOnFlower()
	{
		MatchObjectDefinition def1 = MatchObjectDefinition.Definitions["Dreamflower_2"];
		MatchObjectDefinition def2 = MatchObjectDefinition.Definitions["Dreamflower_3"];
		
		List<DrawnObject> listOfFlowers = new List<DrawnObject>();

		if(DrawnObject.DrawnObjectLists.ContainsKey(def1 ))
			listOfFlowers.AddRange( DrawnObject.DrawnObjectLists[def1] );
		if(DrawnObject.DrawnObjectLists.ContainsKey(def2 ))
			listOfFlowers.AddRange( DrawnObject.DrawnObjectLists[def2] );

		foreach(DrawnObject f in listOfFlowers)
		{
			if(f.TryAddDoubleTapArrow())
				break;
		}

	}
}


/// <summary>
/// One page of a tip: localization keys, optional speaker and focal prefabs, an arrow, and its
/// 1-based page number.
/// </summary>
public class TomeTipStep
{
	public string							m_locKey_header = string.Empty;
	public string							m_locKey_body = string.Empty;
	public string							SpeakerPrefab = string.Empty;
	public string							FocalObjectPrefab = string.Empty;
    public HelpArrowTypeID                  ArrowID;
    /// <summary>
    /// An empty key returns empty text without a localization lookup.
    /// </summary>
    public string							Header { get { return m_locKey_header == string.Empty ? string.Empty : ScriptLocalization.Get(m_locKey_header); }}
    public string							Text { get { return m_locKey_body == string.Empty ? string.Empty : ScriptLocalization.Get(m_locKey_body); }}
    public bool								HasSpeaker { get { return SpeakerPrefab != string.Empty;}}
    public bool								HasFocalObject { get { return FocalObjectPrefab != string.Empty;}}
    public int								PageNumber;

    public TomeTipStep(string speakerPrefab, string focalObjectPrefab, HelpArrowTypeID arrowID, string locKeyHeader, string locKeyText, int pageNumber)
    {
        m_locKey_header = locKeyHeader;
        // The cinematic-only marker is stored as an empty body key, so such a page shows no body
        // text.
        m_locKey_body = locKeyText == "CINEMATIC_ONLY" ? string.Empty : locKeyText;
        this.SpeakerPrefab = speakerPrefab;
        this.FocalObjectPrefab = focalObjectPrefab;
        this.ArrowID = arrowID;
        this.PageNumber = pageNumber;
    }
}
