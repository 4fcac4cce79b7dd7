using System.Collections.Generic;
using BrataRen.MergeDragons;
using UnityEngine;

// One object on a board (or carried, owned, held as loot): what it is, where, and the state of its components.
// Sync keys: SyncData_DrawnObject.Keys.
public class SaveData_DrawnObject : ISyncObject
{
    public const int Format = 1;

    public ulong m_guid;
    public string m_prefabName = string.Empty;
    public Vector3 m_position;
    public int m_tapsLeft;
    public int m_startingTaps;
    public bool m_onTapCostPaid;
    public bool m_exists_tapRechargeTimer;
    public SaveData_Timer m_tapRechargeTimer;
    public int m_harvestChargesLeft;
    public int m_startingHarvestCharges;
    public bool m_exists_deathTimer;
    public SaveData_Timer m_deathTimer;
    public bool m_exists_customLootBundle;
    public SaveData_LootBundle m_customLootData;
    public int m_spawnChargesLeft;
    public int m_dynamicStrength;
    public bool m_exists_objectLabel;
    public SaveData_ObjectLabelComponent m_objectLabel;
    public bool m_exists_monsterData;
    public SaveData_Monster m_monsterData;
    public bool m_exists_enemyNexus;
    public SaveData_EnemyNexus m_enemyNexus;
    public bool m_exists_monsterHome;
    public SaveData_MonsterHome m_monsterHomeComponent;
    public int m_hitpoints;
    public bool m_isBeingCarried;
    public bool m_wasDeadWhenSaved;
    public string m_alarmBonusID = string.Empty;
    public long m_alarmBonusStartTime;
    public int m_widthInTiles = 1;
    public int m_heightInTiles = 1;
    public bool m_requiresCellPlacement = true;
    public bool m_isOriginalObjectInitialized;

    public SaveData_DrawnObject() { }
    public SaveData_DrawnObject(GGBinaryReader r) { Read(r); }
    public SaveData_DrawnObject(SyncData_DrawnObject syncData) { Import(syncData); }

    // The definition of this object's prefab, or null when the prefab is not (or no longer) defined.
    public MatchObjectDefinition Definition
    {
        get
        {
            MatchObjectDefinition def;
            return m_prefabName != null && MatchObjectDefinition.Definitions.TryGetValue(m_prefabName, out def) ? def : null;
        }
    }

    public bool IsValid()
    {
        return m_guid != 0 && !string.IsNullOrEmpty(m_prefabName) && Definition != null;
    }

    public MatchObjectDefinition GetDefIfValid()
    {
        return IsValid() ? Definition : null;
    }

    // A saved object must carry a guid (other saves, e.g. the homes' sleeper lists, refer to it).
    public static bool ValidateDrawnObjectGuid(GGSyncObject syncData)
    {
        if (syncData == null || !syncData.ContainsKey((int)SyncData_DrawnObject.Keys.Guid)) return false;
        try { return syncData.GetULong((int)SyncData_DrawnObject.Keys.Guid) != 0; }
        catch (System.Exception) { return false; }
    }

    #region Save/Load stuff

