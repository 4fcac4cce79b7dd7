/*
 * Runs the modal for editing the player's camp name and profile picture. InitFromDefinition fills
 * the name field, maps picture resource names to picture widgets and selects the current one,
 * storing its name in _pictureUrl, which OnProfilePicChanged then updates as the player taps
 * pictures. Saving validates the cleaned name and hands name and picture to the friend service.
 * Its success callback confirms, logs analytics and uploads the player's stats; its error callback
 * shows a message. The close button stays hidden until the profile has been set once.
 */
using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

public class Component_NGUI_EditCampProfile : MonoBehaviour, IModalDialog
{
	public UIInput CampNameInput;
	public Component_NGUI_CampProfilePic[] ProfilePics;
	public GameObject ChangeLaterReminder;
	public GameObject CloseButton;

	private Dictionary<string, Component_NGUI_CampProfilePic> urlToPictureDictionary;
	private string _pictureUrl; // AKA the Resource Name

	private Component_NGUI_UITransition _transition;

	private void OnEnable()
	{
		_transition = GetComponent<Component_NGUI_UITransition>();
	}

	public void InitFromDefinition(ModalDialogDefinition definition)
	{
		ISocialModuleFriendService ggfriendService = GGServices.GetFriendService();
		GGUserModel.Player playerModel = null;
		if (ggfriendService != null) {
			playerModel = ggfriendService.GetMyUserModel();
		}

		// Without a friend service or player model the fields are left untouched.
		if (playerModel == null)
		{
			return;
		}

		string campName = playerModel.CampName;
		List<string> pictures = null;
		string profileUrl = playerModel.ProfilePicUrl;
		bool showChangeLaterReminder = !ggfriendService.HasCampProfileBeenSet();

		CampNameInput.defaultText = campName;
		CampNameInput.value = campName;
		CampNameInput.characterLimit = 16;

		if (string.IsNullOrEmpty(campName))
		{
			// Integer Range excludes the upper bound, so the suffix is 1000 to 9999, and one
			// number is shared by placeholder and value.
			int rand = UnityEngine.Random.Range(1000, 10000); // 4-digit random number
			CampNameInput.defaultText = string.Format("{0} #{1}", ScriptLocalization.Script.Setting_Edit_Profile_Default_Name, rand);
			CampNameInput.value = string.Format("{0} #{1}", ScriptLocalization.Script.Setting_Edit_Profile_Default_Name, rand);
		}

		// Assign the picture profile narrow down which number
		urlToPictureDictionary = new Dictionary<string, Component_NGUI_CampProfilePic>();

		// pictures is still null here, so the list is always the ten names Profile_picture_1 to
		// Profile_picture_10.
		if (pictures == null)
		{
			pictures = new List<string>();
			for (int i = 0; i < 10; i++)
			{
				pictures.Add(string.Format("Profile_picture_{0}", i + 1));
			}
		}

		// Each name maps to ProfilePics at the same index, so the array needs at least as many
		// entries as there are names.
		for (int i = 0; i < pictures.Count; i++)
		{
			urlToPictureDictionary.Add(pictures[i], ProfilePics[i]);
			ProfilePics[i].Init(pictures[i], OnProfilePicChanged);
			ProfilePics[i].SetIsActive(false);
		}

		// Set profile picture
		if (!pictures.Contains(profileUrl))
		{
			// Choose a default picture
			profileUrl = pictures[0];
		}

		// An unknown name, null included, was replaced by the first picture, so this lookup finds
		// an entry.
		urlToPictureDictionary[profileUrl].SetIsActive(true);

		// Display Reminder to change Camp name and picture if they haven't yet.
		ChangeLaterReminder.SetActive(showChangeLaterReminder);

		// Only allow exiting when they have set their profile at least once.
		CloseButton.SetActive(!showChangeLaterReminder);

		_pictureUrl = profileUrl;
	}

