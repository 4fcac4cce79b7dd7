/*
 * Runs the combined shop window and its row of tabs: timed shop, eggs, chests, buildings, premium
 * purchase and offers. Awake wires each tab button to OnTabClicked with its array index.
 * SetTabActive closes the other shop panels and opens the one for that index, and availability and
 * pip counts come from static flags on the sub-menus. The selected tab is remembered in a static
 * field across openings, but tabs 4 and 5 only launch separate menus and are never remembered. The
 * window counts itself as an Android back-button handler while enabled, and Update closes it on
 * back or Escape.
 */
using UnityEngine;
using I2.Loc;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using BrataRen.MergeDragons.Saving;

public class Component_NGUI_UberShop : MonoBehaviour
{
    public UILabel KalaCountdownText;
    public Component_NGUI_UberShop_Tab[] TabButtons;
    
    public GameObject lockIcon;

    /// <summary>
    /// Static, so the last shop tab chosen is reselected the next time any instance opens.
    /// </summary>
    private static int currentTabIndex = 0;
    /// <summary>
    /// Set by a tab click and cleared on the next Update, so that frame's back or Escape press does
    /// not close the shop.
    /// </summary>
    private bool isTabButtonJustClicked = false;

    public void Awake()
    {
        for (int i = 0; i < TabButtons.Length; i++)
        {
            UIButton button = TabButtons[i].GetComponent<UIButton>();

            EventDelegate ed = new EventDelegate(this, "OnTabClicked");
            // The tab index is bound as the delegate's argument, so one handler serves every tab.
            // The handler is found by its method name, so renaming OnTabClicked breaks the wiring.
            ed.parameters[0].value = i;
            EventDelegate.Set(button.onClick, ed);

            SetTabActive(i, false);
        }
    }

    private void OnEnable()
    {
        Game.NumAndroidBackButtonHandlersShowing++;
    }

    private void OnDisable()
    {
        // The counter never goes below zero, even if disable runs more often than enable.
        if (Game.NumAndroidBackButtonHandlersShowing > 0)
        {
            Game.NumAndroidBackButtonHandlersShowing--;
        }
    }

    private void Update()
    {
        this.KalaCountdownText.text = this.FormatTime(Game.Instance.DailyQuestManager.GetTimeRemaining());

        // OnTabButtonTapped does not close this, it also stops the escape press.
        if (this.isTabButtonJustClicked)
        {
            this.isTabButtonJustClicked = false;
        }
        else if (Game.AndroidBackButtonOrESCPressed())
        {
            // Clears the console's simulated back press so it is handled only once.
            ConsoleCommands.TEST_SimulateAndroidBackButtonPress = false;
            CloseShopClicked();
        }
    }

    private string FormatTime(System.TimeSpan ts)
    {
        // Any positive span uses the hour form, since a fraction of an hour is already above zero.
        // For example, 90 seconds formats as "0h 1m 30s".
        if(ts.TotalHours > 0)
        {
            return string.Format("{0}h {1}m {2}s", ts.Hours, ts.Minutes, ts.Seconds);
        }
        else if(ts.TotalMinutes > 0)
        {
            return string.Format("{0}m {1}s", ts.Minutes, ts.Seconds);
        }
        else
        { 
            return string.Format("{0}s", ts.Seconds);
        }
    }

