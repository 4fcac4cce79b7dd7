/*
 * Service contract for offers: requesting them by experiment with attributes, storing, expiring
 * and looking them up, and showing them as a popup or a button. It also tracks a pending purchase
 * and a show count for each offer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
	public interface ICRMOfferManagementService: global::BrataRen.Framework.Services.IService
	{
		void RequestOffer(string experimentID, Dictionary<string, object> attributes, bool overwrite = false);

		void ExpireOffer(string id);

		void MakeNewOffer(MDCRMOffer offer);

		List<MDCRMOffer> GetOffers();

		void LoadOffers();

		MDCRMOffer GetOfferWithID(string id);

		void GetOfferImage(MDCRMOffer offer, Action<Texture2D> onSuccess);

		bool ShowOffer(MDCRMOffer offer=null);

		void ShowPopup(MDCRMOffer offer, bool isFirstTime = false, bool fromShop = false);

		void ShowButton(MDCRMOffer offer);

		void SetPendingPurchaseOffer(MDCRMOffer offer);

		MDCRMOffer GetPendingPurchaseOffer();

		void OnOfferPurchased(string offerID);

		int GetShowCount(string offerID);
	}
}
