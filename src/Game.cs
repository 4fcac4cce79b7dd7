/*
 * Boots the game and drives its top-level flow from one MonoBehaviour whose static Instance other
 * code reads. Awake starts the platform services, and their init callback sets up save sync,
 * notifications, cloud save, Facebook listeners and ads. It then flags Update to start
 * Coroutine_LoadGameData, which waits for the asset map and core bundles and steps
 * InitializeNextScript through the ordered load steps until m_gameDataLoaded is set. From then on
 * Update and LateUpdate dispatch on the static GameState. A scene change saves the current scene,
 * marks the scene as SCENE_SWITCH and flushes the sync manager before the Unity scene loads; once
 * OnLevelWasLoaded records the real scene, the matching Update_Finish method sets up cameras,
 * state and popups.
 */
using BrataRen.Framework.Services.AssetBundles;
using Debug = UnityEngine.Debug;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Fabric.Crashlytics;
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.GameBackend.Common;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.DragonBook;
using BrataRen.MergeDragons.BrataRen.Friends;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using BrataRen.MergeDragons.UI;
using I2.Loc;

/// <summary>
/// Game's main class. Controls events, loading, etc.
/// </summary>
public class Game : MonoBehaviour
{
	#region HTTP REQUEST CONTINUATION DELEGATES

	/// <summary>
	/// Set by player pause controls elsewhere; IsSimulationPaused reports true while it is set,
	/// whatever the current level says.
	/// </summary>
	public static bool PausedByPlayer = false;
    public const float k_chanceForBonusPointsOnMatch = 0.05f; // 5%
    public const float k_chanceIncreasePerChainDepth = 0.25f; // x percent increase per depth
    public const float k_additionalMultiplierPerChainDepthForCreationPoints = 0.8f; // 0.8^depth multiplied onto all point grants that aren't caused by a chain, but instead at the same time a chain occurs
    /// <summary>
    /// The rating prompt is offered only once at least this many levels have been won, as counted
    /// by LevelDataManager.GetNumLevelsWon.
    /// </summary>
    private const int k_numLevelUnlocksBeforeRatingPrompt = 24;
    private const int k_numLevelUnlocksBeforeNotificationsPrompt_1 = 25; // Time 1
    private const int k_numLevelUnlocksBeforeNotificationsPrompt_2 = 40; // Time 2
    /// <summary>
    /// Each flag is set at the moment its prompt is shown, so TryAskForNotificationPermission shows
    /// each prompt at most once while these fields keep their values.
    /// </summary>
    public bool NotificationPermissionPromptShown_1 = false; // Time 1
    public bool NotificationPermissionPromptShown_2 = false; // Time 2

    #region Properties
    // A reference to the Game singleton instance so that other classes can use the same StoredGameData for their 
    // game. The singleton should be ready by the time any other object Awake()/Start() functions are called, but 
    // it would be a good idea to set the correct Execution Order in Edit->Project Settings->Execution Order
    public static Game Instance;
    /// <summary>
    /// Static state read by Update to pick which finish-loading routine runs each frame and by
    /// LateUpdate to pick the input handler; the Loading* values are set before a scene change and
    /// replaced once the new scene is set up.
    /// </summary>
    public static GameStateID GameState = GameStateID.GameLoadBegin;

    /// <summary>
    /// Holds SCENE_SWITCH from the moment a scene load is requested until OnLevelWasLoaded records
    /// the real scene; the Update_Finish methods wait on that change.
    /// </summary>
    public SceneID m_currentScene = SceneID.GAME_LOADER;
    /// <summary>
    /// SetScene never copies SCENE_SWITCH into this field, so it always holds the last real scene;
    /// SceneChangeCleanup uses it to tell whether the player has just left a level.
    /// </summary>
    public SceneID m_previousScene;
    public bool m_gameDataLoaded = false; // Has the GameData ScriptableObject already been loaded, and so we can advance to other game states? Or do we keep processing file data?
    public bool m_gameDataStartedLoading = false; // Is GameData currently being loaded?
    private GGSyncManager _syncManager;

    /// <summary>
    /// Set by PreSceneChange and cleared at the end of SceneChangeCleanup, so it stays true for the
    /// whole save, flush and load sequence.
    /// </summary>
    public static bool IsChangingScenes = false;
    public static bool IsShuttingDown = false;

    /// <summary>
    /// Set only after postGGServicesInitAwake has finished; until then Update does not start
    /// loading game data or dispatch on GameState.
    /// </summary>
    bool waitForCoreBootCompleted = false;

    public float m_loadProgress = 0.0f;
    public const float k_loadProgressInc = 1.0f / 26.0f;

    public string GamePreviouslyExitedOnLevelID = string.Empty;

    string m_nextLevelID = string.Empty; // Stores the LevelID of a level we are about to load
    /// <summary>
    /// Set each time a home area finishes loading. While it is empty, IsCampUnlocked returns false
    /// and Request_LoadHome refuses to load a camp.
    /// </summary>
    public string m_mostRecentHomeID = string.Empty;
    public string m_levelIDJustCompletedForFirstTime = string.Empty;
    /// <summary>
    /// Read and cleared by Update_FinishLoadingWorldMap, which then requests a level-completed
    /// offer and may show the rating dialog.
    /// </summary>
    public string m_levelJustWon = string.Empty; // The beat it!! popup holds onto the level the player just wione
    /// <summary>
    /// Updated in Update_FinishLevelLoad just after Level.Load, whether or not that load succeeded.
    /// </summary>
    public string m_mostRecentLevelID = string.Empty;

    /// <summary>
    /// When set, the next save of a level scene deletes that level's save instead of writing it
    /// (see TrySaveLevel_OrResetCompletedLevel); DeleteCurrentLevelNow clears it again.
    /// </summary>
    public bool DeleteCurrentLevel = false;

    public bool ShowingObjectInfoBar = true;

	/// <summary>
	/// False before Instance exists and during the whole data-loading coroutine; m_gameDataLoaded
	/// is set only after every load step has run.
	/// </summary>
	public static bool IsLoaded	{
		get { return Instance != null && Instance.m_gameDataLoaded; }
	}

	/// <summary>
	/// Assign through SetLevel so the crash reporter's "level" key stays in step; Update expects it
	/// to be non-null while GameState is InLevel.
	/// </summary>
	public Level CurrentLevel = null;

	public static bool InLevelOrHome {
		get { return InAHomeArea || InAwayLevel; }
	}

	/// <summary>
	/// Null-safe for a missing Instance, unlike the event and challenge checks below, which
	/// dereference Instance and CurrentLevel.Data directly.
	/// </summary>
	public static bool InAwayLevel {
		get { return Instance == null ? false : (Instance.CurrentLevel != null && Instance.CurrentLevel.Data.IsALevel); }
	}

	/// <summary>
	/// Matches only the fixed level ID "Level_Home"; other home areas are not counted here, and a
	/// null Instance throws.
	/// </summary>
	public static bool InHomeCampArea {
		get { return Instance.CurrentLevel != null && Instance.CurrentLevel.ID == "Level_Home"; }
	}

	/// <summary>
	/// Returns false when Instance, the current level or its Data is null, so it can be called
	/// during loading and on the world map.
	/// </summary>
	public static bool InAHomeArea {
		get {
			return Instance == null || Instance.CurrentLevel == null || Instance.CurrentLevel.Data == null
				? false
				: Instance.CurrentLevel != null && Instance.CurrentLevel.Data.IsAHomeArea; }
	}

	/// <summary>
	/// This check and the three after it need a non-null Instance, and level Data that is non-null
	/// whenever a level is set.
	/// </summary>
	public static bool InAnEventArea {
		get { return Instance.CurrentLevel != null && Instance.CurrentLevel.Data.IsEventLevel; }
	}

    public static bool InAnEventArea_Type1_ResourceCollection
    {
        get { return Instance.CurrentLevel != null && Instance.CurrentLevel.Data.IsEventLevel_Type1_ResourceCollection; }
    }

    public static bool InAnEventArea_Type2_ScorePuzzle
    {
        get { return Instance.CurrentLevel != null && Instance.CurrentLevel.Data.IsEventLevel_Type2_ScorePuzzle; }
    }

    public static bool InAChallengeArea
    {
        get { return Instance.CurrentLevel != null && Instance.CurrentLevel.Data.IsChallenge; }
    }

    public static bool InWorld {
		get { return Game.GameState == GameStateID.WorldMap; }
	}

	/// <summary>
	/// True only in an away level whose rewards have not yet been written to file; home areas never
	/// count.
	/// </summary>
	public static bool ShouldSaveInLevel {
		get { return InAwayLevel && !Instance.CurrentLevel.RewardsSavedToFile; }
	}

    /// <summary>
    /// Reset to zero by SceneChangeCleanup on every scene change, so a count that is left non-zero
    /// does not carry into the next scene.
    /// </summary>
    public static int NumModalsShowingOnWorldMap = 0;
    public static int NumAndroidBackButtonHandlersShowing = 0;
    public static bool NoPurchaseModeOn = false;

    public static bool TutorialOn = true;

    public static bool CampAutonomyOn = true;
    public static bool CampAllowChainReactions = true;

    /// <summary>
    /// Counts the level's active pausers; any one of them counts as a modal.
    /// </summary>
    public static bool IsModalShowingInLevel {
		get { return Instance.CurrentLevel != null && Instance.CurrentLevel.ActivePausers.Count > 0; }
	}

    /// <summary>
    /// When true, LoadUnityScene loads the Scene_WorldMap_v2 scene in place of Scene_WorldMap, and
    /// OnLevelWasLoaded maps that name back to Scene_WorldMap.
    /// </summary>
    public static bool WorldMapV2 {
        get { return MergeDragonsAppConfig.PEPPE_ENABLED; }
    }

	public static bool TapConfirmSettingOn = false;
	public static bool CampMergeRequiresOverlapToInitiate = false;
	public static bool PreferDragonMerge5 = false;

    #endregion

    /// <summary>
    /// Shown by ShowFatalFailurePopup and OnSyncError, both of which also disable this component.
    /// </summary>
    [SerializeField]
    GameObject fatalFailurePopup;

    /// <summary>
    /// Keeps the update popup in OnLevelWasLoaded to one showing per run, even though that method
    /// runs after every scene load.
    /// </summary>
    bool hasShownUpdateMessage = false;

	/// <summary>
	/// These four fields hand a scene load from FlushAndLoadScene to Update: Update does nothing
	/// else while the first is set, and it loads _loadSceneIdAfterFlush with the stored text once
	/// the flush callback sets _didReceiveFlushToLoadLevel.
	/// </summary>
	bool _isWaitingForFlushToLoadScene = false;
	bool _didReceiveFlushToLoadLevel = false;
	SceneID _loadSceneIdAfterFlush = SceneID.Scene_Level;
	string _waitingForFlushLoadingText = string.Empty;

	/// <summary>
	/// Ensures the "finish" load event is sent only for the first scene that loads.
	/// </summary>
	bool didFirstSceneLoad = false;

	/// <summary>
	/// Both flags are cleared at the end of every OnLevelWasLoaded call, so they only hold for the
	/// scene that is current when they are set.
	/// </summary>
	public static bool TriggeredEventEligibilityPopup;
	public static bool TriggeredEventEntryPopup;

	public Camera UIVFX_Camera;

	/// <summary>
	/// Each object here is deactivated at the start of Coroutine_LoadGameData and reactivated once
	/// all load steps are done; null entries are skipped.
	/// </summary>
	public GameObject[] _enableAfterLoading;

    #region Services

    public BrataRen.MergeDragons.GGPlayer player = new BrataRen.MergeDragons.GGPlayer();
    public BrataRen.MergeDragons.GGCloudSaveManager CloudSaveManager;
    public BrataRen.MergeDragons.GGNotifications Notifications;
	public DailyQuestManager DailyQuestManager;
	/// <summary>
	/// The getter always locks scrolling in a score-puzzle event area, whatever was stored; the
	/// setter changes only the saved state. For example, after setting false the value is true
	/// inside a score puzzle and false anywhere else.
	/// </summary>
	public bool ScrollLockActive
	{
		get
		{
			return ScrollLock_SavedState || InAnEventArea_Type2_ScorePuzzle;

		}
		set
		{
			ScrollLock_SavedState = value;
		}
	}

	public bool ScrollLock_SavedState = true;

	/// <summary>
	/// Purchases are blocked when child mode is on in the app config or when no-purchase mode is
	/// set.
	/// </summary>
	public static bool CanMakePurchase()
	{
		return !MergeDragonsAppConfig.CHILD_MODE_ON && !NoPurchaseModeOn;
	}

    public UILabel stepLabel;
    public UILabel userIdLabel;
    public UILabel appVersionLabel;
    /// <summary>
    /// Only assetBundleLabel is written in this class, with the bundle name and percentage while
    /// core bundles load and a final message once they have loaded.
    /// </summary>
    public UILabel assetBundleLabel;

    #endregion

    #region Bootstrap

    /// <summary>
    /// Called one time when the app is initialized
    /// </summary>
    private void Awake()
    {
        // Assigned before any service starts, because the service callbacks registered below reach
        // back through Game.Instance.
        Game.Instance = this;
        Debug.LogError("11");

        // Initialize the HelpShift SDK.
        // This involves initializing local storage 
        // and other SDK components.
        Helpshift.HelpshiftSdk.getInstance().install();
        Debug.LogError("22");

        // Sync is switched on before the services start; postGGServicesInitAwake may switch it off
        // again if the sync manager cannot be created.
        var syncEnabled = true;

        GGSyncManager.SetEnabled(syncEnabled);
        Debug.LogError("33");

        // Service initialisation is given postGGServicesInitAwake as its completion callback, so
        // the rest of the boot happens there.
        initializeGramServices();
        Debug.LogError("44");
    }

