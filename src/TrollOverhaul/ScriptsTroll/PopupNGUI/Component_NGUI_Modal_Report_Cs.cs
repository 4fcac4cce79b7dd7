/*
 * Lets the player report a friend. Awake builds one selectable row per report reason from the
 * Instogram service, with the first row preselected. InitFromDefinition sets the friend and resets
 * the detail text. The report button is enabled only while the typed detail contains a non-space
 * character. Submitting shows the confirmation popup, sends the report and closes this dialog
 * along with the block-or-report dialog.
 */
using BrataRen.Framework.Services.Instogram;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

public class Component_NGUI_ModalReport : MonoBehaviour, IModalDialog
{
	public GameObject reportListItemPrefab;
	public Transform reportListParent;
	public UILabel reportLabel;
	public UIInput detailInput;
	public UILabel detailPlaceholderLabel;
	public UIButton reportButton;

	private GGUserModel friend;
	private string selectedReason;
	private string reportReasonDetail;
	
	public void Awake()
	{
		// Runs once per instance, so the reason rows persist across reuses of the dialog.
		// selectedReason starts as the first reason's id, matching the row initialised as
		// selected.
		for (int i = 0; i < GGServices.GetInstogramService().GetReportReasons().Length; i++)
		{
			ReportReason reportReason = GGServices.GetInstogramService().GetReportReasons()[i];
			GameObject reportListItem = Instantiate(reportListItemPrefab, reportListParent, false);
			reportListItem.GetComponent<Component_NGUI_FriendReportReason>().Init(
				i == 0,
				reportReason.id,
				FriendReportManager.Instance.GetReasonLocalizationKey(reportReason),
				OnReportReasonClicked);
			
			if (i == 0)
			{
				selectedReason = reportReason.id;
			}
		}
	}

	public void InitFromDefinition(ModalDialogDefinition definition)
	{
		friend = (definition as ModalReportDefinition).friend;
		// NGUI markup shows the friend's name in a fixed colour inside the localized description.
		var userNameString = "[c][851205]" + friend.Name + "[-][/c]";
		reportLabel.text = string.Format(ScriptLocalization.Script.Report_Desc, userNameString);
		reportReasonDetail = string.Empty;
		
		detailPlaceholderLabel.text = ScriptLocalization.Dialogs.Report_Detail_Placeholder;
		detailInput.value = string.Empty;
		detailInput.UpdateLabel();
		
		ToggleReportButton();
	}

	/// <summary>
	/// Only the detail length is checked here; the button itself stays disabled for whitespace-only
	/// text through ToggleReportButton. The confirmation popup is queued before the submit, and any
	/// exception from the submit is swallowed, so the dialog closes either way.
	/// </summary>
	public void OnReportUserClicked()
	{
		if (reportReasonDetail.Length >= 1)
		{
			//Show Report Confirmation
			PopupManager.Show("Modal_ReportOkay");
			try
			{
				// The selected reason id is passed for both the id and the second field of the
				// ReportReason.
				ReportReason reportReason = new ReportReason(selectedReason, selectedReason, reportReasonDetail);
				GGServices.GetInstogramService().SubmitReport(friend.ServogramId, reportReason, LocalizationManager.CurrentLanguage);
			}
			catch (System.Exception)
			{
			}
			
			GetComponent<Component_NGUI_UITransition>().Hide();
			PopupManager.RemoveFromQueue("Modal_Report");
			PopupManager.RemoveFromQueue("Modal_BlockOrReport");
			AudioManager.PlayDialogClosedSound();
		}
		else
		{
			ToggleReportButton();
		}
	}

	public void OnExitClicked()
	{
		if (gameObject != null)
		{
			GetComponent<Component_NGUI_UITransition>().Hide();
			AudioManager.PlayDialogClosedSound();
			PopupManager.RemoveFromQueue("Modal_Report");
		}
	}

	public void OnReasonDetailChanged(string detail)
	{
		reportReasonDetail = detail;
		// The placeholder is visible only while the detail is empty.
		detailPlaceholderLabel.enabled = detail.Length == 0;
		ToggleReportButton();
	}

	private void OnReportReasonClicked(string reason)
	{
		selectedReason = reason;
	}

	/// <summary>
	/// Example: "   " has length 3 but becomes "" once spaces are removed, so the button stays
	/// disabled. Only space characters are stripped.
	/// </summary>
	private void ToggleReportButton()
	{
		bool enableButton = reportReasonDetail.Length >= 1;
		string trimmedReportReason = reportReasonDetail.Replace(" ", string.Empty);
		enableButton &= trimmedReportReason.Length >= 1;
		reportButton.isEnabled = enableButton;
	}
}
