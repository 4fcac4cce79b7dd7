using System;
using System.Collections.Generic;
using UnityEngine;

/// The game camera: zoom, drag, bounds, following a target.
public class CameraManager : MonoBehaviour
{
    public static CameraManager Instance;
}
