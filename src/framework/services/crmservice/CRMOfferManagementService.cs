/*
 * Tracks CRM offers from arrival to expiry and persists them as JSON through the persistency
 * service. Start creates the image downloader and request controller, subscribes to new-offer and
 * billing-ready events, and then calls LoadOffers, which fills the three offer collections.
 * MakeNewOffer filters each new offer and waits for its image when it has one. CreateOffer then
 * adds it, and ShowOffer starts its timer and shows the popup and button. When the timer ends, or
 * a tick finds the offer invalid, ExpireOffer raises the historic show count, removes the offer
 * and reloads everything through LoadOffers.
 */
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Services.CRMService.WellezoEOS;
using BrataRen.Framework.Services.Database;
using BrataRen.MergeDragons;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Services.CRMService
{
  public class CRMOfferManagementService : AbstractService, ICRMOfferManagementService
  {
    #region Constants
    public const string EVENT__OFFER_UPDATE = "crm_offer_event_update";
    public const string EVENT__OFFER_EXPIRE = "crm_offer_event_expire";
    public const string EVENT_KEY__OFFER_ID = "offer_id";
    public const string EVENT_KEY__TIMER = "timer";

    private const string PERSISTENCY__CRM_OFFERS = "crm_offers";
		/// <summary>
		/// Historic offers are stored as an id-to-HistoricOffer map; the V1 key below held a plain
		/// id list, which LoadOffers migrates into this map.
		/// </summary>
		private const string PERSISTENCY__HISTORIC_CRM_OFFERS = "historic_crm_offers_v2";
    private const string PERSISTENCY__HISTORIC_CRM_OFFERS_V1 = "historic_crm_offers";
		private const string PERSISTENCY__PURCHASED_OFFERS = "purchased_crm_offers";
		#endregion

		#region Dependencies
		[ServiceDependency(typeof(IPersistencyService))]
		private IPersistencyService persistencyService;

		[ServiceDependency(typeof(ITimerService))]
		private ITimerService timerService;

    [ServiceDependency(typeof(ICRMServiceForOffer))]
    private ICRMServiceForOffer crmServiceForOffer;
    #endregion

    #region Members	
    private List<MDCRMOffer> activeOffers;
    /// <summary>
    /// Holds the show counter for each offer id; MakeNewOffer asks it through CanShowAgain whether
    /// an offer may be offered again.
    /// </summary>
    private Dictionary<string, HistoricOffer> historicOffers;
		/// <summary>
		/// Ids of bought offers; MakeNewOffer rejects any offer listed here.
		/// </summary>
		private List<string> purchasedOffers;

		private CRMImageDownloader _imageDownloader;
    private CRMRequestController _crmRequestController;

    /// <summary>
    /// Held in memory only; it isn't saved with the other offer state.
    /// </summary>
    private MDCRMOffer pendingPurchaseOffer;
    #endregion

    #region AbstractService Methods
    public void Awake()
    {

    }

    public void Start()
    {
			_imageDownloader = new CRMImageDownloader(persistencyService);
      _crmRequestController = new CRMRequestController(persistencyService, crmServiceForOffer, timerService, bjc);

			_crmRequestController.OnNewOffer += OnNewOffer;

			Billing.OnReady += OnBillingReady;

			// LoadOffers runs last because it uses the request controller just created and
			// restarts timers through the timer service.
			LoadOffers();
		}

    public void Destroy()
    {
			_crmRequestController.OnNewOffer -= OnNewOffer;

			Billing.OnReady -= OnBillingReady;
		}
    #endregion

    #region CRM Callbacks		
		private void OnBillingReady()
		{
			// With no argument, ShowOffer shows the first unshown active offer whose popup is
			// allowed.
			ShowOffer();
		}

		private void OnNewOffer(CRMOffer crmOffer)
		{
			MDCRMOffer mdCRMOffer = new MDCRMOffer(crmOffer);
			MakeNewOffer(mdCRMOffer);
		}
		#endregion

		#region Public ICRMOfferManagementService Methods
		public void SetPendingPurchaseOffer(MDCRMOffer offer)
    {
      pendingPurchaseOffer = offer;
    }

    public MDCRMOffer GetPendingPurchaseOffer()
    {
      return pendingPurchaseOffer;
    }
		#endregion

		#region Public Methods
		public void OnOfferPurchased(string offerID)
		{
			// Each id is listed once, but the list is saved on every call.
			if (purchasedOffers.Contains(offerID) == false)
			{
				purchasedOffers.Add(offerID);
			}
			SavePurchasedOffers();
		}

		public int GetShowCount(string offerID)
		{
			if (historicOffers.ContainsKey(offerID))
			{
				// Gives the number of the next display: an offer shown twice before gives 3, and
				// one never seen gives 1.
				return historicOffers[offerID].showCounter + 1;
			}
			return 1;
		}

		public void RequestOffer(string experimentID, Dictionary<string, object> attributes, bool overwrite = false)
    {
      _crmRequestController.RequestOffer(experimentID, attributes, overwrite);
    }

    public void ExpireOffer(string id)
    {
      MDCRMOffer offer = GetOfferWithID(id);
      // Offers that aren't active are ignored, so a second expiry for the same id does nothing.
      if (offer != null && activeOffers.Contains(offer))
      {
				if (historicOffers.ContainsKey(offer.Id) == false)
				{
					historicOffers.Add(offer.Id, new HistoricOffer(offer.Id));
				}
				// The counter rises on each expiry and is saved at once, so later CanShowAgain
				// checks see it.
				historicOffers[offer.Id].IncreaseShowCounter();
				SaveHistoricOffers();

				if (offer.HasImage)
				{
					_imageDownloader.RemoveFromCache(offer.ImageLink);
				}
        CancelTimer(offer);
        activeOffers.Remove(offer);
        HideButton();
        SaveOffers();
        // Reloading from the data just saved restarts timers for the remaining shown offers, shows
        // any unshown one and asks the request controller for the next offer.
        LoadOffers();
      }
    }

    public void MakeNewOffer(MDCRMOffer offer)
    {
			// An offer with no items is a holdout. Its first arrival sends a holdout event and
			// records one show in memory, and nothing is displayed.
			if (offer.OfferedItems == null || offer.OfferedItems.Count == 0)
			{
				if (!historicOffers.ContainsKey(offer.Id))
				{
					GGAnalyticsHelper.SendCRMOfferEvent("holdout", offer);
					historicOffers.Add(offer.Id, new HistoricOffer(offer.Id));
					historicOffers[offer.Id].IncreaseShowCounter();
				}
				return;
			}

			// Rejects offers that are invalid, purchased or already active, and offers whose
			// history says they can't be shown again given their show count and cooldown.
			if (CRMOfferManager.Instance.IsValidOffer(offer) == false || purchasedOffers.Contains(offer.Id) || GetOfferWithID(offer.Id) != null || (historicOffers.ContainsKey(offer.Id) && !historicOffers[offer.Id].CanShowAgain(offer.ShowCount, offer.CooldownAfterPrevious)))
			{
				return;
			}

			if (offer.HasImage)
			{
				// CreateOffer waits for the image download callback; the texture itself isn't used
				// here.
				GetOfferImage(offer, (Texture2D _) => 
				{
					CreateOffer(offer);
				});
			}
			else
			{
				CreateOffer(offer);
			}
    }

		private void CreateOffer(MDCRMOffer offer)
		{
			// Checked again because an image callback can arrive after the same offer has already
			// been added.
			if (GetOfferWithID(offer.Id) == null)
			{
				// A new GUID gives each activation its own timer id, distinct from any earlier
				// timer for the same offer.
				offer.TimerId = offer.Id + "_" + Guid.NewGuid().ToString();
				activeOffers.Add(offer);
				ShowOffer(offer);

				SaveOffers();
			}
		}

		public bool ShowOffer(MDCRMOffer offer = null)
    {
      if (activeOffers == null)
      {
        return false;
      }

      if (offer == null)
      {
        foreach (MDCRMOffer crmOffer in activeOffers)
        {
          if (crmOffer.IsShowed == false && CRMOfferManager.Instance.CanShowPopup(crmOffer.OfferType))
          {
            offer = crmOffer;
            break;
          }
        }
      }
      else if(CRMOfferManager.Instance.CanShowPopup(offer.OfferType) == false)
      {
        return false;
      }

      if (offer != null)
      {
        // The start date and full duration are saved so LoadOffers can work out the remaining time
        // after a reload. One-time offers get no timer or button, and the next load expires them.
        offer.StartDate = DateTime.UtcNow;
        if (!offer.IsOneTime)
        {
          StartTimer(offer, offer.Duration, (double d) =>
          {
            EventDispatcher.DispatchEvent(EVENT__OFFER_UPDATE, new Dictionary<string, object> { { EVENT_KEY__OFFER_ID, offer.Id }, { EVENT_KEY__TIMER, d } });
          }, () =>
          {
            EventDispatcher.DispatchEvent(EVENT__OFFER_EXPIRE, new Dictionary<string, object> { { EVENT_KEY__OFFER_ID, offer.Id } });
						GGAnalyticsHelper.SendCRMOfferEvent("expired", offer);
            ExpireOffer(offer.Id);
          });
          offer.RemainingTime = offer.Duration.TotalSeconds;
          ShowButton(offer);
        }
				offer.LocalizedPrice = PremiumCurrencyPackDefinition.GetCRMOffer(offer.BundleId).LocalizedCost;
        offer.IsShowed = true;
        SaveOffers();

        ShowPopup(offer, true);
        return true;
      }

      // Returns false when there are no active offers, no eligible unshown offer, or popups of the
      // given offer's type are blocked.
      return false;
    }

    /// <summary>
    /// Only offers that have been shown are returned.
    /// </summary>
    public List<MDCRMOffer> GetOffers()
    {
      List<MDCRMOffer> shownOffers = new List<MDCRMOffer>();
      foreach (MDCRMOffer crmOffer in activeOffers)
      {
        if (crmOffer.IsShowed)
        {
          shownOffers.Add(crmOffer);
        }
      }

      return shownOffers;
    }

    public MDCRMOffer GetOfferWithID(string id)
    {
      if (activeOffers == null)
      {
        return null;
      }
      return activeOffers.Find(o => o.Id == id);
    }

    public void ShowPopup(MDCRMOffer offer, bool isFirstTime = false, bool fromShop = false)
    {
			// When neither the world map nor a home area is active, nothing is shown.
			if (Game.InWorld && Singleton<WorldMap_UIEventHandler>.Exists)
			{
				Singleton<WorldMap_UIEventHandler>.Instance.ShowCRMOfferPopup(offer, isFirstTime, fromShop);
			}
			else if (Game.InAHomeArea && Singleton<InLevel_UIEventHandler>.Exists)
			{
				Singleton<InLevel_UIEventHandler>.Instance.ShowCRMOfferPopup(offer, isFirstTime, fromShop);
			}
    }

    public void ShowButton(MDCRMOffer crmOffer)
    {
      if(Game.InWorld && Singleton<WorldMap_UIEventHandler>.Exists)
      {
        Singleton<WorldMap_UIEventHandler>.Instance.ShowCRMOfferButton(crmOffer);
				// The visible event is sent for every active offer, not only the one whose button
				// is shown.
				foreach (MDCRMOffer offer in activeOffers)
				{
					GGAnalyticsHelper.SendCRMOfferEvent("visible", offer);
				}
			}
      else if(Game.InAHomeArea && Singleton<InLevel_UIEventHandler>.Exists)
      {
        Singleton<InLevel_UIEventHandler>.Instance.ShowCRMOfferButton(crmOffer);
				foreach (MDCRMOffer offer in activeOffers)
				{
					GGAnalyticsHelper.SendCRMOfferEvent("visible", offer);
				}
			}
    }
		#endregion

		#region Private Methods
		private void HideButton()
    {
      // The button stays while any active offer has been shown.
      if (activeOffers != null)
      {
        foreach (MDCRMOffer offer in activeOffers)
        {
          if (offer.IsShowed)
          {
            return;
          }
        }
      }
      if (Game.InWorld && Singleton<WorldMap_UIEventHandler>.Exists)
      {
        Singleton<WorldMap_UIEventHandler>.Instance.HideCRMOfferButton();
      }
      else if (Game.InAHomeArea && Singleton<InLevel_UIEventHandler>.Exists)
      {
        Singleton<InLevel_UIEventHandler>.Instance.HideCRMOfferButton();
      }
    }

    public void LoadOffers()
    {
      // Timers of the old objects are stopped first; the deserialized offers keep the same
      // TimerIds and get new timers below.
      if (activeOffers != null)
      {
        for (int i = 0; i < activeOffers.Count; i++)
        {
          CancelTimer(activeOffers[i]);
        }
      }
      string data = persistencyService.GetString(PERSISTENCY__CRM_OFFERS, string.Empty);
      // An empty or missing entry deserializes to null and becomes an empty collection.
      activeOffers = JsonConvert.DeserializeObject<List<MDCRMOffer>>(data) ?? new List<MDCRMOffer>();

			string historicData = persistencyService.GetString(PERSISTENCY__HISTORIC_CRM_OFFERS, string.Empty);
			historicOffers = JsonConvert.DeserializeObject<Dictionary<string, HistoricOffer>>(historicData) ?? new Dictionary<string, HistoricOffer>();

			string purchasedData = persistencyService.GetString(PERSISTENCY__PURCHASED_OFFERS, string.Empty);
			purchasedOffers = JsonConvert.DeserializeObject<List<string>>(purchasedData) ?? new List<string>();

			List<MDCRMOffer> offersToExpire = new List<MDCRMOffer>();

			bool isShowButtonCalled = false;

			for (int i = 0; i < activeOffers.Count; i++)
      {
        MDCRMOffer offer = activeOffers[i];
        if (offer.IsShowed)
        {
          // Example: an offer started at 10:00 for 30 minutes and loaded at 10:20 has 10 minutes
          // left. Loaded at 10:40, it gives a negative span and is expired.
          TimeSpan remainingTime = offer.StartDate + offer.Duration - DateTime.UtcNow;
          if (remainingTime.TotalSeconds <= 0d || offer.IsOneTime)
          {            
            // NOTE: This function uses the data read from the object. Cannot expire right away.
            offersToExpire.Add(offer);
          }
          else
          {
            StartTimer(offer, remainingTime, (double d) =>
            {
              EventDispatcher.DispatchEvent(EVENT__OFFER_UPDATE, new Dictionary<string, object> { { EVENT_KEY__OFFER_ID, offer.Id }, { EVENT_KEY__TIMER, d } });
            }, () =>
            {
              EventDispatcher.DispatchEvent(EVENT__OFFER_EXPIRE, new Dictionary<string, object> { { EVENT_KEY__OFFER_ID, offer.Id } });
						  GGAnalyticsHelper.SendCRMOfferEvent("expired", offer);
              ExpireOffer(offer.Id);
            });
			  
			      // Only the first running offer triggers ShowButton.
			      if (!isShowButtonCalled)
			      {
              ShowButton(offer);
				      isShowButtonCalled = true;
			      }
          }
        }
        else
        {
          ShowOffer(offer);
        }
      }

      // Expire all the offers that are invalid for some reason
      for (int i = offersToExpire.Count - 1; i >= 0; i--)
      {
        // ExpireOffer reloads activeOffers through LoadOffers, so expiring inside the loop above
        // would replace the list being iterated.
        ExpireOffer(offersToExpire[i].Id);
				GGAnalyticsHelper.SendCRMOfferEvent("expired", offersToExpire[i]);
      }

			// Each V1 id becomes a historic entry with one show, and the V1 key is removed so this
			// runs only once.
			if (persistencyService.HasKey(PERSISTENCY__HISTORIC_CRM_OFFERS_V1))
			{
				string data2 = persistencyService.GetString(PERSISTENCY__HISTORIC_CRM_OFFERS_V1, string.Empty);
				persistencyService.Remove(PERSISTENCY__HISTORIC_CRM_OFFERS_V1);

				if (!string.IsNullOrEmpty(data2))
				{
					List<string> oldListOffers = JsonConvert.DeserializeObject<List<string>>(data2);
					foreach (string item in oldListOffers)
					{
						if (historicOffers.ContainsKey(item) == false)
						{
							historicOffers.Add(item, new HistoricOffer(item));
							historicOffers[item].IncreaseShowCounter();
						}
					}
				}
				bjc.Info("Migrated historic offers list.");
			}

      _crmRequestController.MigrateV1Requests();
      _crmRequestController.RequestNext();
    }

		public void GetOfferImage(MDCRMOffer offer, Action<Texture2D> onSuccess)
    {
      string imageLink = offer.ImageLink;
			_imageDownloader.GetImage(imageLink, onSuccess);
    }

    private void SaveOffers()
    {
			string data = JsonConvert.SerializeObject(activeOffers);
      persistencyService.SetString(PERSISTENCY__CRM_OFFERS, data, flush: true);
    }

		private void SavePurchasedOffers()
		{
			string purchasedData = JsonConvert.SerializeObject(purchasedOffers);
			persistencyService.SetString(PERSISTENCY__PURCHASED_OFFERS, purchasedData, flush: true);
		}

		private void SaveHistoricOffers()
		{
			string data = JsonConvert.SerializeObject(historicOffers);
			persistencyService.SetString(PERSISTENCY__HISTORIC_CRM_OFFERS, data, flush: true);
		}

		private void StartTimer(MDCRMOffer offer, TimeSpan duration, Action<double> updateCallback, Action endCallback)
    {
      // The timer is keyed by the offer's TimerId, starts now and runs for the given duration in
      // seconds.
      TimerData timerData = new TimerData(offer.TimerId, DateTime.UtcNow, duration.TotalSeconds, false);
      timerService.AddTimer(timerData);
      timerService.AddListener(timerData.ID, (i_timerID, i_duration, i_remaining, i_timerStatus) =>
      {
        TimerData td = timerService.GetTimer(i_timerID);
        // On each tick before expiry, the offer's remaining time is updated and passed on, and the
        // offer is expired early if it is no longer valid.
        if (td.Status != EnumTimerStatus.EXPIRED && updateCallback != null)
        {
          offer.RemainingTime = td.RemainingTime;
          updateCallback(td.RemainingTime);
          if(CRMOfferManager.Instance.IsValidOffer(offer) == false)
          {
            ExpireOffer(offer.Id);
          }
        }

        if (td.Status == EnumTimerStatus.EXPIRED && endCallback != null)
        {
          // At expiry the end callback runs before the timer is stopped.
          endCallback();
          timerService.StopTimer(timerData.ID);
        }
      });
    }

    private void CancelTimer(MDCRMOffer offer)
    {
      timerService.StopTimer(offer.TimerId);
    }
		#endregion
	}
}
