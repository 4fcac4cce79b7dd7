/*
 * Countdown offer popup for an alarm clock's discounted purchase. Show stores the clock and the
 * remaining time, fills the labels from fixed definition IDs and from the clock's IAP pack and
 * discount, then opens the transition. Update counts down and hides the popup when time runs out.
 * The close and purchase handlers send funnel events for the stored clock, so Show must have run
 * first. Event_PurchaseSuccess is static and shows the success popup on its own.
 */
using System;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

public class Modal_TimedBonus : MonoBehaviour
{
	public Component_NGUI_UITransition m_transitioner;
	
	public UILabel m_label_header;
	public UILabel m_label_body;
	public UILabel m_label_objectLevel;
	public UILabel m_label_timer_time;
	public UILabel m_label_buttonHeader;
	public UILabel m_label_cost;
	
	public UISlider m_progressMeter;

	public Component_NGUI_DrawnObjectIcon m_drawnIcon_Gems;
	public Component_NGUI_DrawnObjectIcon m_drawnIcon_BonusObject;

	public GameObject m_discountBadge;
	public UILabel m_discountAmount;

	/// <summary>
	/// These are only defaults; Show replaces both with the clock's timeout and the given remaining
	/// time.
	/// </summary>
	float m_totalSecondsStartedWith = (3 * 60.0f);
	float m_timeLeftSeconds = 180f;
	
	enum BonusItemPriceTypeID
	{
		UNSET = 0,
		IAP,
		GEMS
	};
	
	private GGAlarmClock alarmClock;

	void Start()
	{
		
	}
	
	enum TimedBonusType
	{
		ALARM
	};
	
	public void Show(GGAlarmClock alarmClock, float timeRemaining)
	{
		// A null clock leaves the popup hidden and its state unchanged.
		if (alarmClock == null)
			return;

		this.alarmClock = alarmClock;
		m_totalSecondsStartedWith = alarmClock.timeout;
		m_timeLeftSeconds = timeRemaining;
		SetUpValuesForOffer();
		m_transitioner.Show();
		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OpenSpecialMenu, 1f);
		GGAnalyticsHelper.SendAlarmFunnelEvent("click", alarmClock.id, alarmClock.attachedDrawnObjectGuid);
	}

	private void SetUpValuesForOffer()
	{
		int itemLevel = 1;
		string dragonItemDefinitionID = "Alarm_Bonus_0";
		string itemPackID = "Alarm_Bonus_1";

		string headerLocKey = "Dialogs/TimedBonus_Alarm_Offer_Body";
		string buttonHeaderLocKey = "Dialogs/TimedBonus_Alarm_Offer_ButtonLabel";
		// The price shown is the pack's localized cost, looked up by the clock's iapId.
		string localizedCost = PremiumCurrencyPackDefinition.DefinitionMap[alarmClock.iapId].LocalizedCost;
		int discountValue = alarmClock.discount;
		TimedBonusType iapType = TimedBonusType.ALARM;
		
		MatchObjectDefinition bonusObjDef = MatchObjectDefinition.Definitions[dragonItemDefinitionID];

		m_label_header.text = bonusObjDef.Name;
		m_label_body.text = TryDoStringSubstitutions(I2.Loc.ScriptLocalization.Get(headerLocKey), iapType, alarmClock);
		m_label_objectLevel.text = bonusObjDef.GetVisibleLevelText();
		m_label_buttonHeader.text = I2.Loc.ScriptLocalization.Get(buttonHeaderLocKey);
		m_label_cost.text = localizedCost;
		// A discount of 20 shows "-20%", and the badge appears only for a discount above zero.
		m_discountAmount.text = "-" + discountValue + "%";
		m_discountBadge.SetActive (discountValue > 0);

		if (itemLevel == (int)BonusItemPriceTypeID.GEMS)
		{
			DrawnObject.CreateIcon_ForNGUI("Premium_1_Root", m_drawnIcon_Gems, false);
		}
		
		DrawnObject.CreateIcon_ForNGUI(itemPackID, m_drawnIcon_BonusObject, false);
	}
	
	private static string TryDoStringSubstitutions(string text, TimedBonusType bonusType, GGAlarmClock alarmClock)
	{
		switch (bonusType)
		{
			case TimedBonusType.ALARM:
				// Example: a manager sleep reduction of 10 plus the clock's 5 replaces
				// {SLEEPBONUS} with 15.
				text = text.Replace("{SLEEPBONUS}", (GGAlarmClockManager.GetSleepReduction() + alarmClock.sleepReduction).ToString());
				break;
		}
		return text;
	}

	public void Hide()
	{
		m_transitioner.Hide();
	}

	void Update()
	{
		// Counts down by frame time; once the time drops below zero the popup hides and the labels
		// stop updating.
		m_timeLeftSeconds -= Time.deltaTime;

		if (m_timeLeftSeconds < 0.0f)
		{
			Hide();
			return;
		}
		
		m_label_timer_time.text = Timer.GetDisplayString(m_timeLeftSeconds);
		
		// Fraction of time remaining, e.g. 90 of 180 seconds gives 0.5.
		m_progressMeter.value = (float)m_timeLeftSeconds / m_totalSecondsStartedWith;
	}
	
	public void Event_CloseButtonPressed()
	{
		Hide();
		GGAnalyticsHelper.SendAlarmFunnelEvent("close", alarmClock.id, alarmClock.attachedDrawnObjectGuid);
	}

	public void Event_PurchaseButtonPressed()
	{
		Hide();
		GGAnalyticsHelper.SendAlarmFunnelEvent("buyClick", alarmClock.id, alarmClock.attachedDrawnObjectGuid);
		// Hides the popup first, then starts the purchase of the clock's pack.
		Billing.Instance.TryMakePurchase(PremiumCurrencyPackDefinition.DefinitionMap[alarmClock.iapId]);
	}
	
	public static void Event_PurchaseSuccess(GGAlarmClock alarmClock)
	{
		GGAnalyticsHelper.SendAlarmFunnelEvent("success", alarmClock.id, alarmClock.attachedDrawnObjectGuid);

		string headerLocKey = "Dialogs/TimedBonus_Alarm_Success_Body";
		string packID = "Alarm_Bonus_1";
		int bonusTypeIndex = (int)TimedBonusType.ALARM;
		
		string body = I2.Loc.ScriptLocalization.Get(headerLocKey);
		if (bonusTypeIndex == (int)TimedBonusType.ALARM)
		{
			// Fills {SLEEPBONUS} from the manager's sleep reduction only.
			body = body.Replace("{SLEEPBONUS}", GGAlarmClockManager.GetSleepReduction().ToString());
		}
		
		PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.SuccessExclamation, body, ScriptLocalization.Script.Button_Awesome, true, MatchObjectDefinition.Definitions[packID]));
		
		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_PremiumPurchased, 1f);
	}
	
}
