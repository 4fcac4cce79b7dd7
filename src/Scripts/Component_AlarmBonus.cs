using UnityEngine;

/// An alarm clock bonus object on the board; GGAlarmClockManager finds them by id.
public class Component_AlarmBonus : MonoBehaviour
{
}
