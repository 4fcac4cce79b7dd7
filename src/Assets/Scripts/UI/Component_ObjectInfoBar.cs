/*
 * Fills the selection info panel from the chosen board object and handles its buttons. ShowFor
 * writes the name, description, action, sell or trash, dragon power and chain info controls, and
 * remembers the object in m_activeInfoObject. The click handlers read that object later.
 * ShowForDefinition and ObjectDeselected clear the reference and hide the object-specific buttons.
 * Panel visibility follows a flag on Game.Instance and uses the transition component that Start
 * looks up.
 */
using BrataRen.MergeDragons.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Component_ObjectInfoBar : MonoBehaviour
{
    /// <summary>
    /// Semi-transparent white (alpha 0.4) for the headline when nothing is selected.
    /// </summary>
    public static Color Color_NothingSelected = new Color(1.0f, 1.0f, 1.0f, 0.4f);

    [Header("References to UI Objects")]
    public UIWidget ObjectInfoPanel;

    // Text controls.
    public UILabel ObjectName;
    public UILabel ObjectDesc;
    public UIButton Button_Action;
    public UIButton Button_Info;
    public UIButton Button_AddToInventory;
    public UIButton Button_Sell;

    // Selling
    public UI2DSprite SellIcon;
    public UI2DSprite TrashIcon;

    // Button Texts
    public UILabel Button_Action_Text;
    public UILabel Button_Sell_Amount;
    public UILabel Label_SellText;

    // Dragon Power Button
    public GameObject DragonPowerContainer;
    public UILabel Label_DragonPower;

    public GameObject ShowHideButton_LeftArrow;
    public GameObject ShowHideButton_RightArrow;

    public GameObject ChainInfoButton_ForDragons;
    public GameObject ChainInfoButton_ForNonDragons;

    /// <summary>
    /// The object whose details are shown. It is null after deselection or when only a definition
    /// is shown.
    /// </summary>
    private DrawnObject m_activeInfoObject = null;

    Component_NGUI_UITransition m_UITransition;
    void Start()
    {
        // Start must run before UpdateVisibilityOfInfoBarBasedOnCurrentState, which uses
        // m_UITransition without a null check.
        m_UITransition = ObjectInfoPanel.GetComponent<Component_NGUI_UITransition>();
        if(m_UITransition == null)
        {
            GuiManager.ErrorMessage("Component_ObjectInfoBar expected to find a Component_NGUI_UITransition, but could not.");
        }
    }

    public void ShowHideButtonPressed()
    {
        // The flag lives on Game.Instance, not here. The tip appears only when the bar has just
        // been hidden.
        Game.Instance.ShowingObjectInfoBar = !Game.Instance.ShowingObjectInfoBar;
        UpdateVisibilityOfInfoBarBasedOnCurrentState(true);
        if(!Game.Instance.ShowingObjectInfoBar)
        {
            TomeTip.ShowGameTip(GameTipTypeID.Tip_InfoBar);
        }
    }

    public void UpdateVisibilityOfInfoBarBasedOnCurrentState(bool playOpenCloseSound)
    {
        if(Game.Instance.ShowingObjectInfoBar)
        {
            m_UITransition.Show(playOpenCloseSound);
        }
        else
        {
            m_UITransition.HideWithParams(playOpenCloseSound);
        }
        ShowHideButton_LeftArrow.SetActive(Game.Instance.ShowingObjectInfoBar);
        ShowHideButton_RightArrow.SetActive(!Game.Instance.ShowingObjectInfoBar);
    }

    public void TryTriggerObjectAction()
    {
        // The gameObject check catches a Unity object that has been destroyed while the reference
        // is still held. The tap is triggered only if the object is selectable and sits in a valid
        // position.
        if(m_activeInfoObject != null && m_activeInfoObject.gameObject != null && m_activeInfoObject.IsInASelectableState() && VerifyValidPosition())
        {
            m_activeInfoObject.TriggerTapBehavior();
        }
    }

    /// <summary>
    /// Objects that don't need cell placement always pass. Others must be inside the board and the
    /// meta-cell centred on them must have no dead cells.
    /// </summary>
    bool VerifyValidPosition()
    {
        if(!m_activeInfoObject.Definition.RequiresCellPlacement)
        {
            return true;
        }

        if (!Board.Instance.InBounds_WorldSpace(m_activeInfoObject.X, m_activeInfoObject.Y))
        {
            return false;
        }

        if (Board.Instance.GetMetaCell_CenteredOn(m_activeInfoObject.X, m_activeInfoObject.Y, m_activeInfoObject).HasAnyDeadCells())
        {
            return false;
        }

        return true;
    }

    public void DragonPowerClicked()
    {
        // The popup is shown only for monsters, since only they have a dragon power.
        if (m_activeInfoObject == null || !m_activeInfoObject.IsAMonster)
        {
            return;
        }

        string dragonPowerText = m_activeInfoObject.AsMonster.MonsterDef.DragonPower.ToString();
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(I2.Loc.ScriptLocalization.Script.DragonPower + ": " + dragonPowerText, I2.Loc.ScriptLocalization.Script.Dialog_DragonPowerInfo_Body, I2.Loc.ScriptLocalization.Script.Button_GotIt, false, MatchObjectDefinition.Definitions["Fog_Purple"]));
    }

    public void TrashSellButtonClicked()
    {
        if(m_activeInfoObject == null)
        {
            return;
        }

        // The same false argument goes to both the sellable check and TrySell.
        if(!m_activeInfoObject.IsInASellableState(false))
        {
            return;
        }

        m_activeInfoObject.TrySell(false, false);
    }

    public void ObjectChainInfoButtonClicked()
    {
        // This needs m_activeInfoObject to be set. The chain buttons are only shown by
        // SetChainInfoButtonState, and every path that clears the object also hides them.
        if(!m_activeInfoObject.Definition.HasChain)
        {
            GuiManager.ErrorMessage("Object Chain Info button was pressed for an active object that has no chain: " + m_activeInfoObject);
            return;
        }

        PopupManager.Show(new DiscoveryMenuDefinition(m_activeInfoObject.Definition, DiscoveryMenuTypeID.ChainInfo).SetExternalTapClose(false));
    }

    public void UpdateActionButtonState()
    {
        if(m_activeInfoObject == null)
        {
            return;
        }

        // With empty ActionText the button is hidden. Otherwise it is labelled with two trailing
        // spaces and is clickable only while the object has taps available.
        if(m_activeInfoObject.Definition.ActionText == string.Empty)
        {
            Button_Action.gameObject.SetActive(false);
        }
        else
        {
            Button_Action_Text.text = m_activeInfoObject.Definition.ActionText + "  ";
            Button_Action.gameObject.SetActive(true);
            Button_Action.isEnabled = m_activeInfoObject.HasTapsAvailable;
        }
    }

    public void ShowFor(DrawnObject selectedObject)
    {
        // Reselecting the shown object returns early, so none of its texts are refreshed.
        // UpdateActionButtonState can be called separately to refresh the action button.
        if(selectedObject == m_activeInfoObject)
        {
            return;
        }

        m_activeInfoObject = selectedObject;

        ObjectName.text = selectedObject.Definition.InfoPanelHeadlineText;
        ObjectName.color = selectedObject.Definition.Rarity.TextColor;
        ObjectName.effectColor = selectedObject.Definition.Rarity.TextShadowColor;

        ObjectDesc.text = selectedObject.GetDescriptionForInfoBar();

        UpdateActionButtonState();

        // A positive sell value shows the coin icon, label and amount; a value of 0 or less shows
        // only the trash icon. For example, a value of 0 makes the button read as a trash action.
        if (selectedObject.Definition.GetIsSellable(Game.InAnEventArea))
        {
            int sellValue = selectedObject.SellValue;
            Button_Sell_Amount.text = sellValue.ToString();

            if (sellValue > 0)
            {
                SellIcon.gameObject.SetActive(true);
                Label_SellText.gameObject.SetActive(true);
                Button_Sell_Amount.gameObject.SetActive(true);
                TrashIcon.gameObject.SetActive(false);
            }
            else
            {
                TrashIcon.gameObject.SetActive(true);
                SellIcon.gameObject.SetActive(false);
                Label_SellText.gameObject.SetActive(false);
                Button_Sell_Amount.gameObject.SetActive(false);
            }

            Button_Sell.gameObject.SetActive(true);
        }
        else
        {
            // Unsellable objects hide the whole sell button, and the icons are reset to their coin
            // state for the next object.
            TrashIcon.gameObject.SetActive(false);
            SellIcon.gameObject.SetActive(true);
            Button_Sell.gameObject.SetActive(false);
        }

        // Dragon Power
        if (selectedObject.IsAMonster)
        {
            Label_DragonPower.text = selectedObject.AsMonster.MonsterDef.DragonPower.ToString();
            DragonPowerContainer.SetActive(true);
        }
        else
        {
            DragonPowerContainer.SetActive(false);
        }

        SetChainInfoButtonState();
    }

    public void ShowForDefinition(MatchObjectDefinition definition)
    {
        ObjectName.text = definition.InfoPanelHeadlineText;
        ObjectName.color = definition.Rarity.TextColor;
        ObjectName.effectColor = definition.Rarity.TextShadowColor;

        ObjectDesc.text = definition.DescriptionShort_Base;

        // The reference is cleared before UpdateActionButtonState so that call returns at once and
        // the action button stays hidden. This also means the next ShowFor always repopulates the
        // panel.
        m_activeInfoObject = null;
        Button_Action.gameObject.SetActive(false);
        UpdateActionButtonState();

        TrashIcon.gameObject.SetActive(false);
        SellIcon.gameObject.SetActive(true);
        Button_Sell.gameObject.SetActive(false);

        DragonPowerContainer.SetActive(false);

        ChainInfoButton_ForDragons.SetActive(false);
        ChainInfoButton_ForNonDragons.SetActive(false);
    }

    private void SetChainInfoButtonState()
    {
        // Dragons and other objects have separate chain buttons, and at most one of them is shown
        // at a time.
        if(!m_activeInfoObject.Definition.HasChain)
        {
            ChainInfoButton_ForDragons.SetActive(false);
            ChainInfoButton_ForNonDragons.SetActive(false);
            return;
        }

        if(m_activeInfoObject.IsAMonster)
        {
            ChainInfoButton_ForDragons.SetActive(true);
            ChainInfoButton_ForNonDragons.SetActive(false);
        }
        else
        {
            ChainInfoButton_ForDragons.SetActive(false);
            ChainInfoButton_ForNonDragons.SetActive(true);
        }
    }

    public void ClearInfo()
    {
        ObjectDeselected(null);
    }

    public void ObjectDeselected(DrawnObject deselectedObject)
    {
        // After the reference is cleared, ShowFor on the previously shown object fills the panel
        // again instead of returning early.
        m_activeInfoObject = null;

        ObjectName.text = I2.Loc.ScriptLocalization.Script.Selection_Nothing;
        ObjectName.color = Color_NothingSelected;
        ObjectName.effectColor = Rarity.Color_RareBlackBG;
        ObjectDesc.text = string.Empty;

        Button_Action.gameObject.SetActive(false);
        Button_Sell.gameObject.SetActive(false);

        DragonPowerContainer.SetActive(false);

        ChainInfoButton_ForDragons.SetActive(false);
        ChainInfoButton_ForNonDragons.SetActive(false);
    }
}
