using UnityEngine;

/// A level's place on the world map: the level it opens, whether the player has unlocked it, and its name label.
public class WorldMapLocation : MonoBehaviour
{
    public string m_levelID = string.Empty;
    public Localization_TextObjectToggler TextToggler_LevelName;

    /// Forces the location open (cheats, events); otherwise it follows the level data.
    public bool m_unlocked;

    public LevelData ActiveLevelData
    {
        get
        {
            if( string.IsNullOrEmpty( m_levelID ) || !LevelDataManager.LevelData.ContainsKey( m_levelID ) )
            {
                return null;
            }
            return LevelDataManager.LevelData[m_levelID];
        }
    }

    public bool Unlocked
    {
        get
        {
            LevelData data = ActiveLevelData;
            bool forced = m_unlocked || WorldMap_UIEventHandler.AllLevelsUnlocked;
            if( forced || data == null )
            {
                return forced;
            }
            // a level opens when it starts visible, was won, or a level that unlocks it was won
            return data.StartsVisible || data.EverCompleted || data.Parents.Exists( p => p.EverCompleted );
        }
        set { m_unlocked = value; }
    }

    /// The level's name on the map (the level panel shows it too), named again when the language changes (I2's localize event).
    void Start()
    {
        SetLevelName();
        I2.Loc.LocalizationManager.OnLocalizeEvent += SetLevelName;
    }

    void OnDestroy()
    {
        I2.Loc.LocalizationManager.OnLocalizeEvent -= SetLevelName;
    }

    void SetLevelName()
    {
        if( TextToggler_LevelName != null && ActiveLevelData != null )
        {
            TextToggler_LevelName.SetText( ActiveLevelData.NameOnMap, null, null );
        }
    }

    /// Tapped on the map (NGUI's click on the place): the level's info panel opens on it, once the level is open.
    void OnClick()
    {
        if( Unlocked ) WorldMap_UIEventHandler.Instance.LevelInfoPanelScript.ShowForLevel( m_levelID );
    }
}
