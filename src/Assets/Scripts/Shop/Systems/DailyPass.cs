using System;
using BrataRen.MergeDragons;

// The daily gem subscription ("Daily Dragon Gems"): bought (or given by a CRM gift) for a number of days, it gives
// GemsPerDay once per calendar day (UTC) when the player collects; a day not collected is lost. Instance is null
// while the player has no pass. Saved as SaveData_DailyPass in the shop save.
public class DailyPass
{
    public static DailyPass Instance { get; private set; }

    public int GemsPerDay;
    public int TotalDaysStartedWith;
    public int DaysCollected;
    public int DaysLeftToCollect;
    public DateTime CreationTime;
    public DateTime LastCollectedTime = DateTime.MinValue;
    public DateTime LastUpdatedTime;

    public int DaysMissed { get { return Math.Max(0, TotalDaysStartedWith - DaysCollected - DaysLeftToCollect); } }
    public bool CollectedToday { get { return LastCollectedTime.Date == DateTime.UtcNow.Date; } }
    public bool CanCollectToday { get { return !CollectedToday && DaysLeftToCollect > 0; } }

    #region Starting a pass

    public static void NewDailyPassPurchased(PremiumCurrencyPackDefinition def)
    {
        Start(def.SubscriptionDays, def.NumberOfGems);
        // The day of the purchase counts: its gems come at once.
        Instance.TryCollectToday();
    }

    // A CRM gift of the 30-day gem pack: the same pass as the store's subscription product.
    public static void CRM_CreditDailyGemPack()
    {
        NewDailyPassPurchased(PremiumCurrencyPackDefinition.Definitions.Find(d => d.IsSubscription));
    }

    static void Start(int days, int gemsPerDay)
    {
        DateTime now = DateTime.UtcNow;
        if (Instance != null && Instance.DaysLeftToCollect > 0)
        {
            // A second pass while one runs adds its days to the running one.
            Instance.UpdateMissedDays();
            Instance.TotalDaysStartedWith += days;
            Instance.DaysLeftToCollect += days;
            Instance.GemsPerDay = Math.Max(Instance.GemsPerDay, gemsPerDay);
            return;
        }
        Instance = new DailyPass
        {
            GemsPerDay = gemsPerDay,
            TotalDaysStartedWith = days,
            DaysLeftToCollect = days,
            CreationTime = now,
            LastUpdatedTime = now,
        };
    }

    #endregion

    #region Collecting

    // Counts the days that went by without a collection as lost.
    void UpdateMissedDays()
    {
        DateTime today = DateTime.UtcNow.Date;
        DateTime lastDay = LastUpdatedTime.Date;
        if (today > lastDay)
        {
            int passedDays = (int)(today - lastDay).TotalDays;
            // The last updated day itself is lost unless it was collected.
            int missed = passedDays - (LastCollectedTime.Date == lastDay ? 1 : 0);
            DaysLeftToCollect = Math.Max(0, DaysLeftToCollect - Math.Max(0, missed));
        }
        LastUpdatedTime = DateTime.UtcNow;
    }

    // Gives today's gems when not collected yet; true when it gave them.
    public bool TryCollectToday()
    {
        UpdateMissedDays();
        if (!CanCollectToday) return false;
        DaysCollected++;
        DaysLeftToCollect--;
        LastCollectedTime = DateTime.UtcNow;
        Currencies.Credit(CurrencyID.Premium, GemsPerDay, EnumEconEarnType.TIME_PASS, null);
        return true;
    }

    // The HUD button: gives today's gems and shows the collect dialog. A finished pass goes away.
    public static void ShowDailyGemsCollectedDialogAndTryGiveGems()
    {
        if (Instance == null) return;
        bool gave = Instance.TryCollectToday();
        if (gave)
        {
            if (Game.InWorld)
                Singleton<WorldMap_UIEventHandler>.Instance.Modal_CollectDailyGems.Show();
            else if (Game.InLevelOrHome)
                Singleton<InLevel_UIEventHandler>.Instance.Modal_CollectDailyGems.Show();
        }
        if (Instance.DaysLeftToCollect <= 0 && !gave) Instance = null;
    }

    #endregion

    #region Save/Load

    public static SaveData_DailyPass GetSaveDataObject()
    {
        if (Instance == null) return null;
        return new SaveData_DailyPass
        {
            m_gemsPerDay = Instance.GemsPerDay,
            m_totalDaysStartedWith = Instance.TotalDaysStartedWith,
            m_daysCollected = Instance.DaysCollected,
            m_daysLeftToCollect = Instance.DaysLeftToCollect,
            m_creationTime = Instance.CreationTime.ToFileTimeUtc(),
            m_lastCollectedTime = Instance.LastCollectedTime == DateTime.MinValue ? 0 : Instance.LastCollectedTime.ToFileTimeUtc(),
            m_lastUpdatedTime = Instance.LastUpdatedTime.ToFileTimeUtc(),
        };
    }

    public static void InitFromSaveData(SaveData_DailyPass data)
    {
        if (data == null || data.m_totalDaysStartedWith <= 0)
        {
            Instance = null;
            return;
        }
        Instance = new DailyPass
        {
            GemsPerDay = data.m_gemsPerDay,
            TotalDaysStartedWith = data.m_totalDaysStartedWith,
            DaysCollected = data.m_daysCollected,
            DaysLeftToCollect = data.m_daysLeftToCollect,
            CreationTime = DateTime.FromFileTimeUtc(data.m_creationTime),
            LastCollectedTime = data.m_lastCollectedTime > 0 ? DateTime.FromFileTimeUtc(data.m_lastCollectedTime) : DateTime.MinValue,
            LastUpdatedTime = data.m_lastUpdatedTime > 0 ? DateTime.FromFileTimeUtc(data.m_lastUpdatedTime) : DateTime.UtcNow,
        };
        Instance.UpdateMissedDays();
        if (Instance.DaysLeftToCollect <= 0) Instance = null;
    }

    #endregion

    #region Cheats

    public static void Debug_ClearDailyPass()
    {
        Instance = null;
    }

    public static void Debug_SetTodayAsNotCollected()
    {
        if (Instance == null || !Instance.CollectedToday) return;
        Instance.LastCollectedTime = DateTime.UtcNow.AddDays(-1);
        Instance.DaysCollected = Math.Max(0, Instance.DaysCollected - 1);
        Instance.DaysLeftToCollect++;
    }

    public static void Debug_SetDaysLeft(int numDaysLeft)
    {
        if (Instance == null) return;
        int missed = Instance.DaysMissed;
        Instance.DaysLeftToCollect = Math.Max(0, numDaysLeft);
        Instance.TotalDaysStartedWith = Instance.DaysCollected + missed + Instance.DaysLeftToCollect;
        if (numDaysLeft <= 0) Instance = null;
    }

    #endregion
}
