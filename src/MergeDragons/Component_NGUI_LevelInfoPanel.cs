using UnityEngine;
using I2.Loc;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory;
using System;

/// <summary>
/// Info panel shown for either a level or a home area; most labels switch meaning between the two,
/// as the field comments above describe.
/// </summary>
public class Component_NGUI_LevelInfoPanel : MonoBehaviour
{
	//=====================================//
	// Constants and members               //
	//=====================================//

	//The following labels are shared by the level select screen as well as Home screens.
	public UILabel Label_LevelName; //The name of this level or home area.
	public UILabel Label_CampName; //The name for a home area, if this level info panel is being shown for one.
	public UILabel Label_LevelLength;

	public GameObject[] EggIconObjects;
	public Component_NGUI_DrawnObjectIcon[] EggDrawnObjectIcons;
	public UILabel[] EggRarityLabels;
	public UILabel Label_NoIndigenousEggs; //The init_label_NoIndigenousEggs object in the prefab. Only visible if there are no special regional eggs.
	public UILabel Label_BestTime; //The fastest time for a level, or the dragon power of a home area.
	public UILabel Label_HighScore; //The highest score for a level, or the running score of a home area.

	public UILabel Label_ItemsCollected; //The win progress towards a reward for a level, or the healed land of a home area.
	public static Color Color_ProgressBarLightBlue = new Color(182f / 255f, 156f / 255f, 255f / 255f, 1f); //Used for everything except healing lands
	public static Color Color_ProgressBarDuskBlue = new Color(241f / 255f, 156f / 255f, 255f / 255f, 1f); //Used for healing lands

	public UILabel Label_PlayButtonText; //The label for the play button's text.
	public UILabel Label_PlayButtonText_NoEnergyRing; //The label for the play button if Play is always free.
	public UILabel Label_Guaranteed; //The label telling whether the victory chest is guaranteed or the chest slots are full.

	public GameObject Obj_LabelRewards; //Contains the labels and icons for the rewards.

	public GameObject Obj_LabelBestDragons; //Contains the labels and icons for the best dragons.

	public GameObject DragonPowerIconObj; //The icon next to the Best Dragon stats.
	public GameObject ClockIconObj; //The clock next to the Fastest stat.

	public GameObject Slot3Container;
	public Component_NGUI_DrawnObjectIcon DrawnIcon3; //The third progress slot for healing lands and rewards for wins.
	public UISlider Slot3ProgressSlider;
	public UIWidget Slot3ProgressSliderWidget;

	public GameObject EnergySpriteObj;
	public UILabel Label_EnergyCost;

	public Component_NGUI_UITransition Transitioner;

	public UIWidget CameraScreenOffsetWidthMarker; //An invisible marker that marks the left and right edges of the camera.

	public GameObject RewardsLockIconObj;

	public Component_NGUI_DrawnObjectIcon VictoryChestIcon;
	public UILabel VictoryChestDescription;

	public Transform[] StandardUI;
	public Component_NGUI_ChallengeUIHolder_v1 ChallengeLevelUI_v1;
	public Component_NGUI_ChallengeUIHolder_v2 ChallengeLevelUI_v2;

	public GameObject rewardedVideoButton;

	//Not set in NGUI. Just stored locally at runtime.
	private string m_currentLevelID;
	private WorldMapLocation m_currentLocation;
	private LevelData m_currentLevelData;


	//=====================================//
	// Methods                             //
	//=====================================//

	public string GetCurrentLevelID()
	{
		// Returns null while the panel is inactive in the hierarchy, so a hidden panel reports no
		// current level even though m_currentLevelID keeps its last value.
		return gameObject.activeInHierarchy ? m_currentLevelID : null;
	}

	public bool IsShowingFor(string levelID)
	{
		
		// Both conditions are needed: the ID stays set after the panel hides, so a matching ID
		// alone does not mean the panel is visible.
		return (levelID == m_currentLevelID) && Transitioner.IsShowing;
	}

