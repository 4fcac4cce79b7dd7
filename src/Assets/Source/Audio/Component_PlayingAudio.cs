using System.Collections.Generic;
using UnityEngine;

/// An audio player object made by AudioManager for one playing sound; tells the manager when it stops.
public class Component_PlayingAudio : MonoBehaviour
{
}