    /// <summary>
    /// Disabling the component stops Unity from calling Update and LateUpdate, which halts state
    /// dispatch and scene loading along with showing the popup.
    /// </summary>
    private void ShowFatalFailurePopup()
    {
        GGAnalyticsHelper.SendSaveEvent("fatal_error");
        enabled = false;
        fatalFailurePopup.gameObject.SetActive(true);
    }

    /// <summary>
    /// Registered on the sync manager in postGGServicesInitAwake. It clears the current level and
    /// loads the error scene directly, without the usual save and flush steps, and shows the
    /// failure popup.
    /// </summary>
    private void OnSyncError(string errorCode, string errorMessage)
    {
        GGAnalyticsHelper.SendSaveEvent("sync_error_event");
        enabled = false;
        GameState = GameStateID.Error;
        CurrentLevel = null;
        UnityEngine.SceneManagement.SceneManager.LoadScene("Scene__Error");
        fatalFailurePopup.gameObject.SetActive(true);
    }

    public void Event_ContactUsTapped()
    {
        GGHelpshiftUtils.ShowHelpshift();
    }

    /// <summary>
    /// Runs once the core services are ready. It returns false, with the fatal popup shown, only
    /// when the sync manager fails and a database file is already present; every other path ends
    /// with waitForCoreBootCompleted set and true returned.
    /// </summary>
    private bool postGGServicesInitAwake()
    {
        try
        {
			// The sync manager is created with an SQLite backend; if construction throws, the
			// catch below decides between a fatal stop and falling back.
			GGSyncManager.CreateInstance(new GGSyncManagerSQLite(), this);
	        GGSyncManager.Instance.OnSyncErrorEvent += OnSyncError;

        }
        catch (Exception e)
        {
            Debug.LogException(e);
            // An existing database means there is synced data that cannot be reached, so the boot
            // stops rather than run on the older save path.
            if (GGSaveLoad.HasDbFile())
            {
                ShowFatalFailurePopup();
                return false;
            }
            // With no database on disk, the game keeps going with sync disabled and uses the
            // binary save files.
            GGAnalyticsHelper.SendSaveEvent("fallback_binary");
            GGSyncManager.SetEnabled(false);
        }

        // The save directory paths are fixed before the local save manager is built on
        // GGSaveDirectory.current.
        GGSaveDirectory.FixPersistedSaveDirectoryFullPaths();
        Notifications = new GGNotifications();
        Notifications.ClearAllNotifications();
        Notifications.OnLaunch();
        GGSaveLoad.localManager = new GGLocalSaveManager(GGSaveDirectory.current);
        GGSaveLoad.cloudManager = new GGCloudSaveManager();
        CloudSaveManager = GGSaveLoad.cloudManager;
        // This callback re-reads remote settings and may refresh the HUD, queue a cloud save or
        // load an event. The cloud save and event steps run only once m_gameDataLoaded is set, so
        // a callback that arrives during boot leaves them to Coroutine_LoadGameData.
        CloudSaveManager.Initialize(() =>
        {
            if(m_currentScene == SceneID.Scene_WorldMap){
		        Singleton<HUD_Button_CloudSettings>.Instance.RefreshVisualState();
		    }
            updateRemoteApplicationSettings();
            if (CloudSaveManager.isReady)
            {
                GGServices.GetTimerService().UpdateRemoteTime();

                // A pending cloud save is pushed only when game data is loaded and no sync is
                // already in progress, so a second sync never overlaps a running one.
                if (m_gameDataLoaded && !CloudSaveManager.isSyncing) {
                    GGSaveLoad.CloudSavePending();
                }
            }

            if (m_gameDataLoaded && GGEventManager.GetCurrentEvent() == null && GGEventManager.ShouldTryLoadEvent())
            {
                GGEventManager.LoadEvent();
            }
        });
        GGServices.GetFacebookAdapter().AddListener(BrataRen.Framework.Services.SocialNetwork.Facebook.FacebookEvent.LOGGED_IN, OnFacebookLoggedIn);
        GGServices.GetFacebookAdapter().AddListener(BrataRen.Framework.Services.SocialNetwork.Facebook.FacebookEvent.LOGGED_OUT, OnFacebookLoggedOut);

        // From this point Update begins the data-loading coroutine on its next frame.
        waitForCoreBootCompleted = true;
        GGAds.Init();
        // The world map UI is refreshed when a rewarded video loads, so its buttons can show the
        // video; in other scenes nothing is done.
        GGAds.OnRewardedVideoLoaded += (a, b) =>
        {
            if (m_currentScene == SceneID.Scene_WorldMap) {
				Singleton<WorldMap_UIEventHandler>.Instance.UpdateUI();
			}
        };
        GGAnalyticsHelper.SendLoadEvent("game_services_init", 3);
        return true;
	}

    /// <summary>
    /// A Facebook login turns cloud save on with the login's token: a save found in the cloud is offered, else this
    /// game is uploaded and the Facebook account is linked to the player's friends account.
    /// </summary>
    private void OnFacebookLoggedIn()
    {
        // A second login while cloud save is already active does nothing.
        if (CloudSaveManager.isActive)
        {
            return;
        }
        // The access token is read from the Facebook adapter at the moment of activation.
        CloudSaveManager.Activate(GGServices.GetFacebookAdapter().GetCurrentAccessToken(), (result, mismatch) =>
        {
            // On a mismatch the player chooses between saves in a popup; on success the friend
            // account is linked, all data is uploaded and the HUD cloud button is refreshed if it
            // exists. Any other result does nothing here.
            if (result == GGCloudSaveManager.Result.Mismatch_Found)
            {
                PopupManager.Show(new CloudSaveMismatchPopupDefinition(CloudSaveMismatchPopupDefinition.Type.CLOUD_FOUND, mismatch));
            }
            else if (result == GGCloudSaveManager.Result.Success)
            {
                GGServices.GetFriendService().LinkFacebook(null);
                GGSaveLoad.CloudSaveAll(null);
                if (HUD_Button_CloudSettings.Exists)
                {
                    Singleton<HUD_Button_CloudSettings>.Instance.RefreshVisualState();
                }
            }
        });
    }

    /// <summary>
    /// A Facebook logout (the cloud save settings' disconnect button) turns cloud save off and refreshes the HUD's cloud button.
    /// </summary>
    private void OnFacebookLoggedOut()
    {
        CloudSaveManager.Deactivate();
        if (HUD_Button_CloudSettings.Exists)
        {
            HUD_Button_CloudSettings.Instance.RefreshVisualState();
        }
    }

    #endregion

    /// <summary>
    /// The retry delay in seconds, doubled before each retry and kept within 1 to 64.
    /// </summary>
    private static float _updateRemoteWaitSecondsAfterError = 1;
	public delegate void Delegate_VoidNoParams();

	/// <summary>
	/// Schedules another settings request after a growing delay. Starting from 1, successive errors
	/// wait 2, 4, 8, 16, 32, then 64 seconds for every later retry. Both branches schedule the same
	/// call.
	/// </summary>
	private static void TryUpdateRemoteApplicationSettings()
	{
		_updateRemoteWaitSecondsAfterError = Mathf.Clamp(_updateRemoteWaitSecondsAfterError * 2, 1, 64);
		if (GGServices.GetGameBackendService().IsAuthenticated)
		{
			// MonoBehaviour.Invoke finds the method by its name string, so renaming
			// CallUpdateRemoteApplicationSettings would silently stop the retries.
			Instance.Invoke("CallUpdateRemoteApplicationSettings", _updateRemoteWaitSecondsAfterError);
		}

		else {
			Instance.Invoke("CallUpdateRemoteApplicationSettings", _updateRemoteWaitSecondsAfterError);
		}
	}

	/// <summary>
	/// Instance wrapper so Invoke can reach the static updateRemoteApplicationSettings by name.
	/// </summary>
	private void CallUpdateRemoteApplicationSettings()
	{
		updateRemoteApplicationSettings();
	}

	/// <summary>
	/// Requests the remote application settings for the fixed app key; the success and error
	/// handlers below take the reply.
	/// </summary>
	private static void updateRemoteApplicationSettings()
    {
		GGServices.GetGameBackendService().GetModule<CommonGBSModule>().GetApplicationSettings("mergedragonsa", onUpdateRemoteApplicationSettingsSuccess, onUpdateRemoteApplicationSettingsError);
    }

    /// <summary>
    /// Copies each known remote key into the local DB through the ParseConfig helpers, then stores
    /// the live version and the force-update value and applies the CRM attribute setting.
    /// </summary>
    private static void onUpdateRemoteApplicationSettingsSuccess(RemoteAppSettings settings)
    {
		// Each key is written only when it is present and parses; an absent or malformed key
		// leaves its earlier DB value as it was.
		if (settings != null && settings.DataMap != null) {

			ParseConfigBool(settings, "enableBabyDragonPackTwo");
			ParseConfigInt(settings, "autoSaveInterval");
			ParseConfigBool(settings, "asset_bundle_enabled");
			ParseConfigBool(settings, "minute_tracking_enabled");
			ParseConfigBool(settings, "ploss_detection_enabled");
			ParseConfigBool(settings, MDConsts.UPDATE_OPTIMISATION_ENABLED);
			// Copies the app config's update-optimisation value into iTween right after that
			// remote key has been parsed.
			iTween.OPTIMIZED = MergeDragonsAppConfig.UPDATE_OPTIMISATION_ENABLED;

			// Progression currency dupe protection time
			ParseConfigInt(settings, "progressionDupeDurationHome");
			ParseConfigInt(settings, "progressionDupeDurationEvent");

			// Event enhancements
			ParseConfigBool(settings, "use_eos_for_events");
			ParseConfigBool(settings, MDConsts.LOOT_BOX_INFO_ENABLED_FIELD);

			// Friend
			ParseConfigInt(settings, MDConsts.FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_FIELD);
			ParseConfigBool(settings, MDConsts.FRIENDS_ENABLED_FIELD);
			ParseConfigString(settings, "friends_invite_url");
			ParseConfigBool(settings, MDConsts.UPLOAD_CAMP_TO_NAKAMA);

			// Reporting
			ParseConfigBool(settings, MDConsts.REPORTING_ENABLED);

			// RV Chalice
			ParseConfigInt(settings, "rv_chalice_cooldown");
			ParseConfigInt(settings, "rv_chalice_reward");
			ParseConfigInt(settings, "rv_chalice_daily_limit");

			// RV Dragon Sleep
			ParseConfigInt(settings, "rv_dragon_sleep_cooldown");
			ParseConfigInt(settings, "rv_dragon_sleep_limit");

			// Hype pop-up
			ParseConfigInt(settings, "hypePopupMaxShowCount");

			// Use server attribute based CRM features
			var useServerAttributes = ParseConfigBool(settings, MDConsts.CRM_SERVER_ATTRIBUTES_ENABLED);
			// Server attributes are used only when the key was present and parsed as true; missing
			// or unparsable input counts as false.
			MDConsts.crmUseServerAttributes = useServerAttributes.HasValue && useServerAttributes.Value;
		}

		// Parse specific settings patching over local values
		GGServices.GetDB().SetString("liveAppVersion", settings.CurrentVersion);
		GGServices.GetDB().SetBool(false, settings.ForceUpdate);

		// Applied on every successful settings reply, using the value worked out just above.
		GGServices.GetCRMService().SetUserAttributesEnabled(MDConsts.crmUseServerAttributes);

		Debug.Log("Autosave interval is set to: " + MergeDragonsAppConfig.AUTO_SAVE_INTERVAL);
	}

	/// <summary>
	/// Stores the raw string for a key that is present; no parsing is done, so an empty value is
	/// stored as it is.
	/// </summary>
	private static void ParseConfigString(RemoteAppSettings settings, string key)
	{
		if (settings.DataMap.ContainsKey(key))
		{
			var val = settings.DataMap[key];
			GGServices.GetDB().SetString(key, val);
		}
	}

	/// <summary>
	/// Returns the parsed value after storing it, or null when the key is missing or is not a
	/// boolean string. bool.TryParse ignores case and surrounding whitespace, so "True" parses and
	/// "yes" does not.
	/// </summary>
	private static bool? ParseConfigBool(RemoteAppSettings settings, string key) {
		if (settings.DataMap.ContainsKey(key))
		{
			bool valParsed;
			var boolValStr = settings.DataMap[key];
			if (Boolean.TryParse(boolValStr, out valParsed))
			{
				GGServices.GetDB().SetBool(key, valParsed);
				return valParsed;
			}
		}
		return null;
	}

	/// <summary>
	/// Stores a key only when int.TryParse accepts it; "30" is stored as 30, while "30s" or an
	/// out-of-range number is skipped.
	/// </summary>
	private static void ParseConfigInt(RemoteAppSettings settings, String key)
	{
		if (settings.DataMap.ContainsKey(key))
		{
			int val;
			if (int.TryParse(settings.DataMap[key], out val))
			{
				GGServices.GetDB().SetInt(key, val);
			}
		}
	}

	/// <summary>
	/// Because of the Conditional attribute, calls to Log are removed entirely unless the ADHOC
	/// symbol is defined.
	/// </summary>
	[System.Diagnostics.Conditional("ADHOC")]
	static void Log(string msg) {
		Debug.Log("[Game] " + msg);
	}

	/// <summary>
	/// Logs the failure and schedules a retry with the doubled backoff; no retry count limit
	/// exists, so retries continue every 64 seconds at most.
	/// </summary>
	private static void onUpdateRemoteApplicationSettingsError(GameBackendServiceException exception)
    {
		UnityEngine.Debug.LogError("--------------------->>> Game.UpdateCurrentVersion.Error " + exception);
		TryUpdateRemoteApplicationSettings();
	}