	//You want this little panel to show for a particular level, including its proper
	//position and whatever's in its save game.
	public void ShowForLevel(string levelID)
	{
		// These three fields must be set before UpdateLevelInfo, since every Set* method and
		// GetCost read them.
		m_currentLevelID = levelID;
		m_currentLocation = Singleton<WorldMapManager>.Instance.GetLocationForLevelID(levelID);
		m_currentLevelData = LevelDataManager.LevelData[levelID];

		UpdateLevelInfo();

		Transitioner.Show(false);

		// This runs before rvChaliceWatchCount is read below, so the chalice count is computed
		// from the state after the reset.
		Game.Instance.player.ResetRvChaliceCount();

		bool canWatchRv = MergeDragonsAppConfig.REWARDED_VIDEO_ENABLED;
		bool isRvAvailable = GGAds.CanShowRewardedVideo();
		int energyLevel = Currencies.CurrencyAmounts[CurrencyID.Energy];
		int numberOfRvChalicesAvailable = MergeDragonsAppConfig.RV_CHALICE_DAILY_THRESHOLD - Game.Instance.player.rvChaliceWatchCount;
		bool energyIsNotEnough = energyLevel < GetCost();
		// Example: 3 energy, 2 chalices left and 5 energy per chalice give 3 + 2 * 5 = 13, so a
		// cost of 10 can be reached by watching videos.
		bool canWatchEnoughRvsForPlay = energyLevel + numberOfRvChalicesAvailable * MergeDragonsAppConfig.RV_CHALICE_REWARD >= GetCost();
		// The video button shows only when videos are enabled and ready, current energy is short,
		// and the remaining daily chalices can cover the gap.
		bool activateRewardedVideo = canWatchRv && isRvAvailable && energyIsNotEnough && canWatchEnoughRvsForPlay;
		rewardedVideoButton.SetActive(activateRewardedVideo);

		// Must run after UpdateLevelInfo: that method re-activates StandardUI and writes the play
		// text, and this call hides StandardUI again and overrides the text for challenge levels.
		SetUpForChallengeLevel(m_currentLevelData.IsChallenge);
	}

	private void Update()
	{
		// Update only ever hides the button, once a video is unavailable or energy already covers
		// the cost; only ShowForLevel turns it back on.
		if(rewardedVideoButton != null && rewardedVideoButton.activeSelf == true)
		{
			int energyLevel = Currencies.CurrencyAmounts[CurrencyID.Energy];
			bool isRvAvailable = BrataRen.MergeDragons.GGAds.CanShowRewardedVideo();
			bool energyIsEnough = energyLevel >= GetCost();
			if (isRvAvailable == false || energyIsEnough == true)
			{
				rewardedVideoButton.SetActive(false);
			}
		}
	}

	private void SetUpForChallengeLevel(bool isChallengeLevel)
	{
		// For a challenge level exactly one of the v1 or v2 holders is active; for any other level
		// both are off.
		bool useLevelInfoV1 = !MergeDragonsAppConfig.CHALLENGE_LEVEL_VERSION_2_ACTIVE;
		ChallengeLevelUI_v1.gameObject.SetActive(isChallengeLevel && useLevelInfoV1);
		ChallengeLevelUI_v2.gameObject.SetActive(isChallengeLevel && !useLevelInfoV1);
		if (isChallengeLevel)
		{
			foreach (var item in StandardUI)
			{
				item.gameObject.SetActive(false);
			}
			// Label_PlayButtonText is written even if UpdateLevelInfo hid it because the level has
			// no energy cost.
			Label_PlayButtonText.text = ScriptLocalization.Script.Challenge_PlayChallenge;

			if (useLevelInfoV1)
			{
				ChallengeLevelUI_v1.Init(m_currentLevelData);
			}
			else
			{
				ChallengeLevelUI_v2.Init(m_currentLevelData);
			}
		}
	}

	//Fills in the info panel's labels, buttons, and icons with count numbers and images from the current level.
	void UpdateLevelInfo()
	{
		// Re-enable StandardUI first, because a previously shown challenge level may have hidden
		// it.
		foreach (var item in StandardUI)
		{
			item.gameObject.SetActive(true);
		}
		SetLevelName();
		SetEggIconsOrBestDragons();
		SetTimeOrDragonPower();
		SetLandHealedOrWinProgressToReward();
		SetHighScore();
		SetVictoryChests();

		// A cost of zero or less switches to the play label without the energy ring; only the
		// chosen label gets text below.
		bool usesEnergyCost = m_currentLevelData.EnergyCost > 0;
		UILabel labelToShow = usesEnergyCost ? Label_PlayButtonText : Label_PlayButtonText_NoEnergyRing;
		Label_PlayButtonText.gameObject.SetActive(usesEnergyCost);
		Label_PlayButtonText_NoEnergyRing.gameObject.SetActive(!usesEnergyCost);

		//Set the play button's appropriate text
		if (Level.LevelSaveFileExists(m_currentLevelID))
		{
			labelToShow.text = ScriptLocalization.Script.Level_Continue;
		}
		else if (m_currentLevelData.EverCompleted)
		{
			labelToShow.text = ScriptLocalization.Script.Level_PlayAgain;
		}
		else
		{
			labelToShow.text = ScriptLocalization.Script.Level_Play;
		}

		// The displayed cost includes the exit penalty and the energy cap from GetCost, not the
		// raw EnergyCost.
		SetCost(GetCost());
	}

