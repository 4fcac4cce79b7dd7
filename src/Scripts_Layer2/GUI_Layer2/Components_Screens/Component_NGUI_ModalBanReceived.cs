/*
 * Shows a ban notice. InitFromDefinition takes the user state from the dialog definition, marks
 * the user as informed through the Instogram service, fills the reason label and picks one of
 * three countdown displays. Only a timed ban with a known expiry starts UpdateCountdownLabel,
 * which redraws every second through Invoke and closes the dialog itself when the time runs out.
 * OnDisable cancels any pending redraw.
 */
using System;
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.Instogram;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class Component_NGUI_ModalBanReceived : MonoBehaviour,IModalDialog {
    
    public UILabel reportReasonLabel;
    public UILabel countDownLabel;

    /// <summary>
    /// Set only in the timed-ban branch, and read on each countdown tick.
    /// </summary>
    private DateTime expireTime;

    public void InitFromDefinition(ModalDialogDefinition definition) {
        UserStateData userState = ((ModalBanReceivedDefinition) definition).userStateData;
        GGServices.GetInstogramService().SetUserInformed();
        reportReasonLabel.text = FriendReportManager.Instance.GetReportReason(userState);
        if (userState.IsBannedPermanently()) {
            countDownLabel.text = "∞";
        } else if (userState.expireTimestamp != null) {
            expireTime = TimeUtils.FromEpochSeconds(userState.expireTimestamp.Value);
            UpdateCountdownLabel();
        } else {
            countDownLabel.text = "...";
        }
        GGAnalyticsHelper.SendUIEvent("ban_received_popup", "visible");
    }

    private void UpdateCountdownLabel()
    {
		if (gameObject.activeInHierarchy) {
			// Adds the remote-local delta to the device clock, so the countdown follows the remote
			// clock rather than the device's own.
			DateTime now = DateTime.UtcNow.AddSeconds(GGServices.GetTimerService().RemoteLocalTimeDelta);
			TimeSpan diff = expireTime - now;
			if (diff.TotalSeconds <= 0) {
				OnExitClicked();
				return;
			}

			String diffLabel = String.Empty;
			// Example: 1 d 2 h 5 m 30 s left reads "1d 2h 5m", and 45 m 30 s left reads "45m 30s".
			if (diff.Days > 0) {
				diffLabel = String.Format("{0}d {1}h {2}m", diff.Days, diff.Hours, diff.Minutes);
			} else if (diff.Hours > 0) {
				diffLabel = String.Format("{0}h {1}m", diff.Hours, diff.Minutes);
			} else {
				diffLabel = String.Format("{0}m {1}s", diff.Minutes, diff.Seconds);
			}
			countDownLabel.text = diffLabel;

			// A further tick is queued only while the object is active in the hierarchy.
			Invoke("UpdateCountdownLabel", 1f);
		}
    }

    void OnDisable()
    {
        CancelInvoke();
    }

    public void OnActionButtonClicked() {
        GGHelpshiftUtils.ShowHelpshift();
        if (gameObject != null)
        {
            GetComponent<Component_NGUI_UITransition>().Hide();
            AudioManager.PlayDialogClosedSound();
        }
    }

    public void OnExitClicked()
    {
        if (gameObject != null)
        {
            GetComponent<Component_NGUI_UITransition>().Hide();
            AudioManager.PlayDialogClosedSound();
        }
    }
}
