using UnityEngine;
using System.Collections.Generic;
using BrataRen.MergeDragons;

/// <summary>
/// Timed CRM offer button.
/// Responsible for the quick access button on the bottom right corner
/// of the screen, where the time-changing amount is present.
/// Will open into a mini-menu when tapped, which, ideally, should
/// have some form of explanation as the where the rewards will go.
/// </summary>
public class Component_NGUI_CRMOfferButton : MonoBehaviour
{
    public UISprite Background;
    public UILabel m_remainingTime;
    MDCRMOffer m_offer;

    /// <summary>
    /// Show subscribes to the update and expire events. Hide and OnDestroy both unsubscribe.
    /// </summary>
    public void Show(MDCRMOffer offer)
    {  
        m_offer = offer;
        gameObject.SetActive(true);
		BrataRen.Framework.Core.EventSystem.EventDispatcher.AddEventListener("crm_offer_event_update", OnCRMOfferUpdated, false);
		BrataRen.Framework.Core.EventSystem.EventDispatcher.AddEventListener("crm_offer_event_expire", OnCRMOfferEnded, false);
        // The sprite name is OfferType plus "_button", so each offer type needs a matching sprite.
        Background.spriteName = offer.OfferType + "_button";
    }

    private void OnDestroy()
    {
		BrataRen.Framework.Core.EventSystem.EventDispatcher.RemoveEventListener("crm_offer_event_update", OnCRMOfferUpdated);
		BrataRen.Framework.Core.EventSystem.EventDispatcher.RemoveEventListener("crm_offer_event_expire", OnCRMOfferEnded);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
		BrataRen.Framework.Core.EventSystem.EventDispatcher.RemoveEventListener("crm_offer_event_update", OnCRMOfferUpdated);
		BrataRen.Framework.Core.EventSystem.EventDispatcher.RemoveEventListener("crm_offer_event_expire", OnCRMOfferEnded);
    }

    public void Event_Pressed()
    {
        Component_NGUI_CRMOfferMenu.TriggerMenu();
        GGAnalyticsHelper.SendCRMOfferEvent("store_open");
    }

    void OnCRMOfferUpdated(string i_eventtype, Dictionary<string, object> i_eventpayload)
    {
        string eventID = (string)i_eventpayload["offer_id"];
        double timer = (double)i_eventpayload["timer"];
        // Every offer's events arrive here, and only the shown offer changes this label. The
        // payload must hold a string "offer_id" and a double "timer", or the casts throw.
        if(m_offer.Id.Equals(eventID))
        {
            m_remainingTime.text = Timer.GetDisplayString((float)timer, false, 2);
        }
    }

    void OnCRMOfferEnded(string i_eventtype, Dictionary<string, object> i_eventpayload)
    {
        string eventID = (string)i_eventpayload["offer_id"];

        if (m_offer.Id.Equals(eventID))
        {
            // When the shown offer expires, the button hides itself and stops listening.
            Hide();
        }
    }
}