	void SetLevelName()
	{
		string levelName = string.Empty;
		// With no text toggler the name stays empty.
		if (m_currentLocation.TextToggler_LevelName != null)
			levelName = m_currentLocation.TextToggler_LevelName.GetText();

		//Hide the big hero name labels if this is not a level
		Label_LevelName.gameObject.SetActive(m_currentLevelData.IsALevel == true);
		// A record that is neither a level nor a home area hides both name labels.
		Label_CampName.gameObject.SetActive(m_currentLevelData.IsAHomeArea == true);

		if (m_currentLevelData.IsAHomeArea)
			Label_CampName.text = levelName;
		else
			Label_LevelName.text = levelName;
	}

	void SetHighScore()
	{
		if (m_currentLevelData.IsALevel)
		{
			//Points for levels
			Label_HighScore.text = m_currentLevelData.EverCompleted ? Globals.FormatWithCommas(m_currentLevelData.HighScore) : " - ";
		}
		else //if home
		{
			// A home area without HomeStats shows 0 rather than a dash.
			Label_HighScore.text = m_currentLevelData.HomeStats != null ? Globals.FormatWithCommas(m_currentLevelData.HomeStats.m_runningScore) : 0.ToString();
		}
	}

	void SetTimeOrDragonPower()
	{
		ClockIconObj.SetActive(!m_currentLevelData.IsAHomeArea);
		DragonPowerIconObj.SetActive(m_currentLevelData.IsAHomeArea);
		if (m_currentLevelData.IsAHomeArea)
		{
			Label_BestTime.text = m_currentLevelData.HomeStats != null ? m_currentLevelData.HomeStats.m_dragonPower.ToString() : 0.ToString();
		}
		else
		{
			//Fastest time for levels
			Label_BestTime.text = m_currentLevelData.EverCompleted ? Timer.GetDisplayString(m_currentLevelData.BestTime) : " - ";
		}
	}

	int GetCost()
	{
		int cost = m_currentLevelData.EnergyCost;
		//Since level data doesn't know the exact time a save file was last played, and won't update itself even if LevelSaveFileExists() tells the truth,
		//we need to factor on Level Info Panel that the last time the user played, if they exited without finishing,
		//they'll only have to pay the FIRST play cost the Nth time they enter the level, as they didn't FINISH it.
		//but if you don't have a save file, we just use EnergyCost without any Fail penalty.
		if (Level.LevelSaveFileExists(m_currentLevelID))
		{
			// Example: EnergyCost 5 with a save file and 2 exits without finishing gives 7. A free
			// level stays 0 no matter how often it was exited.
			cost = m_currentLevelData.EnergyCost > 0 ? m_currentLevelData.EnergyCost + m_currentLevelData.TimesExitedWithoutEnd : 0;
		}
		int cap = Currencies.CurrencyCaps[CurrencyID.Energy];
		// The cost never exceeds the energy cap. Example: cap 10 and computed cost 12 give 10, so
		// the level is always affordable at full energy.
		return Mathf.Min(cost, cap);
	}

	void SetCost(int cost)
	{
		// When the cost is zero the sprite is hidden but the label keeps its previous text.
		if (cost > 0)
		{
			EnergySpriteObj.SetActive(true);
			Label_EnergyCost.text = cost.ToString();
		}
		else
		{
			EnergySpriteObj.SetActive(false);
		}
	}

