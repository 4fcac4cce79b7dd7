/*
 * Shows a limited-time offer popup and carries the purchase through to reward or store checkout.
 * Show fills the labels from the offer, then either lays out item tiles in the grid or loads a
 * single offer image, and subscribes to update and expire events. Hide and OnHide undo all of that
 * and clear activeCRMOffer. Every click handler reads activeCRMOffer, so they are only meaningful
 * between Show and Hide. The gem-purchase path can park the popup while the currency shop is open,
 * and CloseShopClicked brings it back.
 */
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Logger;
using BrataRen.MergeDragons;
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Modal_CRMOffer : MonoBehaviour
{
	[SerializeField]
	private Component_NGUI_UITransition transition;

	[SerializeField]
	private UILabel packNameLabel;

	[SerializeField]
	private UILabel remainingTimeLabel;

	[SerializeField]
	private UILabel buyLabel;

	[SerializeField]
	private UILabel savingsLabel;

	[SerializeField]
	private UILabel descriptionLabel;

	[SerializeField]
	private UIButton buyButton;

	[SerializeField]
	private UISprite backgroundSprite;

	[SerializeField]
	private UITexture offerImage;

	[SerializeField]
	private UIGrid offerGrid;

	[SerializeField]
	private GameObject gemIcon;

    [Header("OneTimeClosePopup")]
	[SerializeField]
	private GameObject modal;

	/// <summary>
	/// The offer currently on screen. It is set by Show and nulled by OnHide, so code that still
	/// needs it must run before Hide.
	/// </summary>
	MDCRMOffer activeCRMOffer;

	/// <summary>
	/// Tiles created by PopulateOfferMenu. It stays null until the first text-only offer is shown.
	/// </summary>
	private List<GameObject> offeredItemObjects;

	private bool isFromShop;

	/// <summary>
	/// True while the popup is deactivated because the player was sent to buy premium currency.
	/// IsShowingOffer still reports true during that time.
	/// </summary>
	private bool isOnShop;

	void OnDestroy()
	{
		EventDispatcher.RemoveEventListener("crm_offer_event_update",new EventDispatcher.EventDispatchAction(OnCRMOfferUpdated));
		EventDispatcher.RemoveEventListener("crm_offer_event_expire",new EventDispatcher.EventDispatchAction(OnCRMOfferEnded));
	}

	/// <summary>
	/// Only refreshes the countdown when the event is for the displayed offer and the service still
	/// lists it. One-time offers keep their fixed label and are never overwritten by the countdown.
	/// </summary>
	void OnCRMOfferUpdated(string i_eventType, Dictionary<string, object> i_eventPayload)
	{
		string offerId = (string)i_eventPayload["offer_id"];
		double timer = (double)i_eventPayload["timer"];
		if (activeCRMOffer.Id.Equals(offerId) && GGServices.GetCRMOfferService().GetOffers().Contains(activeCRMOffer))
		{
			if (activeCRMOffer.IsOneTime == false)
			{
				remainingTimeLabel.text = Timer.GetDisplayString((float)timer,false);;
			}
		}
	}

	void OnCRMOfferEnded(string i_eventType, Dictionary<string, object> i_eventPayload)
	{
		string offerId = (string)i_eventPayload["offer_id"];
		if (activeCRMOffer.Id.Equals(offerId))
		{
			Hide();
		}
	}

	/// <summary>
	/// Clears tiles from any previous offer before the new offer is stored. That way
	/// offeredItemObjects never mixes items from two offers.
	/// </summary>
	public void Show(MDCRMOffer crmOffer, bool isFirstTime = false, bool fromShop = false)
	{
		offerGrid.gameObject.SetActive(true);
		isFromShop = fromShop;
		UnpopulateOfferMenu();
		activeCRMOffer = crmOffer;
		packNameLabel.text = crmOffer.GetLocalizedName();

		buyLabel.text = crmOffer.IsGemPurchase ? crmOffer.Price.ToString() : crmOffer.LocalizedPrice.ToString();
		// Savings is a fraction that is floored to a whole percent, so 0.25 gives "-25%" and 0.333
		// gives "-33%". The badge's parent is hidden when Savings is zero or negative.
		savingsLabel.text = "-" + (Mathf.FloorToInt(crmOffer.Savings * 100f)) + "%";
		savingsLabel.transform.parent.gameObject.SetActive(crmOffer.Savings > 0);

		descriptionLabel.text = crmOffer.GetLocalizedDescription();
		// One-time offers show a fixed localized note. Timed offers start empty and wait for the
		// first update event to fill in the countdown.
		remainingTimeLabel.text = !crmOffer.IsOneTime ? string.Empty : ScriptLocalization.Script.CRM_Offer_One_Time;
		gemIcon.SetActive(crmOffer.IsGemPurchase);

		// Clears the previous offer's texture so it does not linger while a new image loads
		// asynchronously. Offers with an image get no item tiles at all.
		offerImage.mainTexture = null;
		if(!crmOffer.HasImage)
		{
			PopulateOfferMenu(crmOffer.OfferedItems);
		}
		else
		{
			GGServices.GetCRMOfferService().GetOfferImage(crmOffer, delegate(Texture2D texture)
			{
				offerImage.mainTexture = texture;
			});
		}
		transition.Show();
		EventDispatcher.AddEventListener("crm_offer_event_update",new EventDispatcher.EventDispatchAction(OnCRMOfferUpdated));
		EventDispatcher.AddEventListener("crm_offer_event_expire",new EventDispatcher.EventDispatchAction(OnCRMOfferEnded));

		if(isFirstTime)
		{
			GGAnalyticsHelper.SendCRMOfferEvent("first_popup",crmOffer);
		}
		else
		{
			GGAnalyticsHelper.SendCRMOfferEvent("popup_shown",crmOffer);
		}
	}

	/// <summary>
	/// OnHide runs right after the hide transition starts, so the offer is already cleared while
	/// the popup is still animating out.
	/// </summary>
	public void Hide()
	{
		transition.Hide();
		OnHide();
	}

	public void OnHide()
	{
		offerImage.mainTexture = null;
		activeCRMOffer = null;
		GGAnalyticsHelper.SendUIEvent ("CRMOfferPopup", "Close");
		UnpopulateOfferMenu ();
		EventDispatcher.RemoveEventListener("crm_offer_event_update",new EventDispatcher.EventDispatchAction(OnCRMOfferUpdated));
		EventDispatcher.RemoveEventListener("crm_offer_event_expire",new EventDispatcher.EventDispatchAction(OnCRMOfferEnded));
		// Passes null to the offer service once the popup has closed.
		GGServices.GetCRMOfferService().ShowOffer(null);
	}
	
	public bool IsShowingOffer()
	{
		return isOnShop || activeCRMOffer != null;
	}

	private void PopulateOfferMenu(List<OfferItem> offeredItems)
	{
		offeredItemObjects = new List<GameObject>();
		foreach(OfferItem item in offeredItems)
		{
			GameObject itemObj = NGUITools.AddChild(offerGrid.gameObject, PrefabDB.GetPrefab("NGUI_CRM_Offer_Menu_Item"));
			offeredItemObjects.Add(itemObj);
			itemObj.GetComponent<Component_NGUI_CRMOfferMenu_Item>().SetInfo(item.ItemId, item.Amount);
		}
		offerGrid.enabled = true;

	}

	/// <summary>
	/// Destroys the tiles but leaves them in the list. PopulateOfferMenu replaces the list with a
	/// new one on the next text-only offer.
	/// </summary>
	private void UnpopulateOfferMenu()
	{
		if (offeredItemObjects != null)
		{
			for(int i = offeredItemObjects.Count - 1; i>=0; i--)
			{
				UnityEngine.Object.Destroy(offeredItemObjects[i]);
			}
		}
	}

	public void OnClickBuyButton()
	{
		// Ignores the click if the service no longer lists this offer, for example after it
		// expired.
		if(!GGServices.GetCRMOfferService().GetOffers().Contains(activeCRMOffer))
			return;
		GGAnalyticsHelper.SendCRMOfferEvent("click", activeCRMOffer);

		if(activeCRMOffer.IsGemPurchase)
		{
			if(Currencies.CanAfford(CurrencyID.Premium, activeCRMOffer.Price))
			{
				GGAnalyticsHelper.SendCRMOfferEvent("success", activeCRMOffer);
				GGAnalyticsHelper.SendCRMOfferEconSpendEvent(activeCRMOffer.Id,activeCRMOffer.Price);
				Currencies.Charge(CurrencyID.Premium, activeCRMOffer.Price);
				// Rewards are granted before Hide because RewardOfferedItems reads
				// activeCRMOffer.Id, and OnHide sets that field to null.
				RewardOfferedItems(activeCRMOffer);
				Hide();
			}
			else
			{
				// animate to shop
				GGAnalyticsHelper.SendCRMOfferEvent("fail", activeCRMOffer);
				Currencies.ShowNotEnoughPremiumCurrency(false,true);
				// The popup is deactivated rather than hidden, so activeCRMOffer survives and
				// CloseShopClicked can reactivate it.
				gameObject.SetActive(false);
				isOnShop = true;
			}
		}
		else
		{
			// When Billing is not ready, the click does nothing and the popup stays open.
			if(Billing.Ready)
			{
				if(GGServices.GetCRMOfferService().GetPendingPurchaseOffer() != null)
				{	// There is pending purchase
					GGLogger.GetLogWriter(GetType()).Info($"There is already pending purchase for offers {GGServices.GetCRMOfferService().GetPendingPurchaseOffer()}");
					return;
				}
				PremiumCurrencyPackDefinition pack = PremiumCurrencyPackDefinition.GetCRMOffer(activeCRMOffer.BundleId);
				// The pending offer is recorded before the store purchase starts. A second click
				// while it is pending logs and returns above without starting another purchase.
				GGServices.GetCRMOfferService().SetPendingPurchaseOffer(activeCRMOffer);
				Billing.Instance.TryMakePurchase(pack);
				Hide();
			}
		}
	}

	/// <summary>
	/// One-time offers ask for confirmation first, because closing them with that dialog expires
	/// the offer.
	/// </summary>
	public void OnClickCloseButton()
	{
		if(activeCRMOffer.IsOneTime)
		{
			OneTimeClosePopup_Show();
		}
		else
		{
			Hide();
		}
	}

	/// <summary>
	/// Hands the purchase to CRMOfferManager, then expires the offer and reports it purchased to
	/// the service.
	/// </summary>
	private void RewardOfferedItems (MDCRMOffer offer)
	{
		CRMOfferManager.Instance.OnPurchaseCRMOffer(offer);

		GGServices.GetCRMOfferService ().ExpireOffer (offer.Id);
		GGServices.GetCRMOfferService ().OnOfferPurchased (activeCRMOffer.Id);
	}

// One time close popup
	private void OneTimeClosePopup_Show()
	{
		modal.SetActive(true);
		offerGrid.gameObject.SetActive(false);
	}

	private void OneTimeClosePopup_Hide()
	{
		modal.SetActive(false);
		offerGrid.gameObject.SetActive(true);
	}

	/// <summary>
	/// The offer is expired before Hide, because Hide nulls activeCRMOffer.
	/// </summary>
	public void OneTimeClosePopup_OnCloseButton()
	{
		OneTimeClosePopup_Hide();
		if(activeCRMOffer.IsOneTime)
		{
            GGServices.GetCRMOfferService().ExpireOffer(activeCRMOffer.Id);
        }
		Hide();
	}

	public void OneTimeClosePopup_OnCancelButton()
	{
		OneTimeClosePopup_Hide();
	}

	/// <summary>
	/// Reactivates the popup when an offer was parked for the shop. If the shop was opened but no
	/// offer remains, the service is told with null instead.
	/// </summary>
	public void CloseShopClicked()
	{
		if(activeCRMOffer != null)
		{
			gameObject.SetActive(true);
		}
		if(isOnShop)
		{
			isOnShop = false;
            if (activeCRMOffer == null)
            {
                GGServices.GetCRMOfferService().ShowOffer(null);
            }
		}
	}
}
