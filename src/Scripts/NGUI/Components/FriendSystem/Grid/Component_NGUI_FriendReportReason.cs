/*
 * Represents one selectable report reason. Init stores the reason string and callback, sets the
 * label from a localization key and sets the UIToggle's starting state. A click hands the stored
 * reason back to the callback and plays a sound.
 */
using I2.Loc;
using System;
using UnityEngine;

public class Component_NGUI_FriendReportReason : MonoBehaviour
{
    public UILabel reasonLabel;

    Action<string> _onReportReasonClicked;
    string _reason;
    public void Init(bool selectedByDefault, string reason, string localizationKey, Action<string> onReportReasonClicked)
    {
        _reason = reason;
        _onReportReasonClicked = onReportReasonClicked;
        reasonLabel.text = ScriptLocalization.Get(localizationKey);
        GetComponent<UIToggle>().Set(selectedByDefault, true);
    }

    public void OnReasonClicked()
    {
        _onReportReasonClicked(_reason);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_ShowHideFriend, 1f);
    }

}
