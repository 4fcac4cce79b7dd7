using System;
using System.Text;
using BrataRen.MergeDragons;

// A countdown (or, fed with AddTime, a count-up) of game seconds, advanced by Update(deltaTime); with a RangeF,
// each Reset draws a new length from the range. Also the helpers that turn seconds into display text.
public class Timer
{
    private float m_timeLeft;
    private float m_originalTime;
    private RangeF m_timeRange;

    public Timer() { }
    public Timer(float seconds) { Set(seconds); }
    public Timer(RangeF range) { Set(range); }
    public Timer(SaveData_Timer data)
    {
        if (data == null) return;
        m_timeLeft = data.m_timeLeft;
        m_originalTime = data.m_originalTime;
        if (data.m_exists_timeRange && data.m_timeRange != null) m_timeRange = new RangeF(data.m_timeRange);
    }

    // The timer's current value: the seconds left of a countdown, the seconds counted by AddTime.
    public float Time { get { return m_timeLeft; } }
    public float TimeLeft { get { return m_timeLeft; } }
    public float OriginalTime { get { return m_originalTime; } }
    public bool Done { get { return m_timeLeft <= 0f; } }
    public bool Going { get { return m_timeLeft > 0f; } }
    public float PercentLeft { get { return m_originalTime > 0f ? UnityEngine.Mathf.Clamp01(m_timeLeft / m_originalTime) : 0f; } }
    public float PercentElapsed { get { return 1f - PercentLeft; } }

    public void Set(float seconds)
    {
        m_timeRange = null;
        m_originalTime = seconds;
        m_timeLeft = seconds;
    }

    public void Set(RangeF range)
    {
        m_timeRange = range;
        Reset();
    }

    // Starts over: a new length drawn from the range, else the original length.
    public void Reset()
    {
        if (m_timeRange != null) m_originalTime = m_timeRange.Random();
        m_timeLeft = m_originalTime;
    }

    // Starts over with the given part (0..1) of the length left.
    public void ResetToPercent(float percentLeft)
    {
        m_timeLeft = m_originalTime * UnityEngine.Mathf.Clamp01(percentLeft);
    }

    public void TimeTravelTo(float secondsLeft)
    {
        m_timeLeft = secondsLeft;
    }

    public void AddTime(float seconds)
    {
        m_timeLeft += seconds;
    }

    public void Update(float deltaTime, bool clampAtZero = true)
    {
        m_timeLeft -= deltaTime;
        if (clampAtZero && m_timeLeft < 0f) m_timeLeft = 0f;
    }

    public string GetDisplayString()
    {
        return GetDisplayString(m_timeLeft);
    }

    public SaveData_Timer GetSaveDataObject()
    {
        var data = new SaveData_Timer { m_timeLeft = m_timeLeft, m_originalTime = m_originalTime };
        data.m_exists_timeRange = m_timeRange != null;
        if (m_timeRange != null) data.m_timeRange = m_timeRange.GetSaveDataObject();
        return data;
    }

    public static float GetSeconds(float hours, float minutes, float seconds)
    {
        return hours * 3600f + minutes * 60f + seconds;
    }

    // "1:02:03" / "2:03" with clock = true; else up to maxUnits units, largest first: "1h 2m", "5m 3s", "9s".
    public static string GetDisplayString(float seconds, bool clock = true, int maxUnits = 3)
    {
        if (seconds < 0f) seconds = 0f;
        var span = TimeSpan.FromSeconds(Math.Ceiling(seconds));
        int hours = (int)span.TotalHours;
        if (clock)
        {
            return hours > 0
                ? string.Format("{0}:{1:00}:{2:00}", hours, span.Minutes, span.Seconds)
                : string.Format("{0}:{1:00}", span.Minutes, span.Seconds);
        }
        int days = span.Days;
        int[] values = { days, days > 0 ? span.Hours : hours, span.Minutes, span.Seconds };
        string[] units = { "d", "h", "m", "s" };
        var sb = new StringBuilder();
        int shown = 0;
        for (int i = 0; i < values.Length && shown < maxUnits; i++)
        {
            if (shown == 0 && values[i] == 0 && i < values.Length - 1) continue;
            if (sb.Length > 0) sb.Append(' ');
            sb.Append(values[i]).Append(units[i]);
            shown++;
        }
        return sb.ToString();
    }
}
