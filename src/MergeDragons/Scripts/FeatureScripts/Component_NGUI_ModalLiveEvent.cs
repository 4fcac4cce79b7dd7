/*
 * Shows the live event popup: a title, how-to-play text, a countdown, a progress bar split into
 * tiers by dividers, and a row of reward discs. InitFromDefinition reads the current event and the
 * player's progress, and Init builds the dividers first, because InitRewards places each disc at a
 * divider's x position. SetProgress then sizes the fill and marks the discs, and Show sets the
 * button text and plays the transition. Clicking a disc previews its reward and moves the arrow
 * over it. Subclasses reuse InitProgressDividers, InitRewards and SetProgress with their own data.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using System;
using System.Linq;
using Script = I2.Loc.ScriptLocalization.Script;

public class Component_NGUI_ModalLiveEvent : UnityEngine.MonoBehaviour, IModalDialog
{
	public UILabel titleLabel;

	public UILabel howToPlayLabel;

	public UILabel buttonLabel;

	public UILabel timeLeftLabel;

	public UILabel progressLabel;

	public UILabel currentRewardNameLabel;

	public UILabel currentRewardDescLabel;

	public Component_NGUI_DrawnObjectIcon currentRewardImage;

	public UISprite resourceIcon;

	public UIWidget rewardsContainer;

	public UIWidget progressContainer;

	public UISprite progressFillImage;

	public UIWidget rewardDiscPrefab;

	public UIWidget arrowWidget;

	public UnityEngine.GameObject progressDividerPrefab;

	public UnityEngine.GameObject entryRequirement;

	public UILabel entryRequirementLabel;

	public Component_NGUI_UITransition transitioner;

	public UnityEngine.GameObject RewardsCollectedContainer;

	/// <summary>
	/// One disc per reward id, where the index equals the tier. InitRewards rebuilds this.
	/// </summary>
	protected Component_NGUI_LiveEvent_RewardDisc[] rewardDiscs;

	/// <summary>
	/// Filled only when InitRewards is called with SetSlotDiscs true.
	/// </summary>
	protected Component_NGUI_LiveEvent_RewardDisc_Slot[] rewardSlots;

	private UnityEngine.GameObject[] progressDividers;

	protected string[] _rewardIds;

	/// <summary>
	/// One entry per tier; the number of entries sets how many sections the bar has.
	/// </summary>
	private int[] _tierSegments;

	/// <summary>
	/// Width of the bar, centred on the container, so it spans from -width/2 to +width/2 locally.
	/// </summary>
	protected int progressFullWidth;

	/// <summary>
	/// Width of one tier section: the full width divided by the number of tiers.
	/// </summary>
	protected float dividerDistance;

	/// <summary>
	/// Kept by SetProgress so that Show can apply the disc states again.
	/// </summary>
	private int currentTier;

	private bool isCurrentTierCompleted;

	private System.Action cancelCallback;

	private System.Action enterLevelCallback;

	public static UnityEngine.Color Color_Default = new UnityEngine.Color(0.121f, 0.215f, 0.457f, 1f);

	private void Awake()
	{
		this.progressFullWidth = this.progressContainer.width - 26;
	}

	public virtual void InitFromDefinition(ModalDialogDefinition definition)
	{
		GGEventDefinition currentEvent = GGEventManager.GetCurrentEvent();
		this.Init(currentEvent);
		GGEventProgress eventProgress = currentEvent.GetEventProgress(GGEventManager.GetCurrentEventCurrency());
		// The level is clamped so that it names a real tier. For example, with a max level of 5
		// and level 5, tier 4 is shown.
		this.SetProgress(UnityEngine.Mathf.Min(eventProgress.level, currentEvent.GetMaxLevel() - 1), eventProgress.progressInCurrentTier, eventProgress.pointsInCurrentTier);
		// When every tier is done, the collected container replaces the progress bar.
		bool flag = eventProgress.level >= currentEvent.GetMaxLevel();
		this.RewardsCollectedContainer.SetActive(flag);
		this.progressContainer.gameObject.SetActive(!flag);
		this.Show();
	}

	public void Init(GGEventDefinition eventDef)
	{
		this._rewardIds = eventDef.GetRewardsIds();
		this._tierSegments = eventDef.GetRewardTierSegments();
		this.howToPlayLabel.text = ((!(eventDef.GetLevelId() == "Level_Home")) ? Script.Event_HowTo_Grind : Script.Event_HowTo_Merge5);
		this.progressFullWidth = this.progressContainer.width - 26;
		// Must run before InitRewards, which reads the divider positions.
		this.InitProgressDividers(this._tierSegments, true);
		this.InitRewards(this._rewardIds, true, false);
		this.titleLabel.text = string.Format(Script.Event_Title, eventDef.EventName);
		this.entryRequirementLabel.text = string.Format(Script.Event_Popup_Requirements_Not_Met, eventDef.GetDragonPowerThreshold());
		string eventAtlasName = eventDef.GetEventAtlasName();
		if (string.IsNullOrEmpty(eventAtlasName))
		{
			return;
		}
		// The atlas loads asynchronously, so the callback first checks that the icon and the
		// loaded object still exist.
		PrefabDB.GetPrefabAsync<UnityEngine.GameObject>(eventAtlasName, delegate(UnityEngine.GameObject atlasObj)
		{
			if (this.resourceIcon != null && atlasObj != null)
			{
				this.resourceIcon.atlas = atlasObj.GetComponent<UIAtlas>();
				this.resourceIcon.spriteName = eventDef.GetEventResourceIconSpriteName();
				this.resourceIcon.SetDimensions(128, 128);
			}
		});
	}

	protected void InitProgressDividers(int[] tierSegments, bool showDividers = true)
	{
		this._tierSegments = tierSegments;
		// Left edge of the bar in the container's local space.
		UnityEngine.Vector2 vector = new UnityEngine.Vector2((float)(-(float)this.progressFullWidth) / 2f, 0f);
		// For example, a width of 600 and 4 segments gives 150.
		this.dividerDistance = (float)this.progressFullWidth / (float)tierSegments.Length;
		if (this.progressDividers != null)
		{
			for (int i = 0; i < this.progressDividers.Length; i++)
			{
				UnityEngine.GameObject gameObject = this.progressDividers[i];
				if (gameObject != null)
				{
					UnityEngine.Object.Destroy(gameObject);
				}
			}
		}
		// n tiers give n-1 inner dividers. With the numbers above they sit at -150, 0 and 150. An
		// empty array makes the length -1, which throws.
		this.progressDividers = new UnityEngine.GameObject[tierSegments.Length - 1];
		for (int j = 0; j < tierSegments.Length - 1; j++)
		{
			UnityEngine.GameObject gameObject2 = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(this.progressDividerPrefab);
			gameObject2.transform.SetParent(this.progressContainer.transform);
			gameObject2.transform.localScale = UnityEngine.Vector3.one;
			gameObject2.transform.localPosition = vector + new UnityEngine.Vector2((float)(j + 1) * this.dividerDistance, 0f);
			// Hidden dividers are still created, because InitRewards takes disc positions from
			// them.
			gameObject2.SetActive(showDividers);
			this.progressDividers[j] = gameObject2;
		}
	}

	protected void InitRewards(string[] rewardIds, bool addCallbacks = true, bool SetSlotDiscs = false)
	{
		this._rewardIds = rewardIds;
		int num = rewardIds.Length;
		// Old discs are destroyed first, so repeated calls do not stack.
		if (this.rewardDiscs != null)
		{
			for (int i = 0; i < this.rewardDiscs.Length; i++)
			{
				Component_NGUI_LiveEvent_RewardDisc component_NGUI_LiveEvent_RewardDisc = this.rewardDiscs[i];
				if (component_NGUI_LiveEvent_RewardDisc != null)
				{
					UnityEngine.Object.Destroy(component_NGUI_LiveEvent_RewardDisc.gameObject);
				}
			}
		}
		if (SetSlotDiscs)
		{
			this.rewardSlots = new Component_NGUI_LiveEvent_RewardDisc_Slot[num];
		}
		this.rewardDiscs = new Component_NGUI_LiveEvent_RewardDisc[num];
		// Needs at least two dividers. The spacing is the world x distance between the first two.
		float x = this.progressDividers[1].transform.position.x;
		UnityEngine.Vector3 position = this.progressDividers[0].transform.position;
		float num2 = x - position.x;
		for (int j = 0; j < num; j++)
		{
			// Reward j sits on divider j. Any reward beyond the last divider is placed one spacing
			// past it, so all such rewards share that x.
			float x2 = this.progressDividers[this.progressDividers.Length - 1].transform.position.x + num2;
			if (j < this.progressDividers.Length)
			{
				x2 = this.progressDividers[j].transform.position.x;
			}
			UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(this.rewardDiscPrefab.gameObject);
			gameObject.transform.SetParent(this.rewardsContainer.transform);
			gameObject.transform.localScale = UnityEngine.Vector3.one;
			gameObject.transform.position = new UnityEngine.Vector2(x2, 0f);
			// World x comes from the divider; the local y is then zeroed so the disc lines up
			// inside the container.
			gameObject.transform.localPosition = new UnityEngine.Vector3(gameObject.transform.localPosition.x, 0f);
			this.rewardDiscs[j] = gameObject.GetComponent<Component_NGUI_LiveEvent_RewardDisc>();
			if (SetSlotDiscs)
			{
				this.rewardSlots[j] = gameObject.GetComponent<Component_NGUI_LiveEvent_RewardDisc_Slot>();
			}
			if (addCallbacks)
			{
				// When false, as in the double-items subclass, clicking a disc does nothing here.
				this.rewardDiscs[j].clickCallback += this.OnClickReward;
			}
			// Tier is read back by OnClickReward and SetActiveReward.
			this.rewardDiscs[j].tier = j;
			this.rewardDiscs[j].ShowUncompleted();
			this.rewardDiscs[j].RemoveHighlight();
			this.rewardDiscs[j].SetRewardIcon(rewardIds[j]);
		}
	}

	/// <summary>
	/// Previews the clicked reward. It draws the icon at once, punches its scale, and moves the
	/// arrow to the disc's x while keeping the arrow's y.
	/// </summary>
	private void OnClickReward(Component_NGUI_LiveEvent_RewardDisc reward)
	{
		int tier = reward.tier;
		string text = this._rewardIds[tier];
		MatchObjectDefinition def = MatchObjectDefinition.Definitions[text];
		this.SetSelectedRewardText(def);
		this.currentRewardImage.enabled = true;
		DrawnObject drawnObject = DrawnObject.CreateIcon_ForNGUI(text, this.currentRewardImage, false);
		Globals.RemoveShadows(drawnObject);
		Tween.PunchScale(drawnObject, "Punch Event Reward", 1.5f, 0.25f);
		UnityEngine.Transform transform = this.arrowWidget.transform;
		float x = this.rewardDiscs[tier].transform.position.x;
		UnityEngine.Vector3 position = this.arrowWidget.transform.position;
		transform.position = new UnityEngine.Vector2(x, position.y);
	}

	private void SetSelectedRewardText(MatchObjectDefinition definition)
	{
		this.currentRewardNameLabel.text = definition.InfoPanelHeadlineText;
		// Dragons show their dragon power and eggs or storage items show a short description, both
		// in default colours. Everything else shows its rarity name in the rarity's colours.
		if (definition.IsAMonsterDef)
		{
			this.currentRewardDescLabel.text = Script.DragonPower + ": " + definition.DragonPower;
			this.currentRewardDescLabel.color = Component_NGUI_ModalLiveEvent.Color_Default;
			this.currentRewardDescLabel.effectColor = UnityEngine.Color.white;
		}
		else if (definition.IsEgg || definition.HasCategory(CategoryID.StoneStorage) || definition.HasCategory(CategoryID.CoinStorage))
		{
			this.currentRewardDescLabel.text = definition.DescriptionShort_Base;
			this.currentRewardDescLabel.color = Component_NGUI_ModalLiveEvent.Color_Default;
			this.currentRewardDescLabel.effectColor = UnityEngine.Color.white;
		}
		else
		{
			this.currentRewardDescLabel.text = definition.Rarity.Name;
			this.currentRewardDescLabel.color = definition.Rarity.TextColor;
			this.currentRewardDescLabel.effectColor = definition.Rarity.TextShadowColor;
		}
	}

	private void Update()
	{
		GGEventDefinition currentEvent = GGEventManager.GetCurrentEvent();
		// The countdown is refreshed every frame while the popup is active and an event exists.
		if (base.gameObject.activeSelf && currentEvent != null)
		{
			this.timeLeftLabel.text = GGEventDefinition.FormatTimeSpan(currentEvent.GetTimeUntilEventEnds());
		}
	}

	public void SetProgress(int currentTierIndex, int currentResourceAmount, int tierTargetResourceAmount)
	{
		this.currentTier = currentTierIndex;
		// Exact equality only: an amount above the target does not mark the tier as completed.
		this.isCurrentTierCompleted = (currentResourceAmount == tierTargetResourceAmount);
		this.progressLabel.text = string.Format("{0}/{1}", currentResourceAmount, tierTargetResourceAmount);
		// Whole tiers plus a fraction of one section. For example, tier 2 with 30/60 and a section
		// of 150 gives 300 + 75 = 375.
		this.progressFillImage.width = UnityEngine.Mathf.FloorToInt(this.dividerDistance * (float)currentTierIndex + (float)currentResourceAmount / (float)tierTargetResourceAmount * this.dividerDistance);
		this.progressFillImage.width = UnityEngine.Mathf.Min(this.progressFillImage.width, this.progressFullWidth);
		// The fill is centred at -300 + 187.5 = -112.5, so its left edge stays at the bar's left
		// end.
		this.progressFillImage.transform.localPosition = new UnityEngine.Vector2((float)(-(float)this.progressFullWidth) / 2f + (float)this.progressFillImage.width / 2f, 0f);
		this.SetActiveReward(this.currentTier, this.isCurrentTierCompleted);
	}

	private int GetTotalResourceUntilTier(int tier)
	{
		// Sums the first tier segments. For example, {10,20,30} with tier 2 gives 30.
		return this._tierSegments.Take(tier).Sum();
	}

	private void SetActiveReward(int tier, bool isCurrentTierCompleted)
	{
		if (this.rewardDiscs == null)
		{
			return;
		}
		for (int i = 0; i < this.rewardDiscs.Length; i++)
		{
			// Earlier tiers are shown completed. The current tier is completed only when flagged,
			// and it is highlighted only when it is not completed.
			if (i < tier || (i == tier && isCurrentTierCompleted))
			{
				this.rewardDiscs[i].ShowCompleted();
			}
			else
			{
				this.rewardDiscs[i].ShowUncompleted();
			}
			if (i == tier && !isCurrentTierCompleted)
			{
				this.rewardDiscs[i].Highlight();
			}
			else
			{
				this.rewardDiscs[i].RemoveHighlight();
			}
		}
		// Past the last reward there is nothing to preview, so the arrow is hidden.
		bool flag = tier >= this._rewardIds.Length;
		NGUITools.SetActive(this.arrowWidget.gameObject, !flag);
		if (flag)
		{
			return;
		}
		string text = this._rewardIds[tier];
		if (!MatchObjectDefinition.Definitions.ContainsKey(text))
		{
			// Unknown reward ids just hide the preview image.
			this.currentRewardImage.enabled = false;
		}
		else
		{
			MatchObjectDefinition def = MatchObjectDefinition.Definitions[text];
			this.SetSelectedRewardText(def);
			// The icon is drawn only after its prefab loads, and the arrow moves in that same
			// callback.
			PrefabDB.GetPrefabAsync<UnityEngine.GameObject>(text, delegate(UnityEngine.GameObject prefab)
			{
				if (this.currentRewardImage != null && prefab != null)
				{
					this.currentRewardImage.enabled = true;
					Globals.RemoveShadows(DrawnObject.CreateIcon_ForNGUI(text, this.currentRewardImage, false));
					UnityEngine.Transform transform = this.arrowWidget.transform;
					float x = this.rewardDiscs[tier].transform.position.x;
					UnityEngine.Vector3 position = this.arrowWidget.transform.position;
					transform.position = new UnityEngine.Vector2(x, position.y);
				}
			});
		}
	}

	public void Show()
	{
		// Play is shown only when events are unlocked and the player is not already in the event's
		// level. A null current level counts as elsewhere. The same test in
		// OnAffirmativeButtonClick decides whether to enter the event.
		if (GGEventManager.AreEventsUnlockedForPlayer() && Game.Instance.CurrentLevel?.ID != GGEventManager.GetCurrentEvent().GetLevelId())
		{
			this.buttonLabel.text = Script.Level_Play;
		}
		else
		{
			this.buttonLabel.text = Script.Button_Okay;
		}
		this.entryRequirement.SetActive(!GGEventManager.AreEventsUnlockedForPlayer());
		this.SetActiveReward(this.currentTier, this.isCurrentTierCompleted);
		if (this.transitioner == null)
		{
			// The transitioner is fetched from the same object if it was not assigned.
			this.transitioner = base.GetComponent<Component_NGUI_UITransition>();
		}
		this.transitioner.Show();
	}

	public void Hide()
	{
		this.transitioner.Hide();
	}

	public void OnAffirmativeButtonClick()
	{
		this.Hide();
		if (GGEventManager.AreEventsUnlockedForPlayer() && Game.Instance.CurrentLevel?.ID != GGEventManager.GetCurrentEvent().GetLevelId())
		{
			GGEventManager.EnterEvent();
		}
	}

	public void OnCancelButtonClick()
	{
		this.Hide();
		GGAnalyticsHelper.SendEventFunnelEvent(GGEventManager.GetCurrentEvent().GetEventName(), "confirm_cancel");
	}
}
