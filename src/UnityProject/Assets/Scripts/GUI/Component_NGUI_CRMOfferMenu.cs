/*
 * Shows a pop-up listing the offers the CRM offer service currently returns, with one scroll item
 * per offer under a UIGrid. The menu object, its transition, its grid and the item list are
 * static, so TriggerMenu and HideMenu work without an instance, and the lookups are cached after
 * the first open. Each open or refresh destroys all items and rebuilds them from the service.
 * While the menu object is enabled, a coroutine checks once a second and rebuilds when a listed
 * offer has left the service. Closing by an outside tap or the back key goes through
 * Component_NGUI_CloseWithExternalTap into HideMenu.
 */
using System.Collections;
using System.Collections.Generic;
using BrataRen.MergeDragons;
using UnityEngine;

/// <summary>
/// Responsible for the pop-up menu with available Purchase offers.
/// </summary>
public class Component_NGUI_CRMOfferMenu : MonoBehaviour
{
    public static List<Component_NGUI_CRMShopMenuScrollItem> NGUI_MenuItems = new List<Component_NGUI_CRMShopMenuScrollItem>();
    public static GameObject s_menu = null;
    public static Component_NGUI_UITransition s_menuTransitionScript = null;
    public static UIGrid s_grid = null;
    public static UISprite s_spriteBackground = null;
    public UISprite Sprite_Background;
    public UISprite Sprite_Backdrop;
    Coroutine checkCoroutine;
    /// <summary>
    /// Remembers whether the menu took the place of the shop, so HideMenu can show the shop again.
    /// </summary>
    static bool isRevealedViaShop = false;

    /// <summary>
    /// Requires a Component_NGUI_CloseWithExternalTap on the same object, because GetComponent
    /// returning null would throw here.
    /// </summary>
    void Awake()
    {
        // Apply a delegate to the Event_ToCallWhenHideIsActivated variable of the Component_NGUI_CloseWithExternalTap
        // that references the HideMenuViaCloseButton function below.
        GetComponent<Component_NGUI_CloseWithExternalTap>().Event_ToCallWhenHideIsActivated = HideMenuViaCloseButton;
    }

    /// <summary>
    /// Clears the callback so the close component no longer holds a delegate to this instance.
    /// </summary>
    void OnDestroy()
    {
        GetComponent<Component_NGUI_CloseWithExternalTap>().Event_ToCallWhenHideIsActivated = null;
    }

    /// <summary>
    /// The handle is kept so OnDisable can stop this exact coroutine, and each enable starts a
    /// fresh one.
    /// </summary>
    void OnEnable()
    {
        checkCoroutine = StartCoroutine(CheckActiveOffers());
    }

    void OnDisable() 
    {
        if(checkCoroutine!=null)
        {
            StopCoroutine(checkCoroutine);
            checkCoroutine=null;
        }
    }

    /// <summary>
    /// Runs until OnDisable stops it. The backward scan breaks after the first stale item, so each
    /// tick rebuilds at most once. For example, two expired offers are both dropped by one rebuild,
    /// because it rereads the whole service list.
    /// </summary>
    IEnumerator CheckActiveOffers()
    {
	    while (true)
	    {
            yield return new WaitForSeconds(1);

            for (int i = NGUI_MenuItems.Count-1; i >= 0; i--)
            {
                if (NGUI_MenuItems[i] != null)
                {
                    // Compares each row's offer against the live list using the offer type's
                    // equality.
                    if (!GGServices.GetCRMOfferService().GetOffers().Contains(NGUI_MenuItems[i].m_offer))
                    {
                        DestroyAllMenuItems();
                        AddAllMenuItems();
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
	/// Cleanup any state during a level switch.
    /// </summary>
    public static void SceneChangeCleanup()
    {
        // Only drops references, so the item objects themselves are not destroyed here.
        if (0 < NGUI_MenuItems.Count)
        {
            NGUI_MenuItems.Clear();
            NGUI_MenuItems = new List<Component_NGUI_CRMShopMenuScrollItem>();
        }
    }

    public static void TriggerMenu(bool isRevealedFromShop=false)
    {
        // && binds before ||, so this is true when outside the world map with the shop visible, or
        // when the caller passes true.
        isRevealedViaShop = Game.InWorld==false && Singleton<InLevel_UIEventHandler>.Instance.UberShop.gameObject.activeInHierarchy || isRevealedFromShop;
        // The lookup runs only while s_menu is null. Unity's == also treats a destroyed menu as
        // null, so a new scene's menu gets fetched.
        if (s_menu == null)
        {
            s_menu = Game.InWorld ? Singleton<WorldMap_UIEventHandler>.Instance.CRMOffer_Menu : Singleton<InLevel_UIEventHandler>.Instance.CRMOffer_Menu;
            if (s_menu == null)
            {
                GuiManager.ErrorMessage("Had a problem instantiating the Dragon Gem menu.");
                return;
            }

            s_menuTransitionScript = s_menu.GetComponent<Component_NGUI_UITransition>();
            UIGrid[] grids = s_menu.GetComponentsInChildren<UIGrid>(true);
            if (0 == grids.Length)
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

        // Rebuilding on every open keeps the list in step with the service, even if the menu was
        // opened before.
        DestroyAllMenuItems();
        AddAllMenuItems();

        s_menuTransitionScript.Show();

        // Play the menu opening sound
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OpenSpecialMenu);

        // Close the shop if it is being transitioned from there.
        if (Game.InWorld==false && Singleton<InLevel_UIEventHandler>.Instance.UberShop.gameObject.activeInHierarchy)
        {
            // The shop is closed only after the menu has started showing.
            Singleton<InLevel_UIEventHandler>.Instance.UberShop.CloseShopClicked();
        }
    }

    public static void HideMenu()
    {
        DestroyAllMenuItems();
        s_menuTransitionScript.Hide();

        // Brings the shop back only when the last TriggerMenu call came from it.
        if(isRevealedViaShop)
        {
            Singleton<InLevel_UIEventHandler>.Instance.UberShop.Show();
        }
    }

    public void HideMenuViaCloseButton()
    {
        HideMenu();
    }

    /// <summary>
    /// Instantiate and initialize all of the menu items.
    /// </summary>
    static void AddAllMenuItems()
    {
        List<MDCRMOffer> activeOffers = BrataRen.MergeDragons.GGServices.GetCRMOfferService().GetOffers();

        foreach (MDCRMOffer offer in activeOffers)
        {
            Component_NGUI_CRMShopMenuScrollItem menuItem = NGUITools.AddChild(s_grid.gameObject, PrefabDB.GetPrefab("NGUI_CRM_Shop_Menu_Scroll_Item")).GetComponent<Component_NGUI_CRMShopMenuScrollItem>();
            menuItem.SetInfo(offer);
            NGUI_MenuItems.Add(menuItem);
        }

        // With no offers the menu hides itself at once, even right after TriggerMenu opened it.
        if (activeOffers.Count == 0)
        {
            HideMenu();
        }
    }

    /// <summary>
    /// Clear all scroll items.
    /// </summary>
    static void DestroyAllMenuItems()
    {
        // Destroy waits until the end of the frame. The null check skips items that were already
        // destroyed elsewhere.
        for (int i = NGUI_MenuItems.Count - 1; 0 <= i; --i)
        {
            if (NGUI_MenuItems[i] != null)
            {
                GameObject.Destroy(NGUI_MenuItems[i].gameObject);
            }
        }

        NGUI_MenuItems.Clear();
        // Turns the grid back on after its children have changed.
        s_grid.enabled = true;
    }
}
