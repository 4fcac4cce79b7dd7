/*
 * Holds one player's save state for a timed event and moves it between three forms: a keyed sync
 * object (Export/Import), a versioned binary stream (Write/Read), and the live fields read by game
 * code. Write always emits Format 3 and then the fields in a fixed order. Read consumes them in
 * that same order inside cumulative format checks, so a stream from an older format fills only the
 * fields it carries and leaves the rest at their initializers. IsEventOver compares the stored end
 * time, held as Unix seconds, against the timer service clock.
 */
using BrataRen.MergeDragons;
using System;
using UnityEngine;
using UnityEngine.Purchasing.MiniJSON;

public class SaveData_Event : ISyncObject
{
    /// <summary>
    /// Version stamped first by Write, which Read uses to decide which blocks follow. Raising it
    /// means appending the new writes at the end of Write and adding a matching "format &gt;="
    /// block at the end of Read.
    /// </summary>
    public const int Format = 3;

    public string            m_eventId;                             // "SkyBlueEvent_1"
    public string            m_eventName            = string.Empty; // "ジェムマラソン"
    public int               m_eventProgress        = 0;            // ユーザが貯めたチャレンジポイント
    public bool              m_hasUserStartedEvent  = false;        // イベントに参加したことがあるのか
    public long              m_timeOfLastFreeGacha  = 0;            // 最後にガチャをして数百秒
    public long              m_timeOfEventEnd       = 0;            // イベントが終了する数百秒
    public bool              m_hasTeaserBeenShown   = false;        // 「近日開催」を見ているかどうか
    public bool              m_hasEventStartedBeenShown = false;    // 「開始中」を見ているかどうか
    public string[]          m_rewardIds; // ["DialogProfile157", "DialogProfile158",...]
    public int[]             m_rewardProgressThresholds;            // (無料報酬の)報酬が設定されているしきい値
    public bool              m_hasUserSeenEventUpSellPopup = false; // 15分間のタイマー上のアップセルポップアップを表示したことがあるのか
    public bool              m_hasUserSeenDoubleOffer      = false; // 無料報酬に対し、ガチャを10回引くオファーを一回見たことがあるのか
    public string            m_eventAtlasName       = null;         // 555イベント
    public string            m_eventIconName        = null;         // イベントサムネイル内のアイコン
    public SaveData_Event()
    {
    }

    public SaveData_Event(GGBinaryReader r)
    {
        Read(r);
    }

    public SaveData_Event(SyncData_Event data)
    {
        Import(data);
    }

