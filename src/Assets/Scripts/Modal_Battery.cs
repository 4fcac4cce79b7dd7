using UnityEngine;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;

/// <summary>
/// The battery settings popup ("ModalBattery"): a slider between battery saving and performance, whose notches
/// set the application's target frame rate. The chosen ratio is kept in the settings save.
/// </summary>
public class Modal_Battery : MonoBehaviour, IModalDialog
{
	public UISlider Slider;
	public UILabel Label_BatteryFill;
	public UILabel Label_FPSFill;

	private static float s_performanceVsBatteryRatio = 1f;

	public static float GetPerformanceAsFloat()
	{
		return s_performanceVsBatteryRatio;
	}

	public static void InitPerformanceWithFloat(float value)
	{
		s_performanceVsBatteryRatio = BatterySliderNotch.GetNotchForSliderValue(SnapToNotch(value)).ApproximateSliderValue;
	}

	public static void SetApplicationFrameRate()
	{
		Application.targetFrameRate = BatterySliderNotch.GetNotchForSliderValue(s_performanceVsBatteryRatio).FPS_Target;
	}

	static float SnapToNotch(float value)
	{
		int notch = Mathf.RoundToInt(Mathf.Clamp01(value) / BatterySliderNotch.k_SLIDER_STEP);
		return BatterySliderNotch.Notches[Mathf.Clamp(notch, 0, BatterySliderNotch.Notches.Count - 1)].ApproximateSliderValue;
	}

	public void InitFromDefinition(ModalDialogDefinition definition)
	{
		Slider.value = s_performanceVsBatteryRatio;
		EventDelegate.Set(Slider.onChange, new EventDelegate(OnSliderChanged));
		RefreshLabels();
	}

	public void OnSliderChanged()
	{
		InitPerformanceWithFloat(Slider.value);
		SetApplicationFrameRate();
		RefreshLabels();
	}

	void RefreshLabels()
	{
		BatterySliderNotch notch = BatterySliderNotch.GetNotchForSliderValue(s_performanceVsBatteryRatio);
		if (Label_BatteryFill != null) Label_BatteryFill.text = notch.BatteryLabelFill;
		if (Label_FPSFill != null) Label_FPSFill.text = notch.FPSLabelFill;
	}

	public void Event_Done()
	{
		GGSaveLoad.SaveSettings(SaveData_Settings.GetSaveDataObject());
		GetComponent<Component_NGUI_UITransition>().Hide();
	}
}
