using System;

/// <summary>
/// A moment as whole seconds on the epoch clock, for timers kept as numbers (e.g. FloatingText's mute).
/// </summary>
public static class DateTimeExtensions
{
    public static long TotalSeconds(this DateTime time)
    {
        return BrataRen.Framework.Core.TimeUtils.ToEpochSeconds(time);
    }
}
