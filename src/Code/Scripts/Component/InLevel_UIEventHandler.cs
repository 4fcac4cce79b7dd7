using System.Collections;
using UnityEngine;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;

/// <summary>
/// The HUD of a level or home camp: holds the screen's widgets (goal buttons and panel, currency bars, shops,
/// win screen, load transition) and opens the popups that the level's buttons and objects ask for.
/// </summary>
public class InLevel_UIEventHandler : Singleton<InLevel_UIEventHandler>
{
	#region HUD
	public Component_NGUI_CurrencyBar Bar_Coins;
	public Component_NGUI_CurrencyBar Bar_Stone;
	public Component_NGUI_CurrencyBar Bar_Premium;
	public Component_NGUI_CurrencyBar Bar_Energy;
	public GameObject Egg_Bank;
	public Component_NGUI_EventBar EventBar;
	public GameObject Obj_ChaliceIcon;
	public GameObject Obj_DragonBookButton;
	public GameObject DragonBook_Pip;
	public UILabel Label_DragonBook_PipCount;
	public UILabel ScoreLabel_PointsAmount;
	public UIWidget ScorePointsFlyTarget;
	public UILabel HomeStarTally_Label;
	public UILabel Label_Debug_CameraText;
	public UILabel Label_Debug_CameraState;
	public Component_NGUI_ScrollLockButton ScrollLockButton;
	public Component_NGUI_LevelTimer LevelTimer;
	public GameObject DailyPassHudButton;
	public Component_NGUI_CRMOfferButton CRMOfferButton;
	public GGEzraHud ezraHud;
	public GGCinematicController GGCinematicController;
	public TomeTipWindowComponent TomeTipWindowComponent;
	public Component_NGUI_UITransition Obj_EggButtonSpendBannerTransitioner;
	public Component_NGUI_UITransition Obj_BuildButtonSpendBannerTransitioner;
	public Component_NGUI_UITransition CloudDungeon_LockInfoPanel_Transitioner;
	public Component_NGUI_UITransition Headline_DragonsAsleep_Transitioner;
	public Component_NGUI_UITransition Headline_DragonsAsleep_WorldMapArrowReminder;
	public GameObject FirstDragonAnimation;
	public GameObject[] NonLevelWinUI;
	#endregion

	#region Goals
	public GameObject[] GoalButtons_Empty;
	public GameObject[] GoalButtons_Full;
	public GameObject[] GoalStarNewLabels;
	public Component_NGUI_GoalProgressPopup GoalProgressPopup;
	public GameObject Universal_Goals_InfoPanel;
	public UILabel Universal_Goals_GoalTitle;
	public UILabel Universal_Goals_HelpText;
	public UILabel Universal_Goals_GoalText;
	public UILabel Universal_Goals_GoalTextWide;
	public UILabel Universal_Goals_ObjectiveCount;
	public UILabel Universal_Goals_RewardItemName;
	public GameObject Universal_Goals_RewardContainerObj;
	public GameObject Universal_Goals_CompleteStamp;
	public GameObject Universal_Goals_NextGoalButton;
	public Component_NGUI_DrawnObjectIcon UniversalGoals_RewardIcon_DrawnObject;
	public GameObject GoalIcon_Container;
	public Component_NGUI_DrawnObjectIcon GoalIcon_DrawnObject;
	public UIWidget SkipQuestPanel;
	public UILabel SkipQuestCostLabel;
	public GameObject ToWinGoalStar;
	public GameObject ToWinGoalStar_GlowRays;
	public Component_ToWinPanel ToWinPanel;
	#endregion

	#region Shops and menus
	public Component_NGUI_UberShop UberShop;
	public GameObject ShopMenu_Container;
	public UIGrid ShopMenu_Grid;
	public UIWidget ShopMenu_BG;
	public GameObject EggMenu_Container;
	public UIGrid EggMenu_Grid;
	public UIWidget EggMenu_BG;
	public GameObject TimedShopMenu_Container;
	public UIGrid TimedShopMenu_Grid;
	public GameObject BuildMenu_Container;
	public UIGrid BuildMenu_Grid;
	public GameObject BringHomeMenu_Container;
	public UIGrid BringHomeMenu_Grid;
	public UILabel BringHomeMenu_SelectedObjectCount;
	public GameObject PremiumMenu_Menu;
	public GameObject CRMOffer_Menu;
	#endregion

