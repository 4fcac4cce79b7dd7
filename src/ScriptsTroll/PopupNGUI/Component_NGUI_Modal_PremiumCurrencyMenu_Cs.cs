/*
 * Shows the premium-currency purchase menu through static state that is shared across calls.
 * TriggerMenu fetches the menu object from the current scene's UI handler the first time, fills
 * its grid with one scroll item per eligible currency pack, and plays the show transition. It
 * records whether the menu was opened from the in-level shop or from a CRM offer, so that HideMenu
 * or a tap outside the menu can reopen the shop or close the offer afterwards. The item list is
 * built once and then only refreshed. It is rebuilt when the player becomes a payer, which
 * switches the ordering, and it is emptied by SceneChangeCleanup.
 */
using System.Collections.Generic;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

public class Component_NGUI_PremiumCurrencyMenu : MonoBehaviour
{

    /// <summary>
    /// The number of entries decides what TriggerMenu does: an empty list means the items are
    /// built, a non-empty one means they are refreshed or rebuilt.
    /// </summary>
    public static List<Component_NGUI_PremiumMenuScrollItem> NGUI_MenuItems = new List<Component_NGUI_PremiumMenuScrollItem>();
    public static GameObject s_menu = null;
    public static Component_NGUI_UITransition s_menuTransitionScript = null;
    public static UIGrid s_grid = null;
    public static UISprite s_spriteBackground = null;

    public UISprite Sprite_Background;
    public UISprite Sprite_Backdrop;
    
    /// <summary>
    /// True once the items were built in payer (sorted) order. It stops TriggerMenu from rebuilding
    /// on every open after the player has paid.
    /// </summary>
    private static bool payerOrdered = false;
    private static bool isRevealedViaShop;
    private static bool isRevealedViaCRMOffer;

    /// <summary>
    /// Subscribes to the close-on-outside-tap event. OnDestroy removes the same handler to match.
    /// </summary>
    private void Start()
    {
        Component_NGUI_CloseWithExternalTap closeWithExternalTap = GetComponent<Component_NGUI_CloseWithExternalTap>();
        if (closeWithExternalTap != null)
        {
            closeWithExternalTap.Event_ToCallWhenHideIsActivated += OnClosedWithExternalTap;
        }
    }

    private void OnDestroy()
    {
        Component_NGUI_CloseWithExternalTap closeWithExternalTap = GetComponent<Component_NGUI_CloseWithExternalTap>();
        if (closeWithExternalTap != null)
        {
            closeWithExternalTap.Event_ToCallWhenHideIsActivated -= OnClosedWithExternalTap;
        }
    }

    /// <summary>
    /// An outside tap closes only the CRM offer, and only when the menu came from it. It does not
    /// hide the menu or reopen the shop the way HideMenu does.
    /// </summary>
    private void OnClosedWithExternalTap()
    {
        if (isRevealedViaCRMOffer)
        {
            if (Game.InWorld && Singleton<WorldMap_UIEventHandler>.Exists)
            {
                Singleton<WorldMap_UIEventHandler>.Instance.ModalCRMOffer.CloseShopClicked();
            }
            else if (Game.InAHomeArea && Singleton<InLevel_UIEventHandler>.Exists)
            {
                Singleton<InLevel_UIEventHandler>.Instance.ModalCRMOffer.CloseShopClicked();
            }
        }
    }

    /// <summary>
    /// Only drops the references; the GameObjects are not destroyed here. The next TriggerMenu then
    /// sees an empty list and builds new items.
    /// </summary>
    public static void SceneChangeCleanup()
    {
        if (NGUI_MenuItems.Count > 0)
        {
            NGUI_MenuItems.Clear();
            NGUI_MenuItems = new List<Component_NGUI_PremiumMenuScrollItem>();
        }
    }

