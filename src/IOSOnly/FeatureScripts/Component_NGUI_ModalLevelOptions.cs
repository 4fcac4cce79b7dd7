/*
 * Runs the in-level options menu, which lets the player leave for the world map or the home camp,
 * reset the level after a confirmation, or just close. Show softens the music and plays the
 * transition in. Hide plays the transition out and fades the music back in, unless a leave or
 * reset action has already set the suppress flag. In score-puzzle event areas the body text and
 * reset button are hidden, and the current level is not added to the back path.
 */
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using System;
using Script = I2.Loc.ScriptLocalization.Script;

public class Component_NGUI_ModalLevelOptions : UnityEngine.MonoBehaviour
{
	public Component_NGUI_UITransition m_uiTransitioner;

	public UISprite m_screenBackdrop;

	public UIButton m_buttonLoadHome;

	public UIButton m_buttonReset;

	public UISprite m_buttonLoadHome_arrowSprite;

	public UILabel m_buttonLoadHomeLabel;

	public UILabel m_buttonResetLabel;

	public UILabel m_labelBody;

	/// <summary>
	/// Set by the world, camp and reset-confirm actions so that Hide leaves the music soft. Nothing
	/// here clears it, so any later Hide on this instance also skips the fade-in.
	/// </summary>
	private bool m_suppressMusicFadeIn;

	private void Start()
	{
		GuiManager.StretchBackdropSpriteAcrossScreen(this.m_screenBackdrop, Singleton<UIPanelManager>.Instance.ModalPanel.transform);
		// With no recorded home id there is no home to load, so the home button, its arrow and its
		// label are greyed out.
		if (Game.Instance.m_mostRecentHomeID == string.Empty)
		{
			this.m_buttonLoadHome.isEnabled = false;
			this.m_buttonLoadHome_arrowSprite.enabled = false;
			this.m_buttonLoadHomeLabel.color = UnityEngine.Color.gray;
		}
	}

	/// <summary>
	/// This can only disable: passing true leaves the button and the label colour as they are.
	/// </summary>
	public void SetResetButtonEnabled(bool isEnabled)
	{
		if (!isEnabled)
		{
			this.m_buttonReset.isEnabled = isEnabled;
			this.m_buttonResetLabel.color = UnityEngine.Color.gray;
		}
	}

	public void Show()
	{
		MusicManager.AudioPlayer.FadeToSoft(1f);
		this.m_uiTransitioner.Show();
		if (Game.InAnEventArea_Type2_ScorePuzzle)
		{
			// The body is hidden through its alpha, while the reset button's whole object is
			// deactivated.
			this.m_labelBody.alpha = 0f;
			this.m_buttonReset.gameObject.SetActive(false);
		}
	}

	public void Hide()
	{
		if (!this.m_suppressMusicFadeIn)
		{
			MusicManager.AudioPlayer.FadeIn(1f, false);
		}
		this.m_uiTransitioner.Hide();
	}

	public void Event_WorldButtonPressed()
	{
		GGAnalyticsHelper.SendUIEvent("LevelOptions", "WorldButton");
		if (!Game.InAnEventArea_Type2_ScorePuzzle)
		{
			// Stores the level being left so the back path can return to it.
			AndroidBackPathItem.AddLevel(Game.Instance.CurrentLevel.Data.LevelID);
		}
		Game.Instance.Request_LoadWorldMap();
		// Set before Hide so that Hide skips the music fade-in while the scene changes.
		this.m_suppressMusicFadeIn = true;
		this.Hide();
	}

	public void Event_CampButtonPressed()
	{
		GGAnalyticsHelper.SendUIEvent("LevelOptions", "CampButton");
		if (!Game.InAnEventArea_Type2_ScorePuzzle)
		{
			AndroidBackPathItem.AddLevel(Game.Instance.CurrentLevel.Data.LevelID);
		}
		Game.Instance.Request_LoadHome(false);
		this.m_suppressMusicFadeIn = true;
		this.Hide();
	}

	public void Event_ResetLevelButtonPressed()
	{
		GGAnalyticsHelper.SendUIEvent("LevelOptions", "ResetLevelButton");
		// The confirmation popup is stacked on top, and the reset only happens through its
		// Event_ResetLevelConfirmed callback. The menu itself hides straight away.
		PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(Script.Dialog_ResetLevel_Title, Script.Dialog_ResetLevel_Body, Script.Button_Reset, true, new System.Action(Event_ResetLevelConfirmed)), PopupAdditionMode.STACK);
		this.Hide();
	}

	public void Event_ResetLevelConfirmed()
	{
		Game.Instance.CurrentLevel.SetState(LevelStateID.Resetting);
		this.m_suppressMusicFadeIn = true;
	}

	public void Event_CloseBoxPressed()
	{
		GGAnalyticsHelper.SendUIEvent("LevelOptions", "Close");
		this.Hide();
	}
}
