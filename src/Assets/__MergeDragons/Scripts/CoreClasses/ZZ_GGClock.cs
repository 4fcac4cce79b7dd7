/*
 * Serializable timer held as UTC ticks, 10,000,000 per second; duration is end minus start, so
 * both resets keep the period while moving the window.
 */
using System;
using UnityEngine;

[Serializable]
public class GGClock : ICloneable
{
    public long timeStart;
    public long timeEnd;

    public long duration => timeEnd - timeStart;

    public static long now => DateTime.UtcNow.Ticks;

    public GGClock()
    {
    }

    public GGClock(float inSeconds)
    {
        timeStart = now;
        timeEnd = timeStart + (long)(inSeconds * TimeSpan.TicksPerSecond);
    }

    public GGClock(long timeStart, long timeEnd)
    {
        this.timeStart = timeStart;
        this.timeEnd = timeEnd;
    }

    public int GetCyclesElapsed()
    {
        return Mathf.FloorToInt((now - timeStart) / (float)duration);
    }

    public int GetRemaining()
    {
        // Whole seconds rounded up: 2.1 s left gives 3. After the end the value drops to 0 and
        // then turns negative.
        return Mathf.CeilToInt((timeEnd - now) / 10000000.0f);
    }
    
    public int GetElapsed()
    {
        return Mathf.CeilToInt((now - timeStart) / 10000000.0f);
    }
    
    public bool IsDue()
    {
        return now >= timeEnd;
    }

    public void Reset()
    {
        // The end is set first because duration still reads the old start.
        timeEnd = now + duration;
        timeStart = now;
    }

    /// <summary>
    /// Moves the end forward in whole periods to keep phase. With a 10 s period that ended 25 s
    /// ago, three steps put the end 5 s ahead and the start 5 s back.
    /// </summary>
    public void ResetCycleSensitive()
    {
        long delta = duration;
        while (timeEnd < now)
        {
            timeEnd += delta;
        }

        timeStart = timeEnd - delta;
    }

    public object Clone()
    {
        return new GGClock(timeStart, timeEnd);
    }
}
