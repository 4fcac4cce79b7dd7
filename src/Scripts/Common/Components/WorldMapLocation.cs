using UnityEngine;

/// A level's place on the world map.
public class WorldMapLocation : MonoBehaviour
{
}
