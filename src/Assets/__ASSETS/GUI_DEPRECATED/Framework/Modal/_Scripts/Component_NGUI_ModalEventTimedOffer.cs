/*
 * Timed event offer dialog that bundles a resource, a dragon and gold for one price. Show marks
 * the offer as seen in persistent storage under a key per event and fills the resource labels. It
 * then loads the event atlas and the dragon prefab asynchronously, and plays the show transition
 * only once the dragon prefab arrives. While the dialog is enabled, a coroutine updates the time
 * left each second and hides the dialog once the event is gone or no longer live. Purchase starts
 * the store purchase for the timed offer pack and hides.
 */
using System;
using System.Collections;
using BrataRen.Framework.Services.Database;
using BrataRen.MergeDragons;
using UnityEngine;

public class Component_NGUI_ModalEventTimedOffer : MonoBehaviour
{

	public Component_NGUI_UITransition Transitioner;

	[Header("--Timer")]
	public UILabel TimeLeft;

	[Header("--Resource Reward")]
	public UISprite ResourceIcon;
	public UILabel ResourceChainName;
	public UILabel ResourceAmountLabel;

	[Header("--Dragon Reward")]
	public Component_NGUI_DrawnObjectIcon DragonIcon;
	public UILabel DragonLevel;
	public UILabel DragonName;
	public UILabel DragonCount;

	[Header("--Coin Reward")]
	public UILabel GoldAmountLabel;

	[Header("--Action Button")]
	public UILabel PriceLabel;
	public UILabel DiscountLabel;

	IPersistencyService _db;
	/// <summary>
	/// Key per event; for example, an event named Spring is stored as Offer shown for: Spring.
	/// </summary>
	const string OFFER_SHOWN_FOR = "Offer shown for: {0}";
	bool _offerShown = false;

	public bool OfferShown
	{
		get
		{
			// The database and flag are loaded on the first read only. Later reads return the
			// cached flag even if the current event changes.
			if (_db == null)
			{
				_db = GGServices.GetDB();
				var eventName = GGEventManager.GetCurrentEvent().GetEventName();
				var saveString = string.Format(OFFER_SHOWN_FOR, eventName);
				_offerShown = _db.GetBool(saveString);
			}
			return _offerShown;
		}
		set
		{
			// Any assignment records true whatever the value. It uses the _db loaded by an earlier
			// read, which the check in Show provides.
			_offerShown = true;
			var eventName = GGEventManager.GetCurrentEvent().GetEventName();
			var saveString = string.Format(OFFER_SHOWN_FOR, eventName);
			_db.SetBool(saveString, true, true);
		}
	}

	public void Show(
		GGEventDefinition eventDefinition,
		GGTimedEventOffer eventOffer,
		string price)
	{
		if (!OfferShown) OfferShown = true;

		ResourceChainName.text = eventOffer.ResourceDefinition.ChainName;
		ResourceAmountLabel.text = string.Format("+{0}", eventOffer.ResourceAmount);
		TimeLeft.text = GGEventDefinition.FormatTimeSpanWithUnits(eventDefinition.GetTimeUntilEventEnds());

		var atlasName = eventDefinition.GetEventAtlasName();
		if (!string.IsNullOrEmpty(atlasName))
			PrefabDB.GetPrefabAsync<GameObject>(atlasName, atlasObj => {
				if (ResourceIcon != null && atlasObj != null) {
					ResourceIcon.atlas = atlasObj.GetComponent<UIAtlas>();
					ResourceIcon.spriteName = eventOffer.EventCurrencySprite;
				}
			});
		
		// The labels and the show transition wait for this load, so a missing dragon prefab leaves
		// the dialog unshown.
		PrefabDB.GetPrefabAsync<GameObject>(eventOffer.DragonDefinition.PrefabName, prefab => {
			if (DragonLevel != null && prefab != null) {
				DrawnObject.CreateIcon_ForNGUI(
					eventOffer.DragonDefinition.PrefabName,
					DragonIcon,
					true
				);

				DragonLevel.text = string.Format("({0} {1})", I2.Loc.ScriptLocalization.Script.ObjectLevelLabel, eventOffer.DragonDefinition.ItemLevel);
				DragonName.text = eventOffer.DragonDefinition.Name;
				DragonCount.text = string.Format("+{0}",1);
				GoldAmountLabel.text = string.Format("+{0}",eventOffer.GoldAmount);

				PriceLabel.text = price;
				DiscountLabel.text = string.Format(I2.Loc.ScriptLocalization.Script.Discount_Off,"45%");
				
				Transitioner.Show();
			}
		});
	}

	void OnEnable()
	{
		StartCoroutine(UpdateState());
	}

	IEnumerator UpdateState()
	{
		while(true)
		{
			// The first refresh comes one second after enabling. The loop keeps running after a
			// hide until OnDisable stops it.
			yield return new WaitForSeconds(1);
			var eventDefinition = GGEventManager.GetCurrentEvent();

			//Hide this dialog if the event ends
			if(eventDefinition == null || eventDefinition.GetEventState() != GGEventDefinition.EventState.Live)
			{
				Hide();
				continue;
			}

			TimeLeft.text = GGEventDefinition.FormatTimeSpanWithUnits(eventDefinition.GetTimeUntilEventEnds());
		}
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}
		
	public void Hide()
	{
		Transitioner.Hide();
	}

	public void Purchase()
	{
		Billing.Instance.TryMakePurchase(PremiumCurrencyPackDefinition.GetTimedEventOffer());
		Hide();
	}
}