	#region Popups
	public Modal_CRMOffer ModalCRMOffer;
	public Modal_TimedBundle ModalTimedBundle;
	public Modal_TimedBonus ModalTimedBonus;
	public Modal_ProgressionDupeOffer ModalProgressionDupeOffer;
	public Modal_EggBank ModalEggBank;
	public Modal_DecisionEgg ModalDecisionEgg;
	public Component_NGUI_PremiumLand PremiumLandPopup;
	public Component_NGUI_ModalCollectDailyGems Modal_CollectDailyGems;
	public Component_NGUI_ModalDailyPassConfirm Modal_DailyPassConfirm;
	public Component_NGUI_ModalEventTimedOffer Modal_EventTimedOffer;
	public Component_WakeDragon wakeDragonPopup;
	public Modal_CRMCodeRedeemPopup ModalCRMCodeRedeem;
	#endregion

	#region Win and defeat screens
	public GameObject Headline_LevelCompleteBanner;
	public GameObject Headline_Defeat;
	public GameObject TimeUpBanner;
	public GameObject Win_Star_Container;
	public GameObject Win_Star1_Empty;
	public GameObject Win_Star2_Empty;
	public GameObject Win_Star3_Empty;
	public GameObject Win_Star1_Full;
	public GameObject Win_Star2_Full;
	public GameObject Win_Star3_Full;
	public GameObject Win_AllTimeContainer;
	public GameObject Win_AllScoreContainer;
	public UILabel Win_Label_YourTime;
	public UILabel Win_Label_YourScore;
	public UILabel Win_Label_HighScore;
	public UILabel Win_Label_SpeedBonusMultiplier;
	public UIWidget Win_NewTimeRecordStamp;
	public UIWidget Win_NewHighScoreStamp;
	public UIWidget Win_PlayerTimeQualityStampLocator;
	public UIWidget Win_SpeedBonusQualityStampLocator;
	public UIWidget Win_PlayerScoreQualityStampLocator;
	#endregion

	#region Load transition
	public Component_NGUI_UITransition LoadTransition;
	public UISlider LoadTransitionProgressBar;
	public UILabel LoadTransitionProgressLabel;
	#endregion

	const float k_goalProgressHideDelay = 1.5f;
	int m_goalInfoIndex;

	public bool IsAnyShopShowing
	{
		get
		{
			return (UberShop != null && UberShop.gameObject.activeInHierarchy)
				|| IsShowing(ShopMenu_Container) || IsShowing(EggMenu_Container)
				|| IsShowing(TimedShopMenu_Container) || IsShowing(BuildMenu_Container)
				|| (PremiumMenu_Menu != null && PremiumMenu_Menu.activeInHierarchy)
				|| (CRMOffer_Menu != null && CRMOffer_Menu.activeInHierarchy);
		}
	}

	static bool IsShowing(GameObject container)
	{
		if (container == null) return false;
		var transition = container.GetComponent<Component_NGUI_UITransition>();
		return transition != null ? transition.IsShowing : container.activeInHierarchy;
	}

