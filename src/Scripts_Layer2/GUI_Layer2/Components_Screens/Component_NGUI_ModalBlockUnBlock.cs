/*
 * One dialog serves both blocking and unblocking a friend. The definition's isBlockAction flag
 * picks each of the five texts, and the friend's name fills the profile label. The action button
 * runs the stored callback and then hides the dialog, while exit hides it without running the
 * callback.
 */
using System;
using  BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using UnityEngine;

public class Component_NGUI_ModalBlockUnBlock : MonoBehaviour, IModalDialog
{
    public UILabel title;
    public UILabel description;
    public UILabel question;
    public UILabel bottomInfoText;
    
    public UILabel profileNameLabel;
    public UILabel actionButtonLabel;
    
    private GGUserModel _friend;
    private Action _onAction;
    
    public void InitFromDefinition(ModalDialogDefinition definition)
    {

        // Requires a ModalBlockUnBlockDefinition; no other definition type is handled here.
        var def = definition as ModalBlockUnBlockDefinition;
        _friend = def.friend;
        _onAction = def.onAction;
        

        title.text = def.isBlockAction ? I2.Loc.ScriptLocalization.Dialogs.Friend_Block_Button : I2.Loc.ScriptLocalization.Dialogs.Friend_Unblock_Button;
        description.text = def.isBlockAction ? I2.Loc.ScriptLocalization.Dialogs.Block_Desc : I2.Loc.ScriptLocalization.Dialogs.Unblock_Report_Desc;
        question.text = def.isBlockAction ? I2.Loc.ScriptLocalization.Dialogs.Block_Question : I2.Loc.ScriptLocalization.Dialogs.Unblock_Question;
        bottomInfoText.text = def.isBlockAction ? I2.Loc.ScriptLocalization.Dialogs.Block_Desc2 : I2.Loc.ScriptLocalization.Dialogs.Unblock_Desc2;
        actionButtonLabel.text = def.isBlockAction ? I2.Loc.ScriptLocalization.Dialogs.Friend_Block_Button : I2.Loc.ScriptLocalization.Dialogs.Friend_Unblock_Button;
        profileNameLabel.text = def.friend.Name;
    }

    public void OnActionButtonClicked()
    {
        // The callback runs before the hide, so any exception it throws leaves the dialog open.
        _onAction();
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
