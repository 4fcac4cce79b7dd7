/*
 * Settings dialog that mirrors global game, audio, tracking and notification settings onto its
 * toggles and writes the player's changes back. The toggles are refreshed from the live values in
 * both OnEnable and InitFromDefinition, and Update keeps the notifications toggle matched to the
 * notification service on every frame. Most toggle handlers run in the same order: send a UI
 * analytics event, apply the new value, report it to Track, then play the on or off sound.
 * Settings are persisted once, in OnDisable, not on each change. Other buttons open further
 * dialogs or hand off to world-map or in-level handlers, then close this one.
 */
using System;
using BrataRen.Framework.Services;
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Services.AssetBundles;
using BrataRen.Framework.Services.User;
using BrataRen.MergeDragons;
using BrataRen.Framework.Tools;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

public class Modal_Settings : MonoBehaviour, IModalDialog
{
	/// <summary>
	/// Shows and hides this dialog; Event_Done and several button handlers close through it.
	/// </summary>
	public Component_NGUI_UITransition m_transitioner;

	public ToggleButton m_soundToggle;
	public ToggleButton m_musicToggle;
	public ToggleButton m_dataToggle;
	public ToggleButton m_tutorialToggle;
	public ToggleButton m_noPurchaseModeToggle;
	public ToggleButton m_tapConfirmToggle;
	public ToggleButton m_notificationsToggle;
	public ToggleButton m_campAutonomyToggle;
	public ToggleButton m_campMergeRequiresOverlapToggle;
	public ToggleButton m_campAllowChainReactionsToggle;
	public ToggleButton m_preferMerge5;
	public ToggleButton m_receiveInvite;
	public GameObject m_scrollArea;

	/// <summary>
	/// Only one of these two containers is visible: the data toggle when the notifications feature
	/// is off, the notifications toggle when it is on.
	/// </summary>
	public GameObject dataToggleContainer;
	public GameObject notificationsToggleContainer;

	public Component_NGUI_UITransition m_noPurchaseModeTransitioner;

	//language-related_______________________________________________________________________________________
	public UILabel m_languageButtonLabel;

	//metrics
    public UILabel m_versionLabel;
    public UILabel m_userID;

	public UILabel m_NakamaId;
	public UILabel m_Zid;

	public UILabel m_abtest_variant;
	public UILabel m_abtest_key;
	public GameObject EditProfileContainer;

	public GameObject m_RestorePurchaseContainer;
	private void OnEnable()
	{
		m_soundToggle.Turn(Singleton<AudioManager>.Instance.IsSoundOn);
		m_musicToggle.Turn(Singleton<MusicManager>.Instance.IsMusicOn);
		// Notifications read as on only when the local setting is on and permission is also
		// granted.
		m_notificationsToggle.Turn(Game.Instance.Notifications.isLocalNotificationsOn && Game.Instance.Notifications.isPermissionGranted);
		m_dataToggle.Turn(Track.Enabled);
		m_tutorialToggle.Turn(Game.TutorialOn);
		m_noPurchaseModeToggle.Turn(Game.NoPurchaseModeOn);
		m_campAutonomyToggle.Turn(Game.CampAutonomyOn);
		m_tapConfirmToggle.Turn(Game.TapConfirmSettingOn);
		m_campMergeRequiresOverlapToggle.Turn(Game.CampMergeRequiresOverlapToInitiate);
		m_campAllowChainReactionsToggle.Turn(Game.CampAllowChainReactions);
		m_preferMerge5.Turn(Game.PreferDragonMerge5);

		dataToggleContainer.SetActive(!Game.Instance.Notifications.isFeatureEnabled);
		notificationsToggleContainer.SetActive(Game.Instance.Notifications.isFeatureEnabled);
        EditProfileContainer.SetActive(GGServices.GetFriendService().IsSocialModuleEnabled());



		// Example: version 1.2 with build 34 gives "v1.2 b34 " followed by the asset map's version
		// source and version, joined by an underscore.
		m_versionLabel.text = String.Format("v{0} b{1} {2}_{3}", GGApp.AppVersion,
			GGApp.AppBuildNumber,AssetMap.VersionSource,AssetMap.GetVersion());
		m_userID.text =  ServiceLocator.Instance.GetService<IUserService>().GetUserID();
		var m = GGServices.GetFriendService().GetMyUserModel();
		// Shows "--" when the friend service has no user model yet.
		m_NakamaId.text = m == null ? "--" : m.Id;
		// Cleared first so an ID from an earlier opening is not shown while the asynchronous
		// lookup below runs; the lookup then writes the ID, or "--" on failure.
		m_Zid.text = string.Empty;

		GGServices.GetZIDService().GetZID((id) => { m_Zid.text = id; }, () => { m_Zid.text = "--"; });

		m_abtest_variant.text = string.Empty;
		m_abtest_key.text = string.Empty;

		// The restore purchases container is hidden on Android; on other platforms it is left as
		// it is.
		if(Application.platform == RuntimePlatform.Android)
		{
			m_RestorePurchaseContainer.SetActive(false);
		}

	}

