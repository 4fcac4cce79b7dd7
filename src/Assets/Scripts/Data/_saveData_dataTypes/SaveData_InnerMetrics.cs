/*
 * Tracks lifetime monetization counters for the player, such as gems, purchases, ads, dollars and
 * gem-opened chests, together with three timestamps and a set of boolean flags for analytics
 * events. Export/Import map each value to a SyncData_InnerMetrics key. Write/Read store the values
 * in a versioned binary stream whose layout has grown through seven formats. Write always emits
 * Format 7, and Read consumes cumulative blocks in the same order, so a new field goes at the end
 * of Write and in a new format block at the end of Read. The static file-name properties give the
 * main, temporary and backup file names for this data.
 */
using UnityEngine;
using BrataRen.MergeDragons;

public class SaveData_InnerMetrics : IBinarySerialization, ISyncObject
{
    /// <summary>
    /// Read has one block for each format from 1 to 7, and an older stream leaves the later fields
    /// at their defaults. For example, a format-3 stream keeps every event flag false and
    /// DollarsSpentVerified at 0.
    /// </summary>
    public const int Format = 7;

    public bool MetricsOn = true;

    public int GemsSpent;

    public int GemsPurchased;

    public int NumPurchasesMade;

    public int NumAdsWatched;

    /// <summary>
    /// Write calls Write on FirstSession and MostRecentAdDialog without a null check, and these
    /// initializers give a fresh object a value there. MostRecentSpend starts null and is only
    /// written while NumPurchasesMade is above zero.
    /// </summary>
    public TimeStamp TimeStamp_FirstSession = new TimeStamp();

    public TimeStamp TimeStamp_MostRecentSpend;

    public TimeStamp TimeStamp_MostRecentAdDialog = new TimeStamp();

    public bool HasEverFailedIapVerification;

    public int DollarsSpent;

    // Events currently being sent to GA
    public bool eventSentLevel10Complete;
    public bool eventSentLevel20Complete;
    public bool eventSentLevel30Complete;
    public bool eventSentLevel100Complete;

    public bool eventSentFirstPurchase;

    public bool eventSentDay30;
    public bool eventSentDay7;

    public int DollarsSpentVerified;

    public bool eventSentLevel1Complete;
    public bool eventSentLevel5Complete;

    public bool eventSentHomeUnlocked;

    // ---- Chest metrics
    public int chestOpenWithGem;

    public bool eventSent5PlusChestsOpenedWithGem;
    public bool eventSent7PlusChestsOpenedWithGem;

    // File names

    public static string SaveFileName
    {
        // Each name is the common base plus a suffix: the main file, a _TEMP file and a _BACKUP
        // file, all with a .txt extension.
        get
        {
            return "_InnerMetrics" + ".txt";
        }
    }

    public static string TempSaveFileName
    {
        get
        {
            return "_InnerMetrics" + "_TEMP.txt";
        }
    }

    public static string BackupSaveFileName
    {
        get
        {
            return "_InnerMetrics" + "_BACKUP.txt";
        }
    }

    /// <summary>
    /// Same base text that the three properties above spell out in their own literals; changing one
    /// does not change the other.
    /// </summary>
    private const string k_saveFileName = "_InnerMetrics";

    public SaveData_InnerMetrics()
    {
    }

    public SaveData_InnerMetrics(GGBinaryReader r)
    {
        Read(r);
    }

