/*
 * Confirmation shown after a report is sent: the exit button hides it, removes "Modal_ReportOkay"
 * from the popup queue and plays the close sound.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using UnityEngine;

public class Component_NGUI_ModalReportOkay : MonoBehaviour, IModalDialog
{
	public void InitFromDefinition(ModalDialogDefinition definition)
	{
		
	}

	public void OnExitClicked()
	{
		if (gameObject != null)
		{
			GetComponent<Component_NGUI_UITransition>().Hide();
			PopupManager.RemoveFromQueue("Modal_ReportOkay");
			AudioManager.PlayDialogClosedSound();
		}
	}
}
