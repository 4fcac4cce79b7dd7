/*
 * Runs the end-of-event double-items offer. It reads the event's save data and shows a slot for
 * each reward tier reached. The player pays premium currency to spin, and each spin randomly marks
 * up to three reached rewards to be granted again. After the first spin a Collect button appears;
 * collecting grants the marked rewards, shows one popup per reward in turn, then saves and closes.
 * Spinning and collecting are refused while slots spin or after collection.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;
using Script = I2.Loc.ScriptLocalization.Script;

public class Component_NGUI_ModalLiveEvent_DoubleItems : Component_NGUI_ModalLiveEvent
{
	public UILabel EventOverItemDescription;

	public UILabel ButtonDescription;

	private int purchaseCost;

	/// <summary>
	/// One flag per reached tier, where true means grant again. It is null until the first spin.
	/// </summary>
	private bool[] doublingVector;

	/// <summary>
	/// Set when a spin starts and counted down by each slot's finish callback.
	/// </summary>
	private int numSlotsSpinning;

	private int levelReached;

	private int spinCount;

	public GameObject CollectButton;

	public Transform LeftButtonPosition;

	public Transform PurchaseButtonTransform;

	public GameObject RespinText;

	public GameObject CTAText;

	/// <summary>
	/// Once true, AreSlotsSpinning stays true, which blocks any further spin or collect.
	/// </summary>
	private bool prizeCollected;

	private Queue<string> prizes;

	private string eventName;

	private SaveData_Event eventSaveData;

	public override void InitFromDefinition(ModalDialogDefinition definition)
	{
		this.CollectButton.SetActive(false);
		this.CTAText.SetActive(true);
		this.RespinText.SetActive(false);
		this.spinCount = 0;
		this.progressFullWidth = this.progressContainer.width - 26;
		// The definition must be an EventRewardPopupDefinition carrying save data, or the next
		// line dereferences null.
		this.eventSaveData = (definition as EventRewardPopupDefinition)?.EventSave;
		this.eventName = this.eventSaveData.m_eventName;
		this.InitProgressDividers(this.eventSaveData.m_rewardProgressThresholds, false);
		// Rewards get slot components but no click callbacks.
		this.InitRewards(this.eventSaveData.m_rewardIds, false, true);
		this.titleLabel.text = Script.Thanksgiving_End_of_Event_Offer2_Title;
		this.resourceIcon.gameObject.SetActive(false);
		int num = this.eventSaveData.m_rewardProgressThresholds.Length;
		int num2 = 0;
		int num3 = 0;
		// Thresholds are cumulative. For example, {10,25,45} with progress 30 gives tier 2 and 5
		// of 20, so levelReached is 2. If progress passes every threshold, the tier equals the
		// count and both amounts stay 0.
		for (int i = 0; i < this.eventSaveData.m_rewardProgressThresholds.Length; i++)
		{
			if (this.eventSaveData.m_eventProgress < this.eventSaveData.m_rewardProgressThresholds[i])
			{
				num = i;
				int num4 = (i == 0) ? 0 : this.eventSaveData.m_rewardProgressThresholds[i - 1];
				num2 = this.eventSaveData.m_rewardProgressThresholds[i] - num4;
				num3 = this.eventSaveData.m_eventProgress - num4;
				break;
			}
		}
		this.SetProgress(num, num3, num2);
		this.levelReached = num;
		this.purchaseCost = this.GetNextPurchaseCost();
		this.ButtonDescription.text = this.purchaseCost.ToString();
		for (int j = this.levelReached; j < this.rewardSlots.Length; j++)
		{
			this.rewardSlots[j].gameObject.SetActive(false);
		}
		// SetProgress marked discs completed; here every disc is reset to uncompleted.
		foreach (Component_NGUI_LiveEvent_RewardDisc component_NGUI_LiveEvent_RewardDisc in this.rewardDiscs)
		{
			component_NGUI_LiveEvent_RewardDisc.ShowUncompleted();
		}
		// The row shifts right by 73.75 per hidden slot. For example, 5 slots with 3 reached gives
		// 147.5.
		float d = 73.75f * (float)(this.rewardSlots.Length - this.levelReached);
		this.rewardsContainer.transform.localPosition += d * Vector3.right;
		// This flag is saved when HidePopup writes the player data.
		this.eventSaveData.m_hasUserSeenDoubleOffer = true;
	}

	private int GetNextPurchaseCost()
	{
		// The cost follows the spin count and is clamped to the last entry. For example, with 3
		// costs, spin 5 uses index 2.
		return MDConsts.EVENT_DOUBLE_SPIN_COSTS[Mathf.Min(MDConsts.EVENT_DOUBLE_SPIN_COSTS.Length - 1, this.spinCount)];
	}

	private void SpinWheel()
	{
		this.numSlotsSpinning = this.levelReached;
		this.doublingVector = this.GenerateDoublingVector();
		for (int i = 0; i < this.levelReached; i++)
		{
			int stopIndex;
			if (this.doublingVector[i])
			{
				// Doubled slots stop on index 0, and all others stop on index 1.
				stopIndex = 0;
			}
			else
			{
				stopIndex = 1;
			}
			this.rewardSlots[i].SpinTheWheel(stopIndex, new System.Action(this.SlotFinishedSpinning), i);
		}
	}

	private void SlotFinishedSpinning()
	{
		this.numSlotsSpinning--;
	}

	private bool AreSlotsSpinning()
	{
		return this.numSlotsSpinning > 0 || this.prizeCollected;
	}

	private bool[] GenerateDoublingVector()
	{
		bool[] array = new bool[this.levelReached];
		List<int> list = new List<int>();
		for (int i = 0; i < this.levelReached; i++)
		{
			list.Add(i);
		}
		// Reached tier indices are shuffled and the first three are kept. So 5 reached tiers give
		// 3 random flags, and 3 or fewer reach all of them.
		RandomExtensions.Shuffle<int>(new System.Random(), list);
		if (list.Count > 3)
		{
			list = list.GetRange(0, 3);
		}
		for (int j = 0; j < this.levelReached; j++)
		{
			array[j] = list.Contains(j);
		}
		return array;
	}

	public void OnPurchaseClicked()
	{
		if (this.AreSlotsSpinning())
		{
			return;
		}
		if (!Currencies.CanAfford(CurrencyID.Premium, this.purchaseCost))
		{
			Currencies.ShowNotEnoughPremiumCurrency(false, false);
			return;
		}
		// The first paid spin is reported as spin, and later ones as respin.
		if (this.spinCount == 0)
		{
			GGAnalyticsHelper.SendEventOverDoubleEvent("spin", null, this.levelReached, this.spinCount, this.purchaseCost.ToString());
			GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Premium, EnumEconSpendType.SPIN, this.eventName, null, -1L, (long)this.purchaseCost, null, null);
		}
		else
		{
			GGAnalyticsHelper.SendEventOverDoubleEvent("respin", this.GetCurrentObjectIndices(), this.levelReached, this.spinCount, this.purchaseCost.ToString());
			GGAnalyticsHelper.SendEconSpendEvent(CurrencyID.Premium, EnumEconSpendType.RESPIN, this.eventName, null, -1L, (long)this.purchaseCost, null, null);
		}
		// The charge happens only after the affordability check. The cost shown is then advanced
		// for the next spin.
		Currencies.Charge(CurrencyID.Premium, this.purchaseCost);
		this.SpinWheel();
		this.spinCount++;
		this.CheckToShowCollectButton();
		this.purchaseCost = this.GetNextPurchaseCost();
		this.ButtonDescription.text = this.purchaseCost.ToString();
	}

	private void CheckToShowCollectButton()
	{
		if (this.spinCount == 1)
		{
			this.CollectButton.SetActive(true);
			this.PurchaseButtonTransform.position = this.LeftButtonPosition.position;
			this.CTAText.SetActive(false);
			this.RespinText.SetActive(true);
		}
	}

	public void OnCollectClicked()
	{
		if (this.AreSlotsSpinning())
		{
			return;
		}
		// Rewards are granted at once: placed on the board in a home area, otherwise stored to
		// bring home. The queue then drives the popups.
		this.prizes = new Queue<string>(3);
		for (int i = 0; i < this.doublingVector.Length; i++)
		{
			if (this.doublingVector[i])
			{
				if (Game.InAHomeArea)
				{
					MatchObjectDefinition def = MatchObjectDefinition.Definitions[this._rewardIds[i]];
					DrawnObject.CreateInFreeCell(this._rewardIds[i], PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"), true, true, false, default(Vector3), -0.5f, false);
				}
				else
				{
					SaveLoad.AddItemToSavedBringHomeRewards(this._rewardIds[i]);
				}
				this.prizes.Enqueue(this._rewardIds[i]);
			}
		}
		this.ShowNextRewardOrHidePopup();
		// Set after the popup chain starts, so later clicks are ignored.
		this.prizeCollected = true;
		GGAnalyticsHelper.SendEventOverDoubleEvent("collect", this.GetCurrentObjectIndices(), this.levelReached, this.spinCount, this.purchaseCost.ToString());
	}

	private int[] GetCurrentObjectIndices()
	{
		List<int> list = new List<int>();
		for (int i = 0; i < this.doublingVector.Length; i++)
		{
			if (this.doublingVector[i])
			{
				list.Add(i);
			}
		}
		return list.ToArray();
	}

	public void OnCloseClicked()
	{
		// Closing first asks for confirmation on a stacked popup.
		PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(string.Empty, Script.Thanksgiving_End_of_Event_Offer2_Confirm_Exit, Script.Button_Okay, Script.Button_Cancel, new System.Action(this.OnPopupCloseConfirm), null, null, true, true), PopupAdditionMode.STACK);
	}

	private void OnPopupCloseConfirm()
	{
		// After any paid spin, closing collects, so the purchased doubling is not lost.
		if (this.spinCount > 0)
		{
			this.OnCollectClicked();
			return;
		}
		this.HidePopup();
		GGAnalyticsHelper.SendEventOverDoubleEvent("reject", null, this.levelReached, this.spinCount, this.purchaseCost.ToString());
	}

	private void HidePopup()
	{
		// Player data is saved before the popup leaves the queue.
		GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
		PopupManager.RemoveFromQueue("ModalDialog_LiveEvent_DoubleItems");
		this.transitioner.Hide();
	}

	private void ShowNextRewardOrHidePopup()
	{
		// Each reward popup's OK button calls back here until the queue is empty, and then the
		// offer closes.
		if (this.prizes.Count == 0)
		{
			this.HidePopup();
			return;
		}
		this.AwardExtraReward(this.prizes.Dequeue());
	}

	private void AwardExtraReward(string extraRewardId)
	{
		MatchObjectDefinition objectDefinition = MatchObjectDefinition.Definitions[extraRewardId];
		PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(Script.Event_Reward_Title, string.Format(Script.Event_Reward_Description, 1, objectDefinition.Name), Script.Button_Okay, true, objectDefinition, true, new System.Action(this.ShowNextRewardOrHidePopup), null), PopupAdditionMode.STACK);
	}
}
