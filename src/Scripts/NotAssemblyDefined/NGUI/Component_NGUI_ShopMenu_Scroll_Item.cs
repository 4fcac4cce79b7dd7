/*
 * A single shop list entry. SetInfo binds a ShopMenu_ItemDefinition, fills the labels, refreshes
 * purchase-limit state and loads the icons asynchronously. UpdateInfo then recomputes lock
 * visuals, cost and whether the button can be pressed. Event_Pressed either activates a pending
 * star unlock or starts a purchase. Premium purchases go through a confirmation popup whose
 * callbacks are CompletePurchase and ResetPurchaseInProgressFlag; other currencies complete at
 * once. _purchaseInProgress blocks repeat presses while a purchase is pending, and _isSoldOut, set
 * by RefreshLimitUI, blocks presses once the limit is reached.
 */
using UnityEngine;

public class Component_NGUI_ShopMenu_Scroll_Item : MonoBehaviour
{
	public UIButton m_button;
	
	public Component_NGUI_DrawnObjectIcon m_drawnShopItemIcon;
	
	public Component_NGUI_DrawnObjectIcon m_drawnCurrencyIcon;
	
	public UIButtonScale m_buttonScaler;
	
	public UIButtonScale m_lockScaler;
	
	public UILabel m_itemName;
	
	public UILabel m_itemLevel;
	
	public UILabel m_itemDesc;
	
	public UILabel m_cost;

	public GameObject m_rays;
	
	public GameObject obj_tapToUnlock;
	
	public GameObject m_container_unlockedItems;
	
	public GameObject m_container_lockedItems;
	
	public UILabel m_unlockStarCount;
	
	public UILabel m_unlockText;

	/// <summary>
	/// Assigned in SetInfo. It only chooses the analytics label: "egg_shop" for the egg shop,
	/// otherwise "shop".
	/// </summary>
	public ShopButtonID m_currentShopFilter;

    /// <summary>
    /// Not serialized and assigned only in SetInfo. Every other method dereferences it, so SetInfo
    /// must run before any of them.
    /// </summary>
    [System.NonSerialized]
	public ShopMenu_ItemDefinition m_itemDefinition;

	/// <summary>
	/// Icon instance for the item. It is blackened while the item is locked, and destroyed and
	/// rebuilt when the item becomes unlocked. It stays null until the async prefab load or
	/// UpdateLockedGraphics creates it.
	/// </summary>
	private DrawnObject m_itemDrawnObject;

	public UILabel QuantityLeftLabel;
    public GameObject SoldOutContainer;

    /// <summary>
    /// Cached by UpdateCost, which UpdateInfo calls. The same value is displayed, checked for
    /// affordability, charged and tracked, so a price change only takes effect after the next
    /// UpdateInfo.
    /// </summary>
    public int CurrentCost;
    
    /// <summary>
    /// Only ever set, to true, by RefreshLimitUI. Once set, Event_Pressed ignores presses on this
    /// entry.
    /// </summary>
    private bool _isSoldOut;
    /// <summary>
    /// Set just before a purchase starts. It is cleared at the start of CompletePurchase or by the
    /// popup's other callback, so a second confirmation popup cannot open while one is pending.
    /// </summary>
    private bool _purchaseInProgress;
    