	void OnDisable()
	{
		// Writes a snapshot of all settings when the dialog is disabled, so the changes made by
		// the handlers below are saved together.
		GGSaveLoad.SaveSettings(SaveData_Settings.GetSaveDataObject());
	}

	/// <summary>
	/// Ignores the definition. It sets the language label and repeats the toggle sync from
	/// OnEnable, but does not refresh the version and ID labels.
	/// </summary>
	public void InitFromDefinition(ModalDialogDefinition definition)
	{
		//language_________________________________________________________
		m_languageButtonLabel.text = LanguageManager.GetCurrentLanguageName();
		
	//see OnEnable()
		m_soundToggle.Turn(Singleton<AudioManager>.Instance.IsSoundOn);
		m_musicToggle.Turn(Singleton<MusicManager>.Instance.IsMusicOn);
		m_notificationsToggle.Turn(Game.Instance.Notifications.isLocalNotificationsOn && Game.Instance.Notifications.isPermissionGranted);
		m_dataToggle.Turn(Track.Enabled);
		m_tutorialToggle.Turn(Game.TutorialOn);
		m_noPurchaseModeToggle.Turn(Game.NoPurchaseModeOn);
		m_campAutonomyToggle.Turn(Game.CampAutonomyOn);
		m_tapConfirmToggle.Turn(Game.TapConfirmSettingOn);
		m_campMergeRequiresOverlapToggle.Turn(Game.CampMergeRequiresOverlapToInitiate);
		m_campAllowChainReactionsToggle.Turn(Game.CampAllowChainReactions);
		m_preferMerge5.Turn(Game.PreferDragonMerge5);

		dataToggleContainer.SetActive(!Game.Instance.Notifications.isFeatureEnabled);
		notificationsToggleContainer.SetActive(Game.Instance.Notifications.isFeatureEnabled);
	}

	/// <summary>
	/// Polls each frame because the notifications state can change while the dialog is open, for
	/// example through Event_NotificationsTogglePressed, which does not touch the toggle itself.
	/// </summary>
	void Update()
	{
		GGNotifications notif = Game.Instance.Notifications;

		if (m_notificationsToggle == null || notif == null)
			return;

		var notifOn = notif.isLocalNotificationsOn && notif.isPermissionGranted;

		// Calls Turn only when the state differs, so the toggle is not reset on every frame.
		if (m_notificationsToggle.isOn != notifOn)
		{
			m_notificationsToggle.Turn(notifOn);
		}
	}