    /// <summary>
    /// Returns true only when the stored flag is set and the stored live version compares as
    /// greater than the running app version; a live version that was never stored defaults to the
    /// current one, which compares equal.
    /// </summary>
    bool LiveAppVersionIsGreaterThanCurrentVersion()
    {
        var hasLiveVersion = GGServices.GetDB().GetBool(false);
        if (!hasLiveVersion)
        {
            return false;
        }
        var liveVersion = GGServices.GetDB().GetString("liveAppVersion", GGApp.AppVersion);

        var result = GGUtils.CompareAppVersions(liveVersion, GGApp.AppVersion);
        if (result > 0)
        {
            return true;
        }
        return false;
    }

    private void OnUpdatePressed()
    {
        GGUtils.OpenMergeDragonsStorePage();
    }

    #region Game Service Default Events

    /// <summary>
    /// The store helper is initialised right after service initialisation has been started; the
    /// remaining boot continues in the services' callback.
    /// </summary>
    private void initializeGramServices()
    {
        Debug.Log("[BRATAREN] Built with define symbol: NO_GPGS");

        GGServices.Init(postGGServicesInitAwake);

        GGIAPStoreHelper.Init();
    }

    /// <summary>
    /// Loads the game state from the local database through the sync manager, then passes the
    /// result to the caller. On success it also sets the world loot button's count from the saved
    /// bring-home data when that data exists.
    /// </summary>
    public static void LoadGameState(Action<bool> callback)
    {
            GGSyncManager.Instance.LoadGameState((result) => {
                if (result)
                {
                    Debug.LogWarning("[Game] Initialized game state from local database.");
                    if (GGSaveLoad.LoadBringHomeData() != null)
                    {
                        // LoadBringHomeData is called twice here, once for the null check and once
                        // to read the drawn objects count.
                        Component_NGUI_LevelLootWorldButton.CurrentLevelRewardCount = GGSaveLoad.LoadBringHomeData().m_drawnObjectsData.Count;
                    }
                }
                // The callback always runs, with false when the load failed, so callers decide how
                // to handle failure.
                callback(result);
            });
    }

    /// <summary>
    /// Re-initialises all saved game state from the save storage, as after taking a cloud save, in
    /// roughly the same order as the load steps in InitializeNextScript, and then returns to the
    /// world map.
    /// </summary>
    public void ReloadFromSave()
    {
        Crashlytics.Log("Reload game with new cloud save - Start");
        // The static sleeper and relaxer home maps and the tip progress are cleared first, so the
        // reloaded data does not merge with the previous session's entries.
        Monster.LoadingSleeperToHomeGuidMap.Clear();
        Monster.LoadingRelaxerToHomeGuidMap.Clear();
        TomeTip.ResetAllProgress();

        var playerData = GGSaveLoad.LoadPlayerData();
        if (playerData != null)
        {
            // A local event save missing from the loaded player data is added back, so an event in
            // progress survives replacing the save. For example, a local event with an ID absent
            // from eventsData gives zero matches and is appended.
            var currentEventData = GGEventManager.GetEventSaveDataForCurrentEvent();
            if (currentEventData != null)
            {
                var loadedEvents = playerData.eventsData.Where(e => e.m_eventId == currentEventData.m_eventId).ToArray();
                if (loadedEvents.Length == 0) // If a local event exists but nothing was found in the save we get from cloud, try save event
                    playerData.eventsData.Add(currentEventData);
            }
            playerData.InitGameWithLoadedPlayerData();
        }
        else
        {
            // Without player data the currencies start as for a new game.
            Currencies.SetNewGameData();
        }

        var settings = GGSaveLoad.LoadSettings();
        if (settings != null)
        {
            settings.InitSettingsFromSaveData();
        }

        // A player in the PEPPE test whose loaded data has PEPPE off is taken out of the A/B test.
        if (MergeDragonsAppConfig.IN_PEPPE_TEST && !player.isPeppeEnabled) {
            GGServices.GetABTestService().ForceToExitCurrentTest();
        }

        // Load owned monster data from file
        OwnedMonsterManager.Init(GGSaveLoad.LoadMonsters());

        // Tutorial and object-state data are optional; when absent the current in-memory state is
        // left unchanged.
        var tutorial = GGSaveLoad.LoadTutorial();
        if (tutorial != null)
        {
            TomeTip.InitFromSaveData(tutorial);
        }

        var objDefState = GGSaveLoad.LoadObjectStates();
        if (objDefState != null)
        {
            objDefState.InitObjectDefStateFromSaveData();
        }

        var metrics = GGSaveLoad.LoadMetrics();
        InnerMetrics.Init(metrics);

        GGSaveLoad.LoadEggBank();
        GGSaveLoad.LoadPurchaseHistory();

        // The smart timed shop list is replaced with an empty one, so entries from before the
        // reload are dropped.
        Component_NGUI_TimedShopMenu.smartTimedShopIds = new List<TimedShopMenu_ItemDefinition>();

        // Saved daily quest data is passed to the quest manager when present; otherwise the
        // manager is built from the quest table alone.
        if (playerData != null && playerData.m_dailyQuestData != null)
        {
            DailyQuestManager = new DailyQuestManager(new ExcelTextDatabase("_Data_DailyQuests"), playerData.m_dailyQuestData);
        }
        else
        {
            DailyQuestManager = new DailyQuestManager(new ExcelTextDatabase("_Data_DailyQuests"));
        }
        LevelDataManager.ReloadFromSave();
        GoalManager.LoadGoals();
        WorldMapManager.Init();
        Crashlytics.Log("Reload game with new cloud save - End");

		if(Singleton<WorldMap_UIEventHandler>.Exists){
			Singleton<WorldMap_UIEventHandler>.Instance.UpdateUI();
		}
	    // Passing false skips saving the current scene on the way out, so that save does not run
	    // over the data just loaded.
	    Request_LoadWorldMap(false);
	}

	#endregion

	#region Initialization / Mono Hooks

	/// <summary>
	/// UniRate failures are tracked and shown through Event_UniRateFailDetected for the lifetime of
	/// this object.
	/// </summary>
	private void Start()
	{
		UniRate.Instance.OnUniRateFaild += Event_UniRateFailDetected;
	}

	/// <summary>
	/// Runs the frame loop in three stages: finish a pending flush-then-load, start the data load
	/// once services are ready, and dispatch on GameState once data is loaded.
	/// </summary>
	void Update()
	{
		// While a flush is pending, the whole Update returns early, so no state dispatch runs
		// until the flush callback has fired.
		if (_isWaitingForFlushToLoadScene)
		{
			if (!_didReceiveFlushToLoadLevel)
			{
				return;
			}
			_isWaitingForFlushToLoadScene = false;
			LoadUnityScene (_loadSceneIdAfterFlush, _waitingForFlushLoadingText);
		}

		// m_gameDataStartedLoading keeps the loading coroutine from starting twice.
		if (waitForCoreBootCompleted) {
			if (!m_gameDataStartedLoading) { // Begin loading game
				m_gameDataStartedLoading = true;
				StartCoroutine(Coroutine_LoadGameData()); // Begin load of game (that coroutine has some yields in it, game will be done soon)
			}
			if (m_gameDataLoaded) {
				// Each Loading state is polled every frame; its finish routine returns early until
				// OnLevelWasLoaded has replaced SCENE_SWITCH with the loaded scene.
				if ((int)GameState == (int)GameStateID.LoadingLevel)
					Update_FinishLevelLoad ();
				else if ((int)GameState == (int)GameStateID.LoadingWorldMap)
					Update_FinishLoadingWorldMap ();
				else if ((int)GameState == (int)GameStateID.LoadingFriendCamp)
					Update_FinishLoadingFriendCamp ();
				else if ((int)GameState == (int)GameStateID.InLevel) {
					// The level's own update runs only from here, so it stops during scene changes
					// and in non-level states.
					if (CurrentLevel != null)
						CurrentLevel.Update ();
					else {
						// A missing level while in the InLevel state sends the player back to the
						// world map without saving.
						Debug.LogError ("Something has gone horribly wrong: GameState == InLevel but CurrentLevel == null!");
						Request_LoadWorldMap (false);
					}
				}
				// The back-button check runs after the state dispatch on every loaded frame; it
				// reacts only in InLevel and WorldMap states.
				Update_AndroidBackButtonPress ();
			}
		}
	}

	/// <summary>
	/// Passes Escape or back-button presses to the back-path handler, but only while playing a
	/// level or on the world map; in all loading states they are ignored.
	/// </summary>
	void Update_AndroidBackButtonPress()
	{
		if (GameState == GameStateID.InLevel || GameState == GameStateID.WorldMap)
		{
			bool escPressed = AndroidBackButtonOrESCPressed();
			if (escPressed)
			{
				AndroidBackPathItem.AndroidBackButtonPressed ();
			}
		}
	}

	/// <summary>
	/// Loads all game data in order: hides _enableAfterLoading, waits for the asset map and core
	/// bundles, sets up languages, starts the audio load, waits for a loading A/B test, then runs
	/// every load step before marking the game loaded and starting the post-load tasks.
	/// </summary>
	IEnumerator Coroutine_LoadGameData()
	{
		Crashlytics.Log("Load game data - Start");
		
		// Objects in _enableAfterLoading are hidden for the whole load and shown again after the
		// last load step.
		foreach (var obj in _enableAfterLoading)
		{
			if (obj != null)
			{
				obj.SetActive(false);
			}
		}

		// The asset map has to be ready before bundle loading can look up the core bundle names.
		yield return WaitForAssetMapToLoad();
		GGAnalyticsHelper.SendLoadEvent("asset_map_loaded", 4);

		yield return WaitForAssetBundlesToLoad();
		GGAnalyticsHelper.SendLoadEvent("asset_bundles_loaded", 6);

		// Setup languages first, so that RevisedExcel can mask the definitions with their own CSVs
		LanguageManager.Initialize();

		// The audio prefab loads in the background from here; the LoadAudioManager step later
		// waits for it to finish and instantiates it.
		_audioRequest = Resources.LoadAsync("AudioManager");

		LoadScript.IncLoadProgress(LoadScriptID.ABTest);

        // When an A/B test is loading, the coroutine yields one frame at a time until it reports
        // loaded, so the load steps see the final test assignment.
        if (GGServices.GetABTestService().IsABTestLoading()) {
            while (!GGServices.GetABTestService().IsABTestLoaded()) {
                yield return null;
            }
        }

        GGAnalyticsHelper.SendLoadEvent("ab_test_loaded", 7);

        // The counter starts at 1; each pass runs one step, and InitializeNextScript advances the
        // counter and asks for a frame yield as it needs. The analytics events fire once when the
        // counter first reaches 12 and 13, because prevScriptNumber stops repeats on waiting
        // passes.
        var prevScriptNumber = 0;
        var done = false;
        var scriptNumber = 1;
        do {
            if (scriptNumber != prevScriptNumber) {
				switch (scriptNumber) {
					case 12:
						GGAnalyticsHelper.SendLoadEvent("core_data_loaded", 8);
						break;

					case 13:
						GGAnalyticsHelper.SendLoadEvent("save_migration", 9);
						break;
				}

                prevScriptNumber = scriptNumber;
            }
			// Reset each pass; steps that set it, or that report more data to load, make the loop
			// yield a frame before the next pass.
			var waitOneFrame = false;
            done = InitializeNextScript(ref scriptNumber, ref waitOneFrame);
            if (waitOneFrame) {
                yield return null;
            }
        }
        while (!done);

        foreach (var obj in _enableAfterLoading)
        {
            if (obj != null)
            {
                obj.SetActive(true);
            }
        }
        // Load-time caches are cleared once every step has run, before the game is marked loaded.
        LoadScript.CleanUpAfterLoad();
		MatchObjectDefinition.CleanUpAfterLoad();
        TomeTip.CleanUpAfterLoad();

        GGAnalyticsHelper.SendLoadEvent("all_data_loaded", 10);

		// From here Update dispatches on GameState, and the cloud save callback may push saves and
		// load events.
		m_gameDataLoaded = true;

        AdjustEvents.OnLaunch();

        // First start request for events
        if (GGEventManager.GetCurrentEvent() == null && GGEventManager.IsEventLoadedWithError())
        {
            // A first event request is made only when no event is current and the earlier event
            // load ended with an error.
            GGEventManager.LoadEvent();
        }
        // Uploads a pending cloud save now if cloud save became ready while data was still
        // loading.
        if (CloudSaveManager.isReady && !CloudSaveManager.isSyncing)
        {
            GGSaveLoad.CloudSavePending();
        }

        // The no-purchase mode and device info events are each sent once per install; a DB flag
        // records that each has been sent.
        if (!GGServices.GetDB().GetBool("no_purchase_mode_state_sent", false))
        {
            GGAnalyticsHelper.SendNoPurchaseModeEvent(NoPurchaseModeOn);
            GGServices.GetDB().SetBool("no_purchase_mode_state_sent", true, true);
        }

        if (!GGServices.GetDB().GetBool("device_info_event_sent", false))
        {
            GGAnalyticsHelper.SendDeviceInfoEvent();
            GGServices.GetDB().SetBool("device_info_event_sent", true, true);
        }

        // gift check time!
        GGServices.GetCRMService().RedeemGift(() => { }, () => { });

        Crashlytics.Log("Load game data - End");
        GGAnalyticsHelper.SendLoadEvent("game_data_load_finish", 11);
		// Runs the camp and dragon upload in OnGameLoad once all loading is done.
		OnGameLoad();

		yield return null;
	}

