using UnityEngine;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;

/// <summary>
/// The HUD of the world map: holds its widgets (level info panel, chalice, shop menus, load transition) and
/// opens the popups that the map's buttons ask for.
/// </summary>
public class WorldMap_UIEventHandler : Singleton<WorldMap_UIEventHandler>
{
	#region HUD
	public GameObject ChaliceObj;
	public GameObject DailyPassHudButton;
	public GameObject RateButton;
	public GameObject RewardedVideoButton;
	public Component_NGUI_CRMOfferButton CRMOfferButton;
	public Component_NGUI_LevelInfoPanel LevelInfoPanelScript;
	public GGCinematicController GGCinematicController;
	public TomeTipWindowComponent TomeTipWindowComponent;
	public UILabel Label_Debug_CameraText;
	public UILabel Label_Debug_CameraState;
	public GameObject PremiumMenu_Menu;
	public GameObject CRMOffer_Menu;
	#endregion

	#region Popups
	public Modal_CRMOffer ModalCRMOffer;
	public Modal_TimedBundle ModalTimedBundle;
	public Modal_CRMCodeRedeemPopup ModalCRMCodeRedeem;
	public Component_NGUI_ModalCollectDailyGems Modal_CollectDailyGems;
	public Component_NGUI_ModalDailyPassConfirm Modal_DailyPassConfirm;
	#endregion

	#region Load transition
	public Component_NGUI_UITransition LoadTransition;
	public UISlider LoadTransitionProgressBar;
	public UILabel LoadTransitionProgressLabel;
	#endregion

	/// <summary>Set by the developer console: every level on the map shows as unlocked.</summary>
	public static bool AllLevelsUnlocked;

	/// <summary>Brings the map's buttons up to date (rewarded video ready, cloud save state, daily pass).</summary>
	public void UpdateUI()
	{
		if (RewardedVideoButton != null) RewardedVideoButton.SetActive(GGAds.CanShowRewardedVideo());
		if (Label_Debug_CameraText != null) Label_Debug_CameraText.gameObject.SetActive(DEBUG.CameraDebugCoordsEnabled);
		if (Label_Debug_CameraState != null) Label_Debug_CameraState.gameObject.SetActive(DEBUG.CameraDebugStateEnabled);
		if (HUD_Button_CloudSettings.Exists) HUD_Button_CloudSettings.Instance.RefreshVisualState();
		if (HUDButtonSpotManager.Exists) HUDButtonSpotManager.Instance.UpdateButtonVisibility();
	}

	public void UnlockAllLevelsButtonClicked()
	{
		AllLevelsUnlocked = !AllLevelsUnlocked;
		Debug.Log(" ==> DEBUG ==> all levels unlocked: " + AllLevelsUnlocked);
		UpdateUI();
	}

	public void HideRateButton()
	{
		if (RateButton != null) RateButton.SetActive(false);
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

	public void ShowForPremiumCurrencySubscription(PremiumCurrencyPackDefinition packDefinition)
	{
		Modal_DailyPassConfirm.ShowForSubscription(packDefinition);
	}

	public void ShowTimedBundle(BundleData bundle)
	{
		ModalTimedBundle.Show(bundle);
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
