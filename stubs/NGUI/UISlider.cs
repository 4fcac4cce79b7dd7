// Stand-in for NGUI's UISlider: a progress bar that the player can drag; here it keeps its value like UIProgressBar.
using UnityEngine;

public class UISlider : UIProgressBar
{
    [System.Obsolete("Use 'value' instead")] public float sliderValue { get { return value; } set { this.value = value; } }
}
