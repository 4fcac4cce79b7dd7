/*
 * Builds a scrollable list of language items once, marks the current language and lets the player
 * pick a new one. The choice is applied only in Event_SaveAndExit, and cancelling discards it.
 */
using System.Collections.Generic;
using BrataRen.MergeDragons.Components;
using UnityEngine;

/// <summary>
/// UI element comprised of many LanguageSelectorItems.
///
/// Listens to Clicked Events from LanguageSelectorItems and highlights the clicked one, like a toggle group
/// </summary>
public class Modal_LanguageSelector : MonoBehaviour, IModalDialog
{
    private LanguageSelectorItem m_currentSelection;
    /// <summary>
    /// Filled once by AddLanguageSelections and reused on every later opening.
    /// </summary>
    private readonly List<LanguageSelectorItem> GridChildren = new List<LanguageSelectorItem>();

    public Component_NGUI_UITransition m_transitioner;
    public UIGrid m_grid;
    /// <summary>
    /// Set after the items are added, so Update resets the scroll view on the next frame.
    /// </summary>
    private bool m_needsReposition;

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
		AddLanguageSelections();
        SetCurrentLanguage();
        HighlightCurrentLanguage();
        if (m_transitioner == null)
        {
            m_transitioner = GetComponent<Component_NGUI_UITransition>();
        }
        m_transitioner.Show();
    }

    /// <summary>
    /// Selects the item whose code matches the active language. With no match, the previous
    /// selection stays, and it is null on the first opening.
    /// </summary>
    private void SetCurrentLanguage()
    {
        foreach (var child in GridChildren)
        {
            if (child.LanguageCode == LanguageManager.CurrentLangaugeCode)
            {
                m_currentSelection = child;
                return;
            }
        }
    }


    private void AddLanguageSelections()
    {
        if (GridChildren.Count > 0)
        {
            //we have our selection
            return;
        }
        // Creates one item per entry in LanguageManager.LocalizedLanguageNameToCode, labelled with
        // its key.
        foreach (string languageName in LanguageManager.LocalizedLanguageNameToCode.Keys)
        {
            var child = NGUITools.AddChild(m_grid.gameObject, PrefabDB.GetPrefab("LanguageSelectorItem")).GetComponent<LanguageSelectorItem>();
            child.SetInfo(languageName);
            GridChildren.Add(child);
        }
        m_needsReposition = true;
	}

    //Unity calls
    private void Update()
    {
        if (m_needsReposition)
        {
            //the grid took too long to realize it needs to be repositioned, do it now
            m_needsReposition = false; 
            // Expects the grid's parent to hold a UIScrollView.
            m_grid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
        }
    }

    /// <summary>
    /// Shows the highlight on the selected item only. If nothing is selected, every highlight is
    /// hidden.
    /// </summary>
    private void HighlightCurrentLanguage()
    {
        foreach (var child in GridChildren)
        {
            if (child == m_currentSelection)
            {
                child.ShowSelectionHighlight();
            }
            else
            {
                child.HideSelectionHighlight();
            }
        }
    }

    public void Event_LanguageSelected(LanguageSelectorItem languageItem)
    {
        m_currentSelection = languageItem;
        HighlightCurrentLanguage();
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OptionToggleOn);
    }

    public void Event_SaveAndExit()
    {
        // Applies the language using the text shown on the selected item's label.
        LanguageManager.PlayerSelectedNewLanguage(m_currentSelection.label_languageName.text);
        m_transitioner.Hide();
    }

    public void Event_CancelCloseBox()
    {
        m_transitioner.Hide();
    }


}
