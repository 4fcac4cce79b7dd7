/*
 * Keeps a static table of star-based tiers from the sleeping time sheet and answers lookups by
 * star count or mastery level. LoadData must run before any lookup, because every static method
 * reads _sleepingTimeData. The loops rely on rows being listed in ascending StarThreshold order.
 * Mastery level counts the thresholds already reached. GetDataAtLevel picks the first row whose
 * threshold is still above the star count, and that row supplies sleeping times, work capacities
 * and gem skip costs chosen by a variant enum.
 */
using System.Collections.Generic;
using UnityEngine;

public class SleepingTimeData
{
    /// <summary>
    /// Filled by LoadData in sheet order; index i is the row that GetBaseWorkCapacityAtMasteryLevel
    /// reads for mastery level i.
    /// </summary>
    private static List<SleepingTimeData> _sleepingTimeData;

    public int StarThreshold;
    public int VeryLowActionCount;
    public int LowActionCount;
    public int MidActionCount;
    public int HighActionCount;

    public int LowSleepingTime;
    public int MidSleepingTime;
    public int HighSleepingTime;

    public int VeryLowGemSkipCost;
    public int LowGemSkipCost;
    public int MidGemSkipCost;
    public int HighGemSkipCost;

    public SleepingTimeData(ExcelRow row)
    {
        // Unlike the shop loader, every column is read with no HasValue check, so each row must
        // fill all twelve.
        this.StarThreshold = (int)row["STAR AMOUNT"];
        this.VeryLowActionCount = (int)row["VERY LOW ACTION COUNT"];
        this.LowActionCount = (int)row["LOW ACTION COUNT"];
        this.MidActionCount = (int)row["MID ACTION COUNT"];
        this.HighActionCount = (int)row["HIGH ACTION COUNT"];
        this.LowSleepingTime = (int)row["LOW SLEEP TIME"];
        this.MidSleepingTime = (int)row["MID SLEEP TIME"];
        this.HighSleepingTime = (int)row["HIGH SLEEP TIME"];
        this.VeryLowGemSkipCost = (int)row["VERY LOW COST"];
        this.LowGemSkipCost = (int)row["LOW COST"];
        this.MidGemSkipCost = (int)row["MID COST"];
        this.HighGemSkipCost = (int)row["HIGH COST"];
    }


    /// <summary>
    /// Example with thresholds 0, 10 and 25 and starCount 12: the first two rows are reached,
    /// giving masteryLevel 2 and tierStart 10. The 25 row stops the loop as tierEnd, so
    /// progressInTier is 2 and pointsInTier is 15. Past the last threshold, tierStart and tierEnd
    /// both equal it, so pointsInTier is 0.
    /// </summary>
    public static void GetMasteryLevelDataFromStarCount( int starCount, out int masteryLevel, out int progressInTier, out int pointsInTier )
    {
        int tierEnd = 0;
        int tierStart = 0;
        masteryLevel = 0;
        foreach ( var level in _sleepingTimeData )
        {
            tierEnd = level.StarThreshold; //max stars
            if ( level.StarThreshold > starCount ){
                break;
            }
            tierStart = level.StarThreshold; //min stars
            masteryLevel++;
        }

        progressInTier = starCount - tierStart;
        pointsInTier = tierEnd - tierStart;
    }

    /// <summary>
    /// Counts thresholds at or below starCount and stops at the first one above it; with thresholds
    /// 0, 10 and 25, 12 stars gives 2 and 30 stars gives 3.
    /// </summary>
    public static int GetMasteryLevel(int starCount)
    {
        int level = 0;
        foreach(var sleepingTimeData in _sleepingTimeData)
        {
            if (sleepingTimeData.StarThreshold <= starCount)
            {
                level++;
            } else
            {
                return level;
            }
        }

        return level;
    }

    /// <summary>
    /// A variant not listed in the switch leaves the time at 0.
    /// </summary>
    public static int GetSleepingTimeAtStarCount(int starCount, SleepingTimeVariant sleepingTimeVariant)
    {
        SleepingTimeData sleepingTimeData = GetDataAtLevel(starCount);

        int sleepingTime = 0;

        switch (sleepingTimeVariant)
        {
            case SleepingTimeVariant.Low:
                sleepingTime = sleepingTimeData.LowSleepingTime;
                break;
            case SleepingTimeVariant.Mid:
                sleepingTime = sleepingTimeData.MidSleepingTime;
                break;
            case SleepingTimeVariant.High:
                sleepingTime = sleepingTimeData.HighSleepingTime;
                break;
            default:
                break;
        }

        return sleepingTime;
    }

