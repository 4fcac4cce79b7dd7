// Keeps track of some internal metrics
// such as money spent, ads watched, etc.
// Can be useful for stats.

public class InnerMetrics
{
    /// <summary>
    /// Save Data
    /// </summary>
    static SaveData_InnerMetrics m_data;

    /// <summary>
    /// Gems Spent
    /// </summary>
    public static int GemsSpent
    {
        get { return m_data.GemsSpent; }
        // Setters store the value as given, with no clamping or validation. Callers add to the
        // current value themselves.
        set { m_data.GemsSpent = value; }
    }

    /// <summary>
    /// Gems Purchased with real money
    /// </summary>
    public static int GemsPurchased
    {
        get { return m_data.GemsPurchased; }
        set { m_data.GemsPurchased = value; }
    }

    /// <summary>
    /// Number of PURCHASES the user has made
    /// i.e 1 purchase of 1000 gems counts as the same as 10 purchases of 100 gems
    /// </summary>
    public static int NumPurchasesMade
    {
        get { return m_data.NumPurchasesMade; }
        set { m_data.NumPurchasesMade = value; }
    }

    /// <summary>
    /// How many ads has the user watched?
    /// </summary>
    public static int NumAdsWatched
    {
        get { return m_data.NumAdsWatched; }
        set { m_data.NumAdsWatched = value; }
    }

    /// <summary>
    /// How many dollars/euros/currency (whatever the main store back end is using, probably doesnt matter) has the user  spent on this project?
    /// </summary>
    public static int DollarsSpent
    {
        get { return m_data.DollarsSpent; }
        set { m_data.DollarsSpent = value; }
    }

    /// <summary>
    /// same as above. but only increases when the purchase is appreove dby the store serverids.
    /// </summary>
    public static int DollarsSpentVerified
    {
        get { return m_data.DollarsSpentVerified; }
        set { m_data.DollarsSpentVerified = value; }
    }

    /// <summary>
    /// Has the user ever failed iap verificatino? should be false
    /// </summary>
    public static bool HasEverFailedIapVerification
    {
        get { return m_data.HasEverFailedIapVerification; }
        set { m_data.HasEverFailedIapVerification = value; }
    }

    /// <summary>
    /// more detailed and debugging related metrics.
    /// </summary>
    public static bool MetricsOn
    {
        get { return m_data.MetricsOn; }
        set { m_data.MetricsOn = value; }
    }

    /// <summary>
    /// First time this user has played this game.
    /// </summary>
    public static TimeStamp FirstSession
    {
        get { return m_data.TimeStamp_FirstSession;  }
    }
    
    /// <summary>
    /// Used to determine if they stopped playing.
    /// </summary>
    public static TimeStamp MostRecentSpend
    {
        get { return m_data.TimeStamp_MostRecentSpend; }
        set { m_data.TimeStamp_MostRecentSpend = value; }
    }

    public static TimeStamp MostRecentAdDialog
    {
        get { return m_data.TimeStamp_MostRecentAdDialog; }
        set { m_data.TimeStamp_MostRecentAdDialog = value; }
    }

    /// <summary>
    /// If we have already sent the event (stored for better performance)
    /// </summary>
    public static bool eventSentLevel1Complete
    {
        get { return m_data.eventSentLevel1Complete; }
        set { m_data.eventSentLevel1Complete = value; }
    }

    /// <summary>
    /// If we have already sent the event (stored for better performance)
    /// </summary>
    public static bool eventSentLevel5Complete
    {
        get { return m_data.eventSentLevel5Complete; }
        set { m_data.eventSentLevel5Complete = value; }
    }

    /// <summary>
    /// If we have already sent the event (stored for better performance)
    /// </summary>
    public static bool eventSentLevel10Complete
    {
        get { return m_data.eventSentLevel10Complete; }
        set { m_data.eventSentLevel10Complete = value; }
    }

    /// <summary>
    /// If we have already sent the event (stored for better performance)
    /// </summary>
    public static bool eventSentLevel20Complete
    {
        get { return m_data.eventSentLevel20Complete; }
        set { m_data.eventSentLevel20Complete = value; }
    }

    /// <summary>
    /// If we have already sent the event (stored for better performance)
    /// </summary>
    public static bool eventSentLevel30Complete
    {
        get { return m_data.eventSentLevel30Complete; }
        set { m_data.eventSentLevel30Complete = value; }
    }

    /// <summary>
    /// If we have already sent the event (stored for better performance)
    /// </summary>
    public static bool eventSentLevel100Complete
    {
        get { return m_data.eventSentLevel100Complete; }
        set { m_data.eventSentLevel100Complete = value; }
    }

    /// <summary>
    /// If we have already sent the event (stored for better performance)
    /// </summary>
    public static bool eventSentFirstPurchase
    {
        get { return m_data.eventSentFirstPurchase; }
        set { m_data.eventSentFirstPurchase = value; }
    }

    /// <summary>
    /// If we have already sent the event (stored for better performance)
    /// </summary>
    public static bool eventSentDay30
    {
        get { return m_data.eventSentDay30; }
        set { m_data.eventSentDay30 = value; }
    }

    /// <summary>
    /// If we have already sent the event (stored for better performance)
    /// </summary>
    public static bool eventSentDay7
    {
        get { return m_data.eventSentDay7; }
        set { m_data.eventSentDay7 = value; }
    }

    /// <summary>
    /// If we have already sent the event (stored for better performance)
    /// </summary>
    public static bool eventSentHomeUnlocked
    {
        get { return m_data.eventSentHomeUnlocked; }
        set { m_data.eventSentHomeUnlocked = value; }
    }
    
    /// <summary>
    /// Count of chests opened with gems. The 5 and 7 flags below are stored separately and are not
    /// set by this setter.
    /// </summary>
    public static int ChestOpenWithGem
    {
        get { return m_data.chestOpenWithGem; }
        set { m_data.chestOpenWithGem = value; }
    }

    public static bool EventSent5PlusChestsOpenedWithGem
    {
        get { return m_data.eventSent5PlusChestsOpenedWithGem; }
        set { m_data.eventSent5PlusChestsOpenedWithGem = value; }
    }

    public static bool EventSent7PlusChestsOpenedWithGem
    {
        get { return m_data.eventSent7PlusChestsOpenedWithGem; }
        set { m_data.eventSent7PlusChestsOpenedWithGem = value; }
    }

    /// <summary>
    /// A null argument, such as when no save exists yet, is replaced by a new default object so the
    /// properties never see null afterwards.
    /// </summary>
    public static void Init(SaveData_InnerMetrics data)
    {
        m_data = data;

        if (m_data == null)
        {
            m_data = new SaveData_InnerMetrics();
        }
    }

    /// <summary>
    /// Returns the same instance the properties write to, so changes made through them appear in
    /// this object.
    /// </summary>
    public static SaveData_InnerMetrics GetSaveDataObject()
    {
        return m_data;
    }
}