    /// <summary>
    /// Each counter and flag goes under its SyncData_InnerMetrics key. Each non-null TimeStamp is
    /// exported through its save-data object as a nested sync object, and a null one is left out.
    /// </summary>
    public GGSyncObject Export()
    {
        SyncData_InnerMetrics syncData = new SyncData_InnerMetrics();

        syncData.SetValue((int)SyncData_InnerMetrics.Index.GemsSpent, this.GemsSpent);
        syncData.SetValue((int)SyncData_InnerMetrics.Index.GemsPurchased, this.GemsPurchased);
        syncData.SetValue((int)SyncData_InnerMetrics.Index.NumPurchasesMade, this.NumPurchasesMade);
        syncData.SetValue((int)SyncData_InnerMetrics.Index.NumAdsWatched, this.NumAdsWatched);
        syncData.SetValue((int)SyncData_InnerMetrics.Index.MetricsOn, this.MetricsOn);
        //Time Stamps
        if(TimeStamp_FirstSession != null)
        {
            syncData.SetValue((int)SyncData_InnerMetrics.Index.TimeStamp_FirstSession, TimeStamp_FirstSession.GetSaveDataObject().Export());
        }
        if (TimeStamp_MostRecentSpend != null)
        {
            syncData.SetValue((int)SyncData_InnerMetrics.Index.TimeStamp_MostRecentSpend, TimeStamp_MostRecentSpend.GetSaveDataObject().Export());
        }
        if (TimeStamp_MostRecentAdDialog != null)
        {
            syncData.SetValue((int)SyncData_InnerMetrics.Index.TimeStamp_MostRecentAdDialog, TimeStamp_MostRecentAdDialog.GetSaveDataObject().Export());
        }

        syncData.SetValue((int)SyncData_InnerMetrics.Index.HasEverFailedIapVerification, this.HasEverFailedIapVerification);
        syncData.SetValue((int)SyncData_InnerMetrics.Index.DollarsSpent, this.DollarsSpent);

        // Events currently being sent to GA
        syncData.SetValue((int)SyncData_InnerMetrics.Index.eventSentLevel10Complete, this.eventSentLevel10Complete);
        syncData.SetValue((int)SyncData_InnerMetrics.Index.eventSentLevel20Complete, this.eventSentLevel20Complete);
        syncData.SetValue((int)SyncData_InnerMetrics.Index.eventSentLevel30Complete, this.eventSentLevel30Complete);
        syncData.SetValue((int)SyncData_InnerMetrics.Index.eventSentLevel100Complete, this.eventSentLevel100Complete);

        syncData.SetValue((int)SyncData_InnerMetrics.Index.eventSentFirstPurchase, this.eventSentFirstPurchase);

        syncData.SetValue((int)SyncData_InnerMetrics.Index.eventSentDay30, this.eventSentDay30);
        syncData.SetValue((int)SyncData_InnerMetrics.Index.eventSentDay7, this.eventSentDay7);

        syncData.SetValue((int)SyncData_InnerMetrics.Index.DollarsSpentVerified, this.DollarsSpentVerified);

        syncData.SetValue((int)SyncData_InnerMetrics.Index.eventSentLevel1Complete, this.eventSentLevel1Complete);
        syncData.SetValue((int)SyncData_InnerMetrics.Index.eventSentLevel5Complete, this.eventSentLevel5Complete);
        syncData.SetValue((int)SyncData_InnerMetrics.Index.eventSentHomeUnlocked, this.eventSentHomeUnlocked);

        // Chest
        syncData.SetValue((int)SyncData_InnerMetrics.Index.chestOpenWithGem, this.chestOpenWithGem);
        syncData.SetValue((int)SyncData_InnerMetrics.Index.eventSent5PlusChestsOpenedWithGem, this.eventSent5PlusChestsOpenedWithGem);
        syncData.SetValue((int)SyncData_InnerMetrics.Index.eventSent7PlusChestsOpenedWithGem, this.eventSent7PlusChestsOpenedWithGem);

        return syncData;
    }

