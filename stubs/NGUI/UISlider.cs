// Stand-in for NGUI's UISlider: a progress bar that the player can drag; here it keeps its value like UIProgressBar.
public class UISlider : UIProgressBar
{
}