    /// <summary>
    /// Uploads the camp and dragons only when the save reports it is dirty.
    /// </summary>
    private void OnGameLoad()
    {
        if (GGNakamaCloudSave.IsDirty())
        {
            GGNakamaCloudSave.UploadCampAndDragons();
        }
    }

    /// <summary>
    /// Starts loading the asset map and yields a frame at a time until the asset bundle service
    /// reports ready, then advances the load bar.
    /// </summary>
    private IEnumerator WaitForAssetMapToLoad()
    {
        // Records in the crash reporter whether bundle downloading is enabled, to go with any
        // bundle failure reported later.
        Crashlytics.SetKeyValue("ab_download", AssetBundleUtility.IsAssetBundleDownloadEnabled().ToString());

        AssetMap.Load();
        if (!GGServices.GetAssetBundleService().IsReady()) {
            while (!GGServices.GetAssetBundleService().IsReady()) {
                yield return null;
            }
        }

        LoadScript.IncLoadProgress(LoadScriptID.AssetMap);
    }

    /// <summary>
    /// Loads the core asset bundles, retrying with growing fallbacks until they load. After three
    /// failed tries in round 0, downloads are disabled and the asset map reloaded; after three more
    /// in round 1, the bundle cache is cleared; after three more, it waits 5 seconds, re-enables
    /// downloads and starts again at round 0. The loop ends only on success.
    /// </summary>
    private IEnumerator WaitForAssetBundlesToLoad()
    {
        var didLoad = false;
        var success = false;
        // Tries left in the current round; it is reset to 3 each time the round changes.
        var numTries = 3;
        var numRound = 0;
        do
        {
            var corePrefabBundleNames = PrefabDB.CoreAssetBundleNames;
            didLoad = false;
            // Bundle names are read again on each try, since the asset map may have been reloaded
            // between tries.
            GGServices.GetAssetBundleService().LoadAssetBundlesAsync(corePrefabBundleNames, (progress, bytes, bundleName) => {
                LoadScript.IncLoadProgress(LoadScriptID.AssetBundles, progress);
                assetBundleLabel.text = string.Format("Asset bundle: {0}={1}", bundleName, Mathf.CeilToInt(progress * 100.0f));
            }, (loadedBundles, error) => {
                didLoad = true;
                if (!string.IsNullOrEmpty(error))
                {
                    Globals.RecordException("CoreBundleFail", "Failed to load core asset bundles, reason=" + error);
                    return;
                }
                success = true;
            });

            // The completion callback sets didLoad, so this yields until the attempt ends, whether
            // it failed or succeeded.
            while (!didLoad)
            {
                yield return null;
            }

            // Worked case: the first and second failures only drop numTries to 2 and 1 and wait a
            // second; the third takes it to 0 and runs the current round's fallback.
            if (!success)
            {
                if (--numTries <= 0)
                {
                    switch (numRound)
                    {
                        // Switch from ab-download to ab-localized, re-init everything
                        case 0:
                        {
                            var warning = "Failed too many times while trying to load core asset bundles. Disabling downloads and starting over.";
                            Globals.RecordException("AssetBundleCoreFail", warning);
                            AssetBundleUtility.LogError(warning);

                            // Forcing downloads off makes the reload below use the locally
                            // packaged bundles before the next try.
                            AssetBundleUtility.ForceDisableDownloads(true);
                            AssetMap.Reload();

                            yield return WaitForAssetMapToLoad();
                            GGAnalyticsHelper.SendLoadEvent("asset_map_loaded_2", 4);

                            numTries = 3;
                            numRound = 1;
                            break;
                        }

                        // Clear all cache and re-init
                        case 1:
                        {
                            var warning = "Failed too many times while trying to load core asset bundles after disabling downloads. Clear cache and try again.";
                            Globals.RecordException("AssetBundleCoreFail", warning);
                            AssetBundleUtility.LogError(warning);

                            // The one-second waits come before and after clearing the cache, with
                            // the asset map reloaded afterwards.
                            yield return new WaitForSeconds(1);
                            AssetBundleUtility.ClearCache();
                            yield return new WaitForSeconds(1);
                            AssetMap.Reload();

                            yield return WaitForAssetMapToLoad();
                            GGAnalyticsHelper.SendLoadEvent("asset_map_loaded_3", 4);

                            numTries = 3;
                            numRound = 2;
                            break;
                        }

                        // Completely failed at this point, just try again
                        default:
                        {
                            var warning = "Completely failed to load core asset bundles.";
                            Globals.RecordException("AssetBundleCoreFail", warning);
                            AssetBundleUtility.LogError(warning);

                            GGAnalyticsHelper.SendLoadEvent("asset_bundles_failed", 4);
                            yield return new WaitForSeconds(5);

                            // Downloads are re-enabled and round 0 begins again, so the sequence
                            // repeats with no limit.
                            AssetBundleUtility.ForceDisableDownloads(false);

                            numTries = 3;
                            numRound = 0;
                            break;
                        }
                    }
                }

                // Every failed try waits at least one second before the next, including the try
                // that ran a fallback.
                yield return new WaitForSeconds(1);
            }
        }
        while (!success);

        // Clears any loading text override before the bar moves on.
        GameLoader.Instance.SetLoadingTextOverride(null);

        LoadScript.IncLoadProgress(LoadScriptID.AssetBundles);
        assetBundleLabel.text = "Asset bundles loaded.";
        yield break;
    }

    /// <summary>
    /// Started in Coroutine_LoadGameData and read by the LoadAudioManager step.
    /// </summary>
    private ResourceRequest _audioRequest;

    /// <summary>
    /// State of the save-load step: started makes sure the sync load or migration is begun only
    /// once, finished lets the step advance, and failed keeps it from ever advancing.
    /// </summary>
    private bool _didStartGameDataLoad = false;
    private bool _didFinishGameDataLoad = false;
    private bool _didFailGameDataLoad = false;