	void SetLandHealedOrWinProgressToReward()
	{
		if (m_currentLevelData.IsAHomeArea)
		{
			if (m_currentLevelData.HomeStats == null)
			{
				Slot3Container.SetActive(false);
			}
			else
			{
				Slot3Container.SetActive(true);

				DrawnObject.CreateIcon_ForNGUI("HomeInfo_HealLand", DrawnIcon3);
				Slot3ProgressSliderWidget.color = Color_ProgressBarDuskBlue;

				// Example: 30 healed and 10 unhealed give a cap of 40, a label of "30 / 40" and a
				// slider value of 0.75.
				int cap = m_currentLevelData.HomeStats.m_healedLand + m_currentLevelData.HomeStats.m_unhealedLand;
				float progress = (float)m_currentLevelData.HomeStats.m_healedLand / (float)cap;

				Label_ItemsCollected.text = m_currentLevelData.HomeStats.m_healedLand + " / " + cap;
				Slot3ProgressSlider.value = progress;
				Slot3ProgressSlider.ForceUpdate();
			}
		}
		else //if you are a level, not a home
		{
			if (m_currentLevelData.HasProgressRewards == true)
			{
				Slot3Container.SetActive(true);

				DrawnObject.CreateIcon_ForNGUI(m_currentLevelData.GetProgressRewardPrefab(), DrawnIcon3);
				Slot3ProgressSliderWidget.color = Color_ProgressBarLightBlue;
				Label_ItemsCollected.text = m_currentLevelData.GetProgressToProgressReward() + " / " + m_currentLevelData.GetTotalWinsNeededForThisProgressReward() + " " + ScriptLocalization.Script.Level_Wins;
				Slot3ProgressSlider.value = m_currentLevelData.GetProgressPercentToProgressReward();
				Slot3ProgressSlider.ForceUpdate();
			}
			else
			{
				Slot3Container.SetActive(false);
			}
		}
	}

	/// <summary>
	/// This is also re-checked from asynchronous icon callbacks, so m_currentLevelData may be read
	/// after the panel has moved to another level.
	/// </summary>
	bool IsFreeRewardEggAvailable()
	{
		// Only available for Levels
		return MergeDragonsAppConfig.RETENTION_CHESTS_ENABLED && m_currentLevelData != null && m_currentLevelData.IsALevel && !RewardsLocked() && m_currentLevelData.FreeRewardEgg != null;
	}
	void SetVictoryChests()
	{
		if (!IsFreeRewardEggAvailable())
		{
			VictoryChestIcon.gameObject.SetActive(false);
			// No victory chest: egg icons are scaled to 2 and the rewards block moves up.
			SetIconPositions(true);
			return;
		}

		SetIconPositions(false);
		VictoryChestIcon.gameObject.SetActive(true);

		// TimedChests_BasicSize needs an entry for every tier index VictoryChestManager can
		// return.
		string chestId = m_currentLevelData.TimedChests_BasicSize[VictoryChestManager.GetCurrentTierIndex()];
		MatchObjectDefinition vcDef = MatchObjectDefinition.Definitions[chestId];

		DrawnObject.CreateIcon_ForNGUI(vcDef.PrefabName, VictoryChestIcon, true, true, RenderQueueModifierID.FRONT, true, SortOrderTransferTypeID.CollapseToZ);
		
		// Half alpha marks that the chest slots are full; the icon stays visible but dimmed.
		float guarateedAlpha = VictoryChestManager.IsThereFreeSpace() ? 1.0f : 0.5f;
		if (VictoryChestManager.IsThereFreeSpace())
		{
			Label_Guaranteed.text = ScriptLocalization.Script.Chest_Guaranteed;
		}
		else
		{
			Label_Guaranteed.text = ScriptLocalization.Script.Chest_Full;
		}
		SpriteRenderer[] renderers =  VictoryChestIcon.GetComponentsInChildren<SpriteRenderer>();

		for(int i = 0; i < renderers.Length; ++i)
		{
			Color cur = renderers[i].color;
			renderers[i].color = new Color(cur.r, cur.g, cur.b, guarateedAlpha);
		}



		VictoryChestDescription.text = vcDef.InfoPanelHeadlineText + "\n" + VictoryChestManager.FormatTimeSpanWithUnits(TimeSpan.FromSeconds(vcDef.TimedUnlockSeconds));
	}

