/*
 * Shows one row in the CRM offer menu. SetInfo fills in the price, name, discount and icon from an
 * offer and subscribes to the offer update and expiry events. Those events then drive the
 * countdown label and mark the row expired. Pressing the row closes the menu and opens the offer's
 * purchase popup.
 */
using System.Collections.Generic;
using BrataRen.MergeDragons;
using UnityEngine;

/// <summary>
/// Grid item component for presenting CRM offers.
/// </summary>
public class Component_NGUI_CRMShopMenuScrollItem : MonoBehaviour
{
    public UIButton m_button;
    public UISprite m_icon;
    public UILabel m_productName;
    public UILabel m_cost;
    public UILabel m_remainingTime;
    public UILabel m_discount;
    public GameObject gemIcon;
    bool isExpired = false;
    /// <summary>
    /// Component_NGUI_CRMOfferMenu reads this to detect offers that have left the service.
    /// </summary>
    public MDCRMOffer m_offer;

    void OnDestroy()
    {
		BrataRen.Framework.Core.EventSystem.EventDispatcher.RemoveEventListener("crm_offer_event_update", OnCRMOfferUpdated);
		BrataRen.Framework.Core.EventSystem.EventDispatcher.RemoveEventListener("crm_offer_event_expire", OnCRMOfferEnded);
    }

    public void Event_Pressed()
    {
        // Ignores presses on expired rows, on offers no longer listed, and on the offer whose
        // purchase is already pending.
        if (isExpired == false
        && BrataRen.MergeDragons.GGServices.GetCRMOfferService().GetOffers().Contains(m_offer)
        && BrataRen.MergeDragons.GGServices.GetCRMOfferService().GetPendingPurchaseOffer() != m_offer)
        {
            BrataRen.MergeDragons.GGAnalyticsHelper.SendCRMOfferEvent("item_click", m_offer);
            // HideMenu destroys this row, but Destroy waits until the end of the frame, so the
            // next line still runs.
            Component_NGUI_CRMOfferMenu.HideMenu();
            BrataRen.MergeDragons.GGServices.GetCRMOfferService().ShowPopup(m_offer, false, true);
        }
    }

    public void SetInfo(MDCRMOffer offer)
    {
        m_offer = offer;
        // Real-money offers show the store's localized price, while gem offers show the raw gem
        // price.
        m_cost.text = (offer.IsGemPurchase == false) ? offer.LocalizedPrice.ToString() : offer.Price.ToString();
        m_productName.text = offer.GetLocalizedName();
        m_remainingTime.text = string.Empty;

        // Safe to set this, as it would check for when it's greater than 0 first.
        m_discount.transform.parent.gameObject.SetActive(offer.Savings > 0);
        // Savings is a fraction: 0.25 gives "-25%", and 0.199 floors to "-19%".
        m_discount.text = "-" + Mathf.FloorToInt(offer.Savings * 100) + "%";

        gemIcon.SetActive(offer.IsGemPurchase);

        m_icon.spriteName = offer.OfferType + "_icon";

		// Each SetInfo call adds listeners, and OnDestroy removes them.
		BrataRen.Framework.Core.EventSystem.EventDispatcher.AddEventListener("crm_offer_event_update", OnCRMOfferUpdated, false);
		BrataRen.Framework.Core.EventSystem.EventDispatcher.AddEventListener("crm_offer_event_expire", OnCRMOfferEnded, false);
    }

    void OnCRMOfferUpdated(string i_eventtype, Dictionary<string, object> i_eventpayload)
    {
        string eventID = (string)i_eventpayload["offer_id"];
        // The payload must hold a boxed double, because any other numeric type would throw on this
        // cast.
        double timer = (double)i_eventpayload["timer"];
        if (m_offer.Id.Equals(eventID))
        {
            m_remainingTime.text = Timer.GetDisplayString((float)timer, false);
        }
    }

    void OnCRMOfferEnded(string i_eventtype, Dictionary<string, object> i_eventpayload)
    {
        string eventID = (string)i_eventpayload["offer_id"];
        if (m_offer.Id.Equals(eventID))
        {
            m_remainingTime.text = "Expired";
            isExpired = true;
        }
    }
}