	/// <summary>
	/// Runs the load step matching scriptCount and returns true only when the counter has moved
	/// past every known step. Steps report MoreDataToLoad to be called again with the same counter
	/// after a frame, or AllDataLoaded to move the counter on by one.
	/// </summary>
	private bool InitializeNextScript(ref int scriptCount, ref bool waitOneFrame) {
		if (!waitOneFrame) {
			Crashlytics.Log (string.Format ("Init next script - {0}", scriptCount));
		}
		// Defaults to done, so a step that does not set dataState advances the counter right after
		// one call.
		var dataState = DataLoadStateID.AllDataLoaded;
		if (scriptCount == (int)LoadScriptID.Globals) {
			GameLoader.Instance.TryShowDebugLoadText("Globals");
			Globals.Init();
			LoadScript.IncLoadProgress(LoadScriptID.Globals);
			// Heavier steps set waitOneFrame so the loader yields a frame, letting the loading
			// screen redraw between them.
			waitOneFrame = true;
		} else if (scriptCount == (int)LoadScriptID.TomeTips) {
			GameLoader.Instance.TryShowDebugLoadText("Tome Tips");
			float progress;
			TomeTip.LoadTips(out dataState, out progress);
			LoadScript.IncLoadProgress(LoadScriptID.TomeTips, progress);
			waitOneFrame = true;
		} else if (scriptCount == (int)LoadScriptID.PrimeTilesets) {
			GameLoader.Instance.TryShowDebugLoadText("Land Tileset");
			// Requesting the tileset loads it once here, ahead of level loading.
			TilesetManager.Instance.GetTileset("Land"); // Primes the system with the most common tileset
			LoadScript.IncLoadProgress(LoadScriptID.PrimeTilesets);
			waitOneFrame = true;
		} else if (scriptCount == (int)LoadScriptID.Currencies) {
			GameLoader.Instance.TryShowDebugLoadText("Currencies");
			Currencies.Init();
			LoadScript.IncLoadProgress(LoadScriptID.Currencies);
			waitOneFrame = true;
		} else if (scriptCount == (int)LoadScriptID.LootTables) {
			GameLoader.Instance.TryShowDebugLoadText("Loot Tables");
			LootTable.LoadLootTables();
			LootListDefinition.LoadPredefinedBundles();
			LoadScript.IncLoadProgress(LoadScriptID.LootTables);
			waitOneFrame = true;
		} else if (scriptCount == (int)LoadScriptID.MatchRecipes) {
			GameLoader.Instance.TryShowDebugLoadText("Match Recipes");
			MatchRecipe.LoadRecipes();
			LoadScript.IncLoadProgress(LoadScriptID.MatchRecipes);
			waitOneFrame = true;
		} else if (scriptCount == (int)LoadScriptID.MatchObjectDefinitions) {
			GameLoader.Instance.TryShowDebugLoadText("Object Definitions");
			float progress;
			MatchObjectDefinition.LoadMatchObjectDefs(out dataState, out progress);
			LoadScript.IncLoadProgress(LoadScriptID.MatchObjectDefinitions, progress);
			waitOneFrame = true;
		} else if (scriptCount == (int)LoadScriptID.ProjectileDefinitions) {
			GameLoader.Instance.TryShowDebugLoadText("Projectiles");
			ProjectileDefinition.LoadProjectileDefinitions();
			// Steps that leave waitOneFrame unset run back to back in the same frame as the next
			// step.
			LoadScript.IncLoadProgress(LoadScriptID.ProjectileDefinitions);
		} else if (scriptCount == (int)LoadScriptID.MonsterDefinitions) {
			GameLoader.Instance.TryShowDebugLoadText("Dragon Definitions");
			MonsterDefinition.LoadMonsterDefs();
			LoadScript.IncLoadProgress(LoadScriptID.MonsterDefinitions);
		} else if (scriptCount == (int)LoadScriptID.EnemyDefinitions) {
			GameLoader.Instance.TryShowDebugLoadText("Enemy Definitions");
			EnemyDefinition.LoadEnemyDefs();
			LoadScript.IncLoadProgress(LoadScriptID.EnemyDefinitions);
		} else if (scriptCount == (int)LoadScriptID.EnemyScenarioDefinitions) {
			GameLoader.Instance.TryShowDebugLoadText("Enemy Scenarios");
			EnemyScenarioDefinition.LoadEnemyScenarioDefs();
			LoadScript.IncLoadProgress(LoadScriptID.EnemyScenarioDefinitions);
			waitOneFrame = true;

		} else if (scriptCount == (int)LoadScriptID.LoadGGSyncManager) {
			// The load or migration is started on the first call only; later calls only check the
			// flags until a callback sets finished or failed.
			if (!_didStartGameDataLoad) {
				_didStartGameDataLoad = true;
				// Three paths follow: already migrated means a direct state load; not migrated
				// means migrate and then load; sync disabled means go on with the file saves.
				if (GGSyncManager.IsEnabled) {
					try {
						// Any failed load here shows the fatal popup and marks the step failed, so
						// loading stops at this step.
						if (GGSaveLoad.IsMigrated()) {
							Crashlytics.Log("Already migrated");
							GGAnalyticsHelper.SendSaveEvent("already_migrated");
							try {
								LoadGameState((loadResult) => {
									if (loadResult) {
										_didFinishGameDataLoad = true;
									} else {
										GGAnalyticsHelper.SendSaveEvent("load_fail");
										_didFailGameDataLoad = true;
										ShowFatalFailurePopup ();
									}
								});
							}
							catch (Exception e) {
								Debug.LogException(e);
								GGAnalyticsHelper.SendSaveEvent("load_exception");
								_didFailGameDataLoad = true;
								ShowFatalFailurePopup();
							}
						} else {
							try {
								Crashlytics.Log("Start migration");
								GGSaveLoad.MigrateAllSaveFilesToSyncManager((migrateResult) => {
									if (migrateResult) {
										Crashlytics.Log("Migrated successfully");
										GGAnalyticsHelper.SendSaveEvent("migrate_success");

										LoadGameState((loadResult) => {
											if (loadResult) {
												_didFinishGameDataLoad = true;
											} else {
												GGAnalyticsHelper.SendSaveEvent("migrate_load_fail");
												_didFailGameDataLoad = true;
												ShowFatalFailurePopup ();
											}
										});
									} else {
										// It would be o.k. to fallback to local save
										Globals.RecordException("MigrationFail", "Failed to migrate game data! Disabling GGSyncManager.");
										GGAnalyticsHelper.SendSaveEvent("migrate_fail");

										// A failed migration is not fatal: sync is disabled and
										// loading continues with the older save files.
										GGSyncManager.SetEnabled(false);
										_didFinishGameDataLoad = true;
									}
								});
							}
							catch (Exception e) {
								Globals.RecordException(e);
								GGAnalyticsHelper.SendSaveEvent("migrate_exception");
								// It would be o.k. to fallback to local save
								GGSyncManager.SetEnabled(false);
								_didFinishGameDataLoad = true;
							}
						}
					}
					catch (Exception e) {
						GGAnalyticsHelper.SendSaveEvent("unknown_exception");
						Debug.LogException(e);
						_didFailGameDataLoad = true;
						ShowFatalFailurePopup ();
					}
				} else {
					Crashlytics.Log("Won't try migrating. System is disabled");
					GGAnalyticsHelper.SendSaveEvent("syncmanager_disabled");
					Debug.LogError("GGSyncManager is not enabled! Is this intentional?");
					_didFinishGameDataLoad = true;
				}
			}

			// Keep the loading bar loose unless all the script is done or encountered an error.
			if (!_didFinishGameDataLoad || _didFailGameDataLoad) {
				dataState = DataLoadStateID.MoreDataToLoad;
			}
		} else if (scriptCount == (int)LoadScriptID.LevelData) {
			GameLoader.Instance.TryShowDebugLoadText("Level Data");
			LevelDataManager.LoadLevelData();
			LoadScript.IncLoadProgress(LoadScriptID.LevelData);
            waitOneFrame = true;
        } else if (scriptCount == (int)LoadScriptID.BuildMenu_ItemDefinitions) {
			GameLoader.Instance.TryShowDebugLoadText("Build Menu Data");
			BuildMenu_ItemDefinition.Init_LoadDefinitions();
			LoadScript.IncLoadProgress(LoadScriptID.BuildMenu_ItemDefinitions);
		} else if (scriptCount == (int)LoadScriptID.ShopMenu_ItemDefinitions) {
			GameLoader.Instance.TryShowDebugLoadText("Shop Menu Data");
			ShopMenu_ItemDefinition.Init_LoadDefinitions();
			LoadScript.IncLoadProgress(LoadScriptID.ShopMenu_ItemDefinitions);
		} else if (scriptCount == (int)LoadScriptID.Goals) {
			GameLoader.Instance.TryShowDebugLoadText("Goals");
			GoalManager.Init(); // Presets goal definitions
			GoalManager.LoadGoals();
			LoadScript.IncLoadProgress(LoadScriptID.Goals);
		} else if (scriptCount == (int)LoadScriptID.Shouts) {
			GameLoader.Instance.TryShowDebugLoadText("Shouts");
			Shouts.LoadShouts();
			LoadScript.IncLoadProgress(LoadScriptID.Shouts);
		} else if (scriptCount == (int)LoadScriptID.EggNestChestMap) {
			GameLoader.Instance.TryShowDebugLoadText("Egg Nest Chest Map");
			EggNestChestMap.Load();
			LoadScript.IncLoadProgress(LoadScriptID.EggNestChestMap);
		} else if (scriptCount == (int)LoadScriptID.RetentionChests) {
			GameLoader.Instance.TryShowDebugLoadText("Retention Chests");
			DailyChestDefinition.LoadDailyChestDefinitions();
			LoadScript.IncLoadProgress(LoadScriptID.RetentionChests);
			waitOneFrame = true;
		} else if (scriptCount == (int)LoadScriptID.MatchRecipeCleanup) {
			GameLoader.Instance.TryShowDebugLoadText("Match Recipe Cleanup");
			MatchRecipe.CleanUp();
			LoadScript.IncLoadProgress(LoadScriptID.MatchRecipeCleanup);
		} else if (scriptCount == (int)LoadScriptID.TimedShopMenu_ItemDefinitions) {
			GameLoader.Instance.TryShowDebugLoadText("Timed Shop Menu Data");
			TimedShopMenu_ItemDefinition.Init_LoadDefinitions();
			LoadScript.IncLoadProgress(LoadScriptID.TimedShopMenu_ItemDefinitions);
		} else if (scriptCount == (int)LoadScriptID.SleepingTimeData) {
			GameLoader.Instance.TryShowDebugLoadText("Sleeping Time Data");
			SleepingTimeData.LoadData();
			LoadScript.IncLoadProgress(LoadScriptID.SleepingTimeData);
		} else if (scriptCount == (int)LoadScriptID.CinematicsData) {
			GameLoader.Instance.TryShowDebugLoadText("CinematicsData");
			CinematicsData.LoadData();
			LoadScript.IncLoadProgress(LoadScriptID.CinematicsData);
		} else if (scriptCount == (int)LoadScriptID.EggBankItemDropData) {
			GameLoader.Instance.TryShowDebugLoadText("Egg Bank Item Drop Data");
			GGEggBankItemDropManager.Init();

			LoadScript.IncLoadProgress(LoadScriptID.EggBankItemDropData);
		} else if (scriptCount == (int)LoadScriptID.Billing) {
			GameLoader.Instance.TryShowDebugLoadText("Billing");
			Billing.Initialize();
			LoadScript.IncLoadProgress(LoadScriptID.Billing);
			waitOneFrame = true;
		} else if (scriptCount == (int)LoadScriptID.LoadPlayerData) {
			GameLoader.Instance.TryShowDebugLoadText("Player Game Data");
			// Player data is loaded before settings, monsters and the rest; without saved data the
			// currencies start as for a new game.
			var playerData = GGSaveLoad.LoadPlayerData();
			if (playerData != null) {
				playerData.InitGameWithLoadedPlayerData();
			} else {
				Currencies.SetNewGameData();
			}
			if (playerData != null && playerData.m_dailyQuestData != null) {
				DailyQuestManager = new DailyQuestManager(new ExcelTextDatabase("_Data_DailyQuests"), playerData.m_dailyQuestData);
			} else {
				DailyQuestManager = new DailyQuestManager(new ExcelTextDatabase("_Data_DailyQuests"));
			}
			LoadScript.IncLoadProgress(LoadScriptID.LoadPlayerData);
		} else if (scriptCount == (int)LoadScriptID.LoadSettings) {
			GameLoader.Instance.TryShowDebugLoadText("Settings");
			var settings = GGSaveLoad.LoadSettings();
			if (settings != null) {
				settings.InitSettingsFromSaveData();
			}

			// Players in the PEPPE test are switched on here if their saved settings had it off.
			if (!player.isPeppeEnabled && MergeDragonsAppConfig.IN_PEPPE_TEST) {
				player.isPeppeEnabled = true;
			}

			var db = GGServices.GetDB();
			// On the first run with no reset flag stored, performance mode is set to its default
			// once and the flag is written.
			if (!db.GetBool(PREF_FLAG_RESET, false)) {
				db.SetBool(PREF_FLAG_RESET, true, true);

				// Set disabled for performance (default)
				Modal_Battery.InitPerformanceWithFloat(0);
			}

			// The frame rate is applied on every load, from the performance setting that is
			// stored.
			Modal_Battery.SetApplicationFrameRate();

			LoadScript.IncLoadProgress(LoadScriptID.LoadSettings);
		} else if (scriptCount == (int)LoadScriptID.LoadAllOwnedMonsters) {
			GameLoader.Instance.TryShowDebugLoadText("Owned Monsters");
			// Load owned monster data from file
			OwnedMonsterManager.Init(GGSaveLoad.LoadMonsters());
			LoadScript.IncLoadProgress(LoadScriptID.LoadAllOwnedMonsters);
		} else if (scriptCount == (int)LoadScriptID.LoadTutorial) {
			GameLoader.Instance.TryShowDebugLoadText("Tutorial");
			var tutorial = GGSaveLoad.LoadTutorial();
			if (tutorial != null) {
				TomeTip.InitFromSaveData(tutorial);
			}
			LoadScript.IncLoadProgress(LoadScriptID.LoadTutorial);
		} else if (scriptCount == (int)LoadScriptID.LoadObjectDefState) {
			GameLoader.Instance.TryShowDebugLoadText("ObjectDefState");
			var objDefState = GGSaveLoad.LoadObjectStates();
			if (objDefState != null) {
				objDefState.InitObjectDefStateFromSaveData();
			}
			LoadScript.IncLoadProgress(LoadScriptID.LoadObjectDefState);
		} else if (scriptCount == (int)LoadScriptID.LoadInnerMetrics) {
			GameLoader.Instance.TryShowDebugLoadText("Metrics");
			var metrics = GGSaveLoad.LoadMetrics();
			InnerMetrics.Init(metrics);
			LoadScript.IncLoadProgress(LoadScriptID.LoadInnerMetrics);
		} else if (scriptCount == (int)LoadScriptID.LoadAudioManager) {
			GameLoader.Instance.TryShowDebugLoadText("Audio Manager");
			// Waits a frame at a time until the background audio load started in
			// Coroutine_LoadGameData has finished.
			if (!_audioRequest.isDone) {
				dataState = DataLoadStateID.MoreDataToLoad;
			} else {
				// The audio prefab is instantiated once, and the saved sound and music toggles are
				// applied to it when settings exist.
				Instantiate(_audioRequest.asset);
				var settings = GGSaveLoad.LoadSettings();
				if (settings != null) {
					AudioManager.Instance.IsSoundOn = settings.m_soundOn;
					MusicManager.Instance.IsMusicOn = settings.m_musicOn;
				}

				LoadScript.IncLoadProgress(LoadScriptID.LoadAudioManager);
			}
		} else if (scriptCount == (int)LoadScriptID.LoadEggBank) {
			GameLoader.Instance.TryShowDebugLoadText("Egg Bank");
			GGSaveLoad.LoadEggBank();
			LoadScript.IncLoadProgress(LoadScriptID.LoadEggBank);
		} else if (scriptCount == (int)LoadScriptID.LoadPurchaseHistory) {
			GameLoader.Instance.TryShowDebugLoadText("Purchase History");
			GGSaveLoad.LoadPurchaseHistory();
			LoadScript.IncLoadProgress(LoadScriptID.LoadPurchaseHistory);
		} else if (scriptCount == (int)LoadScriptID.LoadWorldMap) {
			GameLoader.Instance.TryShowDebugLoadText("World Map");
			var bringHome = GGSaveLoad.LoadBringHomeData();
			if (bringHome != null && bringHome.m_drawnObjectsData != null) {
				Component_NGUI_LevelLootWorldButton.CurrentLevelRewardCount = bringHome.m_drawnObjectsData.Count;
			}
			WorldMapManager.Init();
			LoadScript.IncLoadProgress(LoadScriptID.LoadWorldMap);
		} else if (scriptCount == (int)LoadScriptID.Events) {
			GameLoader.Instance.TryShowDebugLoadText("Events");
			if (GGEventManager.ShouldTryLoadEvent())
			{
				GGEventManager.Init();
				GGEventManager.LoadEvent();
			}
			LoadScript.IncLoadProgress(LoadScriptID.Events);
		} else if (scriptCount == (int)LoadScriptID.LoadBreeds) {
			GameLoader.Instance.TryShowDebugLoadText("Breeds");
			// Breeds are read from both the standard and the event breed tables into
			// GameData.breeds.
			GameData.breeds = DragonBreedLoader.Load(new string[]{ "_Data_Breeds", "_Data_Breeds_Event" });
					LoadScript.IncLoadProgress(LoadScriptID.LoadBreeds);
		} else if (scriptCount == (int)LoadScriptID.SaveEssentials) {
			// Writes the essential save data once the other loads have run; this step does not
			// advance the load bar.
			GGSaveLoad.SaveEssentials();
		} else {
			// Any counter value that matches no step ends the loop, so steps have to keep
			// consecutive IDs up to the last one.
			GameLoader.Instance.TryShowDebugLoadText("ALL SCRIPTS INITIALIZED");
			return true;
		}

		// MoreDataToLoad leaves the counter as it is and forces a frame yield, so the same step
		// runs again next pass.
		switch (dataState) {
			case DataLoadStateID.MoreDataToLoad:
				waitOneFrame = true;
				break;
			case DataLoadStateID.AllDataLoaded:
				scriptCount++;
				break;
		}
		return false;
	}

    /// <summary>
    /// Starts loading a level: refuses when sync is enabled but disconnected, otherwise saves the
    /// current scene, pauses goal progression, sets LoadingLevel and hands over to
    /// FlushAndLoadScene.
    /// </summary>
    public void LoadLevel(string levelID)
    {
        // Loading is refused while sync is disconnected, and the player is sent to the world map
        // instead.
        if (GGSyncManager.IsEnabled && !GGSyncManager.Instance.IsConnected())
        {
            GuiManager.ErrorMessage("Refusing to load level: GGSyncManager is disconnected!");
            Request_LoadWorldMap();
            return;
        }
        PreSceneChange();
	    // Goal progression is turned back on in Update_FinishLevelLoad on both the success and the
	    // error path.
	    GoalManager.DisableGoalProgression();
        GameState = GameStateID.LoadingLevel;
        Debug.LogWarning("Load Level from XML Started: " + levelID);
        m_nextLevelID = levelID;
        // The levelID has to exist in LevelData; home areas show the entering-camp text and every
        // other level the entering-level text.
        string loadText = (LevelDataManager.LevelData[levelID].IsAHomeArea) ? ScriptLocalization.Script.Load_EnteringCamp : ScriptLocalization.Script.Load_EnteringLevel;
        FlushAndLoadScene(SceneID.Scene_Level, loadText);
    }

    public void Request_LoadWorldMap()
    {
	    if (Instance.CurrentLevel != null)
	    {
		    // Leaving a camp raises the friend profile's server score to the camp's points when it
		    // is lower; it never lowers the score.
		    if (Instance.CurrentLevel.Data.IsAHomeArea) {
				if (GGServices.GetFriendService().HasCampProfileBeenSet()) {
					var profile = GGServices.GetFriendService().GetMyUserModel();
					var prevPoints = CurrentLevel.Points;
					if (profile.Score < prevPoints) {
                        GGServices.GetFriendService().SetUserStats(
				            profile.DragonPower,
				            profile.StarCount,
					        prevPoints,
						    profile.DragonsDiscovered,
						    profile.BestLevelId,
						    () => { },
                            () => { }
				        );
					}
				}
				Instance.CurrentLevel.EndLevel(EnumLevelEndStatus.CAMP);
		    }
		    else if (CurrentLevel.State == LevelStateID.Playing) {
				Instance.CurrentLevel.EndLevel(EnumLevelEndStatus.LEAVE);
            }
	    }
        // Always saves the current scene on the way out.
        Request_LoadWorldMap(true);
    }

    /// <summary>
    /// Loads the world map through the flush path; pass false to skip saving the current scene.
    /// </summary>
    public void Request_LoadWorldMap(bool saveState)
    {
        PreSceneChange(saveState); // This function may set states to prepare things for unloading the level
        GameState = GameStateID.LoadingWorldMap;

        FlushAndLoadScene(SceneID.Scene_WorldMap, ScriptLocalization.Script.Load_FlyingToWorldMap);
    }

