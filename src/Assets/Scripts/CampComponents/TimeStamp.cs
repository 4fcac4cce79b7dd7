using System;
using BrataRen.MergeDragons;

// A point in real time (UTC seconds since 1970), e.g. when a dragon wakes or the next energy comes; saved as SaveData_TimeStamp.
// An "appointment" is a stamp in the future that recurs every cycle (energy refills, sleep cycles).
public class TimeStamp
{
    public ulong m_timestamp;

    public static ulong NowSeconds { get { return (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }
    public static TimeStamp Current { get { return new TimeStamp(); } }

    public TimeStamp() { m_timestamp = NowSeconds; }
    public TimeStamp(int secondsFromNow) { ResetTo(secondsFromNow); }
    public TimeStamp(ulong timestamp) { m_timestamp = timestamp; }
    public TimeStamp(SaveData_TimeStamp data) { m_timestamp = data != null ? data.m_timestamp : NowSeconds; }
    public TimeStamp(GGBinaryReader r) : this(new SaveData_TimeStamp(r)) { }

    public int SecondsLeft { get { return Appointment_SecondsUntil(); } }

    public string GetDisplayStringOfCountdown(bool clock = true, int maxUnits = 3) { return Timer.GetDisplayString(SecondsLeft, clock, maxUnits); }
    public bool Done { get { return NowSeconds >= m_timestamp; } }
    public bool Going { get { return !Done; } }

    public void ResetTo(int secondsFromNow)
    {
        long stamp = (long)NowSeconds + secondsFromNow;
        m_timestamp = stamp > 0 ? (ulong)stamp : 0UL;
    }

    public int Appointment_SecondsUntil()
    {
        ulong now = NowSeconds;
        return m_timestamp > now ? (int)Math.Min(m_timestamp - now, (ulong)int.MaxValue) : 0;
    }

    // How many whole cycles of cycleSeconds have passed since the appointment fell due (the due one counts);
    // with advance, moves the appointment to the next one still to come.
    public int Appointment_GetElapsedCycles(int cycleSeconds, bool advance)
    {
        ulong now = NowSeconds;
        if (now < m_timestamp || cycleSeconds <= 0) return 0;
        int cycles = (int)Math.Min((now - m_timestamp) / (ulong)cycleSeconds + 1, (ulong)int.MaxValue);
        if (advance) m_timestamp += (ulong)cycles * (ulong)cycleSeconds;
        return cycles;
    }

    public SaveData_TimeStamp GetSaveDataObject()
    {
        return new SaveData_TimeStamp { m_timestamp = m_timestamp };
    }

    public void Write(GGBinaryWriter w)
    {
        GetSaveDataObject().Write(w);
    }

    public static explicit operator ulong(TimeStamp t) { return t.m_timestamp; }
    public static long operator -(TimeStamp a, TimeStamp b) { return (long)a.m_timestamp - (long)b.m_timestamp; }

    public override string ToString() { return DateTimeOffset.FromUnixTimeSeconds((long)m_timestamp).UtcDateTime.ToString("u"); }
}
