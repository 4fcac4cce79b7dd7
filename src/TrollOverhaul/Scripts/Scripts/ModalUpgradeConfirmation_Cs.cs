/*
 * Confirms an item upgrade paid for with premium currency. InitFromDefinition fills the from, to
 * and bonus icons and labels from an UpgradeConfirmationDefinition, stores its confirm and close
 * callbacks, and shows the dialog. OnClick and OnClose run the stored callback and then hide. The
 * cost label turns red when the player can't afford it, but any affordability check on confirm is
 * left to the callback.
 */
using System;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class Component_NGUI_ModalUpgradeConfirm : MonoBehaviour, IModalDialog
{
    public Component_NGUI_DrawnObjectIcon FromItem;
    public Component_NGUI_DrawnObjectIcon ToItem;
    public UILabel FromDescription;
    public UILabel ToDescription;
    public Component_NGUI_DrawnObjectIcon BonusItem;
    public UILabel BonusDescription;

    public UILabel UpgradeCostLabel;

    System.Action _onPurchaseConfirmed;
    System.Action _onPurchaseDeclined;

    public void InitFromDefinition(ModalDialogDefinition def)
    {
        // Any other definition type leaves the dialog hidden and the callbacks unset.
        UpgradeConfirmationDefinition definition = def as UpgradeConfirmationDefinition;

        if (definition != null)
        {
            DrawnObject.CreateIcon_ForNGUI(definition.FromDefinition.PrefabName, FromItem);
            DrawnObject.CreateIcon_ForNGUI(definition.ToDefinition.PrefabName, ToItem);

            BonusDescription.text = $"{definition.BonusItem.Name} x{definition.BonusQuantity}";

            DrawnObject.CreateIcon_ForNGUI(definition.BonusItem.PrefabName, BonusItem);

            // Each description is the item name, then a line break, then the localized level label
            // in parentheses.
            FromDescription.text = definition.FromDefinition.Name + "\n(" + string.Format(ScriptLocalization.Script.ObjectLevelLabel_WithNumber, definition.FromDefinition.ItemLevel) + ")";
            ToDescription.text = definition.ToDefinition.Name + "\n(" + string.Format(ScriptLocalization.Script.ObjectLevelLabel_WithNumber, definition.ToDefinition.ItemLevel) + ")";

            _onPurchaseConfirmed = definition.ConfirmCallback;
            _onPurchaseDeclined = definition.CloseCallback;

            UpgradeCostLabel.text = definition.UpgradeCost.ToString();
            UpgradeCostLabel.color = Currencies.CanAfford(CurrencyID.Premium, definition.UpgradeCost) ? Color.white : Color.red;

            GetComponent<Component_NGUI_UITransition>().Show();
        }
    }

    /// <summary>
    /// The confirm callback runs before the hide transition starts.
    /// </summary>
    public void OnClick()
    {
        _onPurchaseConfirmed();
        GetComponent<Component_NGUI_UITransition>().Hide();
    }

    public void OnClose()
    {
        _onPurchaseDeclined();
        GetComponent<Component_NGUI_UITransition>().Hide();
    }
}