	public void Event_Pressed()
	{
        // Locked, sold-out or already-purchasing entries ignore the press entirely.
        if (m_itemDefinition.Locked || _isSoldOut || _purchaseInProgress)
        {
            return;
        }

        // A star unlock costs nothing. The activation is saved, then UpdateInfo re-evaluates
        // button state and hides the tap-to-unlock prompt before the particles and pips are
        // refreshed.
        if (m_itemDefinition.ReadyToUnlock)
        {
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Unlock, 1f);
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_LevelComplete_1, 1f);
			ShopSaveManager.NewUnlockActivated(m_itemDefinition.SaveID);
            UpdateInfo();
			Globals.CreateParticlesOverUI("ParticleRoot_ChestUnlock", m_itemName, m_button.gameObject);
            Currencies.UpdateShopPips();
        }
        else
        {
            // The click is reported before affordability is checked, so failed attempts appear in
            // the funnel as "itemClicked" followed by "fail".
            BrataRen.MergeDragons.GGAnalyticsHelper.SendStoreFunnelEvent(m_currentShopFilter == ShopButtonID.EggShop ? "egg_shop" : "shop", "itemClicked", m_itemDefinition.ObjectDef, -1, Game.GameState == GameStateID.WorldMap ? "map" : "in_game");
			// Only a premium shortfall stops here, showing the not-enough-currency popup. For
			// other currencies this check never blocks; UpdateInfo is what disables their button
			// when they are unaffordable.
			if (!Currencies.CanAfford(m_itemDefinition.CurrencyType, CurrentCost) && m_itemDefinition.CurrencyType == CurrencyID.Premium)
			{
				Currencies.ShowNotEnoughPremiumCurrency();
                BrataRen.MergeDragons.GGAnalyticsHelper.SendStoreFunnelEvent(m_currentShopFilter == ShopButtonID.EggShop ? "egg_shop" : "shop", "fail", m_itemDefinition.ObjectDef, -1, Game.GameState == GameStateID.WorldMap ? "map" : "in_game");
				return;
			}

            // The non-premium path clears this flag immediately inside CompletePurchase; the
            // premium path holds it while the popup is open.
            _purchaseInProgress = true;
            if (m_itemDefinition.CurrencyType != CurrencyID.Premium)
            {
                CompletePurchase();
            }
            else
            {
                TryConfirmPurchase();
            }
        }
	}

    /// <summary>
    /// Substitutes the item name into the localized body's {NAME} token and shows a confirmation
    /// popup. Confirming runs CompletePurchase; the other callback only clears the in-progress
    /// flag.
    /// </summary>
    private void TryConfirmPurchase()
    {
        string header = I2.Loc.ScriptLocalization.Script.Dialog_ConfirmPurchase_Header;
        string content = I2.Loc.ScriptLocalization.Script.Dialog_ConfirmPurchase_Body;
        content = content.Replace("{NAME}", m_itemDefinition.ObjectDef.Name);
        
        BrataRen.MergeDragons.UI.PopupManager.Show(ModalDialogDefinition.Presets.PurchaseConfirmation(
            header,
            content, 
            m_itemDefinition.CurrencyType, 
            CurrentCost,
            true,
            m_itemDefinition.ObjectDef,
            backgroundButtonAllowsDismiss: true,
            CompletePurchase,
            ResetPurchaseInProgressFlag));
    }

    private void CompletePurchase()
    {
        // Cleared first so that the early return below cannot leave the entry blocked.
        ResetPurchaseInProgressFlag();

		// Re-verify price
		if (!Currencies.CanAfford(m_itemDefinition.CurrencyType, CurrentCost) && m_itemDefinition.CurrencyType == CurrencyID.Premium)
		{
			// The balance can change between the press and the confirmation, so the shortfall is
			// handled again here.
			Currencies.ShowNotEnoughPremiumCurrency();
            BrataRen.MergeDragons.GGAnalyticsHelper.SendStoreFunnelEvent(m_currentShopFilter == ShopButtonID.EggShop ? "egg_shop" : "shop", "fail", m_itemDefinition.ObjectDef, -1, Game.GameState == GameStateID.WorldMap ? "map" : "in_game");
			return;
		}

		// Height of the active shop background, converted from GUI to screen pixels. The egg or
		// regular background is chosen by the most recent shop button, not by m_currentShopFilter.
		// For example, a height of 800 gives shopOffset 400, so the spawn point sits 400 pixels
		// above the screen centre.
		int storeHeight = (int)(GuiManager.GuiPixelsToScreenPixels(Component_NGUI_ShopMenu.s_mostRecentShopButton == ShopButtonID.EggShop ? Singleton<InLevel_UIEventHandler>.Instance.EggMenu_BG.height : Singleton<InLevel_UIEventHandler>.Instance.ShopMenu_BG.height));
		int shopOffset = (int)(storeHeight / 2);
		Vector3 screenCenterPos = GuiManager.GetScreenCenterInScreenSpace();
		screenCenterPos = new Vector3(screenCenterPos.x, screenCenterPos.y + shopOffset, screenCenterPos.z);
		Vector3 worldCenter = CameraManager.Camera.ScreenToWorldPoint(screenCenterPos);
		// The item spawns in a free cell near that world point, using the impact particle prefab.
		DrawnObject purchasedDrawnObject = DrawnObject.CreateInFreeCell(m_itemDefinition.PrefabName, 
			position: worldCenter, 
			availablePrefab: PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"));
		
		FloatingText.CreateInfoText("+" + purchasedDrawnObject.Definition.Name + "!", InfoTextColorID.Green, purchasedDrawnObject, TextAppearLocationID.Right);

		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_BuyFromShop, 1f);
		// The camera follows the new object, and the same storeHeight feeds its centre offset.
		CameraManager.Instance.SetFollowTarget(purchasedDrawnObject);
		CameraManager.Instance.SetCameraCenterOffset(0, 0, storeHeight, 0);

		// The charge happens after spawning; tracking uses the CurrentCost that was just charged.
		Currencies.Charge(m_itemDefinition.CurrencyType, CurrentCost, BrataRen.MergeDragons.EnumEconSpendType.BUY_ITEM, m_itemDefinition.ObjectDef);
		Track.PurchasedStoreOrBuildItem (m_itemDefinition.PrefabName, CurrentCost, m_itemDefinition.CurrencyType);

		if (m_itemDefinition.HasPermaCostIncrement)
		{
			PermaCostIncManager.ItemPurchasedWithIncrementTag (m_itemDefinition.PermaIncrementTag, m_itemDefinition.PermaCostIncrement);
		}

		// Refreshes all visible entries after the charge, so affordability and cost reflect the
		// new balance.
		Component_NGUI_ShopMenu.RefreshCurrentlyShowingMenuItems();
        BrataRen.MergeDragons.GGAnalyticsHelper.SendStoreFunnelEvent(m_currentShopFilter == ShopButtonID.EggShop ? "egg_shop" : "shop", "success", m_itemDefinition.ObjectDef, -1, Game.GameState == GameStateID.WorldMap ? "map" : "in_game");

        if (m_itemDefinition.HasLimit)
        {
            // Passing true makes RefreshLimitUI count this purchase, save it and possibly mark the
            // entry sold out.
            RefreshLimitUI(true);
        }

        PurchaseHistoryManager.IncPurchaseCount(m_itemDefinition.ObjectDef.Name);
    }

    private void ResetPurchaseInProgressFlag()
    {
        _purchaseInProgress = false;
    }

    /// <summary>
    /// Looks up the saved purchase count for this prefab. If there is none, it creates one at zero
    /// and saves it; a purchase adds one and saves again. The entry is sold out when the total
    /// reaches Limit. For example, with Limit 3 and 2 already bought, one more purchase makes 3 and
    /// the entry is sold out; with 1 bought, the label shows 3 - 1 = 2 left.
    /// </summary>
    private void RefreshLimitUI(bool hasJustBeenPurchased = false)
    {
        if (m_itemDefinition.HasLimit)
        {
            BrataRen.MergeDragons.Saving.SaveData_ShopLimitedItem limitedItemEntry = null;
            foreach (BrataRen.MergeDragons.Saving.SaveData_ShopLimitedItem entry in ShopSaveManager.ShopLimitedItems)
            {
                // The loop does not break, so if several entries match, the last one is used.
                if (entry.m_prefabId == m_itemDefinition.ObjectDef.PrefabName)
                {
                    limitedItemEntry = entry;
                }
            }

            if (limitedItemEntry == null)
            {
                limitedItemEntry = new BrataRen.MergeDragons.Saving.SaveData_ShopLimitedItem();
                limitedItemEntry.m_prefabId = m_itemDefinition.ObjectDef.PrefabName;
                limitedItemEntry.m_totalPurchased = 0;
                ShopSaveManager.ShopLimitedItems.Add(limitedItemEntry);
                BrataRen.MergeDragons.GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
            }

            if (hasJustBeenPurchased)
            {
                limitedItemEntry.m_totalPurchased += 1;
                BrataRen.MergeDragons.GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
            }

            if (limitedItemEntry.m_totalPurchased >= m_itemDefinition.Limit)
            {
                SoldOutContainer.SetActive(true);
                QuantityLeftLabel.gameObject.SetActive(false);
                _isSoldOut = true;
            }
            else
            {
                SoldOutContainer.SetActive(false);
                QuantityLeftLabel.text = string.Format(I2.Loc.ScriptLocalization.Script.Smart_Timed_Shop_Quantity_Left, m_itemDefinition.Limit - limitedItemEntry.m_totalPurchased);   
            }
        }
        else
        {
            // Items with no limit hide both the quantity label and the sold-out overlay.
            QuantityLeftLabel.gameObject.SetActive(false);
            SoldOutContainer.SetActive(false);
        }
    }

	/// <summary>
	/// The definition is stored first because RefreshLimitUI and UpdateInfo read it. The filter is
	/// set before UpdateInfo, and the icons arrive later through the async load.
	/// </summary>
	public void SetInfo(ShopMenu_ItemDefinition def, ShopButtonID shopFilter)
	{
		m_itemDefinition = def;

        RefreshLimitUI();
		
		m_itemName.text = m_itemDefinition.ObjectDef.Name;
		m_itemName.color = m_itemDefinition.ObjectDef.Rarity.TextColor;
		m_itemName.effectColor = m_itemDefinition.ObjectDef.Rarity.TextShadowColor;
		// Shows the localized level label, a space and the number, or nothing when the level is
		// not visible.
		m_itemLevel.text = m_itemDefinition.ObjectDef.HasVisibleLevel ? I2.Loc.ScriptLocalization.Script.ObjectLevelLabel + " " + m_itemDefinition.ObjectDef.VisibleLevel : string.Empty;
		m_itemDesc.text = m_itemDefinition.ObjectDef.DescriptionShort_Base;

		m_drawnShopItemIcon.m_scale = m_itemDefinition.IconScaleFactor;

		// Shows earned against required stars, for example "12/20".
		m_unlockStarCount.text = LevelDataManager.TotalStarsEarned + "/" + def.StarsToUnlock;
		// Only assigned when the item is ready; otherwise the label keeps whatever text it already
		// had.
		if (m_itemDefinition.ReadyToUnlock)
		{
			m_unlockText.text = I2.Loc.ScriptLocalization.Script.TapToUnlock;
		}

		// Rays appear only on unlocked items whose rarity value is 3 or more.
		m_rays.SetActive(m_itemDefinition.Unlocked && (int)(m_itemDefinition.ObjectDef.Rarity.Rareness) >= 3);

		m_currentShopFilter = shopFilter;
		UpdateInfo();

		PrefabDB.GetPrefabAsync(m_itemDefinition.ObjectDef.PrefabName, (GameObject prefab) =>
		{
            // The callback can run after the entry has gone, hence the null check on the icon
            // component. The second CreateIcon_ForNGUI call draws the currency icon.
            if (prefab != null && m_drawnShopItemIcon != null)
            {
                m_itemDrawnObject = DrawnObject.CreateIcon_ForNGUI(m_itemDefinition.ObjectDef.PrefabName, m_drawnShopItemIcon);
                
                DrawnObject.CreateIcon_ForNGUI(Currencies.CurrencyIconPrefabs[m_itemDefinition.CurrencyType], m_drawnCurrencyIcon, false);
            }

            // Applies the lock look to the freshly created icon. On an unlocked item this destroys
            // that icon and builds it again.
            UpdateLockedGraphics();
        });
	}

	public void UpdateInfo()
	{
		// Update locked state/visual
		UpdateLockedState();
		
		// Update cost
		UpdateCost();
		
		// Update cost text
		m_cost.text = string.Format("{0:n0}", CurrentCost);

		// Premium counts as affordable regardless of balance, so premium buttons stay enabled and
		// a shortfall is reported by the popup in Event_Pressed. Premium is blocked only when the
		// game disallows purchases.
		bool canAfford = Currencies.CanAfford(m_itemDefinition.CurrencyType, CurrentCost) || m_itemDefinition.CurrencyType == CurrencyID.Premium;
		bool cannotMakePurchase = m_itemDefinition.CurrencyType == CurrencyID.Premium && !Game.CanMakePurchase();
		// Colours change only when isEnabled flips, so the cost colour stays in step with the
		// button only if both start consistent.
		if((canAfford && m_itemDefinition.Unlocked) || m_itemDefinition.ReadyToUnlock)
		{
			if (!cannotMakePurchase)
			{
				if (!m_button.isEnabled)
				{
					m_button.isEnabled = true;
					m_cost.color = Currencies.Color_CurrencyText;
				}
			}
			else
			{
				if (m_button.isEnabled)
				{
					m_button.isEnabled = false;
					m_cost.color = Currencies.Color_CurrencyTextUnaffordable;
				}
			}
		}
		else
		{
			if (m_button.isEnabled)
			{
				m_button.isEnabled = false;
				m_cost.color = Currencies.Color_CurrencyTextUnaffordable;
			}
		}

		// Press scaling on the lock and the tap prompt are active only while an unlock is ready.
		m_lockScaler.enabled = m_itemDefinition.ReadyToUnlock;
		obj_tapToUnlock.SetActive(m_itemDefinition.ReadyToUnlock);
	}

	private void UpdateLockedState()
	{
		// Comparing before and after means the icon is rebuilt only when the locked status
		// actually changes, not on every UpdateInfo.
		bool previousLockedState = m_container_lockedItems.activeSelf;
		m_container_lockedItems.SetActive(!m_itemDefinition.Unlocked);
		m_container_unlockedItems.SetActive(m_itemDefinition.Unlocked);
		if (previousLockedState != m_container_lockedItems.activeSelf)
		{
			UpdateLockedGraphics();
		}
	}

	/// <summary>
	/// Locked: blackens the existing icon, if it exists yet, and disables press scaling. Unlocked:
	/// destroys any icon, creates a fresh one without the black material and enables scaling.
	/// </summary>
	private void UpdateLockedGraphics()
	{
		if (m_container_lockedItems.activeSelf)
		{
			// Set black shader
			if (m_itemDrawnObject != null)
			{
				Globals.SetMaterialOnAll(m_itemDrawnObject.Root, Globals.HSV_BLACK_Material);
			}
			m_buttonScaler.enabled = false;
		}
		else
		{
			// Re-create the icon without the black shader
			if (m_itemDrawnObject != null)
			{
				m_itemDrawnObject.DestroyDrawnObject_UI_Icon();
			}

			m_itemDrawnObject = DrawnObject.CreateIcon_ForNGUI(m_itemDefinition.ObjectDef.PrefabName, m_drawnShopItemIcon);
			m_buttonScaler.enabled = true;
		}
	}

	private void UpdateCost()
	{
		CurrentCost = m_itemDefinition.GetCurrentCost();
	}
}
