using System;
using System.Collections.Generic;
using UnityEngine;

/// A cinematic shown with a tome tip (before or after it): a camera move to a target object, a level's
/// map location or a screen point, or a screen takeover animation; read from the _Data_Cinematics sheet.
public class CinematicsData
{
    public enum Timing
    {
        Before,
        After,
    }

    const string k_DataResourceFileName = "_Data_Cinematics";

    public static Dictionary<string, CinematicsData> CinematicsDefinitions = new Dictionary<string, CinematicsData>();

    public string ID = string.Empty;
    public Timing CinematicsTiming = Timing.Before;
    public string screenTakeoverId = string.Empty;
    public string CustomAnimationId = string.Empty;
    public string TargetName = string.Empty;
    public string LevelId = string.Empty;
    public float ScreenPositionX;
    public float ScreenPositionY;
    public float Zoom = 5f;
    public float TransitionDuration = 1f;
    public float CinematicDuration;

    public static void LoadData()
    {
        CinematicsDefinitions.Clear();
        ExcelTextDatabase db = new ExcelTextDatabase( k_DataResourceFileName );
        foreach( ExcelRow row in db.Rows )
        {
            string id = (string)row["ID"];
            if( string.IsNullOrEmpty( id ) )
            {
                continue;
            }
            CinematicsData data = new CinematicsData();
            data.ID = id;
            data.CinematicsTiming = row["Timing"].Enum<Timing>();
            data.screenTakeoverId = (string)row["Screen Takeover ID"];
            data.CustomAnimationId = (string)row["Custom Animation ID"];
            data.TargetName = (string)row["Target Name"];
            data.LevelId = (string)row["Level ID"];
            data.ScreenPositionX = (float)row["Screen Position X"];
            data.ScreenPositionY = (float)row["Screen Position Y"];
            data.Zoom = (float)row["Zoom"];
            data.TransitionDuration = (float)row["Transition Duration"];
            data.CinematicDuration = (float)row["Cinematic Duration"];
            CinematicsDefinitions[id] = data;
        }
    }
}