	#region Level
	/// <summary>The level finished loading: the HUD shows its goals, pips and debug labels.</summary>
	public void CurrentLevelReady()
	{
		Level level = Game.Instance.CurrentLevel;
		for (int i = 0; i < GoalStarNewLabels.Length; i++)
		{
			GoalStarNewLabels[i].SetActive(false);
		}
		for (int i = 0; i < GoalButtons_Empty.Length; i++)
		{
			bool used = level != null && i < level.Data.ActiveStarGoals.Count;
			GoalButtons_Empty[i].SetActive(used);
			if (i < GoalButtons_Full.Length) GoalButtons_Full[i].SetActive(false);
		}
		if (level != null)
		{
			GoalManager.SetLevelGoalsTextAndState(level.Data.ActiveStarGoals, level.ID);
			if (ToWinGoalStar != null) ToWinGoalStar.SetActive(level.Data.HasWinCondition);
		}
		if (Label_Debug_CameraText != null) Label_Debug_CameraText.gameObject.SetActive(DEBUG.CameraDebugCoordsEnabled);
		if (Label_Debug_CameraState != null) Label_Debug_CameraState.gameObject.SetActive(DEBUG.CameraDebugStateEnabled);
		ForceUpdateHomeStarTally(true);
		Currencies.UpdateShopPips();
		if (Egg_Bank != null) Egg_Bank.GetComponent<Component_NGUI_EggBankButton>().OnLevelReady();
		// The live event's bar: in the event's level while the event runs, with the player's points.
		bool inEvent = level != null && GGEventManager.IsPlayerInEventLevelAndEventIsPlayable(level.ID);
		if (EventBar != null) EventBar.gameObject.SetActive(inEvent);
		if (EventBar != null && inEvent)
		{
			EventBar.SetEventCurrencyIcon(GGEventManager.GetCurrentEvent());
			GGEventManager.RefreshEventUI();
		}
	}

	public void ForceUpdateHomeStarTally(bool force)
	{
		Level level = Game.Instance.CurrentLevel;
		if (HomeStarTally_Label == null || level == null || !level.Data.IsAHomeArea) return;
		string tally = level.Data.GoalsCompleteInAllChains.ToString();
		if (force || HomeStarTally_Label.text != tally)
		{
			HomeStarTally_Label.text = tally;
		}
	}

	/// <summary>Hides the parts of the HUD that the win screen covers.</summary>
	public void HideNonLevelWinUI()
	{
		foreach (GameObject obj in NonLevelWinUI)
		{
			if (obj != null) obj.SetActive(false);
		}
		if (UberShop != null && UberShop.gameObject.activeSelf) UberShop.CloseShopClicked();
		if (ToWinPanel != null) ToWinPanel.Hide();
		if (Universal_Goals_InfoPanel != null) Universal_Goals_InfoPanel.SetActive(false);
	}

	public void ShowToWinInfoPanel()
	{
		ToWinPanel.Show();
	}

	public void HideToWinInfoPanel()
	{
		ToWinPanel.Hide();
	}

	public void OnTomeTipFinish()
	{
		if (Game.Instance.CurrentLevel != null && Game.Instance.CurrentLevel.State == LevelStateID.Playing)
		{
			Currencies.UpdateShopBanners();
		}
	}
	#endregion

	#region Goals
	/// <summary>A star goal moved on but isn't done: the progress popup shows its count.</summary>
	public void GoalProgressedButNotComplete(int goalIndex, bool instantHide, Goal goal)
	{
		if (GoalProgressPopup == null) return;
		GoalProgressPopup.Show(goal.CountLabelText, false);
		var transition = GoalProgressPopup.GetComponent<Component_NGUI_UITransition>();
		if (transition != null)
		{
			if (instantHide) transition.Hide();
			else StartCoroutine(HideAfter(transition, k_goalProgressHideDelay));
		}
	}

	/// <summary>A star goal is done: after the delay its button turns full and the popup says so.</summary>
	public void CompleteGoal(int goalIndex, Goal goal, float delay)
	{
		StartCoroutine(CompleteGoalAfter(goalIndex, goal, delay));
	}

