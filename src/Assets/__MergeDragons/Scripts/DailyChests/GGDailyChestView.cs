/*
 * Shows the daily chest and its large flames while the chest is unlocked, and the small flames
 * otherwise. It also drives an in-world progress meter that shows either a countdown or a collect
 * label. Start attaches the meter to the Chest object; Update re-reads the chest manager every
 * frame and then refreshes the meter.
 */
using I2.Loc;
using System;
using UnityEngine;

public class GGDailyChestView : MonoBehaviour
{
    [SerializeField] private GameObject Chest;

    [SerializeField] private GameObject LeftFlameLarge;
    [SerializeField] private GameObject RightFlameLarge;

    [SerializeField] private GameObject LeftFlameSmall;
    [SerializeField] private GameObject RightFlameSmall;

    Component_ProgressMeterRider progressMeterRider;
    Component_ProgressMeter meter;

    void Start ()
    {
        DrawnObject meterObject = GetComponentInChildren<DrawnObject>();
        // Creates the alarm-bonus meter on the child DrawnObject, offset by -1.9 and attached to
        // Chest; the label rider comes from that bar.
        meter = meterObject.AttachProgressBar("NGUI_InWorld_ProgressMeter_AlarmBonus", false, -1.9f, Chest);
        progressMeterRider = meter.ProgressBar.GetComponent<Component_ProgressMeterRider>();
    }

    void Update ()
    {
        Chest.SetActive(BrataRen.MergeDragons.GGDailyChestsManager.IsDailyChestUnlocked());
        LeftFlameLarge  .SetActive( BrataRen.MergeDragons.GGDailyChestsManager.IsDailyChestUnlocked());
        RightFlameLarge .SetActive( BrataRen.MergeDragons.GGDailyChestsManager.IsDailyChestUnlocked());

        LeftFlameSmall  .SetActive(!BrataRen.MergeDragons.GGDailyChestsManager.IsDailyChestUnlocked());
        RightFlameSmall .SetActive(!BrataRen.MergeDragons.GGDailyChestsManager.IsDailyChestUnlocked());

        UpdateProgressMeter();
    }

    private void UpdateProgressMeter()
    {
        if (meter == null)
        {
            return;
        }

        float currentDuration = (float)BrataRen.MergeDragons.GGDailyChestsManager.GetTimeUntilDailyChestUnlocked().TotalSeconds;
        float fractionOfTime = BrataRen.MergeDragons.GGDailyChestsManager.GetFractionOfTimeLeft();
        // Negative fractions are clamped to 0 so the slider never goes below empty.
        fractionOfTime = Mathf.Max(0f, fractionOfTime);

        // Writes the slider only when the value has really changed, and reactivates it at that
        // point.
        if (!Mathf.Approximately(meter.ProgressBarSlider.value, fractionOfTime))
        {
            meter.ProgressBarSlider.gameObject.SetActive(true);
            meter.ProgressBarSlider.value = fractionOfTime;
        }

        if (progressMeterRider != null)
        {
            // A negative time until unlock means the chest is ready, so the label shows the
            // collect text numbered one past the chests already collected: 4 collected shows "#5".
            if (currentDuration < 0)
            {
                var numChestsCollected = BrataRen.MergeDragons.GGDailyChestsManager.GetTotalChestsCollected() + 1;
                progressMeterRider.OptionalLabel_1.text = ScriptLocalization.Script.Chest_Room_Collect + " (#" + numChestsCollected + ")";
            }
            else
            {
                progressMeterRider.OptionalLabel_1.text = String.Format(ScriptLocalization.Script.Event_Camp_Side_Button_Before, Timer.GetDisplayString(currentDuration, false));
            }
        }
    }
}
