using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// The world map scene: its level locations, the camera place kept in the WORLD_MAP save, the zomblin towers,
/// and entering a level (which costs its energy).
public class WorldMapManager : Singleton<WorldMapManager>
{
    public const string k_zomblinTowerPulsePrefab = "ParticleRoot_ZomblinTowerPulse";

    private static SaveData_Map_World s_saveData = new SaveData_Map_World();

    /// Zomblin towers of the map by id ("camp", "levelrewards", "star", "kala").
    public List<GameObject> m_zomblinTowers = new List<GameObject>();
    public GameObject m_ezraQuestBubble;

    private readonly List<WorldMapLocation> m_locations = new List<WorldMapLocation>();

    #region Save data

    public static void Init()
    {
        s_saveData = new SaveData_Map_World();
    }

    public static void InitFromSaveData( SaveData_Map_World saveData )
    {
        s_saveData = saveData ?? new SaveData_Map_World();
    }

    public static SaveData_Map_World GetSaveDataObject()
    {
        SaveData_Map_World data = new SaveData_Map_World();
        data.m_cameraData = CameraManager.Instance != null ? CameraManager.Instance.GetSaveDataObject() : s_saveData.m_cameraData;
        data.m_mostRecentLevelID = s_saveData.m_mostRecentLevelID;
        return data;
    }

    #endregion

    #region Locations

    public void OnWorldFinishedLoading()
    {
        instance = this;
        m_locations.Clear();
        m_locations.AddRange( FindObjectsOfType<WorldMapLocation>() );
        if( s_saveData.m_cameraData != null && CameraManager.Instance != null )
        {
            CameraManager.Instance.InitFromSaveData( s_saveData.m_cameraData );
        }
        else
        {
            JumpToHighestUnlockedLevel();
        }
        RefreshTowerActiveState();
    }

    public WorldMapLocation GetLocationForLevelID( string levelID )
    {
        return m_locations.FirstOrDefault( l => l != null && l.m_levelID == levelID );
    }

    /// How many levels lead to this one (the first level is 0).
    static int Depth( LevelData data, HashSet<LevelData> seen )
    {
        if( data == null || data.Parents.Count == 0 || !seen.Add( data ) )
        {
            return 0;
        }
        return 1 + data.Parents.Max( p => Depth( p, seen ) );
    }

    /// The furthest level the player has opened (home areas aside).
    public WorldMapLocation GetHighestUnlockedLevel()
    {
        return m_locations.Where( l => l != null && l.Unlocked && l.ActiveLevelData != null && l.ActiveLevelData.IsALevel )
                          .OrderBy( l => Depth( l.ActiveLevelData, new HashSet<LevelData>() ) )
                          .ThenBy( l => l.transform.position.x )
                          .LastOrDefault();
    }

    public void JumpToHighestUnlockedLevel()
    {
        WorldMapLocation location = GetHighestUnlockedLevel();
        if( location != null && CameraManager.Instance != null )
        {
            CameraManager.Instance.CenterAt( location.transform.position.x, location.transform.position.y );
        }
    }

    /// On the second world map the camp opens once any home area's location is open.
    public bool isWorldMapV2CampUnlocked
    {
        get { return m_locations.Any( l => l != null && l.ActiveLevelData != null && l.ActiveLevelData.IsAHomeArea && l.Unlocked ); }
    }

    #endregion

    #region Towers and bubbles

    public void ShowEzraQuestBubble()
    {
        if( m_ezraQuestBubble == null )
        {
            return;
        }
        WorldMapLocation location = GetHighestUnlockedLevel();
        if( location != null )
        {
            m_ezraQuestBubble.transform.position = location.transform.position;
        }
        m_ezraQuestBubble.SetActive( true );
    }

    public void ShootZomblinTowerPulse( string towerID )
    {
        GameObject tower = m_zomblinTowers.FirstOrDefault( t => t != null && t.name.EndsWith( towerID ) );
        if( tower == null || !tower.activeInHierarchy )
        {
            return;
        }
        GameObject pulse = Globals.CreateFromPrefab( k_zomblinTowerPulsePrefab );
        if( pulse != null )
        {
            pulse.transform.position = tower.transform.position;
        }
    }

    /// Towers stand while some open level is still unbeaten.
    public static void RefreshTowerActiveState()
    {
        if( !Exists )
        {
            return;
        }
        WorldMapManager manager = Instance;
        bool anyUnbeaten = manager.m_locations.Any( l => l != null && l.Unlocked && l.ActiveLevelData != null
                                                         && l.ActiveLevelData.IsALevel && !l.ActiveLevelData.EverCompleted );
        foreach( GameObject tower in manager.m_zomblinTowers )
        {
            if( tower != null ) tower.SetActive( anyUnbeaten );
        }
    }

    #endregion

    #region Entering a level

    /// Loads the level when the player has its energy (home areas are free); otherwise shows the soft paywall.
    public static bool TryEnterLevelAndChargeProperEnergyCost( string levelID, bool fromMap,
        Component_NGUI_UITransition transitionerForSoftPaywallItem = null, WorldMapLocation location = null )
    {
        if( string.IsNullOrEmpty( levelID ) || !LevelDataManager.LevelData.ContainsKey( levelID ) )
        {
            GuiManager.ErrorMessage( "Trying to enter a level that has no level data: " + levelID );
            return false;
        }
        LevelData data = LevelDataManager.LevelData[levelID];
        int cost = data.IsAHomeArea ? 0 : data.EnergyCost;
        if( cost > 0 && !Currencies.CanAfford( CurrencyID.Energy, cost ) )
        {
            if( transitionerForSoftPaywallItem != null )
            {
                transitionerForSoftPaywallItem.Show();
            }
            return false;
        }
        if( cost > 0 )
        {
            Currencies.Charge( CurrencyID.Energy, cost );
        }
        s_saveData.m_mostRecentLevelID = levelID;
        if( fromMap && CameraManager.Instance != null )
        {
            s_saveData.m_cameraData = CameraManager.Instance.GetSaveDataObject();
        }
        Game.Instance.LoadLevel( levelID );
        return true;
    }

    #endregion
}
