/*
 * Shows an end-of-event offer that lets the player spend premium currency to finish the reward
 * tier they are currently in. InitFromDefinition reads the event save data once to work out the
 * current tier, the points missing from it, the tier's reward and the price. It stores these in
 * fields that the click handlers use later. A purchase charges the player, pushes the saved event
 * progress past the tier threshold and shows a reward dialog. Both that dialog and the close
 * confirmation end in HidePopup, which sends analytics, may send the player home, and saves.
 */
using System.Collections.Generic;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

public class Component_NGUI_ModalLiveEvent_Upsell : Component_NGUI_ModalLiveEvent
{ 
	public UISprite ProgressFillPreviewImage;
	public UILabel EventOverItemDescription;
	public UILabel ButtonDescription;

	private string rewardId;
	private int purchaseCost;
	private bool hasItemBeenAwarded;
	private int pointsToNextItem;
	private SaveData_Event eventSaveData;
	private int fractionalProgressInTier;
	private string eventName;

	public override void InitFromDefinition(ModalDialogDefinition definition)
	{
		// The null-conditional cast only protects the cast itself; the next line dereferences
		// eventSaveData, so the definition must be an EventRewardPopupDefinition carrying an
		// EventSave.
		eventSaveData = (definition as EventRewardPopupDefinition)?.EventSave;
		eventName = eventSaveData.m_eventName;

		progressFullWidth = progressContainer.width - 26;
		InitProgressDividers(eventSaveData.m_rewardProgressThresholds, true);
		InitRewards(eventSaveData.m_rewardIds, false);

		titleLabel.text = string.Format(ScriptLocalization.Script.Thanksgiving_End_of_Event_Title, eventName);
		resourceIcon.gameObject.SetActive(false);
			
		// Finds the first threshold the progress has not reached and measures the tier relative to
		// the previous threshold. Example: thresholds [100, 250, 400] and progress 180 give tier
		// 1, a tier size of 150 and 80 points inside it. A progress equal to a threshold counts as
		// having reached it, because the test is strict.
		int currentTierProgress = -1;
		int currentTierThreshold = 0;
		int currentTierPoints = 0;
		for (int i = 0; i < eventSaveData.m_rewardProgressThresholds.Length; i++)
		
		{
			if (eventSaveData.m_eventProgress < eventSaveData.m_rewardProgressThresholds[i])
			{
				currentTierProgress = i;
				int prevTierThreshold = i == 0 ? 0 : eventSaveData.m_rewardProgressThresholds[i - 1];
				currentTierThreshold = eventSaveData.m_rewardProgressThresholds[i] - prevTierThreshold;
				currentTierPoints = eventSaveData.m_eventProgress - prevTierThreshold;
				break;
			}
		}
		SetProgress(currentTierProgress, currentTierPoints, currentTierThreshold);
		
		pointsToNextItem = currentTierThreshold - currentTierPoints;
		fractionalProgressInTier = currentTierPoints/currentTierThreshold;
		
		// The preview fill spans every divider up to and including the current tier. Its centre is
		// placed at minus half the full width plus half its own width, so it grows from the left
		// edge of the bar.
		ProgressFillPreviewImage.width = Mathf.FloorToInt(dividerDistance * (currentTierProgress + 1));
		ProgressFillPreviewImage.transform.localPosition = new Vector2(-progressFullWidth / 2f + ProgressFillPreviewImage.width / 2f, 0);
		
		// The offered item is the reward at the current tier's index, so rewardIds must line up
		// with the thresholds.
		rewardId = eventSaveData.m_rewardIds[currentTierProgress];
		MatchObjectDefinition reward = MatchObjectDefinition.Definitions[rewardId];
		EventOverItemDescription.text = string.Format(ScriptLocalization.Script.Thanksgiving_End_of_Event_Offer1, reward.Name);
		
		// The price is 15% of the missing points, rounded up. Example: 150 - 80 = 70 missing, and
		// 70 × 0.15 = 10.5, so the price is 11.
		purchaseCost = Mathf.CeilToInt((currentTierThreshold - currentTierPoints) * 0.15f);
		ButtonDescription.text = purchaseCost.ToString();
		
		hasItemBeenAwarded = false;
		eventSaveData.m_hasUserSeenEventUpSellPopup = true;
	}

	/// <summary>
	/// hasItemBeenAwarded makes the offer purchasable once per popup. The charge happens before the
	/// award, and the flag is set only after both have run. If the player can't afford it, only the
	/// not-enough-currency prompt is shown.
	/// </summary>
	public void OnPurchaseClicked()
	{
		if (!hasItemBeenAwarded)
		{
			if (Currencies.CanAfford(CurrencyID.Premium, purchaseCost))
			{
				Currencies.Charge(CurrencyID.Premium, purchaseCost);
				AwardExtraReward();

				hasItemBeenAwarded = true;

				BrataRen.MergeDragons.GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Premium, EnumEconSpendType.EVENT_FINAL_ITEM, eventName, null, -1, purchaseCost);
			}
			else
			{
				Currencies.ShowNotEnoughPremiumCurrency(false);
			}
		}
	}

	/// <summary>
	/// Closing asks for confirmation first, and HidePopup is handed to that dialog as its callback,
	/// so the upsell stays open until the player confirms.
	/// </summary>
	public void OnCloseClicked()
	{
		PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(string.Empty,
			ScriptLocalization.Script.Thanksgiving_End_of_Event_Offer2_Confirm_Exit,
			ScriptLocalization.Script.Button_Okay,
			ScriptLocalization.Script.Button_Cancel,
			HidePopup, null, null));
	}

	/// <summary>
	/// Runs after either the confirmation or the reward dialog. It still needs rewardId from
	/// InitFromDefinition for the analytics call, and it saves last, after any home-load request.
	/// </summary>
	private void HidePopup()
	{
		PopupManager.RemoveFromQueue("ModalDialog_LiveEvent_Upsell");
		
		MatchObjectDefinition purchasedObject = MatchObjectDefinition.Definitions[rewardId];
		
		GGAnalyticsHelper.SendEventOverPopupEvent(hasItemBeenAwarded.ToString(), purchasedObject, 0, fractionalProgressInTier.ToString(), purchaseCost.ToString());
		
		transitioner.Hide();

		// An item bought away from home was queued as a bring-home reward, so the player is sent
		// home to receive it.
		if (hasItemBeenAwarded && !Game.InAHomeArea)
		{
			Game.Instance.Request_LoadHome();
		}
		
		GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
	}

	private void AwardExtraReward()
	{
		MatchObjectDefinition reward = MatchObjectDefinition.Definitions[rewardId];

		// Adds one point beyond what is missing, so progress lands just past the threshold.
		// Example: 180 + 70 + 1 = 251 against a threshold of 250.
		eventSaveData.m_eventProgress += pointsToNextItem + 1;

		// The reward dialog also closes the upsell through HidePopup when it is dismissed.
		PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Event_Reward_Title,
			string.Format(ScriptLocalization.Script.Event_Reward_Description, 1, reward.Name),
			ScriptLocalization.Script.Button_Okay, true, reward, true, HidePopup));

		// At home the item drops straight onto the level as a loot orb. Elsewhere it is stored as
		// a bring-home reward and the save happens right away.
		if (Game.InAHomeArea)
		{
			SaveData_DrawnObject loot = DrawnObject.Create_SaveData(reward);
			Level.DropLevelLootOrb(Level.CreateLevelLootOrb(new List<SaveData_DrawnObject>() { loot }));
		}
		else
		{
			SaveLoad.AddItemToSavedBringHomeRewards(rewardId);
			GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
		}
	}
}
