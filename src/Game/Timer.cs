/*
 * Pairs a timer ID with a callback that takes the ID, two double values and the timer status, for
 * code that notifies listeners of a timer.
 */
using System;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class TimerListener
    {
        public string TimerID;
        public Action<string, double, double, EnumTimerStatus> Callback;
        
        public TimerListener() {}
        
        public TimerListener(string i_timerID, Action<string, double, double, EnumTimerStatus> i_callback)
        {
            TimerID = i_timerID;
            Callback = i_callback;
        }
    }
}