	//If we're not showing VictoryChestIcon, move the Icons UP!
	void SetIconPositions(bool isUpper)
	{
		foreach(var icon in EggIconObjects)
		{
			var drawnObjIcon = icon.GetComponent<Component_NGUI_DrawnObjectIcon>();
			SetEggIconScale(drawnObjIcon, isUpper);
		}

		var infoLabel = Obj_LabelRewards.GetComponent<UIWidget>();

		if (isUpper)
		{
			// Both anchors use the same target and keep a 62-unit height (374 - 312). The lower
			// layout shifts both down by 141 to make room for the chest.
			infoLabel.bottomAnchor.Set(infoLabel.bottomAnchor.target, 0f, 312);
			infoLabel.topAnchor.Set(infoLabel.bottomAnchor.target, 0f, 374);
		}
		else
		{
			infoLabel.bottomAnchor.Set(infoLabel.bottomAnchor.target, 0f, 312 - 141);
			infoLabel.topAnchor.Set(infoLabel.bottomAnchor.target, 0f, 374- 141);
		}
	}

	void SetEggIconScale(Component_NGUI_DrawnObjectIcon icon, bool isUpper)
	{
		if(icon != null)
			icon.SetIconScale(isUpper ? 2f : 1f);
	}

	void SetEggIconsOrBestDragons()
	{
		//Determine whether this is a level or home, and show the right set.
		Obj_LabelRewards.SetActive(m_currentLevelData.IsALevel);
		Obj_LabelBestDragons.SetActive(m_currentLevelData.IsAHomeArea);

		// Clear all three slots first, so icons from the previously shown level or home do not
		// stay visible.
		ClearEggIcon(0);
		ClearEggIcon(1);
		ClearEggIcon(2);

		if (m_currentLevelData.IsALevel)
		{
			SetEggIcons();
		}
		else //if home
		{
			SetBestDragons();
		}
	}

	void SetBestDragons()
	{
		RewardsLockIconObj.SetActive(false);
		// An empty m_bestDragon1 counts as having no best dragons. Dragon 1 goes in the centre
		// slot 1, dragon 2 in slot 0, and dragon 3 in slot 2, which is only checked when dragon 2
		// exists.
		bool haveBestDragons = !(m_currentLevelData.HomeStats == null || m_currentLevelData.HomeStats.m_bestDragon1 == string.Empty);
		Label_NoIndigenousEggs.gameObject.SetActive(!haveBestDragons);
		//now set the dragon icons too...
		if (haveBestDragons == true)
		{
			MatchObjectDefinition itemDef;
			itemDef = MatchObjectDefinition.Definitions[m_currentLevelData.HomeStats.m_bestDragon1];
			SetEggIcon(itemDef, 1);

			if (m_currentLevelData.HomeStats.m_bestDragon2 != string.Empty)
			{
				itemDef = MatchObjectDefinition.Definitions[m_currentLevelData.HomeStats.m_bestDragon2];
				SetEggIcon(itemDef, 0); //set index 0

				if (m_currentLevelData.HomeStats.m_bestDragon3 != string.Empty)
				{
					itemDef = MatchObjectDefinition.Definitions[m_currentLevelData.HomeStats.m_bestDragon3];
					SetEggIcon(itemDef, 2); //set index 2
				}
			}
		}
	}

	void SetEggIcons()
	{
		if (RewardsLocked())
		{
			RewardsLockIconObj.SetActive(true);
			// This overrides the activation done in SetEggIconsOrBestDragons, so locked rewards
			// show only the lock icon.
			Obj_LabelRewards.SetActive(false);
			Label_NoIndigenousEggs.gameObject.SetActive(false);
		}
		else
		{
			Label_NoIndigenousEggs.gameObject.SetActive(m_currentLevelData.FreeRewardEgg == null);
			Obj_LabelRewards.SetActive(true);
			RewardsLockIconObj.SetActive(false);

			if (m_currentLevelData.FreeRewardEgg != null)
			{
				SetEggIcon(m_currentLevelData.FreeRewardEgg, 1);
			}
			if (m_currentLevelData.FreeReward_Chance1 != null)
			{
				SetEggIcon(m_currentLevelData.FreeReward_Chance1, 0);
			}
			// With retention chests enabled the rare egg is never shown; slot 2 falls back to
			// FreeReward_Chance2.
			if (m_currentLevelData.RareRewardEgg != null && !MergeDragonsAppConfig.RETENTION_CHESTS_ENABLED)
			{
				SetEggIcon(m_currentLevelData.RareRewardEgg, 2);
			}
			else
			{
				if (m_currentLevelData.FreeReward_Chance2 != null)
				{
					SetEggIcon(m_currentLevelData.FreeReward_Chance2, 2);
				}
			}
		}
	}

