using System.Collections.Generic;
using UnityEngine;

public class BatterySliderNotch {

#region Cached Data

    // Cached Data ----------------------------------------------------------

    public const float k_TOLERANCE = 0.0001f;

    /// <summary>
    /// Constant representing how many notches the battery slider has overall.
    /// This value can change and must be kept up to date with the notches being
    /// used on the battery slider.
    /// </summary>
    public const int k_SLIDER_NOTCH_COUNT = 7;

    /// <summary>
    /// Constant representing the multipler used on the battery slider to find notch
    /// positions with. Must be modified if notch counts ever change on the battery
    /// slider.
    /// </summary>
    public const float k_SLIDER_STEP = 0.16666667f;

    /// <summary>
    /// List of all battery slider notches on the battery slider.
    /// </summary>
    public static List<BatterySliderNotch> Notches = new List<BatterySliderNotch> {
        new BatterySliderNotch(0                ,30, 17, 5),
        new BatterySliderNotch(k_SLIDER_STEP    ,35, 15, 7),
        new BatterySliderNotch(0.33333334f      ,40, 13, 9),
        new BatterySliderNotch(0.50000000f      ,45, 11, 11),
        new BatterySliderNotch(0.66666667f      ,50, 9, 13),
        new BatterySliderNotch(0.83333334f      ,55, 7, 15),
        new BatterySliderNotch(1                ,60, 5, 17)
    };

    /// <summary>
    /// Static constructor for battery notches.
    /// </summary>
    static BatterySliderNotch() {
        if (Notches.Count != k_SLIDER_NOTCH_COUNT) {
            GuiManager.ErrorMessage("Battery Slider Notch Count does not equal the size of the Notch list: "
                                    + k_SLIDER_NOTCH_COUNT + " vs. " + Notches.Count);
        }
    }

#endregion

#region Non-Static Instance Data

    // Non-Static Instance Data ---------------------------------------------
    
    public float ApproximateSliderValue;
    public int FPS_Target;
    public string BatteryLabelFill;
    public string FPSLabelFill;

#endregion

#region Methods

    // Non-Static Methods ---------------------------------------------------

    public BatterySliderNotch(float approximateSliderValue, int targetFPS, int batteryFillCount, int fpsFillCount) {
        ApproximateSliderValue = approximateSliderValue;
        FPS_Target = targetFPS;
        BatteryLabelFill = GetLabelFillString(batteryFillCount);
        FPSLabelFill = GetLabelFillString(fpsFillCount);
    }

    private string GetLabelFillString(int fillCount) {
        string fillString = string.Empty;

        for (int i = 0; i < fillCount; i++) {
            fillString += "I";
        }

        return fillString;
    }

    // Static Methods --------------------------------------------------------

    public static BatterySliderNotch GetNotchForSliderValue(float sliderValue) {
        foreach (var notch in Notches) {
            if (Mathf.Abs(sliderValue - notch.ApproximateSliderValue) < k_TOLERANCE) {
                return notch;
            }
        }

        GuiManager.ErrorMessage("Could not find a matching BatterySliderNotch for slider value: " + sliderValue);
        return Notches[Notches.Count - 1];
    }

#endregion
}