	IEnumerator CompleteGoalAfter(int goalIndex, Goal goal, float delay)
	{
		if (GoalProgressPopup != null) GoalProgressPopup.Show(goal.CountLabelText, true);
		yield return new WaitForSeconds(delay);
		GoalManager.SetGoalButtonState(goalIndex, goal);
		if (goalIndex < GoalStarNewLabels.Length) GoalStarNewLabels[goalIndex].SetActive(false);
		ForceUpdateHomeStarTally(true);
		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_StarAppearsOnWinScreen_Star1);
		if (Game.InAHomeArea) goal.DropReward();
	}

	/// <summary>A goal star's button (empty or full) tapped: the goal info panel shows that goal.</summary>
	public void GoalButton1_Pressed() { ShowGoalInfoPanel(0); }
	public void GoalButton2_Pressed() { ShowGoalInfoPanel(1); }
	public void GoalButton3_Pressed() { ShowGoalInfoPanel(2); }

	void ShowGoalInfoPanel(int goalIndex)
	{
		m_goalInfoIndex = goalIndex;
		GoalManager.SetGoalInfoPanelTextAndState(goalIndex);
		Universal_Goals_InfoPanel.GetComponent<Component_NGUI_UITransition>().Show();
	}

	/// <summary>The goal info panel's next goal button (shown for a met goal whose chain has more): each chain's next
	/// goal takes its star, and the panel shows the one that follows the met goal.</summary>
	public void NextGoalButton_Pressed()
	{
		LevelData data = Game.Instance.CurrentLevel.Data;
		GoalChainID chain = data.ActiveStarGoals[m_goalInfoIndex].ChainID;
		data.TryUpdateActiveGoalSetIfChainsExist();
		for (int i = data.ActiveStarGoals.Count; i < GoalButtons_Empty.Length; i++) { GoalButtons_Empty[i].SetActive(false); GoalButtons_Full[i].SetActive(false); }
		GoalManager.SetLevelGoalsTextAndState(data.ActiveStarGoals, data.LevelID);
		ShowGoalInfoPanel(data.ActiveStarGoals.FindIndex(g => g.ChainID == chain));
	}

	static IEnumerator HideAfter(Component_NGUI_UITransition transition, float seconds)
	{
		yield return new WaitForSeconds(seconds);
		transition.Hide();
	}
	#endregion

	#region Shops
	public void ShowUberShop()
	{
		UberShop.Show();
		GGAnalyticsHelper.SendUIEvent("InGame", "UberShop");
	}

	public void RefreshUberShop()
	{
		if (UberShop != null && UberShop.gameObject.activeInHierarchy)
		{
			UberShop.RefreshAllPips();
		}
	}

	/// <summary>The win screen's buttons turn into the bring-home menu's; a level with nothing to take home goes on.</summary>
	public static void SetUpBringHomeMenuState()
	{
		Component_NGUI_BringHomeMenu.TriggerBringHomeMenu();
		if (Component_NGUI_BringHomeMenu.NGUI_MenuItems.Count == 0)
		{
			Instance.DoneWithBringHomeMenuClicked();
		}
	}

	public void DoneWithBringHomeMenuClicked()
	{
		Component_NGUI_BringHomeMenu.TrackSelectedPurchases();
		SaveData_BringHome saveData = Component_NGUI_BringHomeMenu.GetSaveDataObject();
		if (saveData != null)
		{
			GGSaveLoad.SaveBringHomeData(saveData);
			Component_NGUI_LevelLootWorldButton.CurrentLevelRewardCount = saveData.m_drawnObjectsData.Count;
		}
		Component_NGUI_BringHomeMenu.HideMenu();
		Game.Instance.CurrentLevel.BringHomeMenuDone();
	}
	#endregion

	#region Popups
	public void ShowEggBank()
	{
		ModalEggBank.Show();
	}

	public void ShowSettingsPopup()
	{
		PopupManager.Show(ModalDialogDefinition.Create("ModalSettings").SetExternalTapClose(false));
	}

	public void ShowEditCampPopup()
	{
		PopupManager.Show(ModalDialogDefinition.Create("ModalEditCamp").SetExternalTapClose(false), PopupAdditionMode.STACK);
	}

	public void ShowCRMCodeRedeemPopup()
	{
		ModalCRMCodeRedeem.Show();
	}

	public void ShowDragonBook()
	{
		PopupManager.Show("ModalDragonBook");
	}

	public void OpenGacha()
	{
		PopupManager.Show("ModalGacha");
	}

	public void OpenEventTimedOffer()
	{
		GGEventDefinition eventDefinition = GGEventManager.GetCurrentEvent();
		GGTimedEventOffer offer = GGTimedEventOfferManager.GetCurrentOffer();
		if (eventDefinition == null || offer == null) return;
		PremiumCurrencyPackDefinition pack = PremiumCurrencyPackDefinition.GetTimedEventOffer();
		Modal_EventTimedOffer.Show(eventDefinition, offer, pack != null ? pack.LocalizedCost : string.Empty);
	}

	public void ShowPremiumLand2TimedOffer(bool isGoalComplete)
	{
		PremiumLandPopup.ShowForPremiumLandId("premium_land_2", isGoalComplete);
	}

	public void CompletePremiumLandPurchase()
	{
		Board.Instance.m_fogMap.GetPremiumFogArea()?.GoalComplete();
		OnPremiumLandPurchased();
	}

	public void CompletePremiumLandPurchase2()
	{
		Board.Instance.m_fogMap.GetPremiumFogArea2()?.GoalComplete();
		OnPremiumLandPurchased();
	}

	public void CompletePremiumLandPurchase3()
	{
		Board.Instance.m_fogMap.GetPremiumFogArea3()?.GoalComplete();
		OnPremiumLandPurchased();
	}

	/// <summary>The land goal was forced complete by the purchase (its fog cleared): the popup closes and the goal buttons catch up.</summary>
	void OnPremiumLandPurchased()
	{
		if (PremiumLandPopup != null) PremiumLandPopup.Hide();
		Level level = Game.Instance.CurrentLevel;
		if (level != null)
		{
			GoalManager.SetLevelGoalsTextAndState(level.Data.ActiveStarGoals, level.ID);
		}
		ForceUpdateHomeStarTally(true);
		Singleton<Globals>.Instance.PlayFireworks(2);
	}

	public void ShowTimedBundle(BundleData bundle)
	{
		ModalTimedBundle.Show(bundle);
	}

	public void ShowTimedBonusObjectOffer(GGAlarmClock alarmClock, float timeRemaining)
	{
		ModalTimedBonus.Show(alarmClock, timeRemaining);
	}

	public void ShowProgressionDupeOffer(DrawnObject glassCase, string itemInCase)
	{
		ModalProgressionDupeOffer.Show(glassCase, itemInCase);
	}

	public void ShowDecisionEggSelection(GGEggBankItemDefinition egg)
	{
		GGDecisionEggManager.ProcessedEgg = egg;
		ModalDecisionEgg.Show();
	}

	public void HideDecisionEggSelection()
	{
		ModalDecisionEgg.Hide();
	}

	public void ShowDailyPassConfirmation(PremiumCurrencyPackDefinition packDefinition)
	{
		Modal_DailyPassConfirm.ShowForSubscription(packDefinition);
	}

	public void ShowCRMOfferPopup(MDCRMOffer offer, bool isFirstTime, bool fromShop)
	{
		ModalCRMOffer.Show(offer, isFirstTime, fromShop);
	}

	public void ShowCRMOfferButton(MDCRMOffer offer)
	{
		CRMOfferButton.Show(offer);
	}

	public void HideCRMOfferButton()
	{
		CRMOfferButton.Hide();
	}

	/// <summary>The challenge timer ran out or was tapped: offers more time for gems.</summary>
	public void ShowBuyTimePopup()
	{
		var challenge = Singleton<GGChallengeLevelController>.Instance;
		PopupManager.Show(ModalDialogDefinition.Create("ModalBuyTime")
			.SetExternalTapClose(false)
			.SetCallbacks(challenge.OnExtraTimePurchased, challenge.OnExtraTimeCancelled));
	}
	#endregion

	#region Cinematics
	public void PlayEzraFireworks()
	{
		ezraHud.SetExpression(GGEzraHud.Expression.Excited);
		Singleton<Globals>.Instance.PlayFireworks(3);
	}

	public void PlayFirstDragonAnimation()
	{
		if (FirstDragonAnimation == null) return;
		FirstDragonAnimation.SetActive(true);
		var transition = FirstDragonAnimation.GetComponent<Component_NGUI_UITransition>();
		if (transition != null) transition.Show();
	}
	#endregion

	#region Load transition
	public void ShowLoadTransition(string loadingText)
	{
		if (LoadTransitionProgressBar != null) LoadTransitionProgressBar.value = 0f;
		if (LoadTransitionProgressLabel != null) LoadTransitionProgressLabel.text = loadingText;
		if (LoadTransition != null)
		{
			LoadTransition.gameObject.SetActive(true);
			LoadTransition.Show();
		}
	}

	public void HideLoadTransition()
	{
		if (LoadTransition != null) LoadTransition.Hide();
	}
	#endregion
}