	bool RewardsLocked()
	{
		return !LevelDataManager.UnlockedRewardsYet();
	}

	void SetEggIcon(MatchObjectDefinition itemDef, int itemIndex)
	{
		EggIconObjects[itemIndex].SetActive(true);
		EggRarityLabels[itemIndex].gameObject.SetActive(true);
		EggRarityLabels[itemIndex].text = itemDef.Rarity.Name;
		EggRarityLabels[itemIndex].color = itemDef.Rarity.TextColor;
		EggRarityLabels[itemIndex].effectColor = itemDef.Rarity.TextShadowColor;

		
		// The icon is built only once the prefab has loaded. The scale is applied again there
		// because SetIconPositions may have run before the icon existed.
		PrefabDB.GetPrefabAsync<GameObject>(itemDef.PrefabName, (go) =>
		{
			DrawnObject.CreateIcon_ForNGUI(itemDef.PrefabName, EggDrawnObjectIcons[itemIndex], true);
			SetEggIconScale(EggDrawnObjectIcons[itemIndex],!IsFreeRewardEggAvailable() );
		});

	}

	void ClearEggIcon(int eggIndex)
	{
		EggIconObjects[eggIndex].SetActive(false);
		EggRarityLabels[eggIndex].gameObject.SetActive(false);
	}


	//=====================================//
	// Event handlers                      //
	//=====================================//
	public void PlayLevelButtonClicked()
	{
		// Only the empty ID is rejected here; any other value is passed on to WorldMapManager.
		if(m_currentLevelID == string.Empty)
		{
			GuiManager.ErrorMessage("Trying to enter level when LevelInfoPanel's current level ID is set to an empty string.");
			return;
		}
		WorldMapManager.TryEnterLevelAndChargeProperEnergyCost(m_currentLevelID, fromMap: true, transitionerForSoftPaywallItem: Transitioner, location: m_currentLocation);

	}

	public void RewardedVideoButtonClicked()
	{
		// Energy and the chalice count change only in the completion callback. Update then hides
		// the button once the energy is enough.
		GGAds.ShowRewardedVideo("chalice", null, (tag, data) => {
			Game.Instance.player.IncrementRvChaliceCount();
			Currencies.Credit(CurrencyID.Energy, MergeDragonsAppConfig.RV_CHALICE_REWARD, EnumEconEarnType.REWARDED);
		});
	}

