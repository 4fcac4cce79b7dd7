/*
 * Reports whether no-purchase mode is on or off and offers to switch it. It replaces itself with
 * the "ModalChildModeToggle" popup when the toggle button is pressed.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

public class Modal_NoPurchaseModeEntry : MonoBehaviour, IModalDialog
{
    public Component_NGUI_UITransition m_transitioner;
    public UILabel m_currentSettingLabel;
    public UILabel m_toggleButtonText;


    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        // Substitutes "- On -" or "- Off -" for "{0}" in the localized current-setting text.
        string setting =  "- " + (Game.NoPurchaseModeOn ? ScriptLocalization.Script.On : ScriptLocalization.Script.Off) + " -";
        string current = ScriptLocalization.Script.NoPurchaseMode_CurrentSetting;
        m_currentSettingLabel.text = current.Replace("{0}",setting);
        m_toggleButtonText.text = Game.NoPurchaseModeOn ? ScriptLocalization.Script.Button_Disable : ScriptLocalization.Script.Button_Enable;
    }


    public void TogglePressed()
    {
        PopupManager.Show("ModalChildModeToggle", PopupAdditionMode.REPLACE);
    }

    public void ClosePressed()
    {
        m_transitioner.Hide();
    }
}
