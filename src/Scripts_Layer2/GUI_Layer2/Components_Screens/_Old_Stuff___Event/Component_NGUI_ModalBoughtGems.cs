/*
 * Shows a confirmation after a gem purchase. InitFromDefinition pulls the pack definition from a
 * BoughtGemsPopupDefinition, puts its gem count into the body's {0} placeholder, builds the pack
 * icon and spawns the pack's particles over a widget. Any other definition reports an error
 * instead, and the dialog is shown either way. Event_Hide sends a UI analytics event and hides the
 * dialog.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using UnityEngine;

public class Component_NGUI_ModalBoughtGems : MonoBehaviour, IModalDialog
{
	public UILabel BodyText;
	public Component_NGUI_UITransition Transitioner;
    public Component_NGUI_DrawnObjectIcon IconContainer;
    public UIWidget WidgetToCreateParticlesOver;

    PremiumCurrencyPackDefinition _premiumPackDef;

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        // The as-cast and the null-conditional turn a null or mismatched definition into null
        // here.
        _premiumPackDef = (definition as BoughtGemsPopupDefinition)?.Defintion;
        if (_premiumPackDef != null)
        {
            string bodyText = I2.Loc.ScriptLocalization.Script.Dialog_BoughtGems_Body;
            bodyText = bodyText.Replace("{0}", _premiumPackDef.NumberOfGems.ToString());
            BodyText.text = bodyText;

            Debug.Log("premium pack definition icon prefab : " + _premiumPackDef.IconPrefab);

            DrawnObject.CreateIcon_ForNGUI(_premiumPackDef.IconPrefab, IconContainer, false);
            Globals.CreateParticlesOverUI(_premiumPackDef.ParticlesOnGotGemsDialog.name, WidgetToCreateParticlesOver, WidgetToCreateParticlesOver.gameObject);
        }
        else
        {
            GuiManager.ErrorMessage("BoughtGemsPopupDefinition was invoked with invalid definition: " + HSMiniJSON.Json.Serialize(definition));
        }

        Transitioner.Show();
    }
	
	public void Event_Hide()
	{
	    GGAnalyticsHelper.SendUIEvent("BoughtGems", "Hide");
		Transitioner.Hide();
	}
}