    /// <summary>
    /// Opens a friend's camp without the flush step: it saves, sets LoadingFriendCamp, marks the
    /// scene as switching and loads the camp scene, then hands the user and camp data to the GGCamp
    /// found there.
    /// </summary>
    public void LoadFriendCamp(GGUserModel i_user, GGFriendCamp i_campData)
    {
        PreSceneChange();

        GameState = GameStateID.LoadingFriendCamp;
        // SetScene keeps the last real scene as previous before marking the switch, which
        // SceneChangeCleanup relies on.
        SetScene(SceneID.SCENE_SWITCH);

        ShowScreenTransition(ScriptLocalization.Script.Load_EnteringCamp);

        SceneExitCleanup();
        // The camp object is looked up one frame after the scene load call, once the new scene's
        // objects exist.
        StartCoroutine(LoadScene("Scene_Camp", () => {
            FindObjectOfType<GGCamp>().LoadCamp(i_user, i_campData);
        }));
    }

	/// <summary>
	/// SceneManager.LoadScene completes the load on the next frame, so onLoad runs only after one
	/// yield.
	/// </summary>
	private IEnumerator LoadScene(string sceneName, Action onLoad)
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
		yield return null;
		onLoad();
	}

	/// <summary>
	/// Records which scene to load and shows the transition, then asks the sync manager to flush.
	/// Its callback sets _didReceiveFlushToLoadLevel, and Update then loads the scene. Only level
	/// loads wait on more: their required asset bundles are also loaded first.
	/// </summary>
	void FlushAndLoadScene(SceneID sceneId, string loadText) {
		_isWaitingForFlushToLoadScene = true;
		_didReceiveFlushToLoadLevel = false;
		_loadSceneIdAfterFlush = sceneId;
		_waitingForFlushLoadingText = loadText;
		ShowScreenTransition (loadText);
		// The flush result is not checked; the callback continues the load either way.
		GGSyncManager.Instance.Flush((flushResult) => {
			if (sceneId == SceneID.Scene_Level) {
				SetScreenTransitionProgress (0f, string.Empty);
				var levelBundlesAreDownloading = true;
				// Only "Level_Home" with downloads enabled loads its bundles in the background;
				// every other level waits for its bundles before the scene loads.
				if (m_nextLevelID == "Level_Home" && AssetBundleUtility.IsAssetBundleDownloadEnabled()) {
					levelBundlesAreDownloading = false;
				}

				if (levelBundlesAreDownloading) {
					// Download progress is shown on the transition screen for levels other than
					// "Level_Home".
					Level.LoadAllRequiredAssetBundlesForLevel(m_nextLevelID, (progress, bytes, bundleName) => {
						if (m_nextLevelID != "Level_Home") {
							SetScreenTransitionProgress(progress, bundleName);
						}
					},
					(loadedBundles, error) => {
						if (string.IsNullOrEmpty(error)) {
							_didReceiveFlushToLoadLevel = true;
						} else {
							var warning = string.Format("Failed to load all required bundles for level {0}, error={1} -- return to world map", m_nextLevelID, error);
							Crashlytics.Log(warning);
							Debug.LogError(warning);
							// A bundle failure abandons the level and returns to the world map,
							// which starts a new flush and resets the pending flags.
							Request_LoadWorldMap();
						}
					});
				} else {
					// The camp scene loads at once while its bundles continue in the background; a
					// bundle error is only logged, and placeholders stay in place of the missing
					// assets.
					Level.LoadAllRequiredAssetBundlesForLevel(m_nextLevelID, null,
					(loadedBundles, error) => {
						if (string.IsNullOrEmpty(error)) {
							Crashlytics.Log(string.Format("Finished loading all assets for level={0}", m_nextLevelID));
						} else {
							var warning = string.Format("Failed to load all required bundles for level={0}, error={1} -- placeholders will remain", m_nextLevelID, error);
							Crashlytics.Log(warning);
							Debug.LogError(warning);
						}
					});
					_didReceiveFlushToLoadLevel = true;
				}
			} else {
				// Non-level scenes go ahead as soon as the flush callback fires.
				_didReceiveFlushToLoadLevel = true;
			}
		});
	}

	/// <summary>
	/// Loads the most recent camp. With sync disconnected it goes to the world map; with no camp
	/// recorded it goes to the world map only when fallbackToWorld is true, and otherwise shows an
	/// error and stays.
	/// </summary>
	public void Request_LoadHome(bool fallbackToWorld = false)
	{
		if (GGSyncManager.IsEnabled && !GGSyncManager.Instance.IsConnected())
		{
			GuiManager.ErrorMessage("Refusing to load home: GGSyncManager is disconnected!");
			Request_LoadWorldMap();
			return;
		}

		if (m_mostRecentHomeID == string.Empty) {
			if (fallbackToWorld) {
				Debug.Log("Cannot load camp, defaulting to world map");
                Request_LoadWorldMap();
			} else {
				GuiManager.ErrorMessage("Requested to load recent Home level, but m_mostRecentHomeID is an empty string.");
			}
			return;
		}
		LoadLevel (m_mostRecentHomeID);
    }

	/// <summary>
	/// True once any home area has finished loading in this session.
	/// </summary>
	public bool IsCampUnlocked()
	{
		return m_mostRecentHomeID != string.Empty;
	}

	private void PreSceneChange()
	{
		PreSceneChange(true);
	}

	/// <summary>
	/// Marks the scene change as started and, when saveState is true, saves the current scene and
	/// player data first.
	/// </summary>
	private void PreSceneChange(bool saveState) {
        IsChangingScenes = true;
		if (saveState) {
			SaveCurrentSceneAndPlayerData (true);
		}
    }

    /// <summary>
    /// Saves according to the current scene: a level is saved or reset, the world map saves its map
    /// data, and other scenes save essentials. Nothing is saved while saving is disabled or during
    /// the loader scenes.
    /// </summary>
    private void SaveCurrentSceneAndPlayerData(bool syncRemote = false)
	{
        if (SaveLoad.SAVE_DISABLED)
        {
            return;
        }

        // During the loader scenes game data may not be loaded yet, so nothing is saved.
        if (m_currentScene == SceneID.GAME_LOADER || m_currentScene == SceneID.APP_LOADER) {
			return;
		}

        switch (m_currentScene)
        {
            case SceneID.Scene_Level:
            {
                TrySaveLevel_OrResetCompletedLevel();
                break;
            }
            case SceneID.Scene_WorldMap:
            {
                GGSaveLoad.SaveWorldMap(WorldMapManager.GetSaveDataObject());
                break;
            }
            default:
            {
                GGSaveLoad.SaveEssentials();
                break;
            }
        }
    }

    #region Mecanim State Changing

    /// <summary>
    /// The world map UI handler is preferred when both exist; with neither present the call does
    /// nothing.
    /// </summary>
    public static void ShowScreenTransition(string loadingText = "") {
		if (Singleton<WorldMap_UIEventHandler>.Exists) {
			Singleton<WorldMap_UIEventHandler>.Instance.ShowLoadTransition(loadingText);
		} else if (Singleton<InLevel_UIEventHandler>.Exists) {
			Singleton<InLevel_UIEventHandler>.Instance.ShowLoadTransition (loadingText);
		}
	}

	public static void HideScreenTransition()
    {
		if (Singleton<WorldMap_UIEventHandler>.Exists) {
			Singleton<WorldMap_UIEventHandler>.Instance.HideLoadTransition();
		} else if (Singleton<InLevel_UIEventHandler>.Exists) {
			Singleton<InLevel_UIEventHandler>.Instance.HideLoadTransition ();
		}
	}

	/// <summary>
	/// Sends progress to whichever transition UI exists, the world map first, then the level, then
	/// the GameLoader. The percentage label rounds up, so 0.421 shows "43%", and it is updated only
	/// when loadingText is not null.
	/// </summary>
	void SetScreenTransitionProgress(float progress, string loadingText) {
		if (Singleton<WorldMap_UIEventHandler>.Exists) {
			if (Singleton<WorldMap_UIEventHandler>.Instance.LoadTransitionProgressBar != null) {
				Singleton<WorldMap_UIEventHandler>.Instance.LoadTransitionProgressBar.value = progress;
			}
			if (loadingText != null) {
				if (Singleton<WorldMap_UIEventHandler>.Instance.LoadTransitionProgressLabel != null) {
					Singleton<WorldMap_UIEventHandler>.Instance.LoadTransitionProgressLabel.text = string.Format("{0}%", Mathf.CeilToInt(progress * 100.0f));
				}
			}
		} else if (Singleton<InLevel_UIEventHandler>.Exists) {
			if (Singleton<InLevel_UIEventHandler>.Instance.LoadTransitionProgressBar != null) {
				Singleton<InLevel_UIEventHandler>.Instance.LoadTransitionProgressBar.value = progress;
			}
			if (loadingText != null) {
				if (Singleton<InLevel_UIEventHandler>.Instance.LoadTransitionProgressLabel != null) {
					Singleton<InLevel_UIEventHandler>.Instance.LoadTransitionProgressLabel.text = string.Format("{0}%", Mathf.CeilToInt(progress * 100.0f));
				}
			}
		} else {
			// With neither scene handler present, the progress goes to the loader screen, which
			// also takes the text as its override.
			GameLoader gameLoader = FindObjectOfType<GameLoader>();
			if (gameLoader != null) {
				gameLoader.SetLoadProgressTo(progress);
				if (loadingText != null) {
					gameLoader.SetLoadingTextOverride(loadingText);
				}
			}
		}
	}

	/// <summary>
	/// Sets the progress label text directly; unlike SetScreenTransitionProgress, nothing happens
	/// on the loader screen.
	/// </summary>
	void SetScreenTransitionProgressText(string text) {
		if (Singleton<WorldMap_UIEventHandler>.Exists) {
			if (Singleton<WorldMap_UIEventHandler>.Instance.LoadTransitionProgressLabel != null) {
				Singleton<WorldMap_UIEventHandler>.Instance.LoadTransitionProgressLabel.text = text;
			}
		} else if (Singleton<InLevel_UIEventHandler>.Exists) {
			if (Singleton<InLevel_UIEventHandler>.Instance.LoadTransitionProgressLabel != null) {
				Singleton<InLevel_UIEventHandler>.Instance.LoadTransitionProgressLabel.text = text;
			}
		}
	}

	/// <summary>
	/// Guards LoadUnityScene against a second load while one is running.
	/// </summary>
	bool _isLoadingLevel;
	/// <summary>
	/// Loads the Unity scene whose name equals the SceneID's name, swapping in the v2 world map
	/// when it is enabled, after showing the transition, marking SCENE_SWITCH and clearing popups
	/// and arrows.
	/// </summary>
	private void LoadUnityScene(SceneID scene, string loadText)
	{
		// A second call during a load is logged and ignored.
		if (_isLoadingLevel) {
			Debug.LogError (string.Format ("Tried to load a level while already loading a level! sceneId={0}", scene));
			return;
		}
		_isLoadingLevel = true;
        var sceneName = scene.ToString();
        Debug.Log(Instance.player != null);
        Debug.Log(Instance.player.isPeppeEnabled);
        // The scene name is taken from the enum, so each SceneID used here needs a Unity scene of
        // the same name.
        if (scene == SceneID.Scene_WorldMap && WorldMapV2)
        {
            sceneName = SceneID.Scene_WorldMap_v2.ToString();
        }

        ShowScreenTransition (loadText);
		SetScene(SceneID.SCENE_SWITCH);
        SceneExitCleanup();

		// Only Scene_Level and Scene_WorldMap are loaded here; any other ID loads no scene and
		// leaves _isLoadingLevel set.
		switch (scene)
		{
		case SceneID.Scene_Level:
			{
				var loadLevelId = m_nextLevelID;
				var levelData = LevelDataManager.LevelData[loadLevelId];
				UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
				_isLoadingLevel = false;
				break;
			}
		case SceneID.Scene_WorldMap:
			{
				UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
				_isLoadingLevel = false;
				break;
			}
		}
	}
    #endregion

    /// <summary>
    /// Marks the level complete and shows an interstitial only when the level is neither complete
    /// nor defeated, so repeated calls do nothing.
    /// </summary>
    public void LevelCompleted()
	{
		if (CurrentLevel.State != LevelStateID.Complete && CurrentLevel.State != LevelStateID.Defeat)
        {
			CurrentLevel.SetState (LevelStateID.Complete);
            Advertising.ShowInterstitial(CurrentLevel.ID);
        }
    }

    /// <summary>
    /// Like LevelCompleted, a level that is already complete or defeated keeps its state.
    /// </summary>
    public void Defeated()
    {
		if (CurrentLevel.State != LevelStateID.Complete && CurrentLevel.State != LevelStateID.Defeat) {
			CurrentLevel.SetState (LevelStateID.Defeat);
		}
    }

    /// <summary>
    /// Polled every frame in LoadingLevel. Once the level scene is recorded it cleans up, loads the
    /// level, sets up camera and state, and then either handles a failed load or starts the level
    /// with its home-area extras.
    /// </summary>
    void Update_FinishLevelLoad()
    {
        // Waits until OnLevelWasLoaded has replaced SCENE_SWITCH with the loaded scene.
        if (m_currentScene == SceneID.SCENE_SWITCH)
        {
            return;
        }

        SceneChangeCleanup();

        // Level.Load returns null on failure, which is handled below after the camera is set up.
        var newLevel = Level.Load(m_nextLevelID);
        m_mostRecentLevelID = m_nextLevelID;

        Globals.LogUnityMessage("Load Level Complete.");
        GameState = GameStateID.InLevel;

        InputManager.allowDrag = true;
        CameraManager.Instance.zoomMin = 1.0f;
        // Score-puzzle event levels use a smaller maximum zoom than other levels.
        CameraManager.Instance.zoomMax = InAnEventArea_Type2_ScorePuzzle ? 4.72f : 12.0f;
        CameraManager.Instance.LockedToHorizontal = false;
        // Uses ScrollLockActive, so score puzzles start locked whatever the saved setting.
        CameraManager.Instance.isLocked = ScrollLockActive;

        CameraManager.Instance.residualDragTime = CameraManager.s_residualDragTimesPerScene[SceneID.Scene_Level];
        CameraManager.Instance.CheckForZoom(); // else we have to wait until the next CameraManager update oldZoomdistance != actual zoomDistance
        CameraManager.Instance.StayInBounds();

        // On failure the level is unset and goals re-enabled, and the player goes to the world map
        // without saving. The level's save and backup are also deleted unless it is a home or
        // event level.
        if (newLevel == null)
        {
            SetLevel(null);
	        GGAnalyticsHelper.SendLoadFailedEvent (m_nextLevelID);
        	Track.ErrorLoadingLevel(m_nextLevelID);
			GuiManager.ErrorMessage ("Error when loading level: " + m_nextLevelID + ". Returning to world map. If it isn't a camp level, its save will also be deleted.");
			GoalManager.EnableGoalProgression();
			Request_LoadWorldMap (false);
			if (!LevelDataManager.LevelData[m_nextLevelID].IsAHomeArea && !LevelDataManager.LevelData[m_nextLevelID].IsEventLevel) {
				Level.DeleteSaveFileAndBackup (m_nextLevelID);
			}
        }
        else
        {
			// Goal checks are refreshed for every level that loads and refreshed again below for
			// home areas.
			GoalManager.HomeLoaded_RefreshHaveObjectGoals ();
			Track.LevelLoadSuccessful (m_nextLevelID);

			Singleton<InLevel_UIEventHandler>.Instance.CurrentLevelReady();
			CurrentLevel.LoadComplete_StartPlaying ();
			CurrentLevel.ShowLevelStartTipAndStartMusic ();
			GoalManager.EnableGoalProgression();

            // Entering a home area records it as the most recent camp and runs the camp-only
            // tasks: alarm clock, daily quests, event popups, moderation notice and the friend
            // score update.
            if (CurrentLevel.Data.IsAHomeArea) {
                m_mostRecentHomeID = CurrentLevel.Data.LevelID;
				GoalManager.HomeLoaded_RefreshHaveObjectGoals ();
				GGAlarmClockManager.OnEnterHome();

				// Looks for any drawn object whose prefab is "Kala_Ship"; the negated result is
				// passed to the daily quest manager.
				var hasShip =
					DrawnObject.DrawnObjectLists.Any(e => e.Key.PrefabName.Equals("Kala_Ship"));
				
				DailyQuestManager.OnEnterCamp(!hasShip);
				GGEventManager.ShowEventPopups();
				ShowModerationNotice();

                // Refresh camp data in server
                if (GGServices.GetFriendService().HasCampProfileBeenSet()) {
                    var profile = GGServices.GetFriendService().GetMyUserModel();
                    var prevPoints = CurrentLevel.Points;

                    // Same rule as on leaving a camp: the server score is only ever raised to the
                    // local points.
                    if (profile.Score < prevPoints) {
                        GGServices.GetFriendService().SetUserStats(
				            profile.DragonPower,
				            profile.StarCount,
					        prevPoints,
						    profile.DragonsDiscovered,
						    profile.BestLevelId,
						    () => { },
                            () => { }
				        );
                    }
				}
            }

            Monster.LevelLoadComplete(); // We're doing this just to clear the static LastWasAdBonus value.
			GGAds.PrepareRewardedVideo();
			// A new event is fetched only in the "Level_Home" camp and only when the event manager
			// says a fetch is due.
			if (InHomeCampArea && GGEventManager.ShouldTryFetchNewEvent())
			{
				GGEventManager.LoadEvent();
			}
        }
    }

    /// <summary>
    /// Needs no scene check, because LoadFriendCamp hands the camp its data in the coroutine right
    /// after the scene load.
    /// </summary>
    void Update_FinishLoadingFriendCamp()
    {
        GameState = GameStateID.InFriendCamp;

        SceneChangeCleanup();
    }

    /// <summary>
    /// Resets scene-scoped static state after a new scene has loaded. The build, shop, bring-home
    /// and timed shop menus are cleaned only when leaving a level; the remaining cleanup runs on
    /// every change, which ends by clearing IsChangingScenes.
    /// </summary>
    void SceneChangeCleanup()
    {
		// m_previousScene is still the scene just left, because SetScene never stores SCENE_SWITCH
		// there.
		if ((int)m_previousScene == (int)SceneID.Scene_Level) {
			Component_NGUI_BuildMenu.SceneChangeCleanup ();
			Component_NGUI_ShopMenu.SceneChangeCleanup ();
			Component_NGUI_BringHomeMenu.SceneChangeCleanup ();
			Component_NGUI_TimedShopMenu.SceneChangeCleanup ();
		}
		Component_NGUI_PremiumCurrencyMenu.SceneChangeCleanup ();
        DrawnObject.SceneChangeCleanup ();
	    Monster.Monster_SceneChangeCleanup();
        Enemy.Enemy_SceneChangeCleanup ();
        Globals.GarbageCollect ();
        ParticleManager.SceneChangeCleanup ();
		MasterObjectMover.Instance.SceneChangeCleanup();
		CriticalMassRemoval.SceneChangeCleanup();
		GGServices.GetTimerService().RemoveAllListeners();
        NumModalsShowingOnWorldMap = 0;
        LevelUtils.Stats.Reset();
        IsChangingScenes = false;
    }

    /// <summary>
    /// Runs before a scene is unloaded, unlike SceneChangeCleanup, which runs after the new one is
    /// ready.
    /// </summary>
    void SceneExitCleanup()
    {
        PopupManager.SceneExitCleanup();
        BouncingArrow.SceneExitCleanup();
    }

    /// <summary>
    /// Polled every frame in LoadingWorldMap. Once the map scene is recorded it clears the level,
    /// cleans up, fixes the camera to horizontal panning at a single zoom, restores saved map data
    /// and shows event, offer, rating and moderation popups.
    /// </summary>
    void Update_FinishLoadingWorldMap()
    {
        if (m_currentScene == SceneID.SCENE_SWITCH)
        {
            return;
        }

        // The world map has no level, so CurrentLevel and the crash reporter key are cleared
        // first.
        SetLevel(null);

        SceneChangeCleanup();

        Globals.LogUnityMessage("*World Map Load Complete.*");

        GameState = GameStateID.WorldMap;

        InputManager.allowDrag = true;
        // Equal minimum and maximum zoom hold the world map camera at one zoom level.
        CameraManager.Instance.zoomMin = 3f;
        CameraManager.Instance.zoomMax = 3f;
        CameraManager.Instance.LockedToHorizontal = true;
        CameraManager.Instance.isLocked = false;
        CameraManager.Instance.residualDragTime = CameraManager.s_residualDragTimesPerScene[SceneID.Scene_WorldMap];
		CameraManager.Instance.CheckForZoom(); // else we have to wait until the next CameraManager update oldZoomdistance != actual zoomDistance
        CameraManager.Instance.StayInBounds();

        // Saved map data is applied only when it exists; the map then finishes loading either way.
        var saveData = GGSaveLoad.LoadWorldMap();
        if (saveData != null) {
            WorldMapManager.InitFromSaveData(saveData);
        }

        Singleton<WorldMapManager>.Instance.OnWorldFinishedLoading();

        GGAds.PrepareRewardedVideo();
        if (GGEventManager.ShouldTryFetchNewEvent())
        {
            GGEventManager.LoadEvent();
        }
        GGEventManager.ShowEventPopups();

        // A level won just before returning gets its offer request and a rating check once, after
        // which it is cleared.
        if (!string.IsNullOrEmpty(m_levelJustWon))
        {
            GGCRMOfferHelper.RequestLevelCompletedOffer(m_levelJustWon);
            m_levelJustWon = string.Empty;
            TryShowRatingDialog();
        }
        ShowModerationNotice();
    }

    // A ban or a warning that the player has not seen yet (the moderation service's state of the player).
    void ShowModerationNotice()
    {
        // Nothing is shown when there is no user state or the player has already been informed; a
        // ban takes priority over a report.
        BrataRen.Framework.Services.Instogram.UserStateData userState = GGServices.GetInstogramService().GetUserState();
        if (userState == null || userState.informed)
        {
            return;
        }
        if (userState.IsBanned())
        {
            PopupManager.Show(new ModalBanReceivedDefinition(userState), PopupAdditionMode.STACK);
        }
        else if (userState.IsReported())
        {
            PopupManager.Show(new ModalReportReceivedDefinition(userState), PopupAdditionMode.STACK);
        }
    }

	/// <summary>
	/// Keep all writes to CurrentLevel going through here so the crash reporter's level key stays
	/// correct.
	/// </summary>
	public void SetLevel(Level level)
	{
		CurrentLevel = level;
		var levelStr = (CurrentLevel == null) ? "null" : CurrentLevel.ID;
		Crashlytics.SetKeyValue("level", levelStr);
	}

	/// <summary>
	/// Unity calls this after each scene load; it records the loaded scene so the waiting
	/// Update_Finish methods can go on, and may show the update prompt.
	/// </summary>
	void OnLevelWasLoaded(int scene) {
		var name = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		// The loader scene is recorded as GAME_LOADER with APP_LOADER as its previous scene, and
		// returns before the update check and first-load event.
		if (name == "Scene__GameLoader") {
			m_currentScene = SceneID.APP_LOADER;
			SetScene (SceneID.GAME_LOADER);
			return;
		} else {
			if (name == "Scene_WorldMap_v2") {
				SetScene (SceneID.Scene_WorldMap);
			} else {
				// Any other scene name has to match a SceneID value for the enum lookup to work.
				SetScene ((SceneID)Globals.GetEnumValue<SceneID> (name));
			}
		}
		// The "finish" load event is sent on the first scene load after the loader scene.
		if (!didFirstSceneLoad) {
			GGAnalyticsHelper.SendLoadEvent("finish", 13);
			didFirstSceneLoad = true;
		}
		Globals.LogUnityMessage ("Scene finished loading: " + m_currentScene + " with ID: " + scene);

        // If there is a live version greater than the current one, offer an update.
        if (LiveAppVersionIsGreaterThanCurrentVersion() && !hasShownUpdateMessage)
        {
            var title = ScriptLocalization.Script.Dialog_Update_NewVersion_Title;
            var msg = ScriptLocalization.Script.Dialog_Update_NewVersion_Text;
            var buttonTxt = ScriptLocalization.Script.Dialog_Update_NewVersion_Button;
            // The store name is put into the message's {0} placeholder.
            msg = msg.Replace("{0}", ScriptLocalization.Script.Dialog_Update_NewVersion_GoogleStore);
            // Set before showing so later scene loads in this run do not show the prompt again.
            hasShownUpdateMessage = true;
            PopupManager.Show(
                ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                    title, msg, buttonTxt, true,
                    OnUpdatePressed
                ),
                PopupAdditionMode.STACK
            );
        }
        TriggeredEventEligibilityPopup = false;
		TriggeredEventEntryPopup = false;
	}

	/// <summary>
	/// Records a scene change, keeping the previous real scene, and writes both to the crash
	/// reporter. For example, Scene_Level then SCENE_SWITCH then Scene_WorldMap leaves
	/// m_previousScene as Scene_Level, since the second call skips the copy.
	/// </summary>
	public void SetScene(SceneID scene)
	{
        if (m_currentScene != SceneID.SCENE_SWITCH)
        {
            m_previousScene = m_currentScene;
        }
        m_currentScene = scene;
        Crashlytics.SetKeyValue("scene_current", m_currentScene.ToString());
        Crashlytics.SetKeyValue("scene_prev", m_previousScene.ToString());
	}

	/// <summary>
	/// Handles input after all Update calls: none during loading states, level input in InLevel,
	/// map input in WorldMap. Every state except the loading ones then runs the camera's late
	/// update and the final input update.
	/// </summary>
	void LateUpdate()
	{
		if (GameState == GameStateID.GameLoadBegin || (int)GameState == (int)GameStateID.LoadingLevel || (int)GameState == (int)GameStateID.LoadingWorldMap || (int)GameState == (int)GameStateID.LoadingFriendCamp) {
			//Don't check for input if we're changing the level, etc.
			return;
		} else if ((int) GameState == (int) GameStateID.InLevel) {
			// Check for input for Level
			InputManager.LateUpdate_PlayingState();
		} else if ((int) GameState == (int) GameStateID.WorldMap) {
			// Check for input for WorldMap
			InputManager.LateUpdate_WorldMap();
		}
		CameraManager.Instance.LateUpdate_Custom();
		FinalUpdates();
	}

	void FinalUpdates()
	{
		InputManager.FinalUpdate();
	}

	/// <summary>
	/// Was called simulationPaused, but I don't know why.
	/// </summary>
	/// <returns><c>true</c> if this instance is simulation paused; otherwise, <c>false</c>.</returns>
	public static bool IsSimulationPaused()
	{
		// True when the current level says not to simulate or the player paused; with no level,
		// only the player pause counts.
		if (Instance.CurrentLevel != null && !Instance.CurrentLevel.ShouldSimulateLevel ())
		{
			return true;
		}
		if (PausedByPlayer)
		{
			return true;
		}
		return false;
	}
	#endregion

	#region UI Helpers

	/// <summary>
	/// Shows a notification permission prompt when local notifications are off. The first prompt
	/// appears from 25 levels won, the second from 40. For example, with 45 wins and neither shown,
	/// this call shows the first prompt and the next call shows the second.
	/// </summary>
	public void TryAskForNotificationPermission()
	{
		// Check if notification permission has been granted
		if (!Notifications.isLocalNotificationsOn)
		{
			if (!NotificationPermissionPromptShown_1 || !NotificationPermissionPromptShown_2)
			{
				// The first prompt is checked first, so a player past both thresholds always sees
				// the first prompt before the second.
				if ((LevelDataManager.GetNumLevelsWon () >= Game.k_numLevelUnlocksBeforeNotificationsPrompt_1) && !NotificationPermissionPromptShown_1) // Time 1
				{
					NotificationPermissionPromptShown_1 = true;

					var title = ScriptLocalization.Script.Notifications_AskPermission_Header;
					var msg = ScriptLocalization.Script.Notifications_AskPermission_Body_1;
					var yesText = ScriptLocalization.Script.Notifications_AskPermission_ButtonYes;
					var noText = ScriptLocalization.Script.Notifications_AskPermission_ButtonNo;
					PopupManager.Show(
						ModalGeneric2ButtonDefinition.Presets.Simple2Button(
							title, msg, yesText, noText,
							TryAskForNotificationPermission_PreRequestDialog_CONFIRMED,
							TryAskForNotificationPermission_PreRequestDialog_DENIED,
							null,
							false, true
						),
						PopupAdditionMode.STACK
					);
				}
				else if ((LevelDataManager.GetNumLevelsWon () >= Game.k_numLevelUnlocksBeforeNotificationsPrompt_2) && !NotificationPermissionPromptShown_2) // Time 2
				{
					NotificationPermissionPromptShown_2 = true;

					var title = ScriptLocalization.Script.Notifications_AskPermission_Header;
					var msg = ScriptLocalization.Script.Notifications_AskPermission_Body_2;
					var yesText = ScriptLocalization.Script.Notifications_AskPermission_ButtonYes;
					var noText = ScriptLocalization.Script.Notifications_AskPermission_ButtonNo;
					PopupManager.Show(
						ModalGeneric2ButtonDefinition.Presets.Simple2Button(
							title, msg, yesText, noText,
							TryAskForNotificationPermission_PreRequestDialog_CONFIRMED,
							TryAskForNotificationPermission_PreRequestDialog_DENIED,
							null,
							false, true
						),
						PopupAdditionMode.STACK
					);
				}
			}
		}
	}

	/// <summary>
	/// After the player agrees, the confirmation popup replaces the first one; closing it switches
	/// local notifications on.
	/// </summary>
	private void TryAskForNotificationPermission_PreRequestDialog_CONFIRMED() {
		var title = ScriptLocalization.Script.Notifications_Ask_Confirmed_Header;
		var msg = ScriptLocalization.Script.Notifications_Ask_Confirmed_Body;
		var buttonText = ScriptLocalization.Script.Button_OkayExclaim;
		PopupManager.Show(
			ModalGeneric1ButtonDefinition.Presets.Simple1Button(
				title, msg, buttonText, true,
				TryAskForNotificationPermission_PreRequestDialog_CONFIRMED_AndClosed
			),
			PopupAdditionMode.REPLACE
		);
	}

	/// <summary>
	/// Switches local notifications over only after the player closes the confirmation popup.
	/// </summary>
	private void TryAskForNotificationPermission_PreRequestDialog_CONFIRMED_AndClosed() {
		Notifications.ToggleLocalNotifications();
	}

	/// <summary>
	/// A decline replaces the prompt with an information popup; nothing else changes.
	/// </summary>
	private void TryAskForNotificationPermission_PreRequestDialog_DENIED() {
		var title = ScriptLocalization.Script.Notifications_Ask_Denied_Header;
		var body = ScriptLocalization.Script.Notifications_Ask_Denied_Body;
		PopupManager.Show(
			ModalGeneric1ButtonDefinition.Presets.Simple1Button(
				title, body
			),
			PopupAdditionMode.REPLACE
		);
	}

	#endregion

	/// <summary>
	/// Shows the pre-rating dialog and returns true only when UniRate wants a prompt and at least
	/// 24 levels have been won.
	/// </summary>
	public bool TryShowRatingDialog() {
		if ((UniRate.Instance.ShouldPromptForRating ()) && LevelDataManager.GetNumLevelsWon() >= Game.k_numLevelUnlocksBeforeRatingPrompt) {
			ShowPreRateDialog ();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Uses the in-app review page when the platform supports it and falls back to the pre-rating
	/// dialog otherwise.
	/// </summary>
	void ShowSimpleAppRateFlowiOS ()
	{
		if(GGAppRateUtils.SupportsInsideAppReview()){
			UniRate.Instance.OpenRatePage();
		}
		else{
			ShowPreRateDialog ();
		}
	}

	/// <summary>
	/// The dialog has yes, no and close handlers below, which decide whether the player is sent on
	/// to the rating prompt.
	/// </summary>
	public void ShowPreRateDialog()
	{
		PopupManager.Show(
			ModalGeneric2ButtonDefinition.Presets.Simple2Button(
				ScriptLocalization.Script.Dialog_PreRate_Title,
				ScriptLocalization.Script.Dialog_PreRate_Body,
				ScriptLocalization.Script.Dialog_PreRate_Lots + " :)",
				ScriptLocalization.Script.Dialog_PreRate_Meh + " :|",
				Event_PreRatingDialog_Response_YES,
				Event_PreRatingDialog_Response_NO,
				Event_PreRatingDialog_Response_Close,
				true, true
			),
			PopupAdditionMode.STACK
		);
	}

	/// <summary>
	/// Liking the game goes on to the UniRate prompt, which is shown only when the network is
	/// available.
	/// </summary>
	public void Event_PreRatingDialog_Response_YES ()
	{
		GGAnalyticsHelper.SendUIEvent("PreRatingDialog", "Yes");
		Track.PreRatingPopup_LoveIt ();
		UniRate.Instance.PromptIfNetworkAvailable();
	}

	public void Event_PreRatingDialog_Response_NO ()
	{
		GGAnalyticsHelper.SendUIEvent("PreRatingDialog", "No");
		// SendMessage calls UniRate's method by its name, recording that the player declined the
		// prompt.
		UniRate.Instance.SendMessage ("UniRateUserDeclinedPrompt");
		Track.PreRatingPopup_Meh ();
		// Ask for better feedback
		PopupManager.Show(
			ModalGeneric1ButtonDefinition.Presets.Simple1Button(
				ScriptLocalization.Script.Dialog_SendFeedback_Title,
				ScriptLocalization.Script.Dialog_SendFeedback_Body
			),
			PopupAdditionMode.STACK
		);
	}

	/// <summary>
	/// Closing the dialog counts as a decline, as with "no", but no feedback popup is shown.
	/// </summary>
	public void Event_PreRatingDialog_Response_Close ()
	{
		GGAnalyticsHelper.SendUIEvent("PreRatingDialog", "Close");
		UniRate.Instance.SendMessage ("UniRateUserDeclinedPrompt");
	}

	public void Event_EmailNegativeFeedbackRequested ()
	{
		Globals.SendFeedbackEmail_Negative();
	}

	/// <summary>
	/// Maps known UniRate errors to fixed tracking labels, with others tracked as "Other: " plus
	/// the error, and always shows the error message.
	/// </summary>
	public void Event_UniRateFailDetected (UniRate.Error error) {
		if (error == UniRate.Error.AppNotFoundOnAppStore) {
			Track.UnirateError ("AppNotFoundOnAppStore");
		}
		else if (error == UniRate.Error.BundleIdDoesNotMatchAppStore) {
			Track.UnirateError ("BundleIdDoesNotMatchAppStore");
		}
		else if (error == UniRate.Error.NetworkError) {
			Track.UnirateError ("Network");
		}
		else if (error == UniRate.Error.NotTheLatestVersion) {
			Track.UnirateError ("NotTheLatestVersion");
		}
		else if (error == UniRate.Error.AppStoreIDNotFound) {
			Track.UnirateError ("AppStoreIDNotFound");
		}
		else {
			Track.UnirateError ("Other: " + error);
		}

		GuiManager.ErrorMessage ("UniRate Error: " + error);
	}
	#endregion

	/// <summary>
	/// Returns true on the frame Escape is released; the console test flag forces true so the back
	/// button can be simulated.
	/// </summary>
	public static bool AndroidBackButtonOrESCPressed()
	{
		if (ConsoleCommands.TEST_SimulateAndroidBackButtonPress)
		{
			return true;
		}
		return Input.GetKeyUp(KeyCode.Escape);
	}

#region Shutdown handling

	/// <summary>
	/// When the app is suspended it saves the current scene, schedules notifications and tells
	/// cloud save; on resume it clears notifications and resets the camp, event sender and
	/// back-path stack.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
        // In the editor this can be skipped through a debug flag, so focus changes do not trigger
        // saves.
        if (Application.isEditor && DEBUG.SkipApplicationPauseEventInEditor)
        {
            return;
        }

		if (pauseStatus) {
			// Suspending
            SaveCurrentSceneAndPlayerData();
            if (Notifications != null)
            {
                Notifications.ScheduleNotifications();
            }
			if (CloudSaveManager != null)
			{
				CloudSaveManager.OnApplicationPause();
			}
		} else {
			// Awakening
			if (Notifications != null) {
				Notifications.ClearAllNotifications();
			}
			Component_MonsterHome.Application_UnSuspended();
		    UnityCustomEventSender.Application_UnSuspended();
		    AndroidBackPathItem.ResetAndInitStack();
		}
	}

	void OnApplicationQuit()
	{
		RunShutdownTasks();
	}

	/// <summary>
	/// On Android the player confirms before the shutdown runs; on other platforms the shutdown
	/// runs at once.
	/// </summary>
	public void Quit()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			PopupManager.Show(
				ModalGeneric2ButtonDefinition.Presets.Simple2Button(
					ScriptLocalization.Script.Android_BackExitConfirm_Header,
					ScriptLocalization.Script.Android_BackExitConfirm_Body,
					ScriptLocalization.Script.Button_Exit, ScriptLocalization.Script.Button_Cancel,
					AndroidQuitConfirmed,
					null,
					null,
					true, true
				),
				PopupAdditionMode.STACK
			);
		}
		else
		{
			RunShutdownTasks();
		}
	}

	void AndroidQuitConfirmed()
	{
		RunShutdownTasks();
	}

	/// <summary>
	/// Marks the game as shutting down, saves the current scene and player data, and notifies cloud
	/// save before quitting.
	/// </summary>
	void RunShutdownTasks()
	{
		IsShuttingDown = true;
		Globals.LogUnityMessage("Shutting Down...");
		SaveCurrentSceneAndPlayerData();

		if (CloudSaveManager != null)
		{
			CloudSaveManager.OnApplicationPause();
		}
        // Application.Quit has no effect in the editor, so there only the save steps take effect.
        Application.Quit();
	}
	#endregion

	/// <summary>
	/// Saves the current level on leaving it, or deletes its save when DeleteCurrentLevel is set.
	/// Levels whose data does not save can only be deleted. After a save or delete, the star tally
	/// is redone when sync is connected.
	/// </summary>
	private void TrySaveLevel_OrResetCompletedLevel()
	{
		if (CurrentLevel == null)
		{
			return;
		}

		// For levels whose data does not save, the monster data is not updated from the level.
		if (!CurrentLevel.Data.Saves)
		{
			if (DeleteCurrentLevel)
			{
				// If the level data cannot be saved, we can check if level deletion is required.
				DeleteCurrentLevelNow();
			}
			return;
		}

		// Owned monster data is taken from the level before its save is written or deleted.
		OwnedMonsterManager.UpdateAllOwnedMonsterDataFromCurrentLevel();

	    if (DeleteCurrentLevel)
	    {
	        DeleteCurrentLevelNow();
	        GGSaveLoad.SaveEssentials();
        }
        else
        {
            var level = Instance.CurrentLevel;
			// Saving here counts as leaving without ending, so each call adds one to
			// TimesExitedWithoutEnd.
			level.Data.TimesExitedWithoutEnd++;

			// Home areas go to the camp save and all other levels to the level save.
			if (InAHomeArea)
			{
				GGSaveLoad.SaveCamp(level);
			}
			else
			{
				GGSaveLoad.SaveLevel(level);
			}
		}
        // The star count is redone only while the sync manager is connected.
        if (GGSyncManager.Instance.IsConnected())
        {
            LevelDataManager.ReTallyNumStarsEarned();
        }
	}

	/// <summary>
	/// Clears the current level's save data and goals and resets its exit count, but only when
	/// DeleteCurrentLevel is set and the level is not a home area. A home area also clears the flag
	/// without deleting anything.
	/// </summary>
	private void DeleteCurrentLevelNow()
	{
		if (!DeleteCurrentLevel)
		{
			GuiManager.ErrorMessage("Trying to delete the current level's save data (" + CurrentLevel.Data.LevelID + ") but the variable DeleteCurrentLevel is false");
			return;
		}
		if (CurrentLevel.Data.IsAHomeArea)
		{
			GuiManager.ErrorMessage("Trying to call DeleteCurrentLevelNow() on a Camp area. This is currently prevented right here so we don't ever delete a camp. If this is what you really intend, please update this code.");
			DeleteCurrentLevel = false;
			return;
		}
		// The exit count is reset so a fresh run of the level starts at zero.
		CurrentLevel.Data.TimesExitedWithoutEnd = 0;
        GGSaveLoad.ClearLevelData(CurrentLevel.ID);
		GoalManager.ResetCurrentGoals();
		DeleteCurrentLevel = false;
	}

    /// <summary>
    /// DB key marking that the first-run performance default has been applied in the LoadSettings
    /// step.
    /// </summary>
    private const string PREF_FLAG_RESET = "PerformanceResetDone";
}
