/*
 * Offers extra challenge time for gems. InitFromDefinition asks the challenge level controller for
 * the current cost and the awarded seconds, shows a free badge when the cost is zero, and words
 * the added time in one of four localized forms. Confirm and cancel each invoke the matching
 * definition callback, if set, before hiding. A tap outside the popup is routed to OnCancel.
 */
using System;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using UnityEngine;

public class Component_NGUI_ModalBuyTime : MonoBehaviour, IModalDialog
{
	public UILabel TimeAddedLabel;
	public UILabel GemCostLabel;

    public GameObject SpecialFreeBadge;

	ModalDialogDefinition _definition;
	
    public void InitFromDefinition(ModalDialogDefinition definition)
    {
	    _definition = definition;
	    int timeAdd_Cost = Singleton<GGChallengeLevelController>.Instance.GetTimeBoostCost();
	    var timeAdd_Time = (int)Singleton<GGChallengeLevelController>.Instance.GetTimeAwarded();

        SpecialFreeBadge.SetActive(timeAdd_Cost == 0);

        if (timeAdd_Cost == 0)
        {
            // When the boost is free, the label shows a struck-through constant instead of the
            // real cost of zero.
            GemCostLabel.text = string.Format("[s] {0} [/s]", 50);
        }
        else
        {
            GemCostLabel.text = timeAdd_Cost.ToString();
        }

        var timeSpan = TimeSpan.FromSeconds(timeAdd_Time);
        // Examples: 45 s uses the seconds form, 60 s the single-minute form, 120 s the
        // plural-minute form with 2, and 90 s the minutes-and-seconds form with 1 and 30.
        if(timeAdd_Time < 60)
        {
            TimeAddedLabel.text = string.Format(I2.Loc.ScriptLocalization.Script.GetTime_HowMuch, timeAdd_Time);
        }
        else if (timeSpan.Seconds == 0)
        {
            if (timeAdd_Time == 60)
            {
                TimeAddedLabel.text = string.Format(I2.Loc.ScriptLocalization.Script.GetTime_HowMuch_JustMinute, timeSpan.Minutes);
            }
            else
            {
                TimeAddedLabel.text = string.Format(I2.Loc.ScriptLocalization.Script.GetTime_HowMuch_JustMinutes, timeSpan.Minutes);
            }
        }
        else
        {
            TimeAddedLabel.text = string.Format(I2.Loc.ScriptLocalization.Script.GetTime_HowMuch_MinutesSeconds, timeSpan.Minutes, timeSpan.Seconds);
        }

        // The Close with neutral tap component will call the "No callback if that tap request to hide, this guarantees that the user can close the popup by tapping outside the popup
        var closeComponent = GetComponent<Component_NGUI_CloseWithExternalTap>();
        if (closeComponent != null)
        {
            closeComponent.Event_ToCallWhenHideIsActivated = OnCancel;
        }
    }

    public void OnConfirm()
    {
	    _definition.ConfirmCallback?.Invoke();
	    Hide();
    }

    public void OnCancel()
    {
	    _definition.CloseCallback?.Invoke();
	    Hide();
    }

    /// <summary>
    /// Falls back to deactivating the object when no transition component is attached.
    /// </summary>
    void Hide()
    {
        var transitioner = GetComponent<Component_NGUI_UITransition>();
        if (transitioner != null)
        {
            transitioner.Hide();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