	/// <summary>
	/// Called with the toggle's new state, so turning a setting on plays the on sound and turning
	/// it off plays the off sound.
	/// </summary>
	public void PlayToggleSound(bool settingIsNowOn)
	{
		if (settingIsNowOn)
		{
			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OptionToggleOn, 1f);
		}
		else
		{
			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OptionToggleOff, 1f);
		}
	}

	/// <summary>
	/// Sound and music go through their managers, while the other toggles below write static Game
	/// properties directly.
	/// </summary>
	public void Event_SoundToggled()
	{
		GGAnalyticsHelper.SendUIEvent("ModalSettings", "Sound");
		Singleton<AudioManager>.Instance.SoundToggled(m_soundToggle.isOn);
		Track.SettingChanged("Sounds", m_soundToggle.isOn);
		PlayToggleSound(m_soundToggle.isOn);
	}

	public void Event_MusicToggled()
	{
		GGAnalyticsHelper.SendUIEvent("ModalSettings", "Music");
		Singleton<MusicManager>.Instance.MusicToggled(m_musicToggle.isOn);
		Track.SettingChanged("Music", m_musicToggle.isOn);
		PlayToggleSound(m_musicToggle.isOn);
	}

	public void Event_TapConfirmToggled()
	{
		GGAnalyticsHelper.SendUIEvent("ModalSettings", "TapConfirm");
		Game.TapConfirmSettingOn = m_tapConfirmToggle.isOn;
		Track.SettingChanged("TapConfirm", m_tapConfirmToggle.isOn);
		PlayToggleSound(m_tapConfirmToggle.isOn);
	}

	public void Event_CampAutonomyToggled()
	{
		GGAnalyticsHelper.SendUIEvent("ModalSettings", "AutonomyToggle");
		Game.CampAutonomyOn = m_campAutonomyToggle.isOn;
		Track.SettingChanged("CampAutonomy", m_campAutonomyToggle.isOn);
		PlayToggleSound(m_campAutonomyToggle.isOn);
	}

	public void Event_CampMergeOverlapToggled()
	{
		GGAnalyticsHelper.SendUIEvent("ModalSettings", "CampMergeOverlapToggle");
		Game.CampMergeRequiresOverlapToInitiate = m_campMergeRequiresOverlapToggle.isOn;
		Track.SettingChanged("CampMergeOverlapToggle", m_campMergeRequiresOverlapToggle.isOn);
		PlayToggleSound(m_campMergeRequiresOverlapToggle.isOn);
	}

	public void Event_ReceiveInviteToggled()
	{
    }

	public void Event_CampAllowChainReactionsToggled()
	{
		GGAnalyticsHelper.SendUIEvent("ModalSettings", "CampAllowChainReactionsToggle");
		Game.CampAllowChainReactions = m_campAllowChainReactionsToggle.isOn;
		Track.SettingChanged("CampAllowChainReactionsToggle", m_campAllowChainReactionsToggle.isOn);
		PlayToggleSound(m_campAllowChainReactionsToggle.isOn);
	}
	
	public void Event_PreferMerge5Toggled()
	{
		GGAnalyticsHelper.SendUIEvent("ModalSettings", "PreferMerge5");
		Game.PreferDragonMerge5 = m_preferMerge5.isOn;
		Track.SettingChanged("PreferMerge5", m_preferMerge5.isOn);
		PlayToggleSound(m_preferMerge5.isOn);
	}

	/// <summary>
	/// Tutorial changes are reported through Track.TutorialSettingChanged, not the generic
	/// SettingChanged.
	/// </summary>
	public void Event_TutorialToggled()
	{
		GGAnalyticsHelper.SendUIEvent("ModalSettings", "Tutorial");
		Game.TutorialOn = m_tutorialToggle.isOn;
		Track.TutorialSettingChanged(m_tutorialToggle.isOn);
		PlayToggleSound(m_tutorialToggle.isOn);
	}

	public void Event_ResetTutorialTapped()
	{
		// Cancel is the first button and has no callback; ResetTutorial_Confirmed is bound to the
		// second button.
		PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(ScriptLocalization.Script.Button_ResetTutorialQuestion, ScriptLocalization.Script.Dialog_ResetTutorial_Body, ScriptLocalization.Script.Button_Cancel, ScriptLocalization.Script.Button_ResetTutorial, null, ResetTutorial_Confirmed));
	}
	
	/// <summary>
	/// Turns the tutorial back on, on both the toggle and Game, before clearing tome tip progress
	/// and saved tutorial data, then confirms with a popup.
	/// </summary>
	public void ResetTutorial_Confirmed()
	{
		GGAnalyticsHelper.SendUIEvent("ModalSettings", "ResetTutorial");
		m_tutorialToggle.TurnOn();
		Game.TutorialOn = true;
		TomeTip.ResetAllProgress();
		GGSaveLoad.ClearTutorialData();
		PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.SuccessExclamation, ScriptLocalization.Script.Dialog_ResetTutorialSuccess_Body));
		Track.ResetTutorial();
		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OtherSettingTriggered, 1f);
	}
	
	public void Event_BatterySettingsTapped()
	{
		GGAnalyticsHelper.SendUIEvent("ModalSettings", "BatterySettings");
		// External taps do not close the battery dialog, and the same holds for the language
		// chooser below.
		PopupManager.Show(ModalDialogDefinition.Create("ModalBattery").SetExternalTapClose(false));
	}
	
	public void Event_ContactUsTapped()
	{
		GGHelpshiftUtils.ShowHelpshift();
	}
	
	//language ______________________________________________________
	public void Event_LanguageTapped()
	{
		PopupManager.Show(ModalDialogDefinition.Create("ModalLanguageChooser").SetExternalTapClose(false));
	}
	public void Event_RestorePurchasesButtonPressed()
	{
		var title = ScriptLocalization.Script.Dialog_RestorePurchases_Header;
		var body = ScriptLocalization.Script.Dialog_RestorePurchases_Body;
		var confirmBtn = ScriptLocalization.Script.Dialog_RestorePurchases_ConfirmButton;
		var cancelBtn = ScriptLocalization.Script.Button_Cancel;
		// Here the confirm button comes first and carries the callback; cancel does nothing.
		PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(title, body, confirmBtn, cancelBtn, Callback_RestorePurchases_RequestedByPlayer,null));
	}


	void Callback_RestorePurchases_RequestedByPlayer()
	{
		// The result arrives in a callback, and either outcome shows a one-button popup with the
		// matching success or failure text.
		Billing.Instance.RestorePurchases(delegate(bool isSuccessfull)
		{
			if (isSuccessfull)
			{
				var title = ScriptLocalization.Script.Dialog_PurchasesRestored_Header;
				var body = ScriptLocalization.Script.Dialog_PurchasesRestored_Body;
				PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(title, body));
			}
			else
			{
				var title = ScriptLocalization.Script.Dialog_PurchasesRestoreFailed_Header;
				var body = ScriptLocalization.Script.Dialog_PurchasesRestoreFailed_Body;
				PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(title, body));
			}
		});
	}
	public void Event_NotificationsTogglePressed()
	{
		// Only toggles the service; the toggle catches up through Update.
		Game.Instance.Notifications.ToggleLocalNotifications();
	}

	public void Event_DataButtonPressed()
	{
		GGAnalyticsHelper.SendUIEvent("ModalSettings", "Data");
		// Button texts depend on the current state: with tracking on they are KeepOn and TurnOff,
		// with it off they are TurnOn and KeepOff. The body ends with the current ON or OFF.
		var greenString = Track.Enabled ? ScriptLocalization.Script.KeepOn : ScriptLocalization.Script.TurnOn;
		var redString = Track.Enabled ? ScriptLocalization.Script.TurnOff : ScriptLocalization.Script.KeepOff;
		var nowString = Track.Enabled ? ScriptLocalization.Script.OnCaps : ScriptLocalization.Script.OffCaps;
		string body = ScriptLocalization.Script.Setting_DataBody + "\n" + ScriptLocalization.Script.Setting_YourCurrent + " " + nowString;
		PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(ScriptLocalization.Script.Label_Metrics, body, greenString, redString, Analytics_GreenButtonPressed, Analytics_RedButtonPressed, null, true, false));
	}
	
	void Analytics_GreenButtonPressed()
	{
		GGAnalyticsHelper.SendUIEvent("ModalSettings", "AnalyticsGreen");
		
		// Acts only when tracking is off, so Keep On changes nothing; the toggle is re-synced with
		// Track.Enabled either way.
		if (!Track.Enabled)
		{
			Track.Enable();
			Track.SettingChanged("Metrics", true);
			PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Setting_Changed, ScriptLocalization.Script.Setting_Data_NowOn_Part1 + "\n" + ScriptLocalization.Script.Setting_Data_NowOn_Part2));
			PlayToggleSound(true);
		}
		m_dataToggle.Turn(Track.Enabled);
	}
	
	void Analytics_RedButtonPressed()
	{
		GGAnalyticsHelper.SendUIEvent("ModalSettings", "AnalyticsRed");
		if (Track.Enabled)
		{
			// The change is reported while tracking is still enabled, before Disable is called.
			Track.SettingChanged("Metrics", false);
			Track.Disable();
			PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Setting_Changed, ScriptLocalization.Script.Setting_Data_NowOff_Part1 + "\n" + ScriptLocalization.Script.Setting_Data_NowOff_Part2));
			PlayToggleSound(false);
		}
		m_dataToggle.Turn(Track.Enabled);
	}

	public void Event_NoPurchaseModeToggled()
	{
		GGAnalyticsHelper.SendUIEvent("ModalSettings", "ChildMode");
		// Does not change Game.NoPurchaseModeOn here; it opens ModalChildMode instead. The toggle
		// is only re-read on the next OnEnable or InitFromDefinition.
		PopupManager.Show("ModalChildMode");
	}

	public void Event_EmailDeveloperTapped()
	{
		GGAnalyticsHelper.SendUIEvent("ModalSettings", "EmailDeveloper");
		PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(ScriptLocalization.Script.Dialog_EmailTheDev_Title, ScriptLocalization.Script.Dialog_EmailTheDev_Body, ScriptLocalization.Script.Button_EmailDev, ScriptLocalization.Script.Button_NoThanks, EmailDeveloper_Confirmed));
	}
	
	public void EmailDeveloper_Confirmed()
	{
		Globals.SendFeedbackEmail_General("About Merge Dragons!");
	}
	
	public void Event_OpenHintsPageTapped()
	{
		GGAnalyticsHelper.SendUIEvent("ModalSettings", "OpenHints");
		// Closes the dialog before opening the hints page outside the app.
		m_transitioner.Hide();
		Application.OpenURL("http://www.hints.example/tips--tricks.html");
	}
	
	public void Event_LanguageValueChanged()
	{
		GGAnalyticsHelper.SendUIEvent("ModalSettings", "LanguageValueChanged");
		// UIPopupList.current is the NGUI popup list that raised the change, so this must run as
		// that list's change callback.
		LanguageManager.PlayerSelectedNewLanguage(UIPopupList.current.value);
		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OtherSettingTriggered, 1f);
	}

	public void Event_Done()
	{
		GGAnalyticsHelper.SendUIEvent("ModalSettings", "Done");
		m_transitioner.Hide();
	}
    public void OnShowEditProfileClicked()
    {
        // Picks the world-map or in-level handler by Game.InWorld, then closes settings through
        // Event_Done, which also sends its Done event.
        if (Game.InWorld) Singleton<WorldMap_UIEventHandler>.Instance.ShowEditCampPopup();
        else Singleton<InLevel_UIEventHandler>.Instance.ShowEditCampPopup();
        Event_Done();
    }

	public void OnClick_CRMRedeemCode()
	{
		if (Game.InWorld) Singleton<WorldMap_UIEventHandler>.Instance.ShowCRMCodeRedeemPopup();
		else Singleton<InLevel_UIEventHandler>.Instance.ShowCRMCodeRedeemPopup();
		Event_Done();
	}
	public void OnClick_GDRPPrivacyPolicyButton()
	{
		// Hands off to the GDPR service's privacy settings and closes this dialog.
		GGServices.GetGDPRService().ShowPrivacyPolicySettings();
		Event_Done();
	}
}