    public GGSyncObject Export()
    {
        var d = new SyncData_DrawnObject();
        d.SetValue((int)SyncData_DrawnObject.Keys.Version, Format);
        d.SetValue((int)SyncData_DrawnObject.Keys.Guid, m_guid.ToString());
        d.SetValue((int)SyncData_DrawnObject.Keys.PrefabName, m_prefabName);
        var position = new GGSyncObject();
        position.SetValue(0, m_position.x);
        position.SetValue(1, m_position.y);
        position.SetValue(2, m_position.z);
        d.SetValue((int)SyncData_DrawnObject.Keys.Position, position);
        d.SetValue((int)SyncData_DrawnObject.Keys.TapsLeft, m_tapsLeft);
        d.SetValue((int)SyncData_DrawnObject.Keys.StartingTaps, m_startingTaps);
        d.SetValue((int)SyncData_DrawnObject.Keys.TapCostPaid, m_onTapCostPaid);
        if (m_exists_tapRechargeTimer && m_tapRechargeTimer != null) d.SetValue((int)SyncData_DrawnObject.Keys.TapRechargeTimer, m_tapRechargeTimer.Export());
        d.SetValue((int)SyncData_DrawnObject.Keys.HarvestChargesLeft, m_harvestChargesLeft);
        d.SetValue((int)SyncData_DrawnObject.Keys.StartingHarvestCharges, m_startingHarvestCharges);
        if (m_exists_deathTimer && m_deathTimer != null) d.SetValue((int)SyncData_DrawnObject.Keys.DeathTimer, m_deathTimer.Export());
        if (m_customLootData != null) d.SetValue((int)SyncData_DrawnObject.Keys.CustomLootData, m_customLootData.Export());
        d.SetValue((int)SyncData_DrawnObject.Keys.SpawnChargesLeft, m_spawnChargesLeft);
        d.SetValue((int)SyncData_DrawnObject.Keys.DynamicStrength, m_dynamicStrength);
        if (m_exists_objectLabel && m_objectLabel != null) d.SetValue((int)SyncData_DrawnObject.Keys.ObjectLabel, m_objectLabel.Export());
        if (m_exists_monsterData && m_monsterData != null) d.SetValue((int)SyncData_DrawnObject.Keys.MonsterData, m_monsterData.Export());
        if (m_exists_enemyNexus && m_enemyNexus != null) d.SetValue((int)SyncData_DrawnObject.Keys.EnemyNexus, m_enemyNexus.Export());
        if (m_exists_monsterHome && m_monsterHomeComponent != null) d.SetValue((int)SyncData_DrawnObject.Keys.MonsterHome, m_monsterHomeComponent.Export());
        d.SetValue((int)SyncData_DrawnObject.Keys.Hitpoints, m_hitpoints);
        d.SetValue((int)SyncData_DrawnObject.Keys.IsBeingCarried, m_isBeingCarried);
        d.SetValue((int)SyncData_DrawnObject.Keys.WasDeadWhenSaved, m_wasDeadWhenSaved);
        d.SetValue((int)SyncData_DrawnObject.Keys.AlarmBonusID, m_alarmBonusID ?? string.Empty);
        d.SetValue((int)SyncData_DrawnObject.Keys.AlarmBonusStartTime, m_alarmBonusStartTime.ToString());
        d.SetValue((int)SyncData_DrawnObject.Keys.WidthInTiles, m_widthInTiles);
        d.SetValue((int)SyncData_DrawnObject.Keys.HeightInTiles, m_heightInTiles);
        d.SetValue((int)SyncData_DrawnObject.Keys.RequiresCellPlacement, m_requiresCellPlacement);
        d.SetValue((int)SyncData_DrawnObject.Keys.IsOriginalObjectInitialized, m_isOriginalObjectInitialized);
        return d;
    }