    public void RefreshAllPips()
    {
        for (int i=0; i<TabButtons.Length; ++i)
        {
            // Unavailable tabs show their locked state. Pips and new-item markers are set only on
            // available tabs that have a shop button component.
            TabButtons[i].SetIsDisabled(!GetIsActiveAtIndex(i));

            if (TabButtons[i].GetComponent<Component_NGUI_ShopButton>() != null && GetIsActiveAtIndex(i))
            {
                TabButtons[i].GetComponent<Component_NGUI_ShopButton>().SetPipStatus(GetPipCountAtIndex(i));
                TabButtons[i].GetComponent<Component_NGUI_ShopButton>().SetNewItemStatus(GetNewItemCountAtIndex(i) > 0);
            }
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
        RefreshAllPips();

        // Falls back to the first available tab when the remembered one is no longer available.
        if (GetIsActiveAtIndex(currentTabIndex))
        {
            SetTabActive(currentTabIndex, true);
        }
        else
        {
            for (int i = 0; i < TabButtons.Length; i++)
            {
                if (GetIsActiveAtIndex(i))
                {
                    SetTabActive(i, true);
                    break;
                }
            }
        }

        lockIcon.SetActive(!Game.CanMakePurchase());

    }

    //Hacky shortcut
    public void ShowBuildTab()
    {
        // Index 3 is the buildings tab.
        OnTabClicked(3);
    }

    private int GetPipCountAtIndex(int index)
    {
        if (!GetIsActiveAtIndex(index))
            return 0;

        switch(index)
        {
            case 0 : return Component_NGUI_TimedShopMenu.TimedShopCount;
            case 1 : return Component_NGUI_ShopMenu.EggShopCount;
            case 2 : return Component_NGUI_ShopMenu.ShopCount;
            case 3 : return Component_NGUI_BuildMenu.BuildShopCount;
            default : return 0;
        }
    }

    private int GetNewItemCountAtIndex(int index)
    {
        if (!GetIsActiveAtIndex(index))
            return 0;

        switch(index)
        {
            case 0 : return Component_NGUI_TimedShopMenu.TimedShopNewItemCount;
            case 1 : return Component_NGUI_ShopMenu.EggShopReadyToUnlockCount;
            case 2 : return Component_NGUI_ShopMenu.ShopReadyToUnlockCount;
            case 3 : return Component_NGUI_BuildMenu.BuildShopUnlockCount;
            default : return 0;
        }
    }

    private bool GetIsActiveAtIndex(int index)
    {
        switch(index)
        {
            // The timed shop needs a home area, at least one timed-shop id and the daily quests to
            // be enabled. Tabs 4 and 5 are always available.
            case 0 : return Game.InAHomeArea && Component_NGUI_TimedShopMenu.smartTimedShopIds.Count > 0 && Game.Instance.DailyQuestManager.IsEnabled();
            case 1 : return Component_NGUI_ShopMenu.IsEggShopActive;
            case 2 : return Component_NGUI_ShopMenu.IsShopActive;
            case 3 : return Component_NGUI_BuildMenu.IsBuildShopActive;
            case 4 : return true;
            case 5 : return true;
            default : return false;
        }
    }

    private void OnTabClicked(int tabIndex)
    {
        this.isTabButtonJustClicked = true;
        // Clicking the tab that is already current, or an unavailable one, does nothing apart from
        // blocking the back press.
        if(tabIndex != currentTabIndex && GetIsActiveAtIndex(tabIndex))
        {
            if(currentTabIndex >= 0) SetTabActive(currentTabIndex, false);
            SetTabActive(tabIndex, true);

            // Tabs 4 and 5 open their own menus, so the remembered shop tab stays unchanged.
            if (tabIndex != 4 && tabIndex != 5)
            {
                currentTabIndex = tabIndex;
            }
        }
    }

    private void SetTabActive(int index, bool isActive)
    {
        // Tabs 4 and 5 never show a selected highlight, but they can still be deselected.
        if ((index != 4 && index != 5) || !isActive)
        {
            TabButtons[index].SetSelected(isActive);
        }

        if (!isActive)
            return;

        // The premium tab shows an explanatory popup instead of the store when purchases cannot be
        // made.
        if (index == 4 && !Game.CanMakePurchase())
        {
            PopupManager.Show(
                ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                    ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Title, 
                    ScriptLocalization.Script.Dialog_PurchaseFail_NoPurchaseMode_Body
                )
            );
            return;
        }

        // Hides all three shop panels before opening the chosen one, so only one is visible.
        Component_NGUI_ShopMenu.Hide();
        Component_NGUI_BuildMenu.HideBuildMenu();
        Component_NGUI_TimedShopMenu.HideTimedShopMenu();

        switch (index)
        {
            case 0: // timedshop
    
                Component_NGUI_TimedShopMenu.MenuButtonPressed();
                // Opening the timed shop marks its new items as seen and refreshes the pips, which
                // clears the new-item marker.
                GGServices.GetDB().SetBool("have_new_timed_shop_items_been_seen", true, true);
                Currencies.UpdateShopPips();

                break;

            case 1: // eggs
                Component_NGUI_ShopMenu.ShopMenuButtonPressed(ShopButtonID.EggShop);
                break;

            case 2: // chests
                Component_NGUI_ShopMenu.ShopMenuButtonPressed(ShopButtonID.ChestShop);
                break;

            case 3: // buildings
                Component_NGUI_BuildMenu.BuildMenuButtonPressed();
                break;
            
            case 4: // Premium IAP
                Component_NGUI_PremiumCurrencyMenu.TriggerMenu(true, false);
                GGAnalyticsHelper.SendUIEvent("PremiumCurrencyMenu", "Purchase");
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "storeOpen", (PremiumCurrencyPackDefinition)null, "camp");
                break;

            case 5: // CRM Offers
                Component_NGUI_CRMOfferMenu.TriggerMenu(true);
                break;

            default:
                return;
        }
    }

    public void CloseShopClicked()
    {
        // The camp is saved only in a home area, before the window and its panels close.
        if (Game.InAHomeArea)
        {
            GGSaveLoad.SaveCamp(Game.Instance.CurrentLevel);
        }

        gameObject.SetActive(false);
        Component_NGUI_ShopMenu.Hide();
        Component_NGUI_BuildMenu.HideBuildMenu();
        Component_NGUI_TimedShopMenu.HideTimedShopMenu();
    }
}
