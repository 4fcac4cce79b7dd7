/*
 * Tells the player they have been reported. On init it marks the user as informed with the
 * Instogram service, shows the report reason looked up for the passed user state, and logs that
 * the popup became visible. The action button opens Helpshift and closes the dialog; exit only
 * closes it.
 */
using BrataRen.Framework.Services.Instogram;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using UnityEngine;

public class Component_NGUI_ModalReportReceived : MonoBehaviour, IModalDialog
{
	public UILabel reportReasonLabel;	
	
	public void InitFromDefinition(ModalDialogDefinition definition)
	{
		// The definition must be a ModalReportReceivedDefinition; any other type makes the cast
		// yield null and the dereference throw.
		UserStateData userState = (definition as ModalReportReceivedDefinition).userStateData;
		
		GGServices.GetInstogramService().SetUserInformed();
		reportReasonLabel.text = FriendReportManager.Instance.GetReportReason(userState);
		
		BrataRen.MergeDragons.GGAnalyticsHelper.SendUIEvent("warn_received_popup", "visible");
	}
	
	public void OnActionButtonClicked()
	{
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