    public static int GetBaseWorkCapacityAtMasteryLevel(int masteryLevel, WorkCapacityVariant workCapacityVariant)
    {
        // Indexes the table directly, so masteryLevel must lie between 0 and the row count minus
        // one.
        SleepingTimeData workCapacityData = _sleepingTimeData[masteryLevel];

        int workCapacity = 0;

        switch (workCapacityVariant)
        {
            case WorkCapacityVariant.VeryLow:
                workCapacity = workCapacityData.VeryLowActionCount;
                break;
            case WorkCapacityVariant.Low:
                workCapacity = workCapacityData.LowActionCount;
                break;
            case WorkCapacityVariant.Mid:
                workCapacity = workCapacityData.MidActionCount;
                break;
            case WorkCapacityVariant.High:
                workCapacity = workCapacityData.HighActionCount;
                break;
            default:
                break;
        }

        return workCapacity;
    }

    /// <summary>
    /// Uses the same variant choice as the mastery-level overload, but takes its row from
    /// GetDataAtLevel.
    /// </summary>
    public static int GetBaseWorkCapacityAtStarCount(int starCount, WorkCapacityVariant workCapacityVariant)
    {
        SleepingTimeData workCapacityData = GetDataAtLevel(starCount);

        int workCapacity = 0;

        switch (workCapacityVariant)
        {
            case WorkCapacityVariant.VeryLow:
                workCapacity = workCapacityData.VeryLowActionCount;
                break;
            case WorkCapacityVariant.Low:
                workCapacity = workCapacityData.LowActionCount;
                break;
            case WorkCapacityVariant.Mid:
                workCapacity = workCapacityData.MidActionCount;
                break;
            case WorkCapacityVariant.High:
                workCapacity = workCapacityData.HighActionCount;
                break;
            default:
                break;
        }

        return workCapacity;
    }

    public static int GetGemSkipCost(int starCount, WorkCapacityVariant workCapacityVariant)
    {
        SleepingTimeData gemSkipCostData = GetDataAtLevel(starCount);

        // Starts from the very low cost, so an unlisted variant returns that cost instead of 0 as
        // the other lookups do.
        int gemSkipCost = gemSkipCostData.VeryLowGemSkipCost;

        switch (workCapacityVariant)
        {
            case WorkCapacityVariant.VeryLow:
                gemSkipCost = gemSkipCostData.VeryLowGemSkipCost;
                break;
            case WorkCapacityVariant.Low:
                gemSkipCost = gemSkipCostData.LowGemSkipCost;
                break;
            case WorkCapacityVariant.Mid:
                gemSkipCost = gemSkipCostData.MidGemSkipCost;
                break;
            case WorkCapacityVariant.High:
                gemSkipCost = gemSkipCostData.HighGemSkipCost;
                break;
            default:
                break;
        }

        return gemSkipCost;
    }

    /// <summary>
    /// Returns the first row whose StarThreshold is above starCount, which is the tier not yet
    /// reached: with thresholds 0, 10 and 25, 12 stars returns the 25 row. Once every threshold is
    /// reached, it falls back to the last row.
    /// </summary>
    private static SleepingTimeData GetDataAtLevel(int starCount)
    {
        SleepingTimeData workCapacityData = null;
        foreach (var sleepingTimeData in _sleepingTimeData)
        {
            if (sleepingTimeData.StarThreshold > starCount)
            {
                workCapacityData = sleepingTimeData;
                break;
            }
        }

        if (workCapacityData == null)
        {
            workCapacityData = _sleepingTimeData[_sleepingTimeData.Count - 1];
        }

        return workCapacityData;
    }

    public enum SleepingTimeVariant
    {
        Low,
        Mid,
        High
    }

    public enum WorkCapacityVariant
    {
        VeryLow,
        Low,
        Mid,
        High
    }

    #region Loading Definitions

    private const string k_DataResourceFileName = "_Data_SleepingTime";

    public static void LoadData()
    {
        ExcelTextDatabase db = new ExcelTextDatabase( k_DataResourceFileName );
        // Creates a new list on every call, so reloading replaces the table instead of appending
        // to it.
        _sleepingTimeData = new List<SleepingTimeData>();

        foreach ( ExcelRow row in db.Rows ) {
            _sleepingTimeData.Add( new SleepingTimeData( row ) );
        }
    }



    #endregion
}
