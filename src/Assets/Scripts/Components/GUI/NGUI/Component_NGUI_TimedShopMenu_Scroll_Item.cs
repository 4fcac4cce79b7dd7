/*
 * Shows one timed-shop offer as a row and runs its purchase flow. SetInfo binds a
 * TimedShopMenu_ItemDefinition and fills the labels and icons, then UpdateInfo reads the saved
 * sale entry to set sold-out state, cost text and whether the button is enabled. Event_Pressed
 * handles a tap in order: it ignores sold-out, locked or busy items, then unlocks, then reveals a
 * mystery item, and only after those checks does it buy. Premium items go through a confirmation
 * dialog, and other currencies go straight to CompletePurchase. CompletePurchase charges the
 * currency, spawns the item, records the sale and refreshes every timed-shop row.
 */
using DarkTonic.MasterAudio;
using BrataRen.MergeDragons;
using System;
using UnityEngine;
using I2.Loc;
using BrataRen.MergeDragons.GameTypes;
using BrataRen.MergeDragons.Saving;
using BrataRen.MergeDragons.UI;

public class Component_NGUI_TimedShopMenu_Scroll_Item : MonoBehaviour {
    public UIButton m_button;
    public Component_NGUI_DrawnObjectIcon m_drawnShopItemIcon;
    public Component_NGUI_DrawnObjectIcon m_drawnCurrencyIcon;
    public UIButtonScale m_buttonScaler;
    public UIButtonScale m_lockScaler;
    public UILabel m_itemName;
    public UILabel m_itemLevel;
    public UILabel m_itemDesc;
    public UILabel m_cost;
    public UILabel m_soldOutItemName;
    public UILabel m_soldOutItemLevel;
    public GameObject m_rays;
    public GameObject m_container_lockedState;
    public GameObject m_container_unlockedItems;
    public GameObject m_container_soldOut;
    public UILabel m_quantityLeft;

    // this is different, we need this itemfilter value in the case where we would
    // like to directly purchase from the event pressed item.
    public ShopButtonID m_currentShopFilter;

    /// <summary>
    /// Cost cached by UpdateCost from the definition. The press checks, the confirmation dialog and
    /// the charge all use this value, so it reflects the last UpdateInfo call.
    /// </summary>
    public int CurrentCost;

    private TimedShopMenu_ItemDefinition m_itemDefinition;
    private bool m_isMysteryLocked;
    /// <summary>
    /// Set once a purchase starts and cleared by ResetPurchaseInProgressFlag. It stops repeated
    /// taps from starting a second purchase while the confirmation dialog is open.
    /// </summary>
    private bool _purchaseInProgress;

    public void Event_Pressed()
    {
        // A missing save entry is not treated as sold out here; UpdateInfo hides the whole row in
        // that case instead.
        SaveData_TimedShopEntry entry = ShopSaveManager.GetSaveDataForTimedShopDefinition(m_itemDefinition);
        if (entry != null && entry.m_timesPurchased >= entry.m_saleLimit)
        {
            return;
        }

        if (m_itemDefinition.Locked || this._purchaseInProgress)
        {
            return;
        }

        // An item that is ready to unlock is unlocked by this tap instead of bought. The row is
        // then redrawn and the shop pips are refreshed, because the unlock changes the counts.
        if (m_itemDefinition.ReadyToUnlock)
        {
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Unlock);
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_LevelComplete_1);

            ShopSaveManager.NewUnlockActivated(m_itemDefinition.LootOrPrefabId);

            UpdateInfo();

            Globals.CreateParticlesOverUI("ParticleRoot_ChestUnlock", m_itemName, m_button.gameObject);

            Currencies.UpdateShopPips();

