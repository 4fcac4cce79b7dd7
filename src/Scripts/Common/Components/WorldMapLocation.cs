using UnityEngine;

/// A level's place on the world map: the level it opens, whether the player has unlocked it, and its name label.
public class WorldMapLocation : MonoBehaviour
{
    public string m_levelID = string.Empty;
    public Localization_TextObjectToggler TextToggler_LevelName;

    /// Set by the world map when it lays out the locations; a location that starts visible is unlocked from the start.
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
            return m_unlocked || ( data != null && ( data.StartsVisible || data.TimesWon > 0 ) );
        }
        set { m_unlocked = value; }
    }
}
