using System;
using UnityEngine;
using BrataRen.MergeDragons;

/// An alarm clock bonus object on the board. The "Alarm_Bonus_0" object carries the next alarm clock offer
/// (GGAlarmClockManager), which runs out `timeout` seconds after the object appeared.
public class Component_AlarmBonus : MonoBehaviour
{
    public GGAlarmClock alarmClock;
    public DrawnObject drawnObject;

    private DateTime m_startTime = DateTime.UtcNow;

    /// True while the object stands on a board cell (not inside a loot orb, not an icon).
    public bool isOnCell { get { return drawnObject != null && !drawnObject.IsIcon && drawnObject.m_metaCell != null; } }

    void Awake()
    {
        drawnObject = GetComponent<DrawnObject>();
    }

    void Start()
    {
        if( drawnObject == null )
        {
            drawnObject = GetComponent<DrawnObject>();
        }
        if( alarmClock == null && drawnObject != null && !drawnObject.IsIcon )
        {
            GGAlarmClock next = GGAlarmClockManager.GetNextAlarmClock();
            if( next != null && drawnObject.Definition != null && next.prefabName == drawnObject.Definition.PrefabName )
            {
                alarmClock = next;
                alarmClock.attachedDrawnObjectGuid = drawnObject.GUID_String;
            }
        }
    }

    /// Seconds left on the offer, never below zero.
    public int GetTimeRemaining()
    {
        if( alarmClock == null )
        {
            return 0;
        }
        double elapsed = ( DateTime.UtcNow - m_startTime ).TotalSeconds;
        return Math.Max( 0, alarmClock.timeout - (int)elapsed );
    }
}