            return;
        }
        
        // The first tap on a mystery item only reveals it, so buying it takes a second tap.
        if (m_isMysteryLocked)
        {
            SetMysteryItemLocked(false);
            return;
        }
        
        GGAnalyticsHelper.SendStoreFunnelEvent(m_currentShopFilter == ShopButtonID.EggShop ? "egg_shop" : "shop", "itemClicked", m_itemDefinition.ObjectDef, -1, Game.GameState == GameStateID.WorldMap ? "map" : "in_game");
        // Only premium currency is checked here, so it can show the top-up prompt. For other
        // currencies, affordability is enforced only by UpdateInfo disabling the button.
        if (!Currencies.CanAfford(m_itemDefinition.CurrencyType, CurrentCost) && m_itemDefinition.CurrencyType == CurrencyID.Premium)
        {
            Currencies.ShowNotEnoughPremiumCurrency(true, false);
            GGAnalyticsHelper.SendStoreFunnelEvent(m_currentShopFilter == ShopButtonID.EggShop ? "egg_shop" : "shop", "fail", m_itemDefinition.ObjectDef, -1, Game.GameState == GameStateID.WorldMap ? "map" : "in_game");
            return;
        }

        this._purchaseInProgress = true;

        if (m_itemDefinition.CurrencyType != CurrencyID.Premium)
        {
            CompletePurchase();
        }
        else
        {
            TryConfirmPurchase();
        }
    }

    private void TryConfirmPurchase()
    {
        string header = ScriptLocalization.Script.Dialog_ConfirmPurchase_Header;
        string body = ScriptLocalization.Script.Dialog_ConfirmPurchase_Body;
        body = body.Replace("{NAME}", m_itemDefinition.ObjectDef.Name);

        // A free item skips the confirmation dialog and completes at once. The header and body
        // strings above go unused in that case.
        if (this.CurrentCost == 0)
        {
            this.CompletePurchase();
            return;
        }

        // Confirming the dialog calls CompletePurchase. Cancelling only clears the in-progress
        // flag.
        PopupManager.Show(
            ModalDialogDefinition.Presets.PurchaseConfirmation(
                header,
                body,
                m_itemDefinition.CurrencyType,
                CurrentCost,
                true,
                m_itemDefinition.ObjectDef,
                true,
                CompletePurchase,
                ResetPurchaseInProgressFlag
            )
        );
    }
    
    private void CompletePurchase()
    {
        // Premium affordability is checked again because the balance can change while the
        // confirmation dialog is open.
        if (!Currencies.CanAfford(m_itemDefinition.CurrencyType, CurrentCost) && m_itemDefinition.CurrencyType == CurrencyID.Premium)
        {
            Currencies.ShowNotEnoughPremiumCurrency(true, false);
            GGAnalyticsHelper.SendStoreFunnelEvent(m_currentShopFilter == ShopButtonID.EggShop ? "egg_shop" : "shop", "fail", m_itemDefinition.ObjectDef, -1, Game.GameState == GameStateID.WorldMap ? "map" : "in_game");
            return;
        }
        else
        {
            // The menu background height is converted to screen pixels, and the spawn point is
            // raised by half of it above the screen centre. For example, a background of 600
            // screen pixels moves the point up 300 pixels, so the item appears above the open
            // menu. The camera offset below uses the full height.
            int backgroundPixHeightAdjustment = (int)GuiManager.GuiPixelsToScreenPixels(Component_NGUI_ShopMenu.s_mostRecentShopButton == ShopButtonID.EggShop ? Singleton<InLevel_UIEventHandler>.Instance.EggMenu_BG.height : Singleton<InLevel_UIEventHandler>.Instance.ShopMenu_BG.height);
            int halfBackgroundPixHeightAdjustment = backgroundPixHeightAdjustment / 2;
            Vector3 purchaseCameraScreenPos = GuiManager.GetScreenCenterInScreenSpace();
            purchaseCameraScreenPos = new Vector3(purchaseCameraScreenPos.x, purchaseCameraScreenPos.y + halfBackgroundPixHeightAdjustment, purchaseCameraScreenPos.z);
            Vector3 purchaseCameraWorldPos = CameraManager.Camera.ScreenToWorldPoint(purchaseCameraScreenPos);

            DrawnObject purchaseItemObject = DrawnObject.CreateInFreeCell(m_itemDefinition.PrefabName, PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"), true, true, true, purchaseCameraWorldPos);
            FloatingText.CreateInfoText("+" + purchaseItemObject.Definition.Name + "!", InfoTextColorID.Green, purchaseItemObject, TextAppearLocationID.Right);

            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_BuyFromShop);
            CameraManager.Instance.SetFollowTarget(purchaseItemObject, true);
            CameraManager.Instance.SetCameraCenterOffset(0, 0, backgroundPixHeightAdjustment, 0);

            Currencies.Charge(m_itemDefinition.CurrencyType, CurrentCost, EnumEconSpendType.BUY_ITEM_KALA, m_itemDefinition.ObjectDef);
            Track.PurchasedStoreOrBuildItem(m_itemDefinition.PrefabName, CurrentCost, m_itemDefinition.CurrencyType);

            // The sale is recorded before UpdateAllMenuItems runs, so the refreshed rows see the
            // new purchase count and can switch to sold out.
            ShopSaveManager.PurchaseSmartTimedShopItem(this.m_itemDefinition);
            Component_NGUI_TimedShopMenu.UpdateAllMenuItems();
            GGAnalyticsHelper.SendStoreFunnelEvent(m_currentShopFilter == ShopButtonID.EggShop ? "egg_shop" : "shop", "success", m_itemDefinition.ObjectDef, -1, Game.GameState == GameStateID.WorldMap ? "map" : "in_game");
        }

        // This line and the purchase-history count are reached only on the success path, because
        // the failure branch returns early.
        ResetPurchaseInProgressFlag();

        PurchaseHistoryManager.IncPurchaseCount(this.m_itemDefinition.ObjectDef.Name);
    }

    private void ResetPurchaseInProgressFlag()
    {
        this._purchaseInProgress = false;
    }

    /// <summary>
    /// Swaps the locked placeholder for the real item visuals. The icon and rays are hidden while
    /// the item is locked.
    /// </summary>
    private void SetMysteryItemLocked(bool isLocked)
    {
        m_container_lockedState.SetActive(isLocked);
        m_container_unlockedItems.SetActive(!isLocked);
        m_isMysteryLocked = isLocked;
        m_drawnShopItemIcon.gameObject.SetActive(!isLocked);
        m_rays.gameObject.SetActive(!isLocked);
    }

    /// <summary>
    /// Must run before any press or UpdateInfo call, because every other method reads
    /// m_itemDefinition.
    /// </summary>
    public void SetInfo(TimedShopMenu_ItemDefinition def, bool isMysteryLocked)
    {
        m_itemDefinition = def;
        SetMysteryItemLocked(isMysteryLocked);

        m_itemName.text = m_itemDefinition.ObjectDef.Name;
        m_itemName.color = m_itemDefinition.ObjectDef.Rarity.TextColor;
        m_itemName.effectColor = m_itemDefinition.ObjectDef.Rarity.TextShadowColor;

        m_itemLevel.text = m_itemDefinition.ObjectDef.HasVisibleLevel ? ScriptLocalization.Script.ObjectLevelLabel + " " + m_itemDefinition.ObjectDef.VisibleLevel : string.Empty;

        m_itemDesc.text = m_itemDefinition.ObjectDef.DescriptionShort_Base;

        m_soldOutItemName.text = m_itemDefinition.ObjectDef.Name;
        m_soldOutItemName.color = m_itemDefinition.ObjectDef.Rarity.TextColor;
        m_soldOutItemName.effectColor = m_itemDefinition.ObjectDef.Rarity.TextShadowColor;

        m_soldOutItemLevel.text = m_itemDefinition.ObjectDef.HasVisibleLevel ? ScriptLocalization.Script.ObjectLevelLabel + " " + m_itemDefinition.ObjectDef.VisibleLevel : string.Empty;

        DrawnObject.CreateIcon_ForNGUI(m_itemDefinition.ObjectDef.PrefabName, m_drawnShopItemIcon, true);

        DrawnObject.CreateIcon_ForNGUI(Currencies.CurrencyIconPrefabs[m_itemDefinition.CurrencyType], m_drawnCurrencyIcon);

        // Rays show only for unlocked items whose rarity ranks at or above Mythical, compared by
        // the enum's integer order.
        m_rays.SetActive(m_itemDefinition.Unlocked && (int)m_itemDefinition.ObjectDef.Rarity.Rareness >= (int)RarityID.Mythical);

        UpdateInfo();
    }

    public void UpdateInfo()
    {
        SaveData_TimedShopEntry entry = ShopSaveManager.GetSaveDataForTimedShopDefinition(m_itemDefinition);
        if (entry != null)
        {
            // The remaining quantity is the sale limit minus the purchases, so a limit of 3 with 1
            // bought shows 2.
            m_quantityLeft.text = String.Format(ScriptLocalization.Script.Smart_Timed_Shop_Quantity_Left, entry.m_saleLimit - entry.m_timesPurchased);
            if (entry.m_timesPurchased >= entry.m_saleLimit)
            {
                m_container_unlockedItems.SetActive(false);
                m_container_soldOut.SetActive(true);
            }
        }
        else
        {
            // Without a save entry the offer is not shown at all.
            gameObject.SetActive(false);
        }

        // set the cost accordingly
        UpdateCost();
        if (CurrentCost > 0)
        {
            m_cost.text = string.Format("{0:n0}", CurrentCost);
        }
        else
        {
            m_cost.text = ScriptLocalization.Script.FreeExclamation;
        }
        
        // Premium items always count as affordable, so their button stays enabled and a press can
        // show the not-enough-premium prompt. Other currencies disable the button when the player
        // cannot pay.
        bool canAfford = Currencies.CanAfford(m_itemDefinition.CurrencyType, CurrentCost) || m_itemDefinition.CurrencyType == CurrencyID.Premium;
        // When the game cannot make purchases, premium items are disabled no matter what the other
        // conditions are.
        bool mustUnlock = m_itemDefinition.CurrencyType == CurrencyID.Premium && !Game.CanMakePurchase();
        if (((canAfford && m_itemDefinition.Unlocked) || m_itemDefinition.ReadyToUnlock) && !mustUnlock)
        {
            // The colour is changed only when the enabled state flips, so repeated calls leave a
            // matching colour untouched.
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

        // The lock animation pulses only while an unlock is waiting to be claimed.
        m_lockScaler.enabled = m_itemDefinition.ReadyToUnlock;
    }
    
    private void UpdateCost()
    {
        CurrentCost = m_itemDefinition.GetCurrentCost();
    }
}