    public void Import(GGSyncObject s)
    {
        m_guid = s.ContainsKey((int)SyncData_DrawnObject.Keys.Guid) ? s.GetULong((int)SyncData_DrawnObject.Keys.Guid) : 0;
        m_prefabName = s.ContainsKey((int)SyncData_DrawnObject.Keys.PrefabName) ? s.GetString((int)SyncData_DrawnObject.Keys.PrefabName) : string.Empty;
        GGSyncObject position;
        m_position = s.TryGetSyncObject((int)SyncData_DrawnObject.Keys.Position, out position) && position != null && position.ContainsKey(2)
            ? new Vector3(position.GetFloat(0), position.GetFloat(1), position.GetFloat(2)) : Vector3.zero;
        m_tapsLeft = GetInt(s, SyncData_DrawnObject.Keys.TapsLeft);
        m_startingTaps = GetInt(s, SyncData_DrawnObject.Keys.StartingTaps);
        m_onTapCostPaid = GetBool(s, SyncData_DrawnObject.Keys.TapCostPaid);
        SyncData_Timer timer;
        m_exists_tapRechargeTimer = s.TryGetSyncObject((int)SyncData_DrawnObject.Keys.TapRechargeTimer, out timer) && timer != null;
        m_tapRechargeTimer = m_exists_tapRechargeTimer ? new SaveData_Timer(timer) : null;
        m_harvestChargesLeft = GetInt(s, SyncData_DrawnObject.Keys.HarvestChargesLeft);
        m_startingHarvestCharges = GetInt(s, SyncData_DrawnObject.Keys.StartingHarvestCharges);
        m_exists_deathTimer = s.TryGetSyncObject((int)SyncData_DrawnObject.Keys.DeathTimer, out timer) && timer != null;
        m_deathTimer = m_exists_deathTimer ? new SaveData_Timer(timer) : null;
        SyncData_LootBundle loot;
        m_exists_customLootBundle = s.TryGetSyncObject((int)SyncData_DrawnObject.Keys.CustomLootData, out loot) && loot != null;
        m_customLootData = m_exists_customLootBundle ? new SaveData_LootBundle(loot) : null;
        m_spawnChargesLeft = GetInt(s, SyncData_DrawnObject.Keys.SpawnChargesLeft);
        m_dynamicStrength = GetInt(s, SyncData_DrawnObject.Keys.DynamicStrength);
        SyncData_ObjectLabelComponent label;
        m_exists_objectLabel = s.TryGetSyncObject((int)SyncData_DrawnObject.Keys.ObjectLabel, out label) && label != null;
        m_objectLabel = m_exists_objectLabel ? new SaveData_ObjectLabelComponent(label) : null;
        SyncData_Monster monster;
        m_exists_monsterData = s.TryGetSyncObject((int)SyncData_DrawnObject.Keys.MonsterData, out monster) && monster != null;
        m_monsterData = m_exists_monsterData ? new SaveData_Monster(monster) : null;
        SyncData_EnemyNexus nexus;
        m_exists_enemyNexus = s.TryGetSyncObject((int)SyncData_DrawnObject.Keys.EnemyNexus, out nexus) && nexus != null;
        m_enemyNexus = m_exists_enemyNexus ? new SaveData_EnemyNexus(nexus) : null;
        SyncData_MonsterHome home;
        m_exists_monsterHome = s.TryGetSyncObject((int)SyncData_DrawnObject.Keys.MonsterHome, out home) && home != null;
        m_monsterHomeComponent = m_exists_monsterHome ? new SaveData_MonsterHome(home) : null;
        m_hitpoints = GetInt(s, SyncData_DrawnObject.Keys.Hitpoints);
        m_isBeingCarried = GetBool(s, SyncData_DrawnObject.Keys.IsBeingCarried);
        m_wasDeadWhenSaved = GetBool(s, SyncData_DrawnObject.Keys.WasDeadWhenSaved);
        m_alarmBonusID = s.ContainsKey((int)SyncData_DrawnObject.Keys.AlarmBonusID) ? s.GetString((int)SyncData_DrawnObject.Keys.AlarmBonusID) : string.Empty;
        m_alarmBonusStartTime = s.ContainsKey((int)SyncData_DrawnObject.Keys.AlarmBonusStartTime) ? s.GetLong((int)SyncData_DrawnObject.Keys.AlarmBonusStartTime) : 0;
        m_widthInTiles = s.ContainsKey((int)SyncData_DrawnObject.Keys.WidthInTiles) ? GetInt(s, SyncData_DrawnObject.Keys.WidthInTiles) : 1;
        m_heightInTiles = s.ContainsKey((int)SyncData_DrawnObject.Keys.HeightInTiles) ? GetInt(s, SyncData_DrawnObject.Keys.HeightInTiles) : 1;
        m_requiresCellPlacement = !s.ContainsKey((int)SyncData_DrawnObject.Keys.RequiresCellPlacement) || GetBool(s, SyncData_DrawnObject.Keys.RequiresCellPlacement);
        m_isOriginalObjectInitialized = GetBool(s, SyncData_DrawnObject.Keys.IsOriginalObjectInitialized);
    }

    static int GetInt(GGSyncObject s, SyncData_DrawnObject.Keys key)
    {
        return s.ContainsKey((int)key) ? s.GetInt((int)key) : 0;
    }

    static bool GetBool(GGSyncObject s, SyncData_DrawnObject.Keys key)
    {
        return s.ContainsKey((int)key) && s.GetBool((int)key);
    }

    #endregion

    #region Binary Serialization