    public void Import(GGSyncObject syncData)
    {
        this.GemsSpent = syncData.GetInt((int)SyncData_InnerMetrics.Index.GemsSpent);
        this.GemsPurchased = syncData.GetInt((int)SyncData_InnerMetrics.Index.GemsPurchased);
        this.NumPurchasesMade = syncData.GetInt((int)SyncData_InnerMetrics.Index.NumPurchasesMade);
        this.NumAdsWatched = syncData.GetInt((int)SyncData_InnerMetrics.Index.NumAdsWatched);
        this.MetricsOn = syncData.GetBool((int)SyncData_InnerMetrics.Index.MetricsOn);

        // Each timestamp is replaced only when its key is present as a SyncData_TimeStamp.
        // Otherwise the field keeps its earlier value, which on a fresh object is the initializer:
        // a new TimeStamp, or null for MostRecentSpend.
        SyncData_TimeStamp syncDataTimeStamp_FirstSession;
        if (syncData.TryGetSyncObject<SyncData_TimeStamp>((int)SyncData_InnerMetrics.Index.TimeStamp_FirstSession, out syncDataTimeStamp_FirstSession))
        {
            this.TimeStamp_FirstSession = new TimeStamp(new SaveData_TimeStamp(syncDataTimeStamp_FirstSession));
        }

        SyncData_TimeStamp syncDataTimeStamp_MostRecentSpend;
        if (syncData.TryGetSyncObject<SyncData_TimeStamp>((int)SyncData_InnerMetrics.Index.TimeStamp_MostRecentSpend, out syncDataTimeStamp_MostRecentSpend))
        {
            this.TimeStamp_MostRecentSpend = new TimeStamp(new SaveData_TimeStamp(syncDataTimeStamp_MostRecentSpend));
        }

        SyncData_TimeStamp syncDataTimeStamp_MostRecentAdDialog;
        if (syncData.TryGetSyncObject<SyncData_TimeStamp>((int)SyncData_InnerMetrics.Index.TimeStamp_MostRecentAdDialog, out syncDataTimeStamp_MostRecentAdDialog))
        {
            this.TimeStamp_MostRecentAdDialog = new TimeStamp(new SaveData_TimeStamp(syncDataTimeStamp_MostRecentAdDialog));
        }

        this.HasEverFailedIapVerification = syncData.GetBool((int)SyncData_InnerMetrics.Index.HasEverFailedIapVerification);
        this.DollarsSpent = syncData.GetInt((int)SyncData_InnerMetrics.Index.DollarsSpent);

        // Events currently being sent to GA
        this.eventSentLevel10Complete = syncData.GetBool((int)SyncData_InnerMetrics.Index.eventSentLevel10Complete);
        this.eventSentLevel20Complete = syncData.GetBool((int)SyncData_InnerMetrics.Index.eventSentLevel20Complete);
        this.eventSentLevel30Complete = syncData.GetBool((int)SyncData_InnerMetrics.Index.eventSentLevel30Complete);
        this.eventSentLevel100Complete = syncData.GetBool((int)SyncData_InnerMetrics.Index.eventSentLevel100Complete);

        this.eventSentFirstPurchase = syncData.GetBool((int)SyncData_InnerMetrics.Index.eventSentFirstPurchase);

        this.eventSentDay30 = syncData.GetBool((int)SyncData_InnerMetrics.Index.eventSentDay30);
        this.eventSentDay7 = syncData.GetBool((int)SyncData_InnerMetrics.Index.eventSentDay7);

        this.DollarsSpentVerified = syncData.GetInt((int)SyncData_InnerMetrics.Index.DollarsSpentVerified);

        this.eventSentLevel1Complete = syncData.GetBool((int)SyncData_InnerMetrics.Index.eventSentLevel1Complete);
        this.eventSentLevel5Complete = syncData.GetBool((int)SyncData_InnerMetrics.Index.eventSentLevel5Complete);

        this.eventSentHomeUnlocked = syncData.GetBool((int)SyncData_InnerMetrics.Index.eventSentHomeUnlocked);

        // Chest
        this.chestOpenWithGem = syncData.GetInt((int)SyncData_InnerMetrics.Index.chestOpenWithGem);
        this.eventSent5PlusChestsOpenedWithGem = syncData.GetBool((int)SyncData_InnerMetrics.Index.eventSent5PlusChestsOpenedWithGem);
        this.eventSent7PlusChestsOpenedWithGem = syncData.GetBool((int)SyncData_InnerMetrics.Index.eventSent7PlusChestsOpenedWithGem);
    }

