/*
 * Fills one premium-currency shop entry from a PremiumCurrencyPackDefinition and handles its taps.
 * SetInfo must run first: it stores the pack that every event handler later reads. It sets the
 * cost, name, gem amount, value stamp, sold-out state and bonus-item slots. A tap on the main
 * button either starts a purchase or shows a subscription confirmation, and then closes the
 * currency menu. A tap on a bonus slot closes the menu and stacks an info popup. Closing that
 * popup reopens the menu.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using System.Collections.Generic;

public class Component_NGUI_PremiumMenuScrollItem : MonoBehaviour
{
	public UIButton                     m_button;
	public Component_NGUI_DrawnObjectIcon m_mainIcon;

	public UILabel                        m_premiumCurrencyAmount;
	public UILabel                        m_premiumCurrencyAmount_small;
	public UILabel                        m_productName;
	public UILabel                        m_cost;

	public List<UILabel>                  names;
	public List<Component_NGUI_DrawnObjectIcon> drawnObjectIcons;

	public GameObject					  m_sizzleLabelObj;
	public UILabel						  m_sizzleLabel;

	public GameObject					  m_starEmblem;
	public GameObject					  m_soldOut;

	public GameObject					  m_bonusObjectLabel;
	public GameObject					  m_emptyBundleDecor;

	public GameObject					  m_valueStamp;
	public UILabel						  m_valueLabel;

	/// <summary>
	/// Tint used for the button of limited-to-one and subscription packs.
	/// </summary>
	private static Color k_colorDarkPurple = new Color( 0.453f, 0.453f, 1 );

	/// <summary>
	/// Null until SetInfo runs, so the event handlers assume SetInfo has already been called.
	/// </summary>
	private PremiumCurrencyPackDefinition m_packDefinition;

	public void Event_Pressed()
	{
		// While billing is not ready, the tap is ignored completely: no analytics event is sent
		// and the menu stays open.
		if( !Billing.Ready ) return;

		GGAnalyticsHelper.SendStoreFunnelIAPEvent(
			"iap",
			"itemClicked",
			m_packDefinition,
			Game.GameState != GameStateID.WorldMap ? "in_game" : "map" );

		if (m_packDefinition.IsSubscription) //show daily pass confirmation window instead of purchasing
		{
			// If the game is in neither a level or home nor the world map, no window is shown, but
			// the menu is still hidden below.
			if(Game.InLevelOrHome) Singleton<InLevel_UIEventHandler>.Instance.ShowDailyPassConfirmation(m_packDefinition);
			else if(Game.InWorld) Singleton<WorldMap_UIEventHandler>.Instance.ShowForPremiumCurrencySubscription(m_packDefinition);
		}
		else
		{
			Billing.Instance.TryMakePurchase(m_packDefinition);
		}
		// Reached in every branch after the billing check, so the menu closes whether a purchase
		// or a confirmation follows.
		Component_NGUI_PremiumCurrencyMenu.HideMenu();
	}

	public void Event_BonusItem_1_Pressed()
	{
		// Each bonus handler checks the count before indexing, so a tap on an empty slot does
		// nothing.
		if( m_packDefinition.BundleItems.Count >= 1 ) 
			ShowInfoForBonusItem( m_packDefinition.BundleItems[0] );
	}

	public void Event_BonusItem_2_Pressed()
	{
		if( m_packDefinition.BundleItems.Count >= 2 )
			ShowInfoForBonusItem( m_packDefinition.BundleItems[1] );
	}

	public void Event_BonusItem_3_Pressed()
	{
		if( m_packDefinition.BundleItems.Count >= 3 )
			ShowInfoForBonusItem( m_packDefinition.BundleItems[2] );
	}

	/// <summary>
	/// Builds the popup title and body from the item's match-object definition. Only DRAGON and
	/// MONSTER items produce a popup; other types return before the menu is hidden.
	/// </summary>
	private void ShowInfoForBonusItem( BundleItem item )
	{
		string
			itemName = string.Empty,
			itemInfo = string.Empty,
			tempString = string.Empty;
		MatchObjectDefinition
			mod = null;

		if( item.Type == BundleItemType.DRAGON || item.Type == BundleItemType.MONSTER )
		{
			// If the definition is missing, an error message is shown and the menu stays open.
			if( !MatchObjectDefinition.Definitions.ContainsKey( item.BundleItemID ) )
			{
				GuiManager.ErrorMessage( "Cannot find Definition for item: " + item.BundleItemID );
				return;
			}

			mod = MatchObjectDefinition.Definitions[item.BundleItemID];
			itemName = mod.Name;
			tempString = I2.Loc.ScriptLocalization.Script.ObjectLevelLabel_WithNumber;
			if( mod.HasVisibleLevel )
			{
				// For example, a VisibleLevel of 5 replaces each {0} in the localized label with
				// 5. A newline then follows, so the description or power line starts on its own
				// row.
				tempString = tempString.Replace( "{0}", mod.VisibleLevel.ToString() );
				tempString += "\n";
				itemInfo += tempString;
			}
		}

		// mod is non-null here, because only DRAGON and MONSTER items got past the definition
		// lookup above.
		if( item.Type == BundleItemType.DRAGON )
			itemInfo += mod.DescriptionShort_Base;
		else if( item.Type == BundleItemType.MONSTER )
		{
			tempString = I2.Loc.ScriptLocalization.Script.DragonPower + ": " + mod.DragonPower;
			itemInfo += tempString;
		}
		else
			return;

		// The menu is hidden before the popup is stacked. Both popup callbacks are
		// Event_ItemInfoClosed, so the menu reopens however the popup is dismissed.
		Component_NGUI_PremiumCurrencyMenu.HideMenu();
		ModalGeneric1ButtonDefinition def = ModalGeneric1ButtonDefinition.Presets.Simple1Button(
			itemName,
			itemInfo,
			I2.Loc.ScriptLocalization.Script.Button_Okay, 
			true,
			mod,
			true,
			Event_ItemInfoClosed,
			Event_ItemInfoClosed );

		PopupManager.Show(def, PopupAdditionMode.STACK);
	}

	private void Event_ItemInfoClosed()
	{
		Component_NGUI_PremiumCurrencyMenu.TriggerMenu( false, false );
	}

	public void SetInfo( PremiumCurrencyPackDefinition def )
	{
		// Resets to the bundle layout on each call, so a later state-0 branch is the only thing
		// that switches to the empty decor.
		m_emptyBundleDecor.SetActive( false );
		m_bonusObjectLabel.SetActive( true );

		m_packDefinition = def;

		m_cost.text = def.LocalizedCost;
		m_productName.text = def.LocalizedProductName;

		// "n0" adds group separators and drops decimals; for example, 1200 gems becomes "1,200" in
		// a culture that groups with commas.
		string amount = string.Format("{0:n0}", def.NumberOfGems );

		m_premiumCurrencyAmount_small.gameObject.SetActive(def.IsSubscription);
		m_premiumCurrencyAmount.gameObject.SetActive(!def.IsSubscription);

		// A subscription reads, for example, "30 Days x 1,200", using the localized word for days.
		// A one-off pack reads "+1,200".
		if (def.IsSubscription)
			m_premiumCurrencyAmount_small.text = def.SubscriptionDays + " " + I2.Loc.ScriptLocalization.Script.Days + " x " + amount;
		else
			m_premiumCurrencyAmount.text = "+" + amount;


		SetSoldOutAndSpecialStateIfApplicable();

		SetValueStamp();

		// The main icon is created only when none is drawn yet, so a repeated SetInfo keeps the
		// existing icon.
		if( !m_mainIcon.HasDrawnObject )
			DrawnObject.CreateIcon_ForNGUI( def.IconPrefab, m_mainIcon );

		// State 0 shows the empty decor and hides the bonus label. State 1 fills the bonus slots.
		// Any other value leaves the slots untouched.
		if( MergeDragonsAppConfig.PREMIUM_SHOP_2_STATE == 0 )
		{
			m_emptyBundleDecor.SetActive( true );
			m_bonusObjectLabel.SetActive( false );
		}
		else if( MergeDragonsAppConfig.PREMIUM_SHOP_2_STATE == 1 )
		{
			// count is the next free slot. Items whose ID has no definition are skipped without
			// leaving a gap, so shown items pack to the front.
			int count = 0;
			foreach( var bundleItem in def.BundleItems )
			{
				string itemID = bundleItem.BundleItemID;
				if( MatchObjectDefinition.Definitions.ContainsKey( itemID ) )
				{
					// An amount of 3 shows " x3"; an amount of 1 or less shows no label.
					if( bundleItem.Amount > 1 )
						names[count].text = " x" + bundleItem.Amount;
					else
						names[count].text = string.Empty;
					DrawnObject.CreateIcon_ForNGUI(
						MatchObjectDefinition.Definitions[itemID].PrefabName,
						drawnObjectIcons[count],
					                                 false,
													 true,
													RenderQueueModifierID.BACK,
													true,
													SortOrderTransferTypeID.CollapseToZ );

					drawnObjectIcons[count].gameObject.transform.parent.gameObject.SetActive( true );
					count++;
				}
			}

			// Clears the labels of unused slots up to the third. Icons in those slots are not
			// changed here.
			for( ; count < 3; count++ )
			{
				names[count].text = string.Empty;
			}
		}
	}

	// Since the Premium Currency Shop Item list Unity Object
	// is not being rebuilt every time, we need to account for stuff
	// like Daily Pass auto-disabling itself every new day.
	public void UpdateAfterMenuReopened()
	{
		SetSoldOutAndSpecialStateIfApplicable();
	}

	private void SetValueStamp()
	{
		// The localized template's {0} is replaced with the pack's stamp text.
		if( m_packDefinition.HasValueStamp )
		{
			m_valueStamp.SetActive( true );
			string text = I2.Loc.ScriptLocalization.Script.ValueMultiple;
			text = text.Replace( "{0}", m_packDefinition.ValueStampText );
			m_valueLabel.text = text;
		}
		else
			m_valueStamp.SetActive( false );
	}

	private void SetSoldOutAndSpecialStateIfApplicable()
	{
		bool hasPurchased = ShopSaveManager.HardCoinEverPurchased( m_packDefinition );

		// && binds tighter than ||, so the entry is sold out when a limit-to-one pack was already
		// bought, or when it is a subscription and a DailyPass instance exists.
		bool soldOut = m_packDefinition.LimitToOne && hasPurchased ||
			m_packDefinition.IsSubscription && DailyPass.Instance != null;

		bool subscriptionActive = 
			(m_packDefinition.IsSubscription && DailyPass.Instance != null);

		// Sizzle text appears only when the entry is not sold out and the pack has a non-empty
		// localization key.
		if( !soldOut && m_packDefinition.SizzleTextLocKey != string.Empty )
		{
			m_sizzleLabel.text = I2.Loc.ScriptLocalization.Get( m_packDefinition.SizzleTextLocKey );
			m_sizzleLabelObj.SetActive( true );
		}
		else
			m_sizzleLabelObj.SetActive( false );

		bool limitedOf1OrSubscription = m_packDefinition.LimitToOne || m_packDefinition.IsSubscription;
		m_starEmblem.SetActive( limitedOf1OrSubscription );

		if( limitedOf1OrSubscription )
			m_button.defaultColor = k_colorDarkPurple;

		// Sold-out entries show the overlay and disable the button. The else branch only hides the
		// overlay and leaves isEnabled as it is.
		if( soldOut || subscriptionActive )
		{
			m_soldOut.SetActive( true );
			m_button.isEnabled = false;
		}
		else
		{
			m_soldOut.SetActive( false );
		}
	}
}
