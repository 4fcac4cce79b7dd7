/*
 * Keeps summary statistics for the player's home, such as the best dragons, land and fog counts,
 * score and stars, and converts them between a SyncData_HomeStats keyed object and a versioned
 * binary stream. Write always emits Format 2 and then the fields in the exact order Read consumes
 * them, and Read adds fields block by block according to the format. Instances are built empty or
 * from a binary reader; sync data is loaded by calling Import on an existing instance.
 */
using System;
using UnityEngine;
using BrataRen.MergeDragons;

public class SaveData_HomeStats : IBinarySerialization, ISyncObject
{
    public const int Format = 2;

    public string m_bestDragon1 = string.Empty;
    public string m_bestDragon2 = string.Empty;
    public string m_bestDragon3 = string.Empty;
    public int m_dragonPower = 0;
    public int m_unhealedLand = 0;
    public int m_healedLand = 0;
    public int m_fogTilesLeft = 0;
    public int m_runningScore = 0;
    public int m_starsEarned = 0;
    /// <summary>
    /// Starts at 1. A format-1 stream leaves this value and m_bestHomeId at their initializers,
    /// because both are read only from format 2 on.
    /// </summary>
    public int m_homeSleepDiscount = 1;
    public string m_bestHomeId = "MonsterHouse_1";

    public SaveData_HomeStats()
    {
    }

    public SaveData_HomeStats(GGBinaryReader r)
    {
        Read(r);
    }

    public GGSyncObject Export()
    {
        SyncData_HomeStats syncData = new SyncData_HomeStats();
        syncData.SetValue((int)SyncData_HomeStats.Index.DragonPower    , m_dragonPower);
        syncData.SetValue((int)SyncData_HomeStats.Index.UnhealedLand   , m_unhealedLand);
        syncData.SetValue((int)SyncData_HomeStats.Index.HealedLand     , m_healedLand);
        syncData.SetValue((int)SyncData_HomeStats.Index.FogTilesLeft   , m_fogTilesLeft);
        syncData.SetValue((int)SyncData_HomeStats.Index.RunningScore   , m_runningScore);
        syncData.SetValue((int)SyncData_HomeStats.Index.BestDragon1    , m_bestDragon1);
        syncData.SetValue((int)SyncData_HomeStats.Index.BestDragon2    , m_bestDragon2);
        syncData.SetValue((int)SyncData_HomeStats.Index.BestDragon3    , m_bestDragon3);
        syncData.SetValue((int)SyncData_HomeStats.Index.StarsEarned    , m_starsEarned);
        syncData.SetValue((int)SyncData_HomeStats.Index.HomeSleepDis   , m_homeSleepDiscount);
        syncData.SetValue((int)SyncData_HomeStats.Index.BestHomeId      , m_bestHomeId);
        return syncData;
    }

    /// <summary>
    /// Every field is overwritten from the sync object, so the string initializers only hold for an
    /// object that is never imported.
    /// </summary>
    public void Import(GGSyncObject syncData)
    {
        m_dragonPower = syncData.GetInt((int)SyncData_HomeStats.Index.DragonPower);
        m_unhealedLand = syncData.GetInt((int)SyncData_HomeStats.Index.UnhealedLand);
        m_healedLand = syncData.GetInt((int)SyncData_HomeStats.Index.HealedLand);
        m_fogTilesLeft = syncData.GetInt((int)SyncData_HomeStats.Index.FogTilesLeft);
        m_runningScore = syncData.GetInt((int)SyncData_HomeStats.Index.RunningScore);
        m_bestDragon1 = syncData.GetString((int)SyncData_HomeStats.Index.BestDragon1);
        m_bestDragon2 = syncData.GetString((int)SyncData_HomeStats.Index.BestDragon2);
        m_bestDragon3 = syncData.GetString((int)SyncData_HomeStats.Index.BestDragon3);
        m_starsEarned = syncData.GetInt((int)SyncData_HomeStats.Index.StarsEarned);
        m_homeSleepDiscount = syncData.GetInt((int)SyncData_HomeStats.Index.HomeSleepDis);
        m_bestHomeId = syncData.GetString((int)SyncData_HomeStats.Index.BestHomeId);
    }

    public void Write(GGBinaryWriter w)
    {
        // The order here is the stream layout: five ints, three dragon strings, the star count,
        // then the format-2 discount and home id. Moving a line breaks the reading of streams
        // written before the change.
        w.Write(Format);
        w.Write(m_dragonPower);
        w.Write(m_unhealedLand);
        w.Write(m_healedLand);
        w.Write(m_fogTilesLeft);
        w.Write(m_runningScore);
        w.Write(m_bestDragon1);
        w.Write(m_bestDragon2);
        w.Write(m_bestDragon3);
        w.Write(m_starsEarned);
        w.Write(m_homeSleepDiscount);
        w.Write(m_bestHomeId);
    }

    public void Read(GGBinaryReader r)
    {
        int format = r.Read<int>();
        if (format >= 1)
        {
            m_dragonPower = r.Read<int>();
            m_unhealedLand = r.Read<int>();
            m_healedLand = r.Read<int>();
            m_fogTilesLeft = r.Read<int>();
            m_runningScore = r.Read<int>();
            m_bestDragon1 = r.Read<string>();
            m_bestDragon2 = r.Read<string>();
            m_bestDragon3 = r.Read<string>();
            m_starsEarned = r.Read<int>();
        }

        // New fields must be appended after this block, under a higher format, with Format raised
        // to match.
        if(format >= 2)
        {
            m_homeSleepDiscount = r.Read<int>();
            m_bestHomeId = r.Read<string>();
        }
    }
}
