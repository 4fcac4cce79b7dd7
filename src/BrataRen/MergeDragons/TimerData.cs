/*
 * Describes one timer by its ID, activation time, duration, status (starting as STOPPED) and
 * remote-sync flag, and measures elapsed time from ActivationTime against the local clock.
 */
using System;

namespace BrataRen.MergeDragons
{
    public class TimerData
    {
        public string ID { get; set; }
        public DateTime ActivationTime { get; set; }    
        public double RemainingTime { get; set; }
        public double Duration { get; set; }
        public EnumTimerStatus Status { get; set; }
        public bool RemoteSyncFlag { get; set; }

        public TimerData(string i_id, DateTime i_activationTime, double i_duration, bool i_remoteSyncFlag = false)
        {
            ID = i_id;
            ActivationTime = i_activationTime;
            Duration = i_duration;
            Status = EnumTimerStatus.STOPPED;
            RemoteSyncFlag = i_remoteSyncFlag;
        }

        /// <summary>
        /// Divides the seconds since ActivationTime by Duration, so 30 seconds elapsed with a
        /// Duration of 120 gives 0.25, and a Duration of zero gives infinity or NaN.
        /// </summary>
        public double GetRemainingTimePercentage()
        {
            return (this.TimeSinceUnlockStarted().TotalSeconds / this.Duration);
        }

        public TimeSpan TimeSinceUnlockStarted()
        {
            TimeSpan timeSinceStart = DateTime.Now - this.ActivationTime;
            return timeSinceStart;
        }
    }
}
