/*
 * Lets the user choose between blocking and reporting a friend. InitFromDefinition stores the
 * friend and the block callback, then asks the Instogram service whether that friend can be
 * reported; the answer sets the prompt text and enables or disables the report button. Blocking
 * replaces this popup with a block confirmation that carries the same callback. Reporting stacks a
 * report popup and hides this one.
 */
using System;
using  BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using UnityEngine;

public class Component_NGUI_ModalBlockOrReport : MonoBehaviour, IModalDialog
{
    public UILabel profileNameLabel;
    public UIButton reportButton;
    public UILabel actionLabel;

    private GGUserModel _friend;
    private Action _onBlockAction;
    
    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        var definition1 = definition as ModalBlockOrReportDefinition;
        // A definition of any other type leaves every label and field untouched.
        if (definition1 != null)
        {
            _friend = definition1.friend;
            _onBlockAction = definition1.onBlockAction;

            profileNameLabel.text = _friend.Name;

            // A missing service counts as cannot report.
            bool canReport = GGServices.GetInstogramService() != null 
                             && GGServices.GetInstogramService().CanReport(_friend.ServogramId);

            actionLabel.text = canReport ? I2.Loc.ScriptLocalization.Dialogs.Block_Report_Question :
                I2.Loc.ScriptLocalization.Dialogs.Block_Reporting_User_Already_Reported;
                
            // Both the collider and the visual state change, so a disabled button neither receives
            // taps nor looks active.
            reportButton.GetComponent<Collider>().enabled = canReport;
            reportButton.SetState(canReport ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled, true);
        }
        
    }

    public void OnBlockUserClicked()
    {
        PopupManager.Show(new ModalBlockUnBlockDefinition( true, _friend, _onBlockAction), PopupAdditionMode.REPLACE);
        AudioManager.PlayDialogClosedSound();
    }

    public void OnReportUserClicked()
    {
        PopupManager.Show(new ModalReportDefinition(_friend), PopupAdditionMode.STACK);
        GetComponent<Component_NGUI_UITransition>().Hide();
        AudioManager.PlayDialogClosedSound();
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