	public void TimeDragonPowerClicked()
	{
		if (m_currentLevelData.IsAHomeArea)
		{
			string body = ScriptLocalization.Script.Dialog_LevelInfo_DragonPower_None;
			if (m_currentLevelData.HomeStats != null)
			{
				var dp = Globals.FormatWithCommas(m_currentLevelData.HomeStats.m_dragonPower);
				// TallyA and TallyB are joined first, so {DRAGONPOWER} may appear in either half.
				body = ScriptLocalization.Script.Dialog_LevelInfo_DragonPower_TallyA + " " + ScriptLocalization.Script.Dialog_LevelInfo_DragonPower_TallyB;
				body = body.Replace("{DRAGONPOWER}", dp);
			}
			PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.TotalDragonPower, body, ScriptLocalization.Script.Button_Right, true, MatchObjectDefinition.Definitions["LevelInfo_DragonPowerIcon"], true), PopupAdditionMode.STACK);
		}
		else
		{
			string body = ScriptLocalization.Script.Dialog_LevelInfo_FastestTime_None;
			if (m_currentLevelData.EverCompleted == true)
			{
				// [A804FF] ... [-] is NGUI colour markup, so only the time is tinted.
				body = ScriptLocalization.Script.Dialog_LevelInfo_FastestTime_Tally + " [A804FF]" + Timer.GetDisplayString(m_currentLevelData.BestTime) + "[-]!";
			}
			PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_LevelInfo_FastestTime_Title, body, ScriptLocalization.Script.Button_Okay, true, MatchObjectDefinition.Definitions["LevelInfo_Time"]), PopupAdditionMode.STACK);
		}
	}

	public void PointsClicked()
	{
		if (m_currentLevelData.IsAHomeArea)
		{
			string body = ScriptLocalization.Script.Dialog_LevelInfo_HomeScore_None;
			if (m_currentLevelData.HomeStats != null)
			{
				var pts = Globals.FormatWithCommas(m_currentLevelData.HomeStats.m_runningScore);
				body = ScriptLocalization.Script.Dialog_LevelInfo_HomeScore_Tally;
				body = body.Replace("{HIGHSCOREPOINTS}", pts);
			}
			PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_LevelInfo_HomeScore_Title, body, ScriptLocalization.Script.Button_Okay, true, MatchObjectDefinition.Definitions["TriPhase_6_Root"]), PopupAdditionMode.STACK);
		}
		else
		{
			string body = ScriptLocalization.Script.Dialog_LevelInfo_Points_None;
			if (m_currentLevelData.EverCompleted == true)
			{
				var pts = Globals.FormatWithCommas(m_currentLevelData.HighScore);
				body = ScriptLocalization.Script.Dialog_LevelInfo_Points_Tally;
				body = body.Replace("{HIGHSCOREPOINTS}", pts);
			}
			PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_LevelInfo_Points_Title, body, ScriptLocalization.Script.Button_Okay, true, MatchObjectDefinition.Definitions["TriPhase_6_Root"]), PopupAdditionMode.STACK);
		}
	}

	public void RewardHealProgressClicked()
	{
		if (m_currentLevelData.IsAHomeArea)
		{
			string body = ScriptLocalization.Script.Dialog_LevelInfo_HealedLand_None;
			if (m_currentLevelData.HomeStats != null)
			{
				string healedLand = m_currentLevelData.HomeStats.m_healedLand.ToString();
				body = ScriptLocalization.Script.Dialog_LevelInfo_HealedLand_Tally;
				body = body.Replace("{TOTALHEALEDLAND}", healedLand);
			}
			PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_LevelInfo_HealedLand_Title, body, ScriptLocalization.Script.Button_Okay, true, MatchObjectDefinition.Definitions["HomeInfo_HealLand"]), PopupAdditionMode.STACK);
		}
		else
		{
			int numWins = m_currentLevelData.GetWinsNeededForNextReward();
			// The singular text is used only for exactly 1 win; 0 wins uses the plural.
			string info = numWins != 1 ? ScriptLocalization.Script.Dialog_MultiWinReward_Body_Plural : ScriptLocalization.Script.Dialog_MultiWinReward_Body_Singular;
			var prefabName = m_currentLevelData.GetProgressRewardPrefabName();
			info = info.Replace("{WINSNEEDED}", numWins.ToString());
			info = info.Replace("{REWARDNAME}", MatchObjectDefinition.Definitions[prefabName].Name);

			PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_MultiWinReward_Progress, info, ScriptLocalization.Script.Button_Sweet, true, MatchObjectDefinition.Definitions[prefabName], true), PopupAdditionMode.STACK);
		}
	}

	public void Reward1Clicked()
	{
		// The slots are ordered 0, 1, 2 as in SetEggIcon, so Reward2 is the centre slot holding
		// the free reward egg or best dragon 1.
		ShowItemInfoForClickedRewardOrDragon(EggDrawnObjectIcons[0].DrawnObj);
	}

	public void Reward2Clicked()
	{
		ShowItemInfoForClickedRewardOrDragon(EggDrawnObjectIcons[1].DrawnObj);
	}

	public void Reward3Clicked()
	{
		ShowItemInfoForClickedRewardOrDragon(EggDrawnObjectIcons[2].DrawnObj);
	}

	public void ShowItemInfoForClickedRewardOrDragon(DrawnObject drawnObj)
	{
		//PrefabDB returns NULL if it didn't find the item in its dictionary. Abort.
		if (drawnObj == null)
		{
			GuiManager.ErrorMessage("Trying to show info for a null DrawnObject in the Reward Items / Best Dragons array.");
			return;
		}

		// Any rarity above Common gets the rare background.
		bool showRareBg = (int)drawnObj.Definition.Rarity.Rareness > (int)RarityID.Common;
		PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(drawnObj.Definition.Name, drawnObj.Definition.DescriptionShort_Base, ScriptLocalization.Script.Button_Okay, true, drawnObj.Definition, showRareBg), PopupAdditionMode.STACK);
	}
}
