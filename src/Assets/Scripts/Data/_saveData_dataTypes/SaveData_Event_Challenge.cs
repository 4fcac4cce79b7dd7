/*
 * Stores the save state for a leaderboard challenge event and converts it between a keyed sync
 * object (Export/Import) and a versioned binary stream (Write/Read). Write always emits Format 2
 * and then the fields in the order Read expects, and Read fills them block by block according to
 * the format. IsEventOver checks the end time, held as Unix seconds, against the timer service
 * clock.
 */
using BrataRen.MergeDragons;
using System;
using UnityEngine;
using UnityEngine.Purchasing.MiniJSON;

public class SaveData_Event_Challenge : ISyncObject
{
    public const int Format = 2;

    public string m_leaderboardKey;
    public bool m_hasPlayerEnteredEvent = false;
    public long m_timeOfEventEnd;
    public bool m_hasPlayerReceivedFinalReward;
    public string m_rawJson;
    /// <summary>
    /// Starts at -1 and stays there when a format-1 stream is loaded, because the score is only
    /// read from format 2 on.
    /// </summary>
    public int  m_cumulativeScore = -1;

    public SaveData_Event_Challenge()
    {
    }

    public SaveData_Event_Challenge(GGBinaryReader r)
    {
        Read(r);
    }

    public SaveData_Event_Challenge(SyncData_EventChallange data)
    {
        Import(data);
    }

    /// <summary>
    /// Only a time strictly later than the end counts as over. An end time of 0 maps to the 1970
    /// epoch and so reads as over.
    /// </summary>
    public bool IsEventOver()
    {
        DateTime currentTime = GGServices.GetTimerService().UtcNow();
        DateTime timeOfTheEnd = (new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddSeconds(m_timeOfEventEnd);

        return currentTime > timeOfTheEnd;
    }

    public GGSyncObject Export()
    {
        SyncData_EventChallange data = new SyncData_EventChallange();
        data.SetValue((int)SyncData_EventChallange.Index.LeaderboardKey, m_leaderboardKey);
        data.SetValue((int)SyncData_EventChallange.Index.HasPlayerEnteredEvent, m_hasPlayerEnteredEvent);
        // The end time is sent as a decimal string and read back with GetLong in Import.
        data.SetValue((int)SyncData_EventChallange.Index.TimeOfEventEnd, m_timeOfEventEnd.ToString());
        data.SetValue((int)SyncData_EventChallange.Index.HasPlayerReceivedFinalReward, m_hasPlayerReceivedFinalReward);
        data.SetValue((int)SyncData_EventChallange.Index.RawLeaderboardJson, m_rawJson);
        data.SetValue((int)SyncData_EventChallange.Index.CumulativeScore, m_cumulativeScore); // EventBrawl.セーブデータへの登録
        return data;
    }

    public void Import(GGSyncObject syncData)
    {
        m_leaderboardKey = syncData.GetString((int)SyncData_EventChallange.Index.LeaderboardKey);
        m_hasPlayerEnteredEvent = syncData.GetBool((int)SyncData_EventChallange.Index.HasPlayerEnteredEvent);
        m_timeOfEventEnd = syncData.GetLong((int)SyncData_EventChallange.Index.TimeOfEventEnd);
        m_hasPlayerReceivedFinalReward = syncData.GetBool((int)SyncData_EventChallange.Index.HasPlayerReceivedFinalReward);
        m_rawJson = syncData.GetString((int)SyncData_EventChallange.Index.RawLeaderboardJson);
        m_cumulativeScore = syncData.GetInt((int)SyncData_EventChallange.Index.CumulativeScore); // EventBrawl.セーブデータへの登録
    }

    public void Write(GGBinaryWriter w)
    {
        w.Write(Format);
        w.Write(m_leaderboardKey);
        w.Write(m_hasPlayerEnteredEvent);
        w.Write(m_timeOfEventEnd);
        w.Write(m_hasPlayerReceivedFinalReward);
        w.Write(m_rawJson);
        // Written last to match the format-2 block in Read. Any new field must go after it, under
        // a new format check.
        w.Write(m_cumulativeScore);
    }

    public void Read(GGBinaryReader r)
    {
        int format = r.Read<int>();
        if (format >= 1)
        {
            m_leaderboardKey = r.Read<string>();
            m_hasPlayerEnteredEvent = r.Read<bool>();
            m_timeOfEventEnd = r.Read<long>();
            m_hasPlayerReceivedFinalReward = r.Read<bool>();
            m_rawJson = r.Read<string>();
        }
        if(format >= 2)
        {
            m_cumulativeScore = r.Read<int>();
        }
    }
}
