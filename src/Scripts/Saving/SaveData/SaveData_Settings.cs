/*
 * Carries player settings and a few counters between the running game and storage.
 * GetSaveDataObject snapshots current values from the game's singletons and statics into a new
 * instance. Export/Import and Write/Read move that instance to a sync object or a binary stream.
 * InitSettingsFromSaveData pushes loaded values back into the game. The binary format has grown to
 * version 8, and Read fills fields added after an older file's version with defaults.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.EventsKind2;
using BrataRen.MergeDragons.Saving;
using UnityEngine;


public class SaveData_Settings : BrataRen.MergeDragons.IBinarySerialization, ISyncObject
{
    /// <summary>
    /// Write always emits the newest layout. Any new field must be appended at the end of Write,
    /// read in a new format-gated block at the end of Read, and this number must be raised.
    /// </summary>
    public const int Format = 8;

    public bool m_soundOn;
    public bool m_musicOn;
    public bool m_tutorialOn;
    public bool m_noPurchaseModeOn;
    public float m_performanceVsBatteryRatio;
    public bool m_tapConfirmOn;
    public bool m_campAutonomyOn;
    /// <summary>
    /// The empty-string initializer means a file older than format 5, which never reads a name,
    /// still yields a non-null name.
    /// </summary>
    public string m_playerName = "";
    public int m_rvChaliceWatchCount;
    public long m_rvChaliceWatchTime;
    public int m_rvDragonSleepWatchCount;
    public long m_rvDragonSleepWatchTime;
    public bool m_isPeppeEnabled;
    /// <summary>
    /// This field is private, unlike the rest, so it is reached only through the save methods,
    /// GetSaveDataObject and InitSettingsFromSaveData.
    /// </summary>
    private bool m_preferDragonMerge;

    #region Save/Load stuff

    public SaveData_Settings() { }

    public SaveData_Settings(GGBinaryReader r)
    {
        Read(r);
    }

    public GGSyncObject Export()
    {
        var syncData = new SyncData_Settings();

        // These will be exported regardless if they're default or not
        syncData.SetValue((int)SyncData_Settings.Keys.soundOn, m_soundOn);
        syncData.SetValue((int)SyncData_Settings.Keys.musicOn, m_musicOn);
        syncData.SetValue((int)SyncData_Settings.Keys.tutorialOn, m_tutorialOn);
        syncData.SetValue((int)SyncData_Settings.Keys.noPurchaseModeOn, m_noPurchaseModeOn);
        syncData.SetValue((int)SyncData_Settings.Keys.performanceVsBatteryRatio, m_performanceVsBatteryRatio);
        syncData.SetValue((int)SyncData_Settings.Keys.tapConfirmOn, m_tapConfirmOn);
        syncData.SetValue((int)SyncData_Settings.Keys.campAutonomyOn, m_campAutonomyOn);
        syncData.SetValue((int)SyncData_Settings.Keys.playerName, m_playerName);
        syncData.SetValue((int)SyncData_Settings.Keys.rvChaliceWatchCount, m_rvChaliceWatchCount);
        // The two watch times are long values exported as strings, and Import parses them back
        // with long.TryParse.
        syncData.SetValue((int)SyncData_Settings.Keys.rvChaliceWatchTime, m_rvChaliceWatchTime.ToString());
        syncData.SetValue((int)SyncData_Settings.Keys.rvDragonSleepWatchCount, m_rvDragonSleepWatchCount);
        syncData.SetValue((int)SyncData_Settings.Keys.rvDragonSleepWatchTime, m_rvDragonSleepWatchTime.ToString());
        syncData.SetValue((int)SyncData_Settings.Keys.isPeppeEnabled, m_isPeppeEnabled);
        syncData.SetValue((int)SyncData_Settings.Keys.preferDragonMerge, m_preferDragonMerge);

        return syncData;
    }

    public void Import(GGSyncObject syncData)
    {
        m_soundOn = syncData.GetBool((int)SyncData_Settings.Keys.soundOn);
        m_musicOn = syncData.GetBool((int)SyncData_Settings.Keys.musicOn);
        m_tutorialOn = syncData.GetBool((int)SyncData_Settings.Keys.tutorialOn);
        m_noPurchaseModeOn = syncData.GetBool((int)SyncData_Settings.Keys.noPurchaseModeOn);
        m_performanceVsBatteryRatio = syncData.GetFloat((int)SyncData_Settings.Keys.performanceVsBatteryRatio);
        m_tapConfirmOn = syncData.GetBool((int)SyncData_Settings.Keys.tapConfirmOn);
        m_campAutonomyOn = syncData.GetBool((int)SyncData_Settings.Keys.campAutonomyOn);
        m_playerName = syncData.GetString((int)SyncData_Settings.Keys.playerName);
        m_rvChaliceWatchCount = syncData.GetInt((int)SyncData_Settings.Keys.rvChaliceWatchCount);
        // If the stored string is missing or not a valid long, TryParse sets the field to 0 rather
        // than throwing.
        long.TryParse(syncData.GetString((int)SyncData_Settings.Keys.rvChaliceWatchTime), out m_rvChaliceWatchTime);
        m_rvDragonSleepWatchCount = syncData.GetInt((int)SyncData_Settings.Keys.rvDragonSleepWatchCount);
        long.TryParse(syncData.GetString((int)SyncData_Settings.Keys.rvDragonSleepWatchTime), out m_rvDragonSleepWatchTime);
        m_isPeppeEnabled = syncData.GetBool((int)SyncData_Settings.Keys.isPeppeEnabled);
        m_preferDragonMerge = syncData.GetBool((int)SyncData_Settings.Keys.preferDragonMerge);
    }

    #endregion

    #region Binary Serialization
    
    public void Write(GGBinaryWriter w)
    {
        // The field order here must match the order in which Read consumes them, one format block
        // after another.
        w.Write(Format);
        {
            w.Write(m_soundOn);
            w.Write(m_musicOn);
            w.Write(m_tutorialOn);
            w.Write(m_noPurchaseModeOn);
            w.Write(m_performanceVsBatteryRatio);
            w.Write(m_tapConfirmOn);
            w.Write(m_campAutonomyOn);
            w.Write(m_playerName);
            w.Write(m_rvChaliceWatchCount);
            w.Write(m_rvChaliceWatchTime);
            w.Write(m_rvDragonSleepWatchCount);
            w.Write(m_rvDragonSleepWatchTime);
            w.Write(m_isPeppeEnabled);
            w.Write(m_preferDragonMerge);
        }
    }

    public void Read(GGBinaryReader r)
    {
        int format = r.Read<int>();
        
        if (format >= 1)
        {
            m_soundOn = r.Read<bool>();
            m_musicOn = r.Read<bool>();
            m_tutorialOn = r.Read<bool>();
            m_noPurchaseModeOn = r.Read<bool>();
        }

        if (format >= 2)
        {
            m_performanceVsBatteryRatio = r.Read<float>();
        }
        else
        {
            // default.
            m_performanceVsBatteryRatio = 1f;
        }

        if (format >= 3)
        {
            m_tapConfirmOn = r.Read<bool>();
        }
        else
        {
            // default
            m_tapConfirmOn = false;
        }

        // For example, a format 3 file reads the four flags, the ratio and tap confirm. It then
        // gets camp autonomy on from the default branch and keeps the current player name. The
        // watch counts, times and later flags stay at their prior values.
        if (format >= 4)
        {
            m_campAutonomyOn = r.Read<bool>();
        }
        else
        {
            // Camp autonomy defaults to on for files older than format 4, whereas tap confirm
            // defaults to off.
            m_campAutonomyOn = true;
        }

        if (format >= 5)
        {
            m_playerName = r.Read<string>();
        }

        // The two watch counts and their times arrived together in format 6, so they are read as
        // one block in the same order Write emits them.
        if (format >= 6)
        {
            m_rvChaliceWatchCount = r.Read<int>();
            m_rvChaliceWatchTime = r.Read<long>();
            m_rvDragonSleepWatchCount = r.Read<int>();
            m_rvDragonSleepWatchTime = r.Read<long>();
        }

        if (format >= 7)
        {
            m_isPeppeEnabled = r.Read<bool>();
        }
        
        if (format >= 8)
        {
            m_preferDragonMerge = r.Read<bool>();
        }
    }
    #endregion

    #region Interaction with singletons.

    /// <summary>
    /// Static - Static function that will setup a save data object given any current dependencies. like music or sound are on or not(singleton) 
    /// </summary>
    /// <returns></returns>
    public static SaveData_Settings GetSaveDataObject()
    {
        var ret = new SaveData_Settings();

        // Sound and music are read from their manager singletons, so both must be available when
        // this is called.
        ret.m_soundOn = Singleton<AudioManager>.Instance.IsSoundOn;
        ret.m_musicOn = Singleton<MusicManager>.Instance.IsMusicOn;
        ret.m_tutorialOn = Game.TutorialOn;
        ret.m_noPurchaseModeOn = Game.NoPurchaseModeOn;
        ret.m_performanceVsBatteryRatio = Modal_Battery.GetPerformanceAsFloat();
        ret.m_tapConfirmOn = Game.TapConfirmSettingOn;
        ret.m_campAutonomyOn = Game.CampAutonomyOn;
        ret.m_playerName = GGLeaderboardController.PlayerName;
        ret.m_rvChaliceWatchCount = Game.Instance.player.rvChaliceWatchCount;
        ret.m_rvChaliceWatchTime = Game.Instance.player.rvChaliceWatchTime;
        ret.m_rvDragonSleepWatchCount = Game.Instance.player.rvDragonSleepWatchCount;
        ret.m_rvDragonSleepWatchTime = Game.Instance.player.rvDragonSleepWatchTime;
        ret.m_isPeppeEnabled = Game.Instance.player.isPeppeEnabled;
        // The field mirrors Game.PreferDragonMerge5, and InitSettingsFromSaveData writes it back
        // there.
        ret.m_preferDragonMerge = Game.PreferDragonMerge5;
        return ret;
    }


    /// <summary>
    /// Initialize the singletons from this save data object.
    /// </summary>
    public void InitSettingsFromSaveData()
    {
        // Game.Instance and its player must be ready before this runs, because the watch counters
        // are written straight into them.
        Game.TutorialOn = m_tutorialOn;
        Game.NoPurchaseModeOn = m_noPurchaseModeOn;
        Modal_Battery.InitPerformanceWithFloat(m_performanceVsBatteryRatio);
        Game.TapConfirmSettingOn = m_tapConfirmOn;
        Game.CampAutonomyOn = m_campAutonomyOn;
        Game.PreferDragonMerge5 = m_preferDragonMerge;
        // The count and time are assigned before ResetRvChaliceCount runs, so that call acts on
        // the loaded values; the dragon sleep pair below follows the same order.
        Game.Instance.player.rvChaliceWatchCount = m_rvChaliceWatchCount;
        Game.Instance.player.rvChaliceWatchTime = m_rvChaliceWatchTime;
        Game.Instance.player.ResetRvChaliceCount();
        Game.Instance.player.rvDragonSleepWatchCount = m_rvDragonSleepWatchCount;
        Game.Instance.player.rvDragonSleepWatchTime = m_rvDragonSleepWatchTime;
        Game.Instance.player.ResetRvDragonSleepCount();
        Game.Instance.player.isPeppeEnabled = m_isPeppeEnabled;
        GGLeaderboardController.PlayerName = m_playerName;
    } 

    #endregion
}
