/*
 * Shows a teaser for the current live-ops event, with its title, description, entry requirement,
 * image and a countdown. The definition passed in is ignored, and everything is read from
 * GGEventManager.GetCurrentEvent().
 */
using System;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using I2.Loc;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Displays:
///     A) Event Teaser View, before event start
///     B) Event Teaser View in camp, while event is running
/// </summary>
public class Modal_EventEntry : MonoBehaviour, IModalDialog
{
    public UILabel TitleLabel, ButtonLabel, TimePrefix, TimeLabel;
    public UILabel EventDescription;
    public UITexture TeaserImage;
    public Component_NGUI_UITransition Transitioner;
    public UILabel EntryRequirementLabel;


    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        // With no current event, the method returns before the transition, so the popup never
        // appears.
        var definitionAsEventEntry = GGEventManager.GetCurrentEvent();
        if (definitionAsEventEntry == null)
        {
            return;
        }
        Transitioner.Show();
        // Only events whose level id is "Level_Home" count as camp events. They get the camp
        // prefix and camp-specific descriptions.
        bool isCampEventButton = definitionAsEventEntry.GetLevelId() == "Level_Home";
        TitleLabel.text = isCampEventButton ? ScriptLocalization.Script.CampEventPrefix + " " + definitionAsEventEntry.EventName : string.Format(ScriptLocalization.Script.Event_Title, definitionAsEventEntry.EventName);
        // A live camp event reads "in camp now". Other camp events read "coming soon to camp", and
        // non-camp events use the name-formatted coming-soon text.
        if (isCampEventButton && definitionAsEventEntry.GetEventState() == GGEventDefinition.EventState.Live)
        {
            EventDescription.text = ScriptLocalization.Script.InCampNow;
        }
        else
        {
            EventDescription.text = isCampEventButton ? ScriptLocalization.Script.ComingSoonToCamp : string.Format(ScriptLocalization.Script.ComingSoon, definitionAsEventEntry.EventName);
        }
        EntryRequirementLabel.text = string.Format(ScriptLocalization.Script.Pre_Event_Popup_Requirements, definitionAsEventEntry.GetDragonPowerThreshold());
        TeaserImage.mainTexture = definitionAsEventEntry.GetEventTeaserTexture();
        // A teased event counts down to its start with an Okay button. Any other state counts down
        // to its end and labels the button Play.
        if (definitionAsEventEntry.GetEventState() == GGEventDefinition.EventState.Teased)
        {
            TimePrefix.text = ScriptLocalization.Script.StartsIn;
            TimeLabel.text = GGEventDefinition.FormatTimeSpan(definitionAsEventEntry.GetTimeUntilEventStarts());
            ButtonLabel.text = ScriptLocalization.Script.Button_Okay;
        }
        else
        {
            TimePrefix.text = ScriptLocalization.Script.EndsIn;
            TimeLabel.text = GGEventDefinition.FormatTimeSpan(definitionAsEventEntry.GetTimeUntilEventEnds());
            ButtonLabel.text = ScriptLocalization.Script.Level_Play;
        }
	}

    private void Hide()
    {
        Transitioner.Hide();
    }

    /// <summary> button in scene </summary>
    public void OnAffirmativeButtonClick()
    {
        Hide();
    }

    /// <summary> button in scene </summary>
    public void OnCancelClick()
    {
        Hide();
    }


}
