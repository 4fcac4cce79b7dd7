using System;
using System.Collections.Generic;
using UnityEngine;

/// A cinematic shown with a tome tip, read from the cinematics data sheet.
public class CinematicsData
{
    public enum Timing
    {
        Before,
        After,
    }

    public static Dictionary<string, CinematicsData> CinematicsDefinitions = new Dictionary<string, CinematicsData>();

    public Timing CinematicsTiming;
}