    /// <summary>
    /// Converts m_timeOfEventEnd from seconds since 1970-01-01 UTC and compares strictly, so at the
    /// exact end second the event still counts as running. With the default end time of 0 the end
    /// is the epoch itself, so an event that was never given an end time reads as already over.
    /// </summary>
    public bool IsEventOver()
    {
        DateTime currentTime  = GGServices.GetTimerService().UtcNow();
        DateTime timeOfTheEnd = (new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddSeconds(m_timeOfEventEnd);

        return currentTime > timeOfTheEnd;
    }

    /// <summary>
    /// Both long timestamps are sent as decimal strings and read back with GetLong in Import. The
    /// two arrays are packed with GGSyncUtils.SerializeArray and unpacked with TryDeserializeArray.
    /// </summary>
    public GGSyncObject Export()
    {
        SyncData_Event data = new SyncData_Event();
        data.SetValue((int)SyncData_Event.Index.EventId  , m_eventId);
        data.SetValue((int)SyncData_Event.Index.Progress , m_eventProgress);
        data.SetValue((int)SyncData_Event.Index.Enter    , m_hasUserStartedEvent);
        data.SetValue((int)SyncData_Event.Index.Free     , m_timeOfLastFreeGacha.ToString());
        data.SetValue((int)SyncData_Event.Index.End      , m_timeOfEventEnd.ToString());
        data.SetValue((int)SyncData_Event.Index.Teaser   , m_hasTeaserBeenShown);
        data.SetValue((int)SyncData_Event.Index.Started  , m_hasEventStartedBeenShown);
        data.SetValue((int)SyncData_Event.Index.Name     , m_eventName);
        data.SetValue((int)SyncData_Event.Index.Rewards  , GGSyncUtils.SerializeArray(m_rewardIds));
        data.SetValue((int)SyncData_Event.Index.Progs    , GGSyncUtils.SerializeArray(m_rewardProgressThresholds));
        data.SetValue((int)SyncData_Event.Index.UpSlPop  , m_hasUserSeenEventUpSellPopup);
        data.SetValue((int)SyncData_Event.Index.DbOffer  , m_hasUserSeenDoubleOffer);
        data.SetValue((int)SyncData_Event.Index.AtlasName, m_eventAtlasName);
        data.SetValue((int)SyncData_Event.Index.IconName , m_eventIconName);
        return data;
    }

    /// <summary>
    /// A missing name becomes an empty string, and missing or undecodable reward arrays become
    /// empty arrays, so callers can loop over them without null checks. The atlas and icon names
    /// are stored as returned and may be null.
    /// </summary>
    public void Import(GGSyncObject syncData)
    {
        m_eventId                     = syncData.GetString((int)SyncData_Event.Index.EventId);
        m_eventProgress               = syncData.GetInt((int)SyncData_Event.Index.Progress);
        m_hasUserStartedEvent         = syncData.GetBool((int)SyncData_Event.Index.Enter);
        m_timeOfLastFreeGacha         = syncData.GetLong((int)SyncData_Event.Index.Free);
        m_timeOfEventEnd              = syncData.GetLong((int)SyncData_Event.Index.End);
        m_hasTeaserBeenShown          = syncData.GetBool((int)SyncData_Event.Index.Teaser);
        m_hasEventStartedBeenShown    = syncData.GetBool((int)SyncData_Event.Index.Started);
        m_eventName                   = syncData.GetString((int)SyncData_Event.Index.Name) ?? string.Empty;
        m_rewardIds                   = syncData.TryDeserializeArray<string>((int)SyncData_Event.Index.Rewards) ?? new string[] {};
        m_rewardProgressThresholds    = syncData.TryDeserializeArray<int>((int)SyncData_Event.Index.Progs) ?? new int[] {};
        m_hasUserSeenEventUpSellPopup = syncData.GetBool((int)SyncData_Event.Index.UpSlPop);
        m_hasUserSeenDoubleOffer      = syncData.GetBool((int)SyncData_Event.Index.DbOffer);
        m_eventAtlasName              = syncData.GetString((int)SyncData_Event.Index.AtlasName);
        m_eventIconName               = syncData.GetString((int)SyncData_Event.Index.IconName);
    }

    public void Write(GGBinaryWriter w)
    {
        w.Write(Format);
        w.Write(m_eventId);
        w.Write(m_eventProgress);
        w.Write(m_hasUserStartedEvent);
        w.Write(m_timeOfLastFreeGacha);
        w.Write(m_timeOfEventEnd);
        w.Write(m_hasTeaserBeenShown);
        w.Write(m_hasEventStartedBeenShown);
        w.Write(m_eventName);
        // Each array is written as a length followed by its elements. A null array is written as
        // length 0, so after a Read it comes back as an empty array rather than null.
        if (m_rewardIds == null)
        {
            w.Write(0);
        }
        else
        {
            w.Write(m_rewardIds.Length);
            foreach (string rewardId in m_rewardIds)
            {
                w.Write(rewardId);
            }
        }

        // Same layout as the reward ids; for example, thresholds {10, 30} go out as 2, 10, 30.
        if (m_rewardProgressThresholds == null)
        {
            w.Write(0);
        }
        else
        {
            w.Write(m_rewardProgressThresholds.Length);
            foreach (int i in m_rewardProgressThresholds)
            {
                w.Write(i);
            }
        }
        w.Write(m_hasUserSeenEventUpSellPopup);
        w.Write(m_hasUserSeenDoubleOffer);
        // Null and empty names are both written as an empty string, so a reloaded event holds an
        // empty string instead of null when it had no atlas or icon.
        if (!string.IsNullOrEmpty(m_eventAtlasName))
        {
            w.Write(m_eventAtlasName);
        }
        else
        {
            w.Write(string.Empty);
        }
        if (!string.IsNullOrEmpty(m_eventIconName))
        {
            w.Write(m_eventIconName);
        }
        else
        {
            w.Write(string.Empty);
        }

    }

    public void Read(GGBinaryReader r)
    {
        // The blocks are cumulative. A format-2 stream runs the first two blocks and skips the
        // third, so m_eventAtlasName and m_eventIconName keep whatever they held before the call,
        // which is null on a fresh object.
        int format = r.Read<int>();
        if (format >= 1)
        {
            m_eventId              = r.Read<string>();
            m_eventProgress        = r.Read<int>();
            m_hasUserStartedEvent  = r.Read<bool>();
            m_timeOfLastFreeGacha  = r.Read<long>();
            m_timeOfEventEnd       = r.Read<long>();
            m_hasTeaserBeenShown   = r.Read<bool>();
            m_hasEventStartedBeenShown = r.Read<bool>();
        }
        if (format >= 2)
        {
            m_eventName = r.Read<string>();
            // Each array is read as a count followed by that many elements, mirroring Write. A
            // count of 0 yields an empty array.
            int rewardIdLength = r.Read<int>();
            m_rewardIds = new string[rewardIdLength];
            for (var i = 0; i < rewardIdLength; i++)
            {
                m_rewardIds[i] = r.Read<string>();
            }

            int thresholdLength = r.Read<int>();
            m_rewardProgressThresholds = new int[thresholdLength];
            for (var i = 0; i < thresholdLength; i++)
            {
                m_rewardProgressThresholds[i] = r.Read<int>();
            }
            m_hasUserSeenEventUpSellPopup = r.Read<bool>();
            m_hasUserSeenDoubleOffer      = r.Read<bool>();
        }
        if (format >= 3)
        {
            m_eventAtlasName = r.Read<string>();
            m_eventIconName  = r.Read<string>();
        }
    }
}