	public void OnCampNameInputChange()
	{
		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_TextEntryCharacter, 1);
	}

	public void OnProfilePicChanged(string pictureUrl)
	{
		// Tapping the already selected picture does nothing, not even the sound. _pictureUrl must
		// already be a key, as set by InitFromDefinition.
		if (pictureUrl == _pictureUrl)
		{
			return;
		}

		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_Profile_SelectPortrait, 1);
		urlToPictureDictionary[_pictureUrl].SetIsActive(false);
		_pictureUrl = pictureUrl;
		urlToPictureDictionary[_pictureUrl].SetIsActive(true);
	}

	public void OnCampProfileSaveClicked()
	{
		// Outer whitespace is trimmed and embedded newlines removed.
		string campName = CampNameInput.value.Trim().Replace("\n", string.Empty);
		if (!IsValidCampName(campName))
		{
			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_Profile_ProfanityFound, 1);
			PopupManager.Show(
				ModalGeneric1ButtonDefinition.Presets.Simple1Button(
					ScriptLocalization.Script.Setting_Edit_Profile_Title,
					ScriptLocalization.Script.String_Not_Valid,
					ScriptLocalization.Script.Button_Okay,
					true),
				PopupAdditionMode.STACK);

			return;
		}

		GGServices.GetFriendService().SetProfileInfo(campName, _pictureUrl, OnSuccess, OnError);
	}

	/// <summary>
	/// Rejects empty names, any character that is not a letter, digit, punctuation or whitespace
	/// (math symbols such as + included), profanity, and names shaped like web addresses.
	/// </summary>
	private bool IsValidCampName(string newCampName)
	{
		if (string.IsNullOrEmpty(newCampName))
		{
			return false;
		}

		// allows letters, numbers, punctuation, whitespace
		// does NOT allow control characters or other
		if (newCampName.ToCharArray().Any(c => !char.IsLetterOrDigit(c) &&
				!char.IsPunctuation(c) &&
				!char.IsWhiteSpace(c)))
		{
			return false;
		}

		// Spaces, dots and underscores are stripped first, so "a.b_c d" is checked as "abcd".
		if (ProfanityCheck.IsProfane(newCampName
				.Replace(" ", string.Empty)
				.Replace(".", string.Empty)
				.Replace("_", string.Empty)))
		{
			return false;
		}

		if (newCampName.StartsWith("www.") ||
			newCampName.Contains("://") ||
			newCampName.EndsWith(".com"))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Uses the live world map when it exists, else the level id stored on the user model.
	/// </summary>
	private string GetBestLevelId()
	{
		if (Game.InWorld && Singleton<WorldMapManager>.Exists)
		{
			return Singleton<WorldMapManager>.Instance.GetHighestUnlockedLevel().m_levelID;
		}

		return GGServices.GetFriendService().GetMyUserModel().BestLevelId;
	}

	/// <summary>
	/// In a home area the current level's points are live; elsewhere the stored running score of
	/// Level_Home is used, with 0 when the entry or its home stats are missing.
	/// </summary>
	private int GetCampScore()
	{
		if (Game.InAHomeArea)
		{
			return Game.Instance.CurrentLevel.Points;
		}

		if (!LevelDataManager.LevelData.ContainsKey("Level_Home"))
		{
			GuiManager.ErrorMessage("Could not find level with ID: Level_Home");
			return 0;
		}

		return LevelDataManager.LevelData["Level_Home"].HomeStats?.m_runningScore ?? 0;
	}

	/// <summary>
	/// The confirmation replaces the top popup and its button closes this dialog. Analytics gets
	/// the raw input value rather than the cleaned name, and the stats upload ignores its outcome.
	/// </summary>
	private void OnSuccess()
	{
		PopupManager.Show(
			ModalGeneric1ButtonDefinition.Presets.Simple1Button(
				ScriptLocalization.Script.Setting_Edit_Profile_Title,
				string.Format(ScriptLocalization.Script.Settings_Change_Confirmation, GGServices.GetFriendService().GetMyUserModel().CampName),
				ScriptLocalization.Script.Button_Okay,
				true,
				OnExitClicked),
			PopupAdditionMode.REPLACE);

		GGAnalyticsHelper.SendProfileEvent(CampNameInput.value);

		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_Profile_Save, 1);

		GGServices.GetFriendService().SetUserStats(DrawnObject.GetCampDragonPower(), LevelDataManager.TotalHomeStarsEarned, GetCampScore(), Monster.GetTotalDragonsDiscovered(), GetBestLevelId(), () => { }, () => { });
	}

	private void OnError()
	{
		// The message separates a backend that is down from other failures.
		string genericError = GGServices.GetGameBackendService().IsAvailable
			? ScriptLocalization.Script.Friend_Generic_Error
			: ScriptLocalization.Get("Dialogs/Friends_Connection_Error");

		PopupManager.Show(
			ModalGeneric1ButtonDefinition.Presets.Simple1Button(
				string.Empty,
				genericError,
				ScriptLocalization.Script.Button_Okay,
				true),
			PopupAdditionMode.REPLACE);
	}

	public void OnExitClicked()
	{
		AudioManager.PlayDialogClosedSound();
		Hide();
	}

	/// <summary>
	/// _transition is fetched in OnEnable; without it the dialog stays open.
	/// </summary>
	private void Hide()
	{
		// Hide this exit transition
		if (_transition != null)
		{
			_transition.Hide();
		}
	}
}