    public static void TriggerMenu(bool isRevealedFromShop = false, bool isRevealedFromCRMOffer = false)
    {
        // This is recorded before the shop is closed at the end of TriggerMenu, so HideMenu can
        // tell that it has to reopen the shop.
        isRevealedViaShop = (!Game.InWorld && InLevel_UIEventHandler.Instance.UberShop.gameObject.activeInHierarchy) || isRevealedFromShop;
        isRevealedViaCRMOffer = isRevealedFromCRMOffer;
        
        // When billing isn't ready, a failure dialog is shown and the menu is not opened. The
        // reveal flags above are already overwritten by then.
        if (!Billing.Ready)
        {
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                ScriptLocalization.Script.Dialog_Purchase_Fail_Title, ScriptLocalization.Script.Dialog_Purchase_Fail_Body));
            return;
        }
        
        // Fetch the menu if our menu is null
        if (s_menu == null)
        {
            s_menu = Game.InWorld ?
                Singleton<WorldMap_UIEventHandler>.Instance.PremiumMenu_Menu
                : Singleton<InLevel_UIEventHandler>.Instance.PremiumMenu_Menu;
                
            if (s_menu == null)
            {
                GuiManager.ErrorMessage("Had a problem instantiating the Dragon Gem menu.");
                return;
            }

            s_menuTransitionScript = s_menu.GetComponent<Component_NGUI_UITransition>();
            UIGrid[] grids = s_menu.GetComponentsInChildren<UIGrid>(true);

            if (grids.Length == 0)
            {
                GuiManager.ErrorMessage("Had a problem grabbing the UI grid from the Premium menu.");
                return;
            }
            s_grid = grids[0];

            if (s_menuTransitionScript == null || s_grid == null)
            {
                GuiManager.ErrorMessage("Could not find the UI Transition component on the Premium menu.");
                return;
            }
        }
		
        // A first open builds the items. Later opens rebuild them once if the player has started
        // paying since an unsorted build; otherwise the existing items are only refreshed.
        if (NGUI_MenuItems.Count == 0)
        {
            AddAllMenuItems();
        }
        else
        {
            bool isPayer = InnerMetrics.GemsPurchased > 0 || InnerMetrics.NumPurchasesMade > 0;
            if (!payerOrdered && isPayer)
            {
                //this will get hit if the player makes a purchase at shops while the menu is up
                DestroyAllMenuItems();
                AddAllMenuItems();
            }
            else
            {
                UpdateMenuItemState();
            }   
        }

        // The in-level shop is closed only after the menu is shown, so the menu effectively
        // replaces the shop on screen.
        s_menuTransitionScript.Show();

        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OpenSpecialMenu);

        if (!Game.InWorld
            && InLevel_UIEventHandler.Instance.UberShop.gameObject.activeInHierarchy)
        {
            InLevel_UIEventHandler.Instance.UberShop.CloseShopClicked();
        }
    }

    /// <summary>
    /// Undoes what TriggerMenu recorded: it reopens the shop if the menu came from it and closes
    /// the CRM offer in whichever scene is active.
    /// </summary>
    public static void HideMenu()
    {
        s_menuTransitionScript.Hide();
        if (isRevealedViaShop)
        {
            InLevel_UIEventHandler.Instance.UberShop.Show();
        }
        if (isRevealedViaCRMOffer)
        {
            if (Game.InWorld && Singleton<WorldMap_UIEventHandler>.Exists)
            {
                Singleton<WorldMap_UIEventHandler>.Instance.ModalCRMOffer.CloseShopClicked();
            }
            else if (Game.InAHomeArea && Singleton<InLevel_UIEventHandler>.Exists)
            {
                Singleton<InLevel_UIEventHandler>.Instance.ModalCRMOffer.CloseShopClicked();
            }
        }
    }

    public void HideMenuViaCloseButton()
    {
        HideMenu();
        Debug.Log("Close Premium");
    }

    /// <summary>
    /// Copies the pack definitions into a list. For payers it sorts them and marks payerOrdered;
    /// non-payers keep the definition order. A pack gets an item only if it is a currency pack, has
    /// not already been bought when limited to one, and is either not a subscription or
    /// DailyPass.Instance is null.
    /// </summary>
    private static void AddAllMenuItems()
    {
        bool isPayer = InnerMetrics.GemsPurchased > 0 || InnerMetrics.NumPurchasesMade > 0;
        PremiumCurrencyPackDefinition[] definitionArray = new PremiumCurrencyPackDefinition[PremiumCurrencyPackDefinition.Definitions.Count];
        PremiumCurrencyPackDefinition.Definitions.CopyTo(definitionArray);

        List<PremiumCurrencyPackDefinition> actualItems = new List<PremiumCurrencyPackDefinition>(definitionArray);

        if (isPayer)
        {
            actualItems.Sort(Comparer_SortHighToLow);
            payerOrdered = true;
        }
            
        foreach (PremiumCurrencyPackDefinition item in actualItems)
        {
            if (!ShopSaveManager.HardCoinEverPurchased(item) || item.LimitToOne == false)
            {
                if (item.IsCurrencyPack)
                {
                    if (!item.IsSubscription || DailyPass.Instance == null)
                    {
                        //Create the item container and set the information
                        Component_NGUI_PremiumMenuScrollItem menuItem = NGUITools.AddChild(s_grid.gameObject, (GameObject)PrefabDB.GetPrefab("NGUI_PremiumMenu_Scroll_Item")).GetComponent<Component_NGUI_PremiumMenuScrollItem>();
                        menuItem.SetInfo(item);

                        //Then add it to the item list - menu items cannot be identical so this won't cause a collision
                        NGUI_MenuItems.Add(menuItem);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Subscriptions sort ahead of everything else, and then higher cost comes first. Example:
    /// packs costing 500 and 100 give 500 first. At equal cost, a pack marked LimitToOne in the
    /// first argument goes after the other.
    /// </summary>
    private static int Comparer_SortHighToLow(PremiumCurrencyPackDefinition pack1, PremiumCurrencyPackDefinition pack2)
    {
        if (pack1.IsSubscription && !pack2.IsSubscription)
        {
            return -1;
        }
        else if (!pack1.IsSubscription && pack2.IsSubscription)
        {
            return 1;
        }

        if (pack1.Cost == pack2.Cost)
        {
            return pack1.LimitToOne ? 1 : -1;
        }
        else
        {
            return (pack1.Cost > pack2.Cost) ? -1 : 1;
        }
    }

    private static void UpdateMenuItemState()
    {
        foreach (Component_NGUI_PremiumMenuScrollItem item in NGUI_MenuItems)
        {
            item.UpdateAfterMenuReopened();
        }
    }

    /// <summary>
    /// Walks the list backwards while destroying. Unity's Destroy takes effect at the end of the
    /// frame, so the objects linger until then even though the list is cleared at once.
    /// </summary>
    private static void DestroyAllMenuItems()
    {
        for (int item = NGUI_MenuItems.Count - 1; item >= 0; item--)
        {
            Destroy(NGUI_MenuItems[item].gameObject);
        }
        
        NGUI_MenuItems.Clear();
        s_grid.enabled = true;
    }
}
