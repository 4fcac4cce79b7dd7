/*
 * Singleton purchase button. Each time it is enabled, it sets its lock icon from
 * Game.CanMakePurchase. A tap logs analytics, then either shows a popup saying purchases are
 * blocked or opens the premium currency menu. The refill tap logs and opens the energy refill
 * dialog.
 */
using UnityEngine;
using BrataRen.MergeDragons.UI;

public class Component_NGUI_PremiumPurchaseButton : Singleton<Component_NGUI_PremiumPurchaseButton> 
{
	public GameObject m_purchaseLockIcon;
	public UIButton	  m_button;

	void OnEnable()
	{
		UpdateStatusForCurrentNoPurchaseMode();
	}

	public void Event_Tapped()
	{
		BrataRen.MergeDragons.GGAnalyticsHelper.SendUIEvent( "PremiumCurrencyMenu", "Purchase" );
		BrataRen.MergeDragons.GGAnalyticsHelper.SendStoreFunnelIAPEvent(
			"iap",
			"storeOpen",
			null,
			Game.GameState != GameStateID.WorldMap ? "in_game" : "map" );

		// Both events are sent before this check, so blocked taps are still recorded.
		if( !Game.CanMakePurchase() )
		{
			BrataRen.MergeDragons.UI.PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
				I2.Loc.ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Title, 
				I2.Loc.ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Body));
			
			return;
		}
		Component_NGUI_PremiumCurrencyMenu.TriggerMenu();
	}

	public void Event_RefillEnergyTapped()
	{
		BrataRen.MergeDragons.GGAnalyticsHelper.SendUIEvent( "PremiumCurrencyMenu", "RefillEnergy" );

		Currencies.ShowRefillEnergyDialog();
	}

	public void UpdateStatusForCurrentNoPurchaseMode()
	{
		m_purchaseLockIcon.SetActive( !Game.CanMakePurchase() );
	}
}