    public void Write(GGBinaryWriter w)
    {
        // changelog:
        // format 1: initial.
        w.Write(Format);
        w.Write(m_guid);
        w.Write(m_prefabName ?? string.Empty);
        w.Write(m_position);
        w.Write(m_tapsLeft);
        w.Write(m_startingTaps);
        w.Write(m_onTapCostPaid);
        w.Write(m_exists_tapRechargeTimer && m_tapRechargeTimer != null);
        if (m_exists_tapRechargeTimer && m_tapRechargeTimer != null) m_tapRechargeTimer.Write(w);
        w.Write(m_harvestChargesLeft);
        w.Write(m_startingHarvestCharges);
        w.Write(m_exists_deathTimer && m_deathTimer != null);
        if (m_exists_deathTimer && m_deathTimer != null) m_deathTimer.Write(w);
        w.Write(m_customLootData != null);
        if (m_customLootData != null) m_customLootData.Write(w);
        w.Write(m_spawnChargesLeft);
        w.Write(m_dynamicStrength);
        w.Write(m_exists_objectLabel && m_objectLabel != null);
        if (m_exists_objectLabel && m_objectLabel != null) m_objectLabel.Write(w);
        w.Write(m_exists_monsterData && m_monsterData != null);
        if (m_exists_monsterData && m_monsterData != null) m_monsterData.Write(w);
        w.Write(m_exists_enemyNexus && m_enemyNexus != null);
        if (m_exists_enemyNexus && m_enemyNexus != null) m_enemyNexus.Write(w);
        w.Write(m_exists_monsterHome && m_monsterHomeComponent != null);
        if (m_exists_monsterHome && m_monsterHomeComponent != null) m_monsterHomeComponent.Write(w);
        w.Write(m_hitpoints);
        w.Write(m_isBeingCarried);
        w.Write(m_wasDeadWhenSaved);
        w.Write(m_alarmBonusID ?? string.Empty);
        w.Write(m_alarmBonusStartTime);
        w.Write(m_widthInTiles);
        w.Write(m_heightInTiles);
        w.Write(m_requiresCellPlacement);
        w.Write(m_isOriginalObjectInitialized);
    }

    public void Read(GGBinaryReader r)
    {
        int format = r.Read<int>();
        if (format < 1)
        {
            GuiManager.ErrorMessage("Unsupported save format (" + format + ") when loading: " + this);
            return;
        }
        m_guid = r.Read<ulong>();
        m_prefabName = r.Read<string>();
        m_position = r.Read<Vector3>();
        m_tapsLeft = r.Read<int>();
        m_startingTaps = r.Read<int>();
        m_onTapCostPaid = r.Read<bool>();
        m_exists_tapRechargeTimer = r.Read<bool>();
        if (m_exists_tapRechargeTimer) m_tapRechargeTimer = new SaveData_Timer(r);
        m_harvestChargesLeft = r.Read<int>();
        m_startingHarvestCharges = r.Read<int>();
        m_exists_deathTimer = r.Read<bool>();
        if (m_exists_deathTimer) m_deathTimer = new SaveData_Timer(r);
        m_exists_customLootBundle = r.Read<bool>();
        if (m_exists_customLootBundle) m_customLootData = new SaveData_LootBundle(r);
        m_spawnChargesLeft = r.Read<int>();
        m_dynamicStrength = r.Read<int>();
        m_exists_objectLabel = r.Read<bool>();
        if (m_exists_objectLabel) m_objectLabel = new SaveData_ObjectLabelComponent(r);
        m_exists_monsterData = r.Read<bool>();
        if (m_exists_monsterData) m_monsterData = new SaveData_Monster(r);
        m_exists_enemyNexus = r.Read<bool>();
        if (m_exists_enemyNexus) m_enemyNexus = new SaveData_EnemyNexus(r);
        m_exists_monsterHome = r.Read<bool>();
        if (m_exists_monsterHome) m_monsterHomeComponent = new SaveData_MonsterHome(r);
        m_hitpoints = r.Read<int>();
        m_isBeingCarried = r.Read<bool>();
        m_wasDeadWhenSaved = r.Read<bool>();
        m_alarmBonusID = r.Read<string>();
        m_alarmBonusStartTime = r.Read<long>();
        m_widthInTiles = r.Read<int>();
        m_heightInTiles = r.Read<int>();
        m_requiresCellPlacement = r.Read<bool>();
        m_isOriginalObjectInitialized = r.Read<bool>();
    }

    #endregion
}
