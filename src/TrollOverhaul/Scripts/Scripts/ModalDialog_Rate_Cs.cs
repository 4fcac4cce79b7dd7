/*
 * Rate-the-app modal. Each button sends a UI analytics event, passes the player's choice to
 * UniRate through SendMessage, records a tracking call and hides the dialog. "Yes" and "No" also
 * hide the world-map rate button, and "Yes" then shows a success dialog.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

public class Component_NGUI_ModalRateApp : MonoBehaviour
{
	public Component_NGUI_UITransition m_uiTransitioner;
	
	public UISprite m_screenBackdrop;
	public Component_NGUI_DrawnObjectIcon m_dragonIcon;
	public Component_NGUI_DrawnObjectIcon m_premiumIcon;
	
	public UILabel m_rewardAmountLabel;
	
	private const int k_RATE_REWARD = 55;
	
	private void Start()
	{
		// Shows the reward as "+55".
		m_rewardAmountLabel.text = "+" + (k_RATE_REWARD);
		
		GuiManager.StretchBackdropSpriteAcrossScreen(m_screenBackdrop, Singleton<UIPanelManager>.Instance.ModalPanel.transform);
		
		// The dragon icon is created only if none is present, so reusing the dialog doesn't add a
		// second one.
		if (!m_dragonIcon.HasDrawnObject)
		{
			DrawnObject.CreateIcon_ForNGUI("Dragon_Crimson_1_Root", m_dragonIcon);
		}
	}
	
	public void Show()
	{
		m_uiTransitioner.Show();
	}
	
	public void Hide()
	{
		m_uiTransitioner.Hide();
	}
	
	/// <summary>
	/// The rate button exists only on the world map; in any other state this logs an error instead.
	/// </summary>
	void HideRateButton()
	{
		if (Game.GameState == GameStateID.WorldMap)
		{
			Singleton<WorldMap_UIEventHandler>.Instance.HideRateButton();
		}
		else
		{
			GuiManager.ErrorMessage("UniRate Dialog was up and the Rate button was pressed, but we aren't in the World Map?");
		}	
	}

	public void Event_Button_No()
	{
		GGAnalyticsHelper.SendUIEvent("RateApp", "No");
		HideRateButton();
		UniRate.Instance.SendMessage("UniRateUserDeclinedPrompt");
		Track.RatingPopUp_Never();
		Hide();
	}

	public void Event_Button_Yes()
	{
		GGAnalyticsHelper.SendUIEvent("RateApp", "Yes");
		HideRateButton();
		UniRate.Instance.SendMessage("UniRateUserWantToRate");
		Track.RatingPopUp_Okay();
		Hide();
		PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_Rate_Success_Title, ScriptLocalization.Script.Dialog_Rate_Success_Body));
	}

	public void Event_Button_RemindMe()
	{
		GGAnalyticsHelper.SendUIEvent("RateApp", "RemindMe");
		UniRate.Instance.SendMessage("UniRateUserWantRemind");
		Track.RatingPopUp_RemindMe();
		Hide();
	}

	/// <summary>
	/// Closing the box is treated the same as "remind me": the rate button stays and UniRate gets
	/// the remind message.
	/// </summary>
	public void Event_CloseBoxPressed()
	{
		Event_Button_RemindMe();
	}
}
