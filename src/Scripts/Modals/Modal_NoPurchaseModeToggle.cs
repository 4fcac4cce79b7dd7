/*
 * Switches no-purchase mode, but only after the player types a random four-digit code. The digits
 * are displayed as localized number words, so the player must read them and type numerals. Each
 * enable shows a new code. A correct entry flips the mode based on Game.CanMakePurchase, and a
 * wrong entry issues a fresh code.
 */
using System.Collections.Generic;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

public class Modal_NoPurchaseModeToggle : MonoBehaviour
{
    public Component_NGUI_UITransition m_transitioner;
    public UILabel m_headerLabel;
    public UILabel m_bodyLabel;
    public UILabel m_codeLabel;
    public UIInput m_input;

    private string m_code = "-1";
    /// <summary>
    /// Static and filled once on the first enable, so the digit words keep the language active at
    /// that time.
    /// </summary>
    private static Dictionary<int, string> Digits;


    private void OnEnable()
    {
        // The static map is built only on the first enable. SetInfo then runs on every enable, so
        // each opening gets a new code.
        if (Digits == null)
        {
            InitDigits();
        }
        SetInfo();
    }

    private void InitDigits()
    {
        Digits = new Dictionary<int, string>()
        {
            {1, ScriptLocalization.Script.Number_1},
            {2, ScriptLocalization.Script.Number_2},
            {3, ScriptLocalization.Script.Number_3},
            {4, ScriptLocalization.Script.Number_4},
            {5, ScriptLocalization.Script.Number_5},
            {6, ScriptLocalization.Script.Number_6},
            {7, ScriptLocalization.Script.Number_7},
            {8, ScriptLocalization.Script.Number_8},
            {9, ScriptLocalization.Script.Number_9},
            {0, ScriptLocalization.Script.Number_0},
        };
    }

    private void SetInfo()
    {
        // CanMakePurchase decides the direction: when purchases are possible the popup offers to
        // enable the mode, otherwise to disable it.
        m_bodyLabel.text = Game.CanMakePurchase()
            ? ScriptLocalization.Script.Dialog_NoPurchaseMode_Directions_Enable
            : ScriptLocalization.Script.Dialog_NoPurchaseMode_Directions_Disable;
        m_headerLabel.text = Game.CanMakePurchase()
            ?  ScriptLocalization.Script.NoPurchaseMode_Enable
            : ScriptLocalization.Script.NoPurchaseMode_Disable;
        GenerateNewCode();
    }

    private void GenerateNewCode()
    {
        var first = Globals.RandomInt(0, Digits.Count - 1);
        var second = Globals.RandomInt(0, Digits.Count - 1);
        var third = Globals.RandomInt(0, Digits.Count - 1);
        var fourth = Globals.RandomInt(0, Digits.Count - 1);
        // m_code holds the numerals and the label holds words. Drawing 3, 0, 7, 1 stores "3071"
        // and displays the words for three, zero, seven and one separated by spaces.
        m_code = first.ToString() + second + third + fourth;
        m_codeLabel.text = Digits[first] + " " + Digits[second] + " " + Digits[third] + " " + Digits[fourth];
    }

    public void TryEnterValidCode()
    {
        // Spaces are stripped from the input label's text, so typing "3 0 7 1" also matches
        // "3071".
        if (m_input.label.text.Replace(" ", string.Empty) == m_code)
        {
            ValidCodeEntered();
        }
        else
        {
            InvalidCodeEntered();
        }
    }

    private void ValidCodeEntered()
    {
        // Uses the same CanMakePurchase test as SetInfo, so the outcome matches the directions
        // shown.
        if (!Game.CanMakePurchase())
        {
            DisableNoPurchaseMode();
            return;
        }
        EnableNoPurchaseMode();
    }

    private void DisableNoPurchaseMode()
    {
        Game.NoPurchaseModeOn = false;
        GGAnalyticsHelper.SendNoPurchaseModeEvent(Game.NoPurchaseModeOn);
        Singleton<Component_NGUI_PremiumPurchaseButton>.Instance.UpdateStatusForCurrentNoPurchaseMode();
        // The confirmation popup replaces this one. The change is then tracked and the essentials
        // are saved.
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_DisableNoPurchaseMode_Title, ScriptLocalization.Script.Dialog_DisableNoPurchaseMode_Body), PopupAdditionMode.REPLACE);
        Track.SettingChanged("Child Mode",false);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OptionToggleOn);
        BrataRen.MergeDragons.GGSaveLoad.SaveEssentials();
    }

    private void EnableNoPurchaseMode()
    {
        Game.NoPurchaseModeOn = true;
        GGAnalyticsHelper.SendNoPurchaseModeEvent(Game.NoPurchaseModeOn);
        Singleton<Component_NGUI_PremiumPurchaseButton>.Instance.UpdateStatusForCurrentNoPurchaseMode();
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_EnableNoPurchaseMode_Title, ScriptLocalization.Script.Dialog_EnableNoPurchaseMode_Body), PopupAdditionMode.REPLACE);
        Track.SettingChanged("Child Mode",true);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OptionToggleOff);
        BrataRen.MergeDragons.GGSaveLoad.SaveEssentials();

    }

    /// <summary>
    /// A failed attempt invalidates the old code, clears the input and shows the incorrect-code
    /// message.
    /// </summary>
    private void InvalidCodeEntered()
    {
        GenerateNewCode();
	    m_input.value = string.Empty;
	    m_bodyLabel.text = ScriptLocalization.Script.NoPurchaseMode_IncorrectCode;
    }

    public void ClosePressed()
    {
        m_transitioner.Hide();
    }

}
