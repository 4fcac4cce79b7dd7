/*
 * Dialog that renames a dragon. InitFromDefinition stores the dragon and a callback from a
 * SetDragonNamePopupDefinition and fills the header, icon and input. Event_OkayPressed validates,
 * quotes and profanity-checks the typed name, then writes it to the dragon and passes it to the
 * callback. Event_ClosePressed passes null to the callback instead. Both handlers depend on the
 * dragon stored by InitFromDefinition.
 */
using System;
using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

public class Modal_SetDragonName : MonoBehaviour, IModalDialog
{
    public UILabel Header;
    public UILabel FirstDragonLabel;
    public UILabel NameInputText;
    public	UIInput Input;
    public Component_NGUI_UITransition Transitioner;
    public Component_NGUI_DrawnObjectIcon DragonIconObj;
    
    /// <summary>
    /// Localized placeholder that is shown, and used as the input default, when the dragon has no
    /// name yet.
    /// </summary>
    public static string k_NO_NAME_FLAG
    {
        get
        {
            return ScriptLocalization.Script.TapToSetName;
        }
    }
    
    Monster _currentDragon;
	Action<string> _callback;

	public void InitFromDefinition(ModalDialogDefinition definition)
	{
		SetDragonNamePopupDefinition setDragonNameDef = definition as SetDragonNamePopupDefinition;
        if (setDragonNameDef != null)
        {
			// For a missing dragon or one that fails Verify(), the dialog keeps whatever dragon
			// and callback it held before.
			if (setDragonNameDef.Dragon == null || !setDragonNameDef.Dragon.Verify())
			{
				GuiManager.ErrorMessage("Trying to rename a dragon, but the dragon is either null or destroyed.");
				return;
			}
			
			Header.text = setDragonNameDef.IsFirstDragon ? ScriptLocalization.Script.FirstDragon_Header : ScriptLocalization.Dialogs.Modal_RenameDragon_Header;
			FirstDragonLabel.gameObject.SetActive(setDragonNameDef.IsFirstDragon);
			
			_currentDragon = setDragonNameDef.Dragon;
			_callback = setDragonNameDef.Callback;
            
            DrawnObject.CreateIcon_ForNGUI(_currentDragon.Definition.PrefabName, DragonIconObj);
            
            ResetInputDefaults();
		}
	}

	public void ResetInputDefaults()
	{
		// Falls back to the placeholder when there is no live dragon or its name is empty.
		string nameToShow = _currentDragon != null && _currentDragon.Verify() && _currentDragon.name != string.Empty ? _currentDragon.FirstName : k_NO_NAME_FLAG;
		
		NameInputText.text = nameToShow;
		Input.value = nameToShow;
		Input.defaultText = nameToShow;
	}
	
	public void Event_OkayPressed()
	{
		if (_currentDragon == null || !_currentDragon.Verify())
			return;
		
		string namestr = NameInputText.text;
		// Allows only letters, digits, punctuation and whitespace; a symbol such as '+' makes this
		// true and shows an error instead of renaming.
		bool nameContainsWrongChars = namestr.ToCharArray().Any(c => !Char.IsLetterOrDigit(c) && !Char.IsPunctuation(c) && !Char.IsWhiteSpace(c));
		if (nameContainsWrongChars)
		{
			PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Dialogs.Modal_RenameDragon_Header, ScriptLocalization.Script.String_Not_Valid, ScriptLocalization.Script.Button_Okay));
			return;
		}
		
		// Adds straight quotes unless the listed quote marks are already there, so Ember becomes
		// "Ember"; an empty name stays empty and skips both steps.
		if (namestr != string.Empty && !namestr.StartsWith("\"") && !namestr.StartsWith("„") && !namestr.StartsWith("“") && !namestr.StartsWith("”"))
		{
			namestr = "\"" + namestr;
		}

		if (namestr != string.Empty && !namestr.EndsWith("\"") && !namestr.EndsWith("“") && !namestr.EndsWith("”"))
		{
			namestr = namestr + "\"";
		}

		// A profane name resets the input and closes the dialog without renaming the dragon or
		// calling back.
		if (ProfanityCheck.IsProfane(namestr))
		{
			ResetInputDefaults();
			Transitioner.Hide();
			ProfanityCheck.ShowNameNotAllowedModal(namestr);
			return;
		}

		// The visible label is updated only while the dragon is selected, but FirstName is set
		// either way.
		if (_currentDragon.Selected)
		{
			_currentDragon.SetLabel(namestr);
		}
		
		_currentDragon.FirstName = namestr;
		
		Transitioner.Hide();
		
		if (_callback != null)
			_callback(namestr);
	}
	
	public void Event_ClosePressed()
	{
		Transitioner.Hide();
		if (_callback != null)
			_callback(null);
	}
}
