/*
 * Draws a level's countdown bar and clock. SetTimerValue takes the remaining and total seconds,
 * fills the slider, and colours it green, yellow or red by the remaining fraction. Under a quarter
 * it also shows the plus button, shakes the clock, and lets a timer click open the buy-time popup.
 * Start has to record the clock's resting position before the shake offsets from it.
 */
using UnityEngine;

public class Component_NGUI_LevelTimer : MonoBehaviour
{
	public Transform PlusButtonTransform;
	public Transform ClockTransform;
	public UILabel TimerLabel;
	public UISlider Slider;
	public UISprite sliderFill;

	private Vector3 initialClockPosition;
	private bool isBuyTimeActive;
	private float shakeAmplitude = 15.0f;
	private float shakeFrequency =60.0f;

	void Start()
	{
		initialClockPosition = ClockTransform.localPosition;
	}

	public void SetTimerValue(float currentTimeInSeconds, float totalTimeInseconds, bool isPaused)
	{
		// Example: 20 of 100 seconds gives 0.2, which falls in the red band; 60 of 100 gives 0.6,
		// which is green.
		float ratio = currentTimeInSeconds / totalTimeInseconds;
		ratio = Mathf.Clamp01(ratio);

		Slider.value = ratio;

		isBuyTimeActive = false;
		if (ratio < 0.25f)
		{
			sliderFill.color = Color.red;
			PlusButtonTransform.gameObject.SetActive(true);

			// Sin moves the clock up to one unit either side of its resting spot, at
			// shakeFrequency radians per second of game time.
			ClockTransform.localPosition = initialClockPosition + Mathf.Sin(shakeFrequency * Time.time) * Vector3.right;

			isBuyTimeActive = true;
		}
		else if (ratio < 0.5f)
		{
			sliderFill.color = Color.yellow;
			PlusButtonTransform.gameObject.SetActive(false);
		}
		else
		{
			sliderFill.color = Color.green;
			PlusButtonTransform.gameObject.SetActive(false);
		}

		if (isPaused)
		{
			TimerLabel.text = I2.Loc.ScriptLocalization.Script.Paused;
		}
		else
		{
			TimerLabel.text = FormatTimeSpan(System.TimeSpan.FromSeconds(Mathf.Max(currentTimeInSeconds, 0)));
		}
    }

	public void OnTimerClicked()

	{
		if (isBuyTimeActive)
		{
			InLevel_UIEventHandler.Instance.ShowBuyTimePopup();
		}
	}

	public static string FormatTimeSpan(float timeInSeconds)
	{
		return FormatTimeSpan(System.TimeSpan.FromSeconds(timeInSeconds));
	}

	public static string FormatTimeSpan(System.TimeSpan timeSpan)
	{
		// Example: 95 seconds reads "1m 35s", and 45 seconds reads "45s".
		if (timeSpan.Minutes > 0)
		{
			return string.Format("{0}m {1}s", timeSpan.Minutes, timeSpan.Seconds);
		}
		else
		{
			return string.Format("{0}s", timeSpan.Seconds);
		}
	}
}
