/*
 * Runs one loaded level from construction to exit. A static loader works out which asset bundles
 * and resources a level needs before it is built. It loads in two phases: the level's XML and
 * event data bundles first, then the bundles that the parsed map and saved objects point to. The
 * constructor combines map XML with any saved progress in a set order and loads it onto the shared
 * Board. Each frame, Update advances a top-level state (Playing, Complete, Defeat, Resetting),
 * each with its own sub-state machine. Those steps are paced by the single m_stateDelay timer and
 * end by requesting the world map. GetSaveDataObject and InitWithSaveFileData move the same fields
 * out to a save and back in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BrataRen.MergeDragons;
using BrataRen.Framework.Services.AssetBundles;

/// <summary>
/// Instances come from Load, which calls the constructor and then LevelUtils.StartLevel. The
/// constructor registers the object with Game.Instance before the board is built, so board code
/// running during construction can already reach it.
/// </summary>
public class Level
{
    private const float k_win_preTimeTallyDelay = 0.25f;          // This is the delay before we update the UI for player time.
    private const float k_win_qualityStampDelay = 0.15f;        // This is the delay before we update the UI for quality stamps.
    /// <summary>
    /// Wait before the new-record stamp appears. The time tally and the high-score check in the
    /// points tally both use it.
    /// </summary>
    private const float k_win_newRecordStampDelay = 0.2f;
    /// <summary>
    /// Set once when the unsummon step starts. After that the unsummon loop only calls Reset on the
    /// timer between monsters, so this value paces each unsummon.
    /// </summary>
    private const float k_win_unsummonDelay = 1.0f;
    private const float k_win_pointsPreSpeedBonusDelay = 0.2f;  // This is the delay before we update the UI for speed bonus multiplier.
    private const float k_win_preScoreUIShowDelay = 0.25f;      // The delay before we show the score UI. 
    private const float k_win_preScoreTallyDelay = 0.15f;       // The delay before we update the player score text.
    /// <summary>
    /// Set once when healing starts. Each later heal calls only Reset, so this paces one dead cell
    /// per interval.
    /// </summary>
    private const float k_win_pauseBetweenHeals = 0.2f;
    /// <summary>
    /// How long the level-complete banner stays up before the star tally begins.
    /// </summary>
    private const float k_win_displayLevelBannerFor = 1.5f;
    /// <summary>
    /// Pause between entering Complete and healing the first dead cell.
    /// </summary>
    private const float k_win_pauseBeforeHealDeadLand = 2.0f;
    /// <summary>
    /// Wait after the last unsummon before the level-complete banner is shown.
    /// </summary>
    private const float k_win_pauseBeforeLevelCompleteBanner = 2.5f;
    /// <summary>
    /// Gap before each of the three star reveals in the star tally.
    /// </summary>
    private const float k_win_delayBeforeEachStar = 0.6f;

    /// <summary>
    /// Used only by the Resetting path, and only when at least one monster was actually unsummoned.
    /// </summary>
    private const float k_resetDelayAfterUnsummon = 2f; // amount of time to delay after doing an unsummon at the end of a level.

    /// <summary>
    /// Defeat timeline: about 6s after the onslaught to the banner, then 5s to the camera fade,
    /// then a 5s fade that the return step waits out.
    /// </summary>
    private const float k_defeat_pauseBeforeDefeatBanner = 6.0f;
    private const float k_defeat_pauseBeforeCameraFade   = 5.0f; 
    private const float k_defeat_cameraFade              = 5.0f;

    /// <summary>
    /// Level ID of the home map. Only this ID gets the additive premium-land maps, the plinth map,
    /// and the extra home resources and offers.
    /// </summary>
    private const string k_nameOfDefaultHomeMapResource = "Level_Home";
    /// <summary>
    /// Prefix that turns a level ID into a resource path, e.g. "Level_Home" becomes
    /// "Levels/Level_Home".
    /// </summary>
    private const string k_path_levels = "Levels/";
    /// <summary>
    /// Fog-row length of a home save made before the premium land existed.
    /// NeedsMigrationForPremiumLand uses an exact match on this length to detect such a save.
    /// </summary>
    private const int k_homeMap_width_initialSave = 25;
    /// <summary>
    /// Column count the premium land adds to the home map, so a migrated home save has fog rows of
    /// 25 + 10 = 35.
    /// </summary>
    private const int k_homeMap_width_premiumLandExtender = 10;


    /// <summary>
    /// Static multiplier passed to InstantHeal for every dead cell healed during the win sequence.
    /// Nothing in this class assigns it.
    /// </summary>
    public static float s_winDeadTileRestorePointsMult;
    public static RangeF s_speedBonusPointsMutliplierRange;
    
    // Data
    private LevelStateID m_state = LevelStateID.NONE;

    /// <summary>
    /// Sub-state of Complete. It is meaningful only while m_state is Complete, and it is reset only
    /// by new wins through SetState or by JustLoaded_ButRewardsComplete_ExitToWorld.
    /// </summary>
    private LevelCompleteStateID m_completedState = LevelCompleteStateID.NONE;

    /// <summary>
    /// Sub-state of Defeat. SetState sets it to SummonOnslaught on entering Defeat.
    /// </summary>
    private LevelDefeatedStateID m_defeatedState = LevelDefeatedStateID.NONE;
    /// <summary>
    /// Which star the tally reveals next. It is set to Star1 when the tally begins and moves
    /// forward one step per delay.
    /// </summary>
    private StarTallyStateID m_starTallyState = StarTallyStateID.NONE;
    private TimeTallySateID m_timeTallyState = TimeTallySateID.NONE;
    /// <summary>
    /// Sub-state of the PointsTally win step.
    /// </summary>
    private PointsTallyStateID m_pointsTallyState = PointsTallyStateID.NONE;
    /// <summary>
    /// Sub-state of Resetting. It is public, and SetState sets it to StartReset when Resetting is
    /// entered.
    /// </summary>
    public ResettingStateID m_resettingState = ResettingStateID.NONE;

    /// <summary>
    /// The only value checked here is ResetIsASuccess. It makes a reset report SUCCESS to
    /// LevelUtils.EndLevel instead of RESTART.
    /// </summary>
    public SpecialStateID m_specialStateID = SpecialStateID.NONE;

    /// <summary>
    /// Level name. It is the key into LevelDataManager.LevelData, the save and load calls, and the
    /// derived file names.
    /// </summary>
    public string ID;
    string m_filePath;
    /// <summary>
    /// Shared per-level record from LevelDataManager. Win and loss counters, high score and best
    /// time are written into it and saved with SaveLevelStats.
    /// </summary>
    public LevelData Data;

    //player progress through level.
    public int Points = 0;
    
    // win stuff
    Timer m_stateDelay = new Timer();
    /// <summary>
    /// Counts up from zero only while the level is being simulated. InitWithSaveFileData replaces
    /// it with a timer rebuilt from the save.
    /// </summary>
    Timer m_playerTime = new Timer(0);
    Timer m_winPlayerTime = null;
    /// <summary>
    /// Like m_playerTime but never restored from a save, so it measures only the current session.
    /// </summary>
    Timer m_sessionDuration = new Timer(0);
    /// <summary>
    /// Drives the count-up animations on the win screen. Its PercentElapsed (0 to 1) scales the
    /// displayed number, and Reset restarts it before each tally.
    /// </summary>
    Timer m_uiTickUpTime = new Timer(0.5f);
    bool m_hasSpeedBonus = false;
    float m_speedBonusMultiplier = 1f;
    WinStampTierID m_speedStamp = WinStampTierID.NONE;
    WinStampTierID m_scoreStamp = WinStampTierID.NONE;

    /// <summary>
    /// Shuffled copy of the board's dead cells. Cells are healed from the front, one per delay.
    /// </summary>
    List<Cell> m_deadCells = null;
    /// <summary>
    /// Decay objects that can still be killed, turned into new objects one at a time during the win
    /// sequence. It is null or empty when there are none.
    /// </summary>
    List<DrawnObject> m_decayedObjects = null;

    /// <summary>
    /// Monsters to unsummon at the end of a win. SetUnSummonMonsterList sets it to null rather than
    /// an empty list when there are none.
    /// </summary>
    List<Monster> m_monstersToUnSummon = null;

    /// <summary>
    /// Any entry here stops ShouldSimulateLevel, which pauses the player timer, the session timer
    /// and the challenge controller.
    /// </summary>
    public System.Collections.Generic.List<Component_NGUI_IsModal> ActivePausers = new System.Collections.Generic.List<Component_NGUI_IsModal>();

    /// <summary>
    /// Set true as the constructor's last step, after the board and saved state are in place.
    /// </summary>
    public bool LoadComplete = false;   
    /// <summary>
    /// Restored from the save together with LevelComplete. If either is true,
    /// ReloadIntoLevelAllowed becomes false.
    /// </summary>
    public bool RewardsSavedToFile = false;
    public bool LevelComplete = false;
    /// <summary>
    /// Static and set true when any home-area level is constructed. Nothing in this class sets it
    /// back to false.
    /// </summary>
    public static bool UnlockedAnyCamps = false;

    /// <summary>
    /// Loot table for spawning life on empty tiles. It stays null when too few empty tiles exist,
    /// which ends that win step at once.
    /// </summary>
    LootTable m_winSpawnTable = null;
    /// <summary>
    /// Floor for the random stop threshold in SetToSpawnLifeOnEmptyTilesState.
    /// </summary>
    const int k_winSpawn_minEmptyTilesToLeave = 5;  //there should always be atleast this many empty at the end.
    /// <summary>
    /// The spawn step stops once the count of empty cells drops to this value. int.MaxValue means
    /// spawn nothing.
    /// </summary>
    int m_winSpawnLifeOnEmptyTilesUntilThisManyRemain = 0;

    /// <summary>
    /// Shared cooldown timer. UniversalUpdates advances it every frame while it is non-null,
    /// whatever state the level is in.
    /// </summary>
    public static Timer TimeUntilCanReplayDiscoverySound = null;

    public LevelStateID State { get { return m_state; } }
    public LevelCompleteStateID CompletedState { get { return m_completedState; } }
    public LevelDefeatedStateID DefeatedState { get { return m_defeatedState; } }

    /// <summary>
    /// Checked in LoadComplete_StartPlaying. A save whose rewards were already written or whose
    /// level was already completed goes straight to the world map instead of resuming play.
    /// </summary>
    public bool ReloadIntoLevelAllowed { get { return !RewardsSavedToFile && !LevelComplete; } }

    public UberDictionary<FogGroupID, Goal> FogGoals { get { return Data.FogGoals; } }
    public Timer PlayerTime { get { return m_playerTime; } }
    public Timer SessionDuration { get { return m_sessionDuration; } }
    public Timer WinPlayerTime { get { return m_winPlayerTime; } }

    public string SaveFileName
    {
        // Gives "<ID>.txt", the same name as GetSaveFileName.
        get { return GetSaveFileName(ID); }
    }

    public bool HasSaveFile
    {
        get
        {
            // Delegates to GGSaveLoad.HasGameData with the level ID. No file name is involved
            // here.
            return LevelSaveFileExists(ID);
        }
    }

    public string TempSaveFileName
    {
        get { return (ID + "_TEMP.txt"); }
    }

    public string BackupSaveFileName
    {
        // Same result as GetBackupSaveFileName(ID).
        get { return (ID + "_BACKUP.txt"); }
    }

    public string BackupID
    {
        get
        {
            return ID + "_BACKUP";
        }
    }

    /// <summary>
    /// The order of construction matters. The save is read into SaveData_Level.CurrentLoadedData
    /// first, because migration and InitWithSaveFileData read it. The board is loaded before saved
    /// points, goals, camera and timers are applied. The shared save data is disposed only after
    /// every step that reads it.
    /// </summary>
    public Level(LoadedXmlData xmlData, string path, string levelName)
	{
        ID = levelName;
        // Indexes LevelDataManager.LevelData directly, so the level name must already be
        // registered there (Exists checks this).
        Data = LevelDataManager.LevelData[levelName];

        Game.Instance.SetLevel(this);

        // Fills the static SaveData_Level.CurrentLoadedData, or sets it to null when no save
        // exists for this ID.
        LoadSaveFileIntoMemoryIfExists();

        // Non-empty only for the home map. The premium-land pieces are merged into the same
        // MapData as the base XML.
        var additiveMapNames = GetAdditiveMapResourceNames(levelName);

        MapData mapData = new MapData(xmlData, additiveMapNames);

        // Old home saves have fog rows that are 10 columns short. They are reshaped before the
        // board loads, so saved cells and objects line up with the wider map.
        if (NeedsMigrationForPremiumLand(levelName))
        {
            MigrateCampForPremiumLand(mapData);
        }

        m_filePath = path;
        Singleton<Board>.Instance.LoadNewBoard(this,mapData);

        // Must come after LoadNewBoard because it writes into goals, the camera, the enemy
        // director and the challenge controller of the loaded level.
        InitWithSaveFileData();

        // Event levels with no save still get a chance to pick their active goal set. With a save,
        // InitWithSaveFileData already does this after restoring goals.
        if (SaveData_Level.CurrentLoadedData == null && Data.IsEventLevel)
        {
            Data.TryUpdateActiveGoalSetIfChainsExist();
        }

        GoalManager.SetLevelGoalsTextAndState(Data.ActiveStarGoals, levelName);

        // From here on CurrentLoadedData can no longer be relied on, so any new step that needs
        // saved data must go above this line.
        SaveData_Level.DisposeLoadedData();

        // Drops any saved bring-home rewards as a loot orb. BringHomeItems_CheckForAndDrop returns
        // early unless this is a home area.
        BringHomeItems_CheckForAndDrop();

        AudioBundle.ResetSequentialPlayIndicesForAllBundles();
        LoadComplete = true;

        if (Data.IsAHomeArea) { UnlockedAnyCamps = true; }
	}

    /// <summary>
    /// Phase one loads prerequisite bundles (event data and the level's XML bundle). Phase two can
    /// only start after it, because GetRequiredAssetBundlesForLevel parses the level XML. Progress
    /// is scaled so phase one fills 0 to 0.2 and phase two fills 0.2 to 1.0.
    /// </summary>
    public static void LoadAllRequiredAssetBundlesForLevel(string levelName, AssetBundleProgressEvent progressCallback, AssetBundlesLoadedEvent responseCallback)
    {
        //lets try and load all the asset bundles this level needs. Some will already be loaded, so the given responses should just report those as loaded already.
        LoadPrerequisiteAssetBundlesForLevel(levelName, 
            delegate(float preProgress, ulong preBytes, string preBundleName)
            {
                // Phase one progress of 0.5 is reported as 0.5 × 0.2 = 0.1 overall.
                progressCallback?.Invoke(preProgress * PRE_REQ_LOAD_WEIGHT, preBytes, preBundleName);
            },
            delegate(Dictionary<string, AssetBundle> preLoadedBundles, string preError)
            {
                // On a prerequisite error the second phase is never started. The caller receives
                // whatever bundles did load, along with the error.
                if(!string.IsNullOrEmpty(preError))
                {
                    Globals.RecordException("AssetBundleLookupFail", preError, new Dictionary<string, string>()
                    {
                        { "ab_pre_lookup", levelName },
                        { "ab_pre_fail", string.Join(",", preLoadedBundles.Keys) }
                    });

                    responseCallback(preLoadedBundles, preError);
                    return;
                }

                // Computed only now, because it parses the level XML and reads saved state. Both
                // may depend on bundles loaded in the first phase.
                HashSet<string> requiredAssetBundlesForLevel = GetRequiredAssetBundlesForLevel(levelName);

                // Nothing left to load, short circuit
                if (requiredAssetBundlesForLevel.Count == 0)
                {
                    // When phase two has nothing to load, progress jumps straight to 1 and the
                    // caller gets the phase-one bundle dictionary.
                    progressCallback?.Invoke(1, 0, levelName);
                    responseCallback?.Invoke(preLoadedBundles, null);
                    return;
                }

                BrataRen.MergeDragons.GGServices.GetAssetBundleService().LoadAssetBundlesAsync(
                    requiredAssetBundlesForLevel.ToList(),
                    delegate(float postProgress, ulong postBytes, string postBundleName)
                    {
                        // Phase two progress of 0.5 becomes 0.2 + 0.5 × 0.8 = 0.6 overall.
                        progressCallback?.Invoke(PRE_REQ_LOAD_WEIGHT + postProgress * POST_REQ_LOAD_WEIGHT, postBytes, postBundleName);
                    },
                    delegate (Dictionary<string, AssetBundle> postLoadedBundles, string postError)
                    {
                        if (!string.IsNullOrEmpty(postError))
                        {
                            Globals.RecordException("AssetBundleLookupFail", postError, new Dictionary<string, string>()
                            {
                                { "ab_post_lookup", levelName },
                                { "ab_post_fail", string.Join(",", postLoadedBundles.Keys) }
                            });

                            responseCallback?.Invoke(postLoadedBundles, postError);
                            return;
                        }

                        // On success only the phase-two dictionary is passed on. Bundles from
                        // phase one are not merged into it.
                        responseCallback?.Invoke(postLoadedBundles, null);
                    }
                );
            }
        );
    }

    /// <summary>
    /// The two weights sum to 1, so the combined progress runs from 0 to 1.
    /// </summary>
    private const float PRE_REQ_LOAD_WEIGHT = 0.2f;
    private const float POST_REQ_LOAD_WEIGHT = 0.8f;

    private static void LoadPrerequisiteAssetBundlesForLevel(string levelName, AssetBundleProgressEvent progressCallback, AssetBundlesLoadedEvent responseCallback)
    {
        HashSet<string> preloadBundles = GetPrerequisiteAssetBundlesForLevel(levelName);

        // Nothing to preload, short circuit
        if (preloadBundles.Count <= 0)
        {
            progressCallback?.Invoke(1f, 0, "no prerequisites for this level");
            responseCallback?.Invoke(new Dictionary<string, AssetBundle>(), null);
            return;
        }

        // Writes a breadcrumb to the Crashlytics log so load failures can be matched to the level
        // and bundle list.
        Fabric.Crashlytics.Crashlytics.Log(string.Format("Loading prerequisite asset bundles for level={0}, prerequisites={1}", levelName, string.Join(", ", preloadBundles)));
        BrataRen.MergeDragons.GGServices.GetAssetBundleService().LoadAssetBundlesAsync(
            preloadBundles.ToList(),
            progressCallback,
            responseCallback
        );
    }

    //fetches the bundles that need to have loaded before looking for the other asset bundles.
    private static HashSet<string> GetPrerequisiteAssetBundlesForLevel(string levelName)
    {
        HashSet<string> preReqBundles = new HashSet<string>();

        // Added without checking IsAssetBundleLoaded. The bundle service is left to report it as
        // already loaded.
        preReqBundles.Add("all_event_data_bundle");

        //make sure the event bundle is loaded if this is an event level.
        GGEventDefinition currentEvent = GGEventManager.GetCurrentEvent();
        // Only for the event that owns this level. Only its bundles with "_data_" in the name, and
        // not yet loaded, count as prerequisites. Its other bundles are picked up in the second
        // phase.
        if (currentEvent?.GetAssetBundleNames() != null && levelName == currentEvent.GetLevelId())
        {
            foreach (string assetBundleName in currentEvent.GetAssetBundleNames())
            {
                if (assetBundleName.Contains("_data_"))
                {
                    if (!GGServices.GetAssetBundleService().IsAssetBundleLoaded(assetBundleName))
                    {
                        preReqBundles.Add(assetBundleName);
                    }
                }
            }
        }

        //add the xml bundle for the associated level, if it is not loaded yet.
        AssetMapBundle levelBundle = GGServices.GetAssetBundleService().GetBundleInfoForAsset(levelName);
        // The level name is itself looked up as an asset name, which finds the bundle holding the
        // level XML. A null result means it is not in any bundle and nothing is added.
        if (levelBundle != null && !GGServices.GetAssetBundleService().IsAssetBundleLoaded(levelBundle.name))
        {
            preReqBundles.Add(levelBundle.name);
        }

        return preReqBundles;
    }

    /// <summary>
    /// Unloaded event bundles are filtered with IsAssetBundleLoaded. Bundles found through asset
    /// lookups are added whether loaded or not.
    /// </summary>
    private static HashSet<string> GetRequiredAssetBundlesForLevel(string levelName)
    {
        HashSet<string> bundlesToLoad = new HashSet<string>();

        try
        {
            GGEventDefinition currentEvent = GGEventManager.GetCurrentEvent();
            if (currentEvent != null && levelName == currentEvent.GetLevelId())
            {
                foreach (string assetBundleName in currentEvent.GetAssetBundleNames())
                {
                    if (!BrataRen.MergeDragons.GGServices.GetAssetBundleService().IsAssetBundleLoaded(assetBundleName))
                    {
                        bundlesToLoad.Add(assetBundleName);
                    }
                }
            }

            // Each required resource name is mapped to its bundle. Names with no bundle info
            // return null and are skipped.
            foreach (string assetName in GetRequiredAssetsForLevel(levelName))
            {
                AssetMapBundle bundleInfo = BrataRen.MergeDragons.GGServices.GetAssetBundleService().GetBundleInfoForAsset(assetName);
                if (bundleInfo != null)
                {
                    bundlesToLoad.Add(bundleInfo.name);
                }
            }

            return bundlesToLoad;
        }
        catch (Exception e)
        {
            // Any exception during lookup is logged, and the bundles collected so far are still
            // returned. A partial list is loaded rather than nothing.
            AssetBundleUtility.LogError("Failed to lookup asset bundles for level=" + levelName + ": " + e.Message);
            return bundlesToLoad;
        }
    }

    /// <summary>
    /// Builds a set of resource names: the level path, its additive maps, every prefab placed in
    /// any map layer, every prefab in the saved game state including custom loot, and extra
    /// home-only resources. Because it is a HashSet, duplicates across these sources collapse to
    /// one entry.
    /// </summary>
    public static HashSet<string> GetRequiredAssetsForLevel(string levelName)
    {
        bool shouldIncludeInGamePrefabs = true;

        HashSet<string> requiredResources = new HashSet<string>();

        var levelPath = GetLevelResourceName(levelName);
        requiredResources.Add(levelPath);

        var additiveMapNames = GetAdditiveMapResourceNames(levelName);

        foreach (var resource in additiveMapNames)
        {
            requiredResources.Add(resource);
        }

        // Parses the same XML the constructor will use, so the level's XML bundle must already be
        // loaded.
        MapData parsedLevel = new MapData(new LoadedXmlData(levelPath), additiveMapNames);

        // Walks every MapTileLayerID value. Layers the map does not define come back null and are
        // skipped.
        var mapLayers = (MapTileLayerID[])Enum.GetValues(typeof(MapTileLayerID));
        foreach (var layerId in mapLayers)
        {
            var currentLayer = parsedLevel.Layers[layerId];
            if (currentLayer == null)
                continue;

            for (int x = 0; x < parsedLevel.m_widthInCells; x++)
            {
                for (int y = 0; y < parsedLevel.m_heightInCells; y++)
                {
                    // Layers are indexed [x][y] up to the map's width and height in cells. Empty
                    // cells are null and contribute nothing.
                    var prefabName = currentLayer[x][y]?.PrefabName;
                    if (prefabName != null)
                        requiredResources.Add(prefabName);
                }
            }
        }

        if (shouldIncludeInGamePrefabs)
        {
            // Reads the synced saved state for this level. Saved drawn objects may use prefabs
            // that the map XML never places.
            GGSyncObject syncObject = GGSyncManager.Instance.GetGameState(levelName);
            if (!syncObject.IsEmpty())
            {
                SaveData_Level data = new SaveData_Level(syncObject);

                if (data.m_drawnObjectsData != null)
                {
                    foreach (var drawnObject in data.m_drawnObjectsData)
                    {
                        requiredResources.Add(drawnObject.m_prefabName);

                        // Custom loot can name prefabs in two ways: plain prefab-name lists and
                        // per-instance loot entries. Both are added, skipping empty names.
                        if (drawnObject.m_customLootData != null)
                        {
                            if (drawnObject.m_customLootData.m_lootPrefabNames != null)
                            {
                                foreach (var prefabReference in drawnObject.m_customLootData.m_lootPrefabNames)
                                {
                                    if (!string.IsNullOrEmpty(prefabReference))
                                    {
                                        requiredResources.Add(prefabReference);
                                    }
                                }
                            }

                            if (drawnObject.m_customLootData.m_instanceLoot != null)
                            {
                                foreach (var lootedObject in drawnObject.m_customLootData.m_instanceLoot)
                                {
                                    if (!string.IsNullOrEmpty(lootedObject.m_prefabName))
                                    {
                                        requiredResources.Add(lootedObject.m_prefabName);
                                    }
                                }
                            }
                        }


                    }
                }
            }
        }

        // The home map also needs the plinth map (when retention chests are enabled), smart timed
        // shop prefabs, saved bring-home objects and the prefabs of owned monsters living here.
        if (levelName == Level.k_nameOfDefaultHomeMapResource)
        {
            if (MergeDragonsAppConfig.RETENTION_CHESTS_ENABLED)
            {
                // Same resource that Load adds to the board after construction. Its prefabs are
                // gathered the same way as the main map's.
                string plinthMapName = "Levels/Level_Home_PlinthOnly";
                requiredResources.Add(plinthMapName);
                MapData parsedPlinthMap = new MapData(new LoadedXmlData(plinthMapName));

                foreach (var layerId in mapLayers)
                {
                    var currentLayer = parsedPlinthMap.Layers[layerId];
                    if (currentLayer == null)
                        continue;

                    for (int x = 0; x < parsedPlinthMap.m_widthInCells; x++)
                    {
                        for (int y = 0; y < parsedPlinthMap.m_heightInCells; y++)
                        {
                            var prefabName = currentLayer[x][y]?.PrefabName;
                            if (!string.IsNullOrEmpty(prefabName))
                                requiredResources.Add(prefabName);
                        }
                    }
                }
            }

            // Add smart timed shop prefabs to the required list
            foreach (var timedShopEntry in ShopSaveManager.SmartTimedShopEntries)
            {
                if (!string.IsNullOrEmpty(timedShopEntry?.m_prefabId))
                {
                    requiredResources.Add(timedShopEntry.m_prefabId);
                }
            }

            // Unlike the level state above, this is checked for null rather than IsEmpty.
            var bringHomeData = GGSyncManager.Instance.GetGameState("_BringHome");
            if (bringHomeData != null)
            {
                SaveData_BringHome saveData_BringHome = new SaveData_BringHome(bringHomeData);
                if (saveData_BringHome.m_drawnObjectsData != null)
                {
                    foreach (var drawnObject in saveData_BringHome.m_drawnObjectsData)
                    {
                        string assetName = drawnObject?.Definition?.PrefabName;
                        if (!string.IsNullOrEmpty(assetName))
                        {
                            requiredResources.Add(assetName);
                        }
                    }
                }
            }

            // Only monster records that pass IsValid contribute their prefab name.
            foreach (var monsterData in OwnedMonsterManager.GetMonstersWithCurrentLevel(levelName))
            {
                if (monsterData.IsValid())
                {
                    requiredResources.Add(monsterData.m_prefabName);
                }
            }
        }

        return requiredResources;
    }

    /// <summary>
    /// Construction errors are caught and shown, and execution continues. The second try block then
    /// starts the level and requests CRM offers. The returned Level may therefore be null.
    /// </summary>
    public static Level Load(string levelName)
    {
		// Cleared before loading. The end-of-level paths set it back to true when they leave for
		// the world map.
		Game.Instance.DeleteCurrentLevel = false;
        string path = GetLevelResourceName(levelName);

        Level level = null;
        try
        {
            level = new Level(new LoadedXmlData(path), path,levelName);

            // The plinth-only map is added after construction. Its new cells need
            // SetAllCellDirectionalLinks to be recomputed across the whole board.
            if (IsHomeLevel(levelName) && MergeDragonsAppConfig.RETENTION_CHESTS_ENABLED)
            {
                LoadedXmlData xmlData = new LoadedXmlData("Levels/Level_Home_PlinthOnly");
                level.AdditivelyLoadLand(xmlData);
                Singleton<Board>.Instance.SetAllCellDirectionalLinks();
            }
        }
        catch (System.Exception e)
        {
            GuiManager.ErrorMessage(e, "Error trying to load xml Level file: " + path);
        }

        try
        {
            LevelUtils.StartLevel(level);

            GGServices.GetCRMOfferService().LoadOffers();
            CRMOfferManager.Instance.UpdateLoginCounter();
            GGServices.GetCRMOfferService().ShowOffer();
            
            // The home level additionally requests the dragon power and camp entry offers.
            if (IsHomeLevel(levelName))
            {
                GGCRMOfferHelper.RequestDragonPowerOffer();
                GGCRMOfferHelper.RequestCampEntryOffer();
            }
        }
        catch(Exception e)
        {
            GuiManager.ErrorMessage(e, "Level.Load(" + levelName + ") failed: " + e.Message);
        }
        
        return level;
    }

    public static bool Exists(string levelID)
    {
        // True only if level data is registered under this ID. A save file is not required.
        return LevelDataManager.LevelData.ContainsKey(levelID);
    }

    /// <summary>
    /// Only the home map gets additive pieces. "Level_Home - Add PL2" is included unless premium
    /// land 2 is HIDDEN. "Level_Home - Add PL3" is included only after the premium land purchase.
    /// </summary>
    static List<string> GetAdditiveMapResourceNames(string levelName)
    {
        var additiveMapNames = new List<string>();
        if (levelName == Level.k_nameOfDefaultHomeMapResource)
        {
            if (MergeDragonsAppConfig.PREMIUM_LAND_2_STATE != AppConfigPremiumLandState.HIDDEN)
            {
                additiveMapNames.Add(Level.GetLevelResourceName("Level_Home - Add PL2"));
            }

            if (ShopSaveManager.DidPurchasePremiumLand)
            {
                additiveMapNames.Add(Level.GetLevelResourceName("Level_Home - Add PL3"));
            }
        }

        return additiveMapNames;
    }

    /// <summary>
    /// Adds only the Ground and Entities layers of the parsed map to the existing board. Other
    /// layers of that map are ignored.
    /// </summary>
    public void AdditivelyLoadLand(LoadedXmlData xmlData)
    {
        MapData parsedMap = new MapData(xmlData);
        Singleton<Board>.Instance.AdditivelyAddBoardLayerFromData(MapTileLayerID.Ground, parsedMap);
        Singleton<Board>.Instance.AdditivelyAddBoardLayerFromData(MapTileLayerID.Entities, parsedMap);
    }

    public void SetSpecialState(SpecialStateID newSpecialState)
    {
        m_specialStateID = newSpecialState;
    }
    
    //Call this function to change the state. do not use m_state = Newstate
    public void SetState(LevelStateID newState)
    {
        if (m_state == newState || (newState == LevelStateID.Complete && m_state != LevelStateID.Playing))
        {   
            return;
        }
        m_state = newState;

        // Entering Complete marks the level won for saving, deactivates the challenge controller,
        // swaps to win UI, fades music and starts the win sequence.
        if (m_state == LevelStateID.Complete)
        {
            LevelComplete = true;
            AdjustEvents.OnLevelComplete(ID);

            Singleton<GGChallengeLevelController>.Instance.Deactivate();


            Singleton<InLevel_UIEventHandler>.Instance.HideNonLevelWinUI();
            Singleton<InLevel_UIEventHandler>.Instance.ToWinGoalStar_GlowRays.SetActive(true);
            MusicManager.AudioPlayer.FadeOut(5, 0, false);

            // Collected here only to decide whether the healing and revival steps are needed.
            SetValidDecayedObjects();
            
            // Time is passed in whole minutes, e.g. 150 seconds of play gives (int)(150 / 60) = 2.
            Track.LevelWin_Time(Data,(int)(m_playerTime.Time/60f));
            if (!Data.EverCompleted) { Track.LevelWin_FirstTime(Data); }

            // With no dead cells and no decayed objects, the heal and revive steps are skipped and
            // the sequence goes straight to unsummoning.
            if (Singleton<Board>.Instance.DeadCells.Count == 0)
            {
                if (m_decayedObjects == null || m_decayedObjects.Count == 0)
                {
                    SetToUnsummonDelayState();
                    return;
                }
                
            }

            // The list is dropped here and rebuilt by SetValidDecayedObjects once healing ends, so
            // objects that appear or change during healing are included.
            ClearValidDecayedObjects();
            
            m_completedState = LevelCompleteStateID.PauseBeforeHealDeadLand;
            m_stateDelay = new Timer(k_win_pauseBeforeHealDeadLand); 
        }
        else if (m_state == LevelStateID.Defeat)
        {
            m_defeatedState = LevelDefeatedStateID.SummonOnslaught;
            // A default Timer is used, so the SummonOnslaught step runs on the next Update_Defeat
            // call.
            m_stateDelay = new Timer();
            Track.LevelLose(Data, (int)(m_playerTime.Time / 60f));
        }

        else if (m_state == LevelStateID.Resetting)
        {
            m_resettingState = ResettingStateID.StartReset;
            
            Track.LevelReset(Data, (int)(m_playerTime.Time / 60f));
        }


    }

    /// <summary>
    /// Returns false while any of these hold: the win has reached the bring-home menu or world-map
    /// exit, an ad is playing, scenes are changing, a modal pauser is registered, a challenge shop
    /// or shop tutorial is active, or a tome tip is showing. Update_Playing uses it to pause
    /// timers.
    /// </summary>
    public bool ShouldSimulateLevel()
    {
        if (m_state == LevelStateID.Complete)
        {
            // Only these two win sub-states stop simulation. Earlier win steps still report true.
            if (m_completedState == LevelCompleteStateID.BringHomeMenu ||
                m_completedState == LevelCompleteStateID.ReturnToWorldMap)
            {
                return false;
            }
        }

        if (AdManager.AdIsPlaying) { return false;}
        if (Game.IsChangingScenes) { return false; }
        if (ActivePausers.Count > 0) { return false; }

        if (MergeDragonsAppConfig.CHALLENGE_LEVELS_ENABLED)
        {
            if (Singleton<GGChallengeLevelController>.Instance.ShopTutorialState != GGChallengeLevelController.TutorialState.Disabled ||
                Singleton<InLevel_UIEventHandler>.Instance.IsAnyShopShowing)
            {
                return false;
            }
        }

        if (Singleton<InLevel_UIEventHandler>.Instance.TomeTipWindowComponent != null && Singleton<InLevel_UIEventHandler>.Instance.TomeTipWindowComponent.IsShowing)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Assigns m_state directly rather than through SetState, so none of SetState's transition side
    /// effects run when play begins.
    /// </summary>
    public void LoadComplete_StartPlaying()
    {
        m_state = LevelStateID.Playing;

        if (Data.WindLootData != null) { Data.WindLootData.InitForNewLevel(); }
        if (!Data.IsChallenge) { Singleton<GGChallengeLevelController>.Instance.SetAsDisabled(); }
        else { Singleton<GGChallengeLevelController>.Instance.Init(Data.GetChallengeV2Data().TimeLimit); }

        // A save whose rewards were already written or whose level was already complete is not
        // resumed. It is marked Complete and sent straight to the world map on the next update.
        if (!ReloadIntoLevelAllowed)
        {
            JustLoaded_ButRewardsComplete_ExitToWorld();
        }
        else if (Singleton<Board>.Instance.LivingCells.Count == 0)
        {
            SetState(LevelStateID.Defeat);
        }

        // Update currency banner counter based on save data and show/hide shop button pips
        Currencies.UpdateShopPips();
        Currencies.UpdateShopBanners();

        GoalManager.RefreshActiveGoals();

        //have to set the initial state, because it gets set before other components can init properly with the board for the first level this player loads.
        Singleton<InLevel_UIEventHandler>.Instance.ScrollLockButton.Init_LevelLoaded();
    }

    /// <summary>
    /// A level-specific tip takes priority. Otherwise challenge levels show the tip for their
    /// difficulty (Level1 to Level3). Returns whether a tip is showing.
    /// </summary>
    public bool ShowLevelStartTipAndStartMusic()
    {
        bool showingTip = false;
        if (Data.LevelStartTipID !=string.Empty)
        {
            showingTip = TomeTip.ShowDialog(Data.LevelStartTipID);
        }

        else if (Data.IsChallenge)
        {
            if (Data.GetChallengeV2Data().Difficulty == ChallengeLevelDifficultyID.Level1)
            {
                showingTip = TomeTip.ShowGameTip(GameTipTypeID.Tip_Challenge_Stage1);
            }
            else if (Data.GetChallengeV2Data().Difficulty == ChallengeLevelDifficultyID.Level2)
            {
                showingTip = TomeTip.ShowGameTip(GameTipTypeID.Tip_Challenge_Stage2);
            }
            else if (Data.GetChallengeV2Data().Difficulty == ChallengeLevelDifficultyID.Level3)
            {
                showingTip = TomeTip.ShowGameTip(GameTipTypeID.Tip_Challenge_Stage3);
            }
        }


        if (showingTip == false) {StartMusic();} //if showing a tip, start the music when the starting tip is dismissed

        return showingTip;
    }

    public void TomeTipFinishedShowing()
    {
        Singleton<InLevel_UIEventHandler>.Instance.OnTomeTipFinish();
        // Music starts here when the start tip closes. StartMusic's flag stops a second start.
        StartMusic();
    }

    bool m_startedMusic;

    /// <summary>
    /// The m_startedMusic flag makes repeated calls from the tip path and the no-tip path start the
    /// track only once.
    /// </summary>
    private void StartMusic()
    {
        if (m_startedMusic == false)
        {
            m_startedMusic = true;
            Singleton<MusicManager>.Instance.StartTrack();
        }
    }

    public bool IsHomeLevel()
    {    
        return ID.Equals(Level.k_nameOfDefaultHomeMapResource);
    }

    static bool IsHomeLevel(string name)
    {
        return name.Equals(k_nameOfDefaultHomeMapResource);
    }

    /// <summary>
    /// E.g. "Level_Home" gives "Levels/Level_Home". Load and GetRequiredAssetsForLevel both use
    /// this path.
    /// </summary>
    private static string GetLevelResourceName(string levelName)
    {
        return k_path_levels + levelName;
    }

    

    // Check if we are loading the home level, and if it's missing the fog groups for the new premium land (for early adopters of the prem land feature)
    bool NeedsMigrationForPremiumLand(string levelId)
    {
        // Needs a loaded save, the home ID, and a first fog row exactly 25 wide. The save must
        // have at least one fog row, because row 0 is read.
        bool isLoadingHome = levelId.Equals(k_nameOfDefaultHomeMapResource);
        bool didLoadData = SaveData_Level.CurrentLoadedData != null;
        bool missingFogGroupIds = didLoadData && SaveData_Level.CurrentLoadedData.m_boardData.m_fogMapData.m_fogGroupIDMap[0].Length == k_homeMap_width_initialSave;
        return didLoadData && isLoadingHome && missingFogGroupIds;
    }

    /// <summary>
    /// The new columns go in front of the old ones. With a 35-wide map and a 25-wide save,
    /// numColumnsAdded = 10. Each fog row becomes 10 cells from the map's fog followed by the 25
    /// saved cells. Saved cell indices and object positions are shifted by 10 columns to match.
    /// </summary>
    void MigrateCampForPremiumLand(MapData mapData)
    {
         SaveData_Board boardData = SaveData_Level.CurrentLoadedData.m_boardData;
         SaveData_FogMap fogMap = boardData.m_fogMapData;
         int mapDataFogWidth = mapData.Ground[0].Length;
         int oldFogDataWidth = boardData.m_fogMapData.m_fogGroupIDMap[0].Length;
         int numColumnsAdded = mapDataFogWidth - oldFogDataWidth;

        for (int i = 0; i < fogMap.m_fogGroupIDMap.Length; i++)
        {
            FogGroupID[] oldFogRow = fogMap.m_fogGroupIDMap[i];
            FogGroupID[] newFogRow = new FogGroupID[mapDataFogWidth];

            // fill for new premium cells from the map data
            for  (int j = 0; j < numColumnsAdded; j++)
            {
                // Fog rows are indexed [row][column] here. A missing fog tile in the map gives
                // group 0.
                newFogRow[j] = mapData.Fog[i][j]?.FogGroup ?? 0;
            }

            // copy of old fog data
            Array.Copy(oldFogRow, 0, newFogRow, numColumnsAdded, oldFogDataWidth);
            fogMap.m_fogGroupIDMap[i] = newFogRow;
        }

        foreach (var cellSave in boardData.m_cellsData)
        {
            // Only m_yIndex is shifted. The second fog index is the column that moved, and it
            // corresponds to the cells' y index.
            cellSave.m_yIndex += numColumnsAdded;
        }

        var savedObjects = SaveData_Level.CurrentLoadedData.m_drawnObjectsData;

        // The grid coordinate system must be set up before MapGridToWorld is used to measure the
        // column shift.
        Singleton<Board>.Instance.SetUpGridCoordinateSystem();

        Vector2 mapOrigin = Board.MapGridToWorld(0, 0);
        // World-space offset of moving numColumnsAdded grid columns, found as the difference
        // between two converted grid points. Adding it keeps saved objects on the same cells after
        // the shift.
        Vector3 worldOffset = (Vector3)(Board.MapGridToWorld(0, numColumnsAdded) - mapOrigin);

        foreach (var drawnObject in savedObjects)
        {
            drawnObject.m_position += worldOffset;
        }

        Debug.Log("Migrated old camp data for premium land");
    }

    static bool DoesSaveFileHasPremiumLand(string levelID)
    {
        if (!IsHomeLevel(levelID)) { return false; }
        var saveFile = LoadSaveFileWithID(levelID);
        if (saveFile == null)
        {
            return false;
        }
        else
        {
            return saveFile.m_boardData.m_fogMapData.m_fogGroupIDMap[0].Length == k_homeMap_width_initialSave + k_homeMap_width_premiumLandExtender;
        }
    }

    public void Update()
	{
        // Autosave runs in every level state, not just Playing. Elapsed time accumulates from
        // Time.deltaTime each frame.
        AutoSaveTick();

		if (ShouldAutoSave())
		{
			AutoSave();
		}

        if (m_state == LevelStateID.Playing)
        {
            Update_Playing();
        }

        else if (m_state == LevelStateID.Complete)
        {
            Update_Complete();
        }
        else if (m_state == LevelStateID.Defeat)
        {
            Update_Defeat();
        }
        else if (m_state == LevelStateID.Resetting)
        {
            Update_Resetting();
        }
        else if (m_state == LevelStateID.NONE)
        {
            GuiManager.ErrorMessage("Somehow we have GameState == InLevel, but LevelState == NONE");
        }
        else
        {
            GuiManager.ErrorMessage("Unhandled LevelState in Game.cs: " + m_state);
        }

        // Runs after the state handler on every frame, whatever the state.
        UniversalUpdates();
	}

	float autoSaveElapsed = 0f;
	void AutoSaveTick()
	{
		autoSaveElapsed += Time.deltaTime;
	}

	bool ShouldAutoSave()
	{
		// Strictly greater than the interval. With a 30-second interval, the save happens on the
		// first frame where the accumulated time exceeds 30.
		return (autoSaveElapsed > MergeDragonsAppConfig.AUTO_SAVE_INTERVAL);
	}

	void AutoSave()
	{
        GGSaveLoad.AutoSaveLevel();
		// Only the timer resets, so the next autosave is one full interval after this one.
		autoSaveElapsed = 0f;
	}

    private const int k_soundSkipFrameCount = 20;
    /// <summary>
    /// Starting at 20 means the first score tick-up frame raises it to 21, plays a sound, and drops
    /// it to 1. Later sounds play every 20th frame.
    /// </summary>
    int soundSkipper = k_soundSkipFrameCount;

    public void UniversalUpdates()
    {
        if (TimeUntilCanReplayDiscoverySound != null)
        {
            TimeUntilCanReplayDiscoverySound.Update(Time.deltaTime);
        }
    }

	/// <summary>
	/// The player and session timers and wind loot advance only while ShouldSimulateLevel is true.
	/// The challenge controller is paused for exactly the same frames.
	/// </summary>
	void Update_Playing()
	{
        bool isLevelPlayingRightNow = ShouldSimulateLevel(); 

        Singleton<GGChallengeLevelController>.Instance.SetPaused(!isLevelPlayingRightNow);

        if (isLevelPlayingRightNow)
		{
			m_playerTime.AddTime(Time.deltaTime);
			m_sessionDuration.AddTime(Time.deltaTime);

            if (Data.WindLootData != null) Data.WindLootData.Update();
        }
    }

    /// <summary>
    /// The total is floored at zero, e.g. 30 points with a delta of -50 gives 0. Goals are told
    /// about every score change, including ones that the floor cancels out.
    /// </summary>
    public void UpdatePointsCount(int delta,bool isBonusPoints)
    {
        Points += delta;
        if (Points < 0)
        {
            Points = 0;
        }

        if (isBonusPoints)
        {
            Singleton<GuiManager>.Instance.SwapToBonusPointSoundAndVFX();
        }

        GoalManager.ScoreUpdated();
    }   

    public void UpdatePointsCount(int delta)
    {
        UpdatePointsCount(delta, false);
    }

    public void LevelComplete_LockInAccomplishedGoals()
    {
        if (Data.GoalsCompleteTotal > Data.MaxStarsAchieved)
        {
            Data.MaxStarsAchieved = Data.GoalsCompleteInCurrentStarSet;
        }
    }

    /// <summary>
    /// Runs once per win, in the ReturnToWorldMap step. Progress rewards are handled first, then
    /// the win count, high score and best time. BestTime of 0 or less counts as no record, so the
    /// first win always sets it.
    /// </summary>
    public void LevelComplete_LockInLevelStats()
    {
        LevelComplete_LockInAnyProgressRewards();

        Data.TimesWon++;
        
        if (Points > Data.HighScore)
        {
            Data.HighScore = Points;
        }

        if (m_playerTime.Time < Data.BestTime || Data.BestTime <= 0)
        {
            Data.BestTime = m_playerTime.Time;
        }
    }

    /// <summary>
    /// Challenge results count wins or losses and the high score, but keep no best time.
    /// </summary>
    public void PuzzleChallengeLevelComplete_LockInLevelStats(bool won)
    {
        if(won)
        {
            Data.TimesWon++;
        }
        else
        {
            Data.TimesLost++;
        }
        
        if (Points > Data.HighScore)
        {
            Data.HighScore = Points;
        }
        
    }

    /// <summary>
    /// When the next reward needs exactly one more win, this win earns it. The prefab is queued as
    /// a saved bring-home reward, the counter restarts at 0 and the collected count goes up.
    /// Otherwise the counter just increases.
    /// </summary>
    private void LevelComplete_LockInAnyProgressRewards()
    {
        if (!Data.HasProgressRewards)
            return;

        if (Data.GetWinsNeededForNextReward() != 1)
        {
            Data.TimesWonSinceLastReward++;
        }
        else
        {
            Data.RewardPrefabNameEarned = Data.GetProgressRewardPrefabName();
            SaveLoad.AddItemToSavedBringHomeRewards(Data.RewardPrefabNameEarned);
            Data.TimesWonSinceLastReward = 0;
            ++Data.NumProgressRewardsCollected;
        }
    }

    /// <summary>
    /// Called from outside while the win waits in BringHomeMenu. The next Update_Complete then
    /// saves stats and leaves.
    /// </summary>
    public void BringHomeMenuDone()
    {
        m_completedState = LevelCompleteStateID.ReturnToWorldMap;
    }

    /// <summary>
    /// StartReset unsummons every monster with a home level and ends the level in the same frame,
    /// as SUCCESS or RESTART. It then waits 2 seconds only if something was unsummoned, before
    /// ResetAndExit requests the world map.
    /// </summary>
    void Update_Resetting()
    {
        if (m_resettingState == ResettingStateID.StartReset)
        {
            if (Update_Instant_UnSummonAll())
            {
                m_resettingState = ResettingStateID.PauseBeforeExit;
                m_stateDelay = new Timer(k_resetDelayAfterUnsummon);
            }
            else m_resettingState = ResettingStateID.ResetAndExit;

            if (m_specialStateID == SpecialStateID.ResetIsASuccess)
            {
                LevelUtils.EndLevel(this, EnumLevelEndStatus.SUCCESS);
            }
            else
            {
                LevelUtils.EndLevel(this, EnumLevelEndStatus.RESTART);
            }
        }
        else if (m_resettingState == ResettingStateID.PauseBeforeExit)
        {
            m_stateDelay.Update(Time.deltaTime);
                if (m_stateDelay.Done)
                    m_resettingState = ResettingStateID.ResetAndExit;
        }
        else if (m_resettingState == ResettingStateID.ResetAndExit)
        {
            // Repeats each frame while this sub-state holds. The world map request is left to cope
            // with repeated calls until the scene changes.
            Game.Instance.DeleteCurrentLevel = true;
            Game.Instance.Request_LoadWorldMap();
        }
        else if (m_resettingState == ResettingStateID.NONE)
        {
            // Recovers from a missing sub-state by starting the reset on the next frame instead of
            // stalling.
            GuiManager.ErrorMessage("Somehow in the Resetting state without the resetting substate set to anything but NONE.");
            m_resettingState = ResettingStateID.StartReset;
        }
    }

    /// <summary>
    /// The shared delay timer is advanced once here, before dispatch, so each step only checks
    /// Going. Normal order: pause, heal dead land, revive decayed objects, spawn life, unsummon,
    /// banner, pause, star tally, points tally, bring-home menu, return to world map.
    /// </summary>
    void Update_Complete()
    {
        m_stateDelay.Update(Time.deltaTime);

        if (m_completedState == LevelCompleteStateID.NONE)
        {
            GuiManager.ErrorMessage("Should not be in Level::Update_Complete() when m_completedState is set to NONE.");
            return;
        }

        if (m_completedState == LevelCompleteStateID.PauseBeforeHealDeadLand)
        {
            Update_Complete_PauseBeforeHealDeadLand();
            return;
        }

        if (m_completedState == LevelCompleteStateID.HealDeadLand)
        {
            Update_Complete_HealDeadLand();
            return;
        }

        else if (m_completedState == LevelCompleteStateID.BringDeadThingsToLife)
        {
            Update_Complete_BringDeadThingsToLife();
            return;
        }
        else if (m_completedState == LevelCompleteStateID.CreateLifeOnEmptyTiles)
        {
            Update_Complete_CreateLifeOnEmptyTiles();
            return;
        }

        else if (m_completedState == LevelCompleteStateID.UnSummon)
        {
            Update_Complete_UnSummon();
            return;
        }

        else if (m_completedState == LevelCompleteStateID.LevelWinBanner)
        {
            Update_Complete_LevelWinBanner();
            return;
        }

        else if (m_completedState == LevelCompleteStateID.PauseBeforeLevelStatsScreen)
        {
            Update_Complete_PauseAfterLevelCompleteText();
            return;
        }

        else if (m_completedState == LevelCompleteStateID.StarTally)
        {
            Update_Complete_StarTally();
            return;
        }
        else if (m_completedState == LevelCompleteStateID.TimeTally)
        {
            Update_Complete_Time();
            return;
        }
        else if (m_completedState == LevelCompleteStateID.PointsTally)
        {
            Update_Complete_Points();
            return;
        }

        else if (m_completedState == LevelCompleteStateID.BringHomeMenu)
        {
            // Waits with no timeout until BringHomeMenuDone changes the sub-state.
            return;
        }

        else if (m_completedState == LevelCompleteStateID.ReturnToWorldMap)
        {
            // Goals and stats are locked in and saved only here, at the very end of a win. Earlier
            // steps such as the high-score check still compare against the previous records.
            LevelComplete_LockInAccomplishedGoals();
            LevelComplete_LockInLevelStats();

            // A finished level clears its count of exits without an ending before the stats are
            // saved.
            Data.TimesExitedWithoutEnd = 0;
            GGSaveLoad.SaveLevelStats(Data.GetSaveDataObject(), ID);
            Game.Instance.DeleteCurrentLevel = true;
            AndroidBackPathItem.LevelJustWonOrLost(Data.LevelID);

            WorldMapManager.RefreshTowerActiveState();

            Game.Instance.Request_LoadWorldMap();
            
        }

        else
        {
            GuiManager.ErrorMessage("Unhandled Level Complete State: " + m_completedState);
        }
    }

    void Update_Complete_PauseBeforeHealDeadLand()
    {
        if(!m_stateDelay.Going)
        {
            if ( Singleton<Board>.Instance.DeadCells.Count != 0)
            {
                // The dead cells are shuffled so they heal in random order. The heal count is
                // recorded for level-end stats.
                m_deadCells = Globals.RandomizedListCopy(Singleton<Board>.Instance.DeadCells);
                LevelUtils.Stats.noOfTilesHealedByAutomaticallyAtEnd = Singleton<Board>.Instance.DeadCells.Count;
            }
            m_completedState = LevelCompleteStateID.HealDeadLand;
            m_stateDelay.Set(k_win_pauseBetweenHeals);
        }
    }

    /// <summary>
    /// Heals one cell each time the delay runs out, taking from the front of the shuffled list.
    /// </summary>
    void Update_Complete_HealDeadLand()
    {
        if (m_deadCells == null || m_deadCells.Count == 0)
        {
            m_stateDelay.Reset();
            m_completedState = LevelCompleteStateID.BringDeadThingsToLife;
            SetValidDecayedObjects();
        }
        if (!m_stateDelay.Going)
        {
            m_stateDelay.Reset();
            Cell cell = m_deadCells[0];
            m_deadCells.RemoveAt(0);
            if (cell != null && cell.DeathComponent != null)
            {
                cell.DeathComponent.InstantHeal(s_winDeadTileRestorePointsMult);
            }
        }
    }

    /// <summary>
    /// Keeps only objects that are killable and whose definition is marked as decay. If there are
    /// no drawn objects at all, the current list is left unchanged.
    /// </summary>
    void SetValidDecayedObjects()
    {
        List<DrawnObject> allDrawnObjects = DrawnObject.GetAllDrawnObjects();
        if (allDrawnObjects.Count == 0)
        {
            return;
        }

        m_decayedObjects = new List<DrawnObject>();
        foreach (DrawnObject drawnObject in allDrawnObjects)
        {
            if (drawnObject.IsInAKillableState() && drawnObject.Definition.IsDecayObject)
            {
                m_decayedObjects.Add(drawnObject);
            }
        }
    }
    void ClearValidDecayedObjects()
    {
        if (m_decayedObjects != null)
        {
            m_decayedObjects.Clear();
        }
        m_decayedObjects = null;
    }

    /// <summary>
    /// The unsummon list is built now, when the unsummon step begins, so it reflects the monsters
    /// present after the revive and spawn steps.
    /// </summary>
    void SetToUnsummonDelayState()
    {
        m_stateDelay.Set(k_win_unsummonDelay);
        SetUnSummonMonsterList();
        m_completedState = LevelCompleteStateID.UnSummon;
    }
    /// <summary>
    /// Revives one decayed object per delay. Each still-valid, killable and unselected object is
    /// replaced by a prefab dropped from its definition's level-win loot table. Selected, destroyed
    /// or no-longer-killable objects are simply removed from the queue.
    /// </summary>
    void Update_Complete_BringDeadThingsToLife()
    {
        if (m_decayedObjects == null || m_decayedObjects.Count == 0)
        {
            SetToSpawnLifeOnEmptyTilesState();
            return;
        }

        if (!m_stateDelay.Going)
        {
            m_stateDelay.Reset();
            DrawnObject drawnObject = m_decayedObjects[0];
            m_decayedObjects.RemoveAt(0);

            if (drawnObject != null && drawnObject.gameObject != null)
            {
                if (drawnObject.IsInAKillableState())
                {
                    if (!drawnObject.Selected)
                    {
                        string newPrefab = drawnObject.Definition.TransformOnLevelWinLootTable.DropPrefab();
                        drawnObject.DestroyAndReplaceWith(MatchObjectDefinition.Definitions[newPrefab], false);
                    }
                }
            }
        }
    }

    void SetToSpawnLifeOnEmptyTilesState()
    {
        m_stateDelay.Reset();
        m_completedState = LevelCompleteStateID.CreateLifeOnEmptyTiles;

        /*
        The kind of disappointing part about this code is that I can't just add a dragon of type __  to each
        free spot on the map. Unfortunately theres a strange bug which caused some levels to exhaust every 
        empty tile on the map until only fog was left. After investigating, I couldn't find a general fix for 
        that in the match code, and because it can take so long to trigger that bug and only effects the silly
        victory scenario of adding life back to the map, I've put some of the randomness back into the code,
        I'm sorry.
        */
        if (Singleton<Board>.Instance.EmptyCells.Count <= k_winSpawn_minEmptyTilesToLeave)
        {
            // With 5 or fewer empty cells, no loot table is chosen and the threshold is set
            // unreachably high, so the spawn step ends on its first update.
            m_winSpawnLifeOnEmptyTilesUntilThisManyRemain = int.MaxValue;
        }
        else
        {
            // E.g. with 40 empty cells, a roll of 17 means life spawns until only 17 empty cells
            // remain, about 23 new objects. A single loot table is picked at random for the whole
            // step.
            m_winSpawnLifeOnEmptyTilesUntilThisManyRemain = Globals.RandomInt(k_winSpawn_minEmptyTilesToLeave, Singleton<Board>.Instance.EmptyCells.Count); //the filled cells is between 5 and the number of empty tiles on the map.
            string lootTable = Globals.RandomElement(PrefabDB.kPrefabNames_DeathToLife);
            m_winSpawnTable = LootTable.LootTables[lootTable];
        }
    }

    void Update_Complete_CreateLifeOnEmptyTiles()
    {
        // The step ends when no table was chosen or the number of empty cells has dropped to the
        // threshold.
        if (m_winSpawnTable == null || Singleton<Board>.Instance.EmptyCells.Count <= m_winSpawnLifeOnEmptyTilesUntilThisManyRemain)
        {
            SetToUnsummonDelayState();
            return;
        }

        if (!m_stateDelay.Going)
        {
            m_stateDelay.Reset();

            DrawnObject createdObject = DrawnObject.CreateInFreeCell(m_winSpawnTable.DropPrefab(),
                PrefabDB.GetPrefab("ParticleRoot_SpawnLife"),
                idIsFromDrop: false);

            // CreateInFreeCell may return null when no object is placed. The step then just tries
            // again after the next delay.
            if (createdObject != null)
            {
                createdObject.PlayMatchCreatedSound();
            }
        }
    }

    void SetUnSummonMonsterList()
    {
        m_monstersToUnSummon = new List<Monster>();

        // Only monsters with a non-empty home level ID are unsummoned. Others stay on the board.
        foreach (Monster mon in Monster.Monsters)
        {
            if (mon.m_homeLevelID != string.Empty)
            {
                m_monstersToUnSummon.Add(mon);
            }
        }

        if (m_monstersToUnSummon.Count == 0)
        {
            m_monstersToUnSummon = null;
        }
    }

    /// <summary>
    /// Unsummons one queued monster per delay, skipping any that are already destroyed. When the
    /// queue is null or empty, it schedules the level-complete banner.
    /// </summary>
    void Update_Complete_UnSummon()
    {
        if (m_monstersToUnSummon == null || m_monstersToUnSummon.Count == 0)
        {
            m_stateDelay.Set(k_win_pauseBeforeLevelCompleteBanner);
            m_completedState = LevelCompleteStateID.LevelWinBanner;
        }

        if (!m_stateDelay.Going)
        {
            m_stateDelay.Reset();
            Monster monster = m_monstersToUnSummon[0];
            m_monstersToUnSummon.RemoveAt(0);

            if (monster != null && monster.gameObject != null)
            {
                OwnedMonsterManager.UnSummon(monster);
            }
        }
    }

    /// <summary>
    /// Records the level on Game as just won, and as completed for the first time if it never was
    /// before. It then keeps the banner up before the stats screen.
    /// </summary>
    void Update_Complete_LevelWinBanner()
    {
        if (!m_stateDelay.Going)
        {
            Singleton<InLevel_UIEventHandler>.Instance.Headline_LevelCompleteBanner.SetActive(true);
            Data.PlayLevelCompleteSound();

            Globals.CreateUIParticles("ParticleRoot_LevelCompleteHeadline", Singleton<InLevel_UIEventHandler>.Instance.Headline_LevelCompleteBanner);

            if (!Data.EverCompleted)
            {
                // Data.EverCompleted is read before any stats are locked in, so it still reflects
                // the state before this win.
                Game.Instance.m_levelIDJustCompletedForFirstTime = Data.LevelID;
            }
            Game.Instance.m_levelJustWon = Data.LevelID;
            m_stateDelay.Set(k_win_displayLevelBannerFor);
            m_completedState = LevelCompleteStateID.PauseBeforeLevelStatsScreen;
        }
    }


    void Update_Complete_PauseAfterLevelCompleteText()
    {
        if (!m_stateDelay.Going)
        {
            // Every star sprite is hidden first, so StarSlam can switch on exactly one (empty or
            // full) per slot.
            m_completedState = LevelCompleteStateID.StarTally;
            m_starTallyState = StarTallyStateID.Star1;
            m_stateDelay = new Timer(k_win_delayBeforeEachStar);

            Singleton<InLevel_UIEventHandler>.Instance.Win_Star1_Empty.SetActive(false);
            Singleton<InLevel_UIEventHandler>.Instance.Win_Star2_Empty.SetActive(false);
            Singleton<InLevel_UIEventHandler>.Instance.Win_Star3_Empty.SetActive(false);
            Singleton<InLevel_UIEventHandler>.Instance.Win_Star1_Full.SetActive(false);
            Singleton<InLevel_UIEventHandler>.Instance.Win_Star2_Full.SetActive(false);
            Singleton<InLevel_UIEventHandler>.Instance.Win_Star3_Full.SetActive(false);
            // Enable star container only if we have star goals
            Singleton<InLevel_UIEventHandler>.Instance.Win_Star_Container.SetActive(Data.ActiveStarGoals.Count > 0);
            Singleton<InLevel_UIEventHandler>.Instance.ToWinGoalStar.SetActive(false);

            Singleton<InLevel_UIEventHandler>.Instance.ToWinPanel.Hide();
        }
    }

    /// <summary>
    /// Each delay reveals the next star. Star i is shown only if MaxStars is at least i, and it is
    /// full if at least i star goals are complete. E.g. MaxStars 3 with 2 goals done gives full,
    /// full, empty. After the third star it falls straight through to the points tally.
    /// </summary>
    void Update_Complete_StarTally()
    {
        if (m_stateDelay.Going)
        {
            return;
        }
        
        if (m_starTallyState == StarTallyStateID.Star1)
        {
            if (Data.MaxStars > 0)
            {
                bool earnedStar1 = Data.GetNumStarGoalsComplete() > 0;
                StarSlam(Singleton<InLevel_UIEventHandler>.Instance.Win_Star1_Empty, Singleton<InLevel_UIEventHandler>.Instance.Win_Star1_Full, earnedStar1, Singleton<AudioManager>.Instance.SFX_StarAppearsOnWinScreen_Star1, 1);
            }
            m_starTallyState = StarTallyStateID.Star2;
            m_stateDelay.Reset();
            return;
        }
        else if (m_starTallyState == StarTallyStateID.Star2)
        {
            if (Data.MaxStars > 1)
            {
                bool earnedStar2 = Data.GetNumStarGoalsComplete() > 1;
                StarSlam(Singleton<InLevel_UIEventHandler>.Instance.Win_Star2_Empty, Singleton<InLevel_UIEventHandler>.Instance.Win_Star2_Full, earnedStar2, Singleton<AudioManager>.Instance.SFX_StarAppearsOnWinScreen_Star2, 2);
            }
            m_starTallyState = StarTallyStateID.Star3;
            m_stateDelay.Reset();
            return;
        }
        else if (m_starTallyState == StarTallyStateID.Star3)
        {
            if (Data.MaxStars > 2)
            {
                bool earnedStar3 = Data.GetNumStarGoalsComplete() > 2;
                StarSlam(Singleton<InLevel_UIEventHandler>.Instance.Win_Star3_Empty, Singleton<InLevel_UIEventHandler>.Instance.Win_Star3_Full, earnedStar3, Singleton<AudioManager>.Instance.SFX_StarAppearsOnWinScreen_Star3, 3);
            }
        }

        // The time tally is not entered from here. The flow goes straight from stars to the score
        // count-up.
        m_completedState = LevelCompleteStateID.PointsTally;
        m_pointsTallyState = PointsTallyStateID.PlayerScoreTickUp;
        m_stateDelay = new Timer(k_win_pointsPreSpeedBonusDelay);
        m_uiTickUpTime.Reset();
        Win_ShowScoreUIChunk();
    }

    /// <summary>
    /// An earned star shakes the camera, adds particles and plays its own sound and an impact
    /// sound. The all-stars sound plays only when this is the final possible star. An unearned star
    /// just shows the empty sprite with its own sound.
    /// </summary>
    void StarSlam(GameObject emptyStar, GameObject fullStar, bool earnedTheStar, AudioClip soundIfFullStar, int starNum)
    {
        if (earnedTheStar)
        {
            fullStar.SetActive(true);
            Tween.ShakeCamera(2);
            Globals.CreateParticlesOverUI("ParticleRoot_StarSlam", fullStar.GetComponent<UIWidget>(), fullStar);
            Singleton<AudioManager>.Instance.Play(soundIfFullStar);
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_StarAppearsOnWinScreen_SupplementImpact);

            if (starNum == Data.MaxStars)
            {
                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_GotAllStarsOnWinScreen);
            }
        }
        else
        {
            emptyStar.SetActive(true);
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_EmptyStarAppearsOnWinScreen);
        }
    }

    /// <summary>
    /// Sets both states directly rather than through SetState, so the win sequence and its tracking
    /// do not run again for a level whose rewards were already handled.
    /// </summary>
    void JustLoaded_ButRewardsComplete_ExitToWorld()
    {
        m_state = LevelStateID.Complete;
        m_completedState = LevelCompleteStateID.ReturnToWorldMap;
    }

    void Update_Complete_Time()
    {
        if (m_timeTallyState == TimeTallySateID.PlayerTimeTickUp)
        {
            Update_Complete_Time_TimeTally();
        }
        else if (m_timeTallyState == TimeTallySateID.TimeQualityStamp)
        {
            Update_Complete_Time_QualityStamp();
        }
        else if (m_timeTallyState == TimeTallySateID.NewTimeRecord)
        {
            Update_Complete_Time_RecordStamp();
        }
        else if (m_timeTallyState == TimeTallySateID.DelayBeforeTransToPoints)
        {
            Update_Complete_Time_DelayBeforeTransToPoints();
        }
        else if (m_timeTallyState == TimeTallySateID.NONE)
        {
            GuiManager.ErrorMessage("In Level::Update_Complete_Time() when m_timeTallyState is NONE. This should not happen.");
        }
        else
        {
            GuiManager.ErrorMessage("In Level::Update_Complete_Time() -- unhandled state: " + m_timeTallyState);
        }
    }


    void Update_Complete_Time_TimeTally()
    {
        if (!m_stateDelay.Going)
        {
            if (m_uiTickUpTime.Going)
            {
                m_uiTickUpTime.Update(Time.deltaTime);
                m_winPlayerTime.ResetToPercent(m_uiTickUpTime.PercentElapsed);
                Singleton<InLevel_UIEventHandler>.Instance.Win_Label_YourTime.text = m_winPlayerTime.GetDisplayString();
                
                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_WinScreenTickUps);
            }
            else
            {
                if (m_speedStamp != WinStampTierID.NONE)
                {
                    m_timeTallyState = TimeTallySateID.TimeQualityStamp;
                    m_stateDelay = new Timer(k_win_qualityStampDelay);
                }
                else
                {
                    Update_Complete_Time_CheckForRecordState();
                }
            }
        }
    }

    void Update_Complete_Time_QualityStamp()
    {
        if (!m_stateDelay.Going)
        {
            AttachQualityStampTo(m_speedStamp, Singleton<InLevel_UIEventHandler>.Instance.Win_PlayerTimeQualityStampLocator);

            Update_Complete_Time_CheckForRecordState();
        }
    }

    /// <summary>
    /// Only Good, Great and Epic add a stamp prefab under the given widget. Any other tier adds
    /// nothing and plays no sound. Stamp sounds cycle through their bundle in sequence.
    /// </summary>
    void AttachQualityStampTo(WinStampTierID stampQuality,UIWidget attachTo)
    {
        GameObject stampPrefab = null;

        if (stampQuality == WinStampTierID.Good)
        {
            stampPrefab = NGUITools.AddChild(attachTo.gameObject, PrefabDB.GetPrefab("NGUI Container - Quality Stamp - Good"));
        }
        else if (stampQuality == WinStampTierID.Great)
        {
            stampPrefab = NGUITools.AddChild(attachTo.gameObject, PrefabDB.GetPrefab("NGUI Container - Quality Stamp - Great"));
        }
        else if (stampQuality == WinStampTierID.Epic)
        {
            stampPrefab = NGUITools.AddChild(attachTo.gameObject, PrefabDB.GetPrefab("NGUI Container - Quality Stamp - Epic"));
        }

        if (stampPrefab != null)
        {
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_WinQualityStamps, BundlePlayTypeID.Sequential);
        }
    }

    void Update_Complete_Time_CheckForRecordState()
    {
        if (m_playerTime.Time < Data.BestTime)
        {
            m_timeTallyState = TimeTallySateID.NewTimeRecord;
            m_stateDelay = new Timer(k_win_newRecordStampDelay);
        }
        else
        {
            Update_Complete_Time_TransitionToScores();
        }
    }

    void Update_Complete_Time_RecordStamp()
    {
        if (!m_stateDelay.Going)
        {
            Singleton<InLevel_UIEventHandler>.Instance.Win_NewTimeRecordStamp.alpha = 1;
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_WinNewFastTime);

            Update_Complete_Time_TransitionToScores();
        }
    }

    void Update_Complete_Time_TransitionToScores()
    {
        m_timeTallyState = TimeTallySateID.DelayBeforeTransToPoints;
        m_stateDelay = new Timer(k_win_preTimeTallyDelay);
    }


    void Update_Complete_Time_DelayBeforeTransToPoints()
    {
        if (!m_stateDelay.Going)
        {
            m_completedState = LevelCompleteStateID.PointsTally;
            m_timeTallyState = TimeTallySateID.NONE;
            if (m_hasSpeedBonus)
            {
                m_pointsTallyState = PointsTallyStateID.SpeedBonusTickUp;
            }
            else
            {
                Singleton<InLevel_UIEventHandler>.Instance.Win_Label_SpeedBonusMultiplier.text = "-";
                m_pointsTallyState = PointsTallyStateID.PlayerScoreTickUp;
            }
            m_stateDelay = new Timer(k_win_pointsPreSpeedBonusDelay);
            m_uiTickUpTime.Reset();
            Win_ShowScoreUIChunk();
        }
    }

    /// <summary>
    /// Resets the score panel before the count-up: the previous high score, a dash for the
    /// multiplier, a score of 0 and a hidden new-high-score stamp. Then it shows the container.
    /// </summary>
    void Win_ShowScoreUIChunk()
    {
        Singleton<InLevel_UIEventHandler>.Instance.Win_Label_HighScore.text = Data.HighScore.ToString();
        Singleton<InLevel_UIEventHandler>.Instance.Win_Label_SpeedBonusMultiplier.text = "-";
        Singleton<InLevel_UIEventHandler>.Instance.Win_Label_YourScore.text = "0";
        Singleton<InLevel_UIEventHandler>.Instance.Win_NewHighScoreStamp.alpha = 0;
        Singleton<InLevel_UIEventHandler>.Instance.Win_AllScoreContainer.GetComponent<Component_NGUI_UITransition>().Show();
    }

    void CalculateSpeedMultiplierBonusAndStamp()
    {
        m_hasSpeedBonus = true;
 
        if (m_playerTime.Time >= Data.TimeTarget_Good)
        {
            m_speedBonusMultiplier = 1;
            m_hasSpeedBonus = false;
        }
        else if (m_playerTime.Time <= Data.TimeTarget_Epic)
        {
            m_speedBonusMultiplier = s_speedBonusPointsMutliplierRange.Max;
        }
        else
        {
            float percentOfRange = (m_playerTime.Time - Data.TimeTarget_Epic) / (Data.TimeTarget_Good - Data.TimeTarget_Epic);
            percentOfRange = 1 - percentOfRange;

            m_speedBonusMultiplier = s_speedBonusPointsMutliplierRange.GetValueAtPercentOfRange(percentOfRange);
        }
        
        if(m_playerTime.Time <= Data.TimeTarget_Epic)
        {
            m_speedStamp = WinStampTierID.Epic;
        }
        else if(m_playerTime.Time <= Data.TimeTarget_Great)
        {
            m_speedStamp = WinStampTierID.Great;
        }
        else if(m_playerTime.Time <= Data.TimeTarget_Good)
        {
            m_speedStamp = WinStampTierID.Good;
        }
    }  

    void Update_Complete_Points()
    {
        if (m_pointsTallyState == PointsTallyStateID.SpeedBonusTickUp
         || m_pointsTallyState == PointsTallyStateID.SpeedBonusQualityStamp)
        {
            Update_Complete_Points_SpeedBonus();
        }
        else if (m_pointsTallyState == PointsTallyStateID.PlayerScoreTickUp)
        {
            Update_Complete_Points_PlayerScore();
        }
        else if (m_pointsTallyState == PointsTallyStateID.PlayerScoreQualityStamp)
        {
            Update_Complete_Points_PlayerScoreQualityStamp();
        }
        else if (m_pointsTallyState == PointsTallyStateID.NewHighScoreRecord)
        {
            Update_Complete_Points_NewHighScoreRecord();
        }
        else if (m_pointsTallyState == PointsTallyStateID.WaitForContinueTap)
        {
            Update_Complete_Points_WaitForContinueTap();
        }
        else if (m_pointsTallyState == PointsTallyStateID.NONE)
        {
            GuiManager.ErrorMessage("In Level::Update_Complete_Points() when m_pointsTallyState is NONE. This should not happen.");
        }
        else
        {
            GuiManager.ErrorMessage("In Level::Update_Complete_Points() -- unhandled state: " + m_pointsTallyState);
        }
    }

    void Update_Complete_Points_SpeedBonus()
    {
        if (m_stateDelay.Going)
        {
            return;
        }

        if (m_pointsTallyState == PointsTallyStateID.SpeedBonusTickUp)
        {
        if (m_uiTickUpTime.Going)
        {
            m_uiTickUpTime.Update(Time.deltaTime, true);
            float percentToShow = m_speedBonusMultiplier * m_uiTickUpTime.PercentElapsed;
            percentToShow *= 100;
            string display = ((int)percentToShow).ToString();
            display += "%";

            if (percentToShow > 100)
            {
                display += Globals.GetRepeatedCharacterString('!', (int)(percentToShow / 50 - 1));
            }

            Singleton<InLevel_UIEventHandler>.Instance.Win_Label_SpeedBonusMultiplier.text = display;
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_WinScreenTickUps);
        }
        else
        {
            m_stateDelay = new Timer(k_win_qualityStampDelay);
            m_pointsTallyState = PointsTallyStateID.SpeedBonusQualityStamp;
        }

    }
        else if (m_pointsTallyState == PointsTallyStateID.SpeedBonusQualityStamp)
    {
        if (!m_stateDelay.Going)
        {
            AttachQualityStampTo(m_speedStamp, Singleton<InLevel_UIEventHandler>.Instance.Win_SpeedBonusQualityStampLocator);

            UpdateScoreBasedOnSpeedBonusMutliplier();
            m_stateDelay = new Timer(k_win_qualityStampDelay);
            m_pointsTallyState = PointsTallyStateID.PlayerScoreTickUp;
            m_uiTickUpTime.Reset();
        }
    }
    }

    void UpdateScoreBasedOnSpeedBonusMutliplier()
    {
        int delta = (int)(Points * m_speedBonusMultiplier) - Points;
        UpdatePointsCount(delta,false);
    }

    
    /// <summary>
    /// Counts the displayed score up over m_uiTickUpTime, e.g. 1000 points at 40% elapsed shows
    /// 400. When the count finishes, it picks the score stamp and moves to the stamp step if one
    /// was earned, or straight to the high-score check if not.
    /// </summary>
    void Update_Complete_Points_PlayerScore()
    {
        if (m_stateDelay.Going)
        {
            return;
        }

        if (m_pointsTallyState == PointsTallyStateID.PlayerScoreTickUp)
        {
            if (m_uiTickUpTime.Going)
            {
                m_uiTickUpTime.Update(Time.deltaTime, true);
                int totalPoints = (int)(Points * m_uiTickUpTime.PercentElapsed);
                Singleton<InLevel_UIEventHandler>.Instance.Win_Label_YourScore.text = totalPoints.ToString();

                //poor man's mod function.
                soundSkipper++;
                if (soundSkipper > k_soundSkipFrameCount)
                {
                    soundSkipper -= k_soundSkipFrameCount;
                    Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_WinScreenTickUps);
                }
            }
            else
            {
                Update_Complete_Points_LockInScoreStamp();
                if (m_scoreStamp != WinStampTierID.NONE)
                {
                    m_stateDelay = new Timer(k_win_qualityStampDelay);
                    m_pointsTallyState = PointsTallyStateID.PlayerScoreQualityStamp;
                }
                else
                {
                    Update_Complete_Score_CheckForHighScoreState();
                }
            }
        }

    }

    /// <summary>
    /// Picks the highest tier the score reaches, e.g. Great at 500 would give Great for 700 points
    /// if Epic needs 1000. The score is below Good, m_scoreStamp keeps its earlier value. The level
    /// is reported ended as SUCCESS here, before the player leaves the win screen.
    /// </summary>
    void Update_Complete_Points_LockInScoreStamp()
    {
        if (Points >= Data.ScoreTarget_Epic) { m_scoreStamp = WinStampTierID.Epic; }
        else if (Points >= Data.ScoreTarget_Great) {m_scoreStamp = WinStampTierID.Great;}
        else if (Points >= Data.ScoreTarget_Good) {m_scoreStamp = WinStampTierID.Good;}

        LevelUtils.EndLevel(this, EnumLevelEndStatus.SUCCESS);
    }

    /// <summary>
    /// Data.HighScore still holds the old record here, because stats are locked in only at
    /// ReturnToWorldMap. Beating it shows the new-record stamp, otherwise the tally waits for a
    /// tap.
    /// </summary>
    void Update_Complete_Score_CheckForHighScoreState()
    {
        if (Points > Data.HighScore)
        {
            m_stateDelay = new Timer(k_win_newRecordStampDelay);
            m_pointsTallyState = PointsTallyStateID.NewHighScoreRecord;
        }
        else {m_pointsTallyState = PointsTallyStateID.WaitForContinueTap;}
    }
    void Update_Complete_Points_PlayerScoreQualityStamp()
    {
        if (!m_stateDelay.Going)
        {
            AttachQualityStampTo(m_scoreStamp, Singleton<InLevel_UIEventHandler>.Instance.Win_PlayerScoreQualityStampLocator);
            
            // Points are reported to Track only on this branch, that is only when a score stamp
            // tier was reached.
            Track.LevelWin_Points(Data, Points);

            Update_Complete_Score_CheckForHighScoreState();
        }

    }

    void Update_Complete_Points_NewHighScoreRecord()
    {
        if (!m_stateDelay.Going)
        {
            Singleton<InLevel_UIEventHandler>.Instance.Win_NewHighScoreStamp.alpha = 1;
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_WinNewHighScore);
            m_pointsTallyState = PointsTallyStateID.WaitForContinueTap;
        }
    }

    /// <summary>
    /// A tap hides the time, score and star panels and switches to the bring-home menu. That menu
    /// reuses the win-screen buttons, which SetUpBringHomeMenuState sets up.
    /// </summary>
    void Update_Complete_Points_WaitForContinueTap()
    {
        if (InputManager.MainActionDown)
        {
            m_pointsTallyState = PointsTallyStateID.NONE;
            Singleton<InLevel_UIEventHandler>.Instance.Win_AllTimeContainer.GetComponent<Component_NGUI_UITransition>().Hide();
            Singleton<InLevel_UIEventHandler>.Instance.Win_AllScoreContainer.GetComponent<Component_NGUI_UITransition>().Hide();
            Singleton<InLevel_UIEventHandler>.Instance.Win_Star_Container.SetActive(false);
            m_completedState = LevelCompleteStateID.BringHomeMenu;

            //the bring home menu and win screen use the same buttons with different visibility states. 
            InLevel_UIEventHandler.SetUpBringHomeMenuState();
        }
    }

    /// <summary>
    /// Runs only for home areas. It clears the world button's loot count, then turns any saved
    /// bring-home rewards into one loot orb, reporting the prefab names to analytics as "appear".
    /// </summary>
    void BringHomeItems_CheckForAndDrop()
    {
        if (Data.IsAHomeArea == false) { return; }

        Component_NGUI_LevelLootWorldButton.ClearLevelLootCount();

        SaveData_BringHome loadedData = GGSaveLoad.LoadBringHomeData();

        if (loadedData != null)
        {
            GGAnalyticsHelper.SendRewardClaimEvent(string.Join(",", loadedData.m_drawnObjectsData.Select(e => e.m_prefabName).ToArray()), "appear");
            BringHomeItems_Drop(loadedData.m_drawnObjectsData);
        }
    }

    void BringHomeItems_Drop(System.Collections.Generic.List<SaveData_DrawnObject> loadedObjs)
    {
        // All saved objects go into a single orb, labelled and flagged as a level reward so it is
        // treated differently from ordinary loot.
        DrawnObject lootOrb = Level.CreateLevelLootOrb(loadedObjs);
        lootOrb.SetLabel("Script/Level_OrbRewardsLable");
        lootOrb.CustomLootBundle.IsLevelReward = true;

        DropLevelLootOrb(lootOrb);
    }
	
    //have to increase the scale because they show up at 0.5 in the actual level.
    public static DrawnObject CreateLevelLootOrb(List<SaveData_DrawnObject> loadedObjs)
	{
		DrawnObject chestOrb = LootOrb.Create(loadedObjs);
        chestOrb.ScaleRestingScale(k_win_displayLevelBannerFor);
        chestOrb.RestoreLocalScale();
		return chestOrb;
	}

    public static void DropLevelLootOrb(DrawnObject orb)
	{
		// The particle effect is parented to the orb, so it follows the orb while it moves.
		GameObject particleDrop = Globals.CreateFromPrefab("ParticleRoot_LevelLootOrb");
		particleDrop.transform.parent = orb.transform;
		particleDrop.transform.localPosition = new Vector3(0,.3f,.2f);

		// The orb lands in the meta cell closest to the screen centre, or in any free meta cell
		// when none is found.
		MetaCell metaCell = Singleton<Board>.Instance.GetClosestMetaCellToScreenCenter();
		
		if (metaCell != null)
		{
            Globals.SwoopDropToMetaCell(orb, metaCell, orb.Position2D);
		}
		else
		{
            Globals.SwoopDropToFreeMetaCell(orb);
        }
		
	}

	/// <summary>
	/// The shared delay timer is advanced here before dispatch. Order: SummonOnslaught,
	/// ShowDefeatHeadline after 6s, CameraFade after 5s more, ReturnToWorldMap after the 5s fade.
	/// </summary>
	void Update_Defeat()
    {
        m_stateDelay.Update(Time.deltaTime);

        if (m_defeatedState == LevelDefeatedStateID.NONE)
        {
            GuiManager.ErrorMessage("Should not be in Level::Update_Defeat() when m_defeatedState is set to NONE.");
            return;
        }

        if (m_defeatedState == LevelDefeatedStateID.SummonOnslaught)
        {
            Update_Defeat_SummonOnslaught();
            return;
        }

        if (m_defeatedState == LevelDefeatedStateID.ShowDefeatHeadline)
        {
            Update_Defeat_ShowDefeatHeadline();
            return;
        }

        if (m_defeatedState == LevelDefeatedStateID.CameraFade)
        {
            Update_Defeat_CameraFade();
            return;
        }
        
        else if (m_defeatedState == LevelDefeatedStateID.ReturnToWorldMap)
        {
            Update_Defeat_ReturnToWorldMap();
            return;
        }

        GuiManager.ErrorMessage("Unhandled Level Defeat State: " + m_defeatedState);
    }

    /// <summary>
    /// Runs for a single frame. It schedules the banner, fades music and, for enemy scenarios,
    /// forces a wave of enemies with a camera rumble.
    /// </summary>
    void Update_Defeat_SummonOnslaught()
    {
        m_stateDelay.Set(k_defeat_pauseBeforeDefeatBanner);
        m_defeatedState = LevelDefeatedStateID.ShowDefeatHeadline;

        MusicManager.AudioPlayer.FadeOut(1, 0, false);
        if (Data.HasEnemyScenario)
        {
            // Half of (outer ring cells minus current enemies), clamped to 2 to 12. E.g. 30 ring
            // cells and 4 enemies gives 13, clamped to 12. 7 ring cells and 4 enemies gives 1,
            // raised to 2.
            int numToSpawn = Singleton<Board>.Instance.OutterRingCells.Count - Enemy.Enemies.Count;
            numToSpawn /= 2;
            if (numToSpawn > 12) { numToSpawn = 12; }
            else if (numToSpawn <= 1) { numToSpawn = 2; }

            for (int i = 0; i < numToSpawn; i++)
            {
                Singleton<EnemyDirector>.Instance.ForceAnEnemy();
            }
            
						
            // Only show enemies when level is Defeated when scenario is active
            Tween.ShakeCamera_Defeated();
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Defeated_CameraRumble);
        }
    }

    void Update_Defeat_ShowDefeatHeadline()
    {
        if (!m_stateDelay.Going)
        {
            Singleton<InLevel_UIEventHandler>.Instance.Headline_Defeat.SetActive(true);
            Singleton<InLevel_UIEventHandler>.Instance.Headline_Defeat.GetComponent<UIWidget>().GetComponent<Component_NGUI_UITransition>().Show();
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Defeated_BannerAppears);
            m_stateDelay.Set(k_defeat_pauseBeforeCameraFade);
            m_defeatedState = LevelDefeatedStateID.CameraFade;

            // All summoned monsters go home as soon as the defeat banner appears.
            Update_Instant_UnSummonAll();
        }
    }

    /// <summary>
    /// Unsummons every live, verified monster that has a home level. Returns true if at least one
    /// was unsummoned, which decides whether a reset pauses before exiting.
    /// </summary>
    bool Update_Instant_UnSummonAll()
    {
        bool doneResetting = false;
        foreach (Monster monster in Monster.Monsters)
        {
            if (monster != null && monster.Verify() && monster.m_homeLevelID != string.Empty)
            {
                OwnedMonsterManager.UnSummon(monster);
                doneResetting = true;
            }
        }
        return doneResetting;
    }

    void Update_Defeat_CameraFade()
    {
        if (!m_stateDelay.Going)
        {
            // Starts the fade and waits the same duration, so the level exits only once the screen
            // is fully faded.
            Tween.FadeCameraOut(k_defeat_cameraFade);

            m_stateDelay.Set(k_defeat_cameraFade);
            m_defeatedState = LevelDefeatedStateID.ReturnToWorldMap;
        }
    }

    void Update_Defeat_ReturnToWorldMap()
    {
        if (!m_stateDelay.Going)
        {
            // The loss is counted and the level is ended with LOSE. The exits-without-end counter
            // is cleared before stats are saved, as on the win path.
            Data.TimesLost++;
            LevelUtils.EndLevel(this, EnumLevelEndStatus.LOSE);
            Data.TimesExitedWithoutEnd = 0;
            GGSaveLoad.SaveLevelStats(Data.GetSaveDataObject(), ID);
            Game.Instance.DeleteCurrentLevel = true;
            AndroidBackPathItem.LevelJustWonOrLost(Data.LevelID);

            Game.Instance.Request_LoadWorldMap();
        }
    }

    public static bool LevelSaveFileExists(string levelID)
    {
        return GGSaveLoad.HasGameData(levelID);
    }

    public static string GetSaveFileName(string levelID)
    {
        return (levelID + ".txt");
    }

    public static string GetBackupSaveFileName(string levelID)
    {
        return (levelID + "_BACKUP.txt");
    }

    public static void DeleteSaveFileAndBackup(string levelID)
    {
        GGSaveLoad.ClearLevelData(levelID);
    }

    public static bool IsSaveFileMapVersionCurrent(string levelID)
    {
        // GetSaveFileMapVersion_IfSaveExists returns -1 when there is no save, so a missing save
        // counts as out of date unless the data version is also -1.
        int saveFileVersion = GetSaveFileMapVersion_IfSaveExists(levelID);

        int dataFileVersion = LevelDataManager.LevelData[levelID].MapVersion;

        if (saveFileVersion != dataFileVersion)
        {
            return false;
        }

        return true;
    }

    public static int GetMostCurrentMapVersionNumber(string levelID)
    {
        return LevelDataManager.LevelData[levelID].MapVersion;
    }


    /// <summary>
    /// Returns null for non-home levels. Otherwise it refreshes the HomeStats object stored on Data
    /// from the live board, monsters and score, and returns that same object rather than a copy.
    /// </summary>
    public SaveData_HomeStats GetHomeStatsSaveDataObject()
    {
        if (!Data.IsAHomeArea)
        {
            GuiManager.ErrorMessage("Trying to save Home Stats, but this isn't a home level.");
            return null;
        }

        if (Data.HomeStats == null) {Data.HomeStats = new SaveData_HomeStats();}

        Data.HomeStats.m_dragonPower = DrawnObject.TotalDragonPower;
        Singleton<Board>.Instance.SetLandHealthStats(out Data.HomeStats.m_unhealedLand, out Data.HomeStats.m_healedLand, out Data.HomeStats.m_fogTilesLeft);
        Data.HomeStats.m_runningScore = Points;
        Monster.SetBestDragons(out Data.HomeStats.m_bestDragon1, out Data.HomeStats.m_bestDragon2, out Data.HomeStats.m_bestDragon3);
        Data.HomeStats.m_starsEarned = Data.GoalsCompleteInAllChains;

        return Data.HomeStats;
    }

    /// <summary>
    /// Still builds the object for levels that do not save, after showing the error. The save holds
    /// points, board, drawn objects, camera, every star goal, play time, enemy director (only when
    /// the scenario exists), completion flags, challenge timing and the asset map version.
    /// </summary>
    public SaveData_Level GetSaveDataObject()
    {
        if (!Data.Saves)
        {
            GuiManager.ErrorMessage("Requesting Save Data Object for level that does not save: " + Data.LevelID);
        }

        SaveData_Level saveData = new SaveData_Level();
        saveData.m_mapVersion = Data.MapVersion;
        saveData.m_currentPoints = Points;
        saveData.m_boardData = Singleton<Board>.Instance.GetSaveDataObject();
        saveData.m_drawnObjectsData = DrawnObject.GetSaveDataForAllDrawnObjects();
        saveData.m_cameraData = CameraManager.Instance.GetSaveDataObject();

        saveData.m_goals = new List<SaveData_Goal>();

        // All star goals are saved, not just the active set. InitWithSaveFileData matches them
        // back by local ID.
        foreach (Goal goal in Data.AllStarGoals)
        {
           saveData.m_goals.Add(goal.GetSaveDataObject());
        }

        saveData.m_playTimeData = m_playerTime.GetSaveDataObject();

        saveData.m_enemyDirector_exists = Data.HasEnemyScenario;
        if (saveData.m_enemyDirector_exists)
        {
            saveData.m_enemyDirector = Singleton<EnemyDirector>.Instance.GetSaveDataObject();
        }

        saveData.m_rewardsSavedToFile = RewardsSavedToFile;
        saveData.m_levelComplete = LevelComplete;

        // challenge level data
        saveData.m_timeRemaining = Singleton<GGChallengeLevelController>.Instance.TimeLeftInSeconds;
        saveData.m_numTimePurchases = Singleton<GGChallengeLevelController>.Instance.NumPurchasesMade;

        // level asset versioning 
        AssetMapObject assetMap = AssetMap.GetAssetMapFromResources();
        if (assetMap != null)
        {
            saveData.m_assetMapVersion = assetMap.version.ToString();
        }

        return saveData;
    }

    void LoadSaveFileIntoMemoryIfExists()
    {
        // Sets the shared loaded data to null when no save exists. The later constructor steps
        // check for that null.
        SaveData_Level.CurrentLoadedData = LoadSaveFileWithID(ID);
    }

    public static SaveData_Level LoadSaveFileWithID(string id)
    {
        return GGSaveLoad.LoadLevelData(id);
    }

    public static int GetSaveFileMapVersion_IfSaveExists(string levelID)
    {
        var levelSaveVersion = GGSaveLoad.LoadLevelVersion(levelID);
        // -1 when there is no saved version record.
        return levelSaveVersion?.version ?? -1;
    }

    void InitWithSaveFileData()
    {
        // Without a save, the level starts with the defaults set in the field initializers.
        if (SaveData_Level.CurrentLoadedData == null)
        {
            return;
        }

        //requires the completely loaded save, so has to come after our load task
        Singleton<GGChallengeLevelController>.Instance.SetSavedData(SaveData_Level.CurrentLoadedData.m_timeRemaining, SaveData_Level.CurrentLoadedData.m_numTimePurchases);

        // Points are restored directly, without UpdatePointsCount, so no goal score update fires
        // here.
        Points = SaveData_Level.CurrentLoadedData.m_currentPoints;
        if (SaveData_Level.CurrentLoadedData.m_cameraData != null)
        {
            CameraManager.Instance.InitFromSaveData(SaveData_Level.CurrentLoadedData.m_cameraData);
        }

        foreach (SaveData_Goal goalData in SaveData_Level.CurrentLoadedData.m_goals)
        {
            TryInitLevelGoal(goalData);
        }
        // Runs after every goal is restored, so the active goal set is chosen from the saved
        // progress.
        Data.TryUpdateActiveGoalSetIfChainsExist();

        // Replaces the zero timer, so play time continues from the saved total.
        m_playerTime = new Timer(SaveData_Level.CurrentLoadedData.m_playTimeData);

        if (SaveData_Level.CurrentLoadedData.m_enemyDirector_exists)
        {
            Singleton<EnemyDirector>.Instance.InitFromSaveData(SaveData_Level.CurrentLoadedData.m_enemyDirector);
        }

        // These two flags decide ReloadIntoLevelAllowed when LoadComplete_StartPlaying runs.
        RewardsSavedToFile = SaveData_Level.CurrentLoadedData.m_rewardsSavedToFile;
        LevelComplete = SaveData_Level.CurrentLoadedData.m_levelComplete;
    }

    private void TryInitLevelGoal(SaveData_Goal goalData)
    {
        // Saved goals whose local ID no longer exists in the level data are ignored instead of
        // throwing.
        if (Data.AllGoalsIDMap != null && Data.AllGoalsIDMap.ContainsKey(goalData.m_localID))
        {
            Data.AllGoalsIDMap[goalData.m_localID].InitFromSaveData(goalData);
        }
    }

    /// <summary>
    /// Goal progress is allowed while playing, and during a win only before healing starts (NONE or
    /// PauseBeforeHealDeadLand). Callers that check it get false from HealDeadLand onward and for
    /// every defeat or reset state.
    /// </summary>
    internal bool AllowGoalProgress()
    {
        if (State == LevelStateID.Playing)
        {
            return true;
        }
        if (State == LevelStateID.Complete && (CompletedState == LevelCompleteStateID.NONE || CompletedState == LevelCompleteStateID.PauseBeforeHealDeadLand))
        {
            return true;
        }
        return false;
    }

    public void EndLevel(EnumLevelEndStatus levelEndStatus)
    {
        // Instance shortcut for LevelUtils.EndLevel with this level.
        LevelUtils.EndLevel(this, levelEndStatus);
    }
}