    public void Write(GGBinaryWriter w)
    {
        w.Write(Format);

        // The first five values and FirstSession form the format-1 block, and everything after
        // them must stay in the order of Read's later blocks.
        w.Write(this.GemsSpent);
        w.Write(this.GemsPurchased);
        w.Write(this.NumPurchasesMade);
        w.Write(this.NumAdsWatched);
        w.Write(this.MetricsOn);

        TimeStamp_FirstSession.Write(w);
        // MostRecentSpend is written only when NumPurchasesMade is above 0, and Read tests the
        // count it has just read before reading it. So the count must come earlier in the stream,
        // and both tests must stay identical. For example, with 0 purchases the ad-dialog
        // timestamp follows FirstSession directly.
        if (this.NumPurchasesMade > 0)
        {
            // A missing spend timestamp is logged and replaced with a fresh TimeStamp, so the
            // stream still holds the entry Read expects.
            if (this.TimeStamp_MostRecentSpend == null)
            {
                GuiManager.ErrorMessage("NumPurchasesMade is " + this.NumPurchasesMade + ", but TimeStamp_MostRecentSpend is null. Setting to default value of now.");
                this.TimeStamp_MostRecentSpend = new TimeStamp();
            }

            this.TimeStamp_MostRecentSpend.Write(w);
        }

        this.TimeStamp_MostRecentAdDialog.Write(w);

        // DollarsSpent comes before HasEverFailedIapVerification, matching the format-3 block in
        // Read.
        w.Write(this.DollarsSpent);

        w.Write(this.HasEverFailedIapVerification);

        // Events currently being sent to GA
        w.Write(this.eventSentLevel10Complete);
        w.Write(this.eventSentLevel20Complete);
        w.Write(this.eventSentLevel30Complete);
        w.Write(this.eventSentLevel100Complete);

        w.Write(this.eventSentFirstPurchase);

        w.Write(this.eventSentDay30);
        w.Write(this.eventSentDay7);

        // DollarsSpentVerified alone is the format-5 block. The flags for levels 1 and 5 and for
        // home unlock make up format 6, and the gem chest count with its two flags makes up format
        // 7.
        w.Write(this.DollarsSpentVerified);

        w.Write(this.eventSentLevel1Complete);
        w.Write(this.eventSentLevel5Complete);

        w.Write(this.eventSentHomeUnlocked);

        // ---- Chest Metrics
        w.Write(this.chestOpenWithGem);
        w.Write(this.eventSent5PlusChestsOpenedWithGem);
        w.Write(this.eventSent7PlusChestsOpenedWithGem);
    }

    public void Read(GGBinaryReader r)
    {
        int format = r.Read<int>();

        if (format >= 1)
        {
            this.GemsSpent = r.Read<int>();
            this.GemsPurchased = r.Read<int>();
            this.NumPurchasesMade = r.Read<int>();
            this.NumAdsWatched = r.Read<int>();
            this.MetricsOn = r.Read<bool>();

            // The TimeStamp reader constructor consumes its own bytes from r, so it must run
            // exactly where Write placed that timestamp.
            this.TimeStamp_FirstSession = new TimeStamp(r);

            // Uses the same test as Write on the count just read. If this test and Write's ever
            // differ, every later field is read from the wrong position.
            if (this.NumPurchasesMade > 0)
            {
                this.TimeStamp_MostRecentSpend = new TimeStamp(r);
            }
        }

        if (format >= 2)
        {
            this.TimeStamp_MostRecentAdDialog = new TimeStamp(r);
        }

        if (format >= 3)
        {
            this.DollarsSpent = r.Read<int>();

            this.HasEverFailedIapVerification = r.Read<bool>();
        }

        // Format 4 adds seven event flags in a fixed order that Write reproduces.
        if (format >= 4)
        {
            // Events currently being sent to GA
            this.eventSentLevel10Complete = r.Read<bool>();
            this.eventSentLevel20Complete = r.Read<bool>();
            this.eventSentLevel30Complete = r.Read<bool>();
            this.eventSentLevel100Complete = r.Read<bool>();

            this.eventSentFirstPurchase = r.Read<bool>();

            this.eventSentDay30 = r.Read<bool>();
            this.eventSentDay7 = r.Read<bool>();
        }

        if (format >= 5)
        {
            this.DollarsSpentVerified = r.Read<int>();

            // Worked example: DollarsSpent 9 with a verified value of 0 becomes 4 by integer
            // division. With DollarsSpent 1 the result is still 0, so the same adjustment runs
            // again on every load. For larger values, the next Write saves the nonzero result and
            // the check no longer fires.
            if(this.DollarsSpentVerified == 0 && this.DollarsSpent > 0)
            {
                // Old save files will have DollarsSpentVerified set to 0, but DollarsSpent set to > 0, which is wrong.
                // This changes that
                this.DollarsSpentVerified = this.DollarsSpent / 2;
            }
        }

        if(format >= 6)
        {
            this.eventSentLevel1Complete = r.Read<bool>();
            this.eventSentLevel5Complete = r.Read<bool>();

            this.eventSentHomeUnlocked = r.Read<bool>();
        }

        if (format >= 7)
        {
            chestOpenWithGem = r.Read<int>();
            this.eventSent5PlusChestsOpenedWithGem = r.Read<bool>();
            this.eventSent7PlusChestsOpenedWithGem = r.Read<bool>();
        }
    }
}
