/*
 * Manages the find-friends tab: a list of suggested players, a tag search showing one result row,
 * and add, visit and report actions. Refresh asks the friend service for suggestions, passing 5 as
 * the count. Init then builds one scroll row per suggestion that has a camp name, with
 * _potentialFriends holding the data and _friendScrollItems the rows. SetScrollViewState is the
 * single switch for which widgets show and records the state the depletion check reads. While
 * enabled, one coroutine refetches when the suggestion cache expires and otherwise updates the
 * cooldown label each second; another checks every minute whether any rows remain visible.
 */
using System.Collections;
using System.Collections.Generic;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

// Find Friend Tab of the Friend Dialog
public class Component_NGUI_FindFriendsTab : MonoBehaviour
{
	public UIInput FriendTagInput;
	public UILabel MyTagLabel;
	public UIScrollView ScrollView;
	public UILabel RefreshLabel;

	public GameObject SuggestedFriendsLabel, SearchResultsLabel, FriendNotFoundLabel, ComebackSoonContainer, Spinner, ErrorMessage;

	private readonly List<Component_NGUI_FriendScrollItem> _friendScrollItems = new List<Component_NGUI_FriendScrollItem>();
	private Component_NGUI_FriendScrollItem InvitedFriendScrollItem;
	public Component_NGUI_FriendScrollItem FriendScrollItemPrefab;

	private readonly List<GGUserModel> _potentialFriends = new List<GGUserModel>();

	private bool _campVisitPending;

	private Coroutine _displayCoroutine;
	private Coroutine _depletedCoroutine;

	private ScrollViewState _scrollViewState;

	/// <summary>
	/// State None hides the rows, spinner and messages before the first fetch.
	/// </summary>
	private void Awake()
	{
		SetScrollViewState(ScrollViewState.None);
		FriendTagInput.characterLimit = 16;
	}

	private void OnEnable()
	{
		Refresh();

		_displayCoroutine = StartCoroutine(RefreshDisplayTimeCoroutine());
		_depletedCoroutine = StartCoroutine(RefreshCheckForDepletedFriends());
	}

	/// <summary>
	/// Stops the two loops by the handles stored in OnEnable; enabling again refetches and starts
	/// new loops.
	/// </summary>
	private void OnDisable()
	{
		StopCoroutine(_displayCoroutine);
		StopCoroutine(_depletedCoroutine);
	}

	/// <summary>
	/// The spinner shows until the service answers. A null list is treated as empty, which ends in
	/// ComeBackSoon, and a failure shows the error state.
	/// </summary>
	public void Refresh()
	{
		DestroyAllScrollItems();
		SetScrollViewState(ScrollViewState.Spinner);
		MyTagLabel.text = GGServices.GetFriendService().GetMyUserModel().Tag;
		GGServices.GetFriendService().GetFindFriendsList(5, (i_findFriendList) => Init(i_findFriendList == null ? new GGUserModel[0] : i_findFriendList.ToArray()), ShowErrorMessage);
	}

	private void ShowErrorMessage()
	{
		SetScrollViewState(ScrollViewState.Error);
	}

	private void Init(GGUserModel[] potentialFriends)
	{
		// Without a prefab the spinner stays up and no rows are built.
		if (FriendScrollItemPrefab == null)
		{
			return;
		}

		_potentialFriends.Clear();
		_potentialFriends.AddRange(potentialFriends);

		DestroyAllScrollItems();

		for (int i = 0; i < _potentialFriends.Count; i++)
		{
			GGUserModel user = _potentialFriends[i];
			// Players without a camp name get no row, so rows and _potentialFriends can differ in
			// length. LayoutScrollItems later repositions rows by their own index.
			if (!string.IsNullOrEmpty(user.CampName))
			{
				Component_NGUI_FriendScrollItem friendScrollItem = Instantiate(FriendScrollItemPrefab);
				friendScrollItem.gameObject.transform.parent = ScrollView.transform;
				friendScrollItem.transform.localScale = Vector3.one * 1.0f;
				// Rows stack 152 units apart from y 160: index 0 at 160, 1 at 8, 2 at -144.
				friendScrollItem.transform.localPosition = new Vector3(0, 160 - (i * 152), 0);
				// The add lambda captures this row so a successful invite can remove it.
				friendScrollItem.Init(user, GGServices.GetFriendService().HasInviteBeenSent(user), OnVisitClicked, (addUser) => { OnAddClicked(addUser, friendScrollItem); }, OnReportClicked);
				_friendScrollItems.Add(friendScrollItem);
			}
		}

		// Each build creates a new hidden result row, ready for a later search.
		CreateInvitedFriendScrollItem();
		InvitedFriendScrollItem.gameObject.SetActive(false);

		LayoutScrollItems();
		SetRefreshTime();
	}

	private void CreateInvitedFriendScrollItem()
	{
		InvitedFriendScrollItem = Instantiate(FriendScrollItemPrefab);
		InvitedFriendScrollItem.gameObject.transform.parent = ScrollView.transform;
		InvitedFriendScrollItem.transform.localPosition = new Vector3(0, 155, 0);
		InvitedFriendScrollItem.transform.localScale = Vector3.one * 1.0f;
	}

	/// <summary>
	/// With tweenIntoPosition the rows slide over 0.2 seconds, closing the gap after a removal. The
	/// state follows _potentialFriends, not the row count, so suggestions without a camp name still
	/// count.
	/// </summary>
	private void LayoutScrollItems(bool tweenIntoPosition = false)
	{
		for (int i = 0; i < _friendScrollItems.Count; i++)
		{
			Component_NGUI_FriendScrollItem friendScrollItem = _friendScrollItems[i];
			friendScrollItem.gameObject.transform.parent = ScrollView.transform;
			friendScrollItem.transform.localScale = Vector3.one * 1.0f;

			if (tweenIntoPosition)
			{
				LeanTween.moveLocal(friendScrollItem.gameObject, new Vector3(0, 160 - (i * 152), 0), 0.2f).setEaseInOutQuad();
			}
			else
			{
				friendScrollItem.transform.localPosition = new Vector3(0, 160 - (i * 152), 0);
			}
		}

		if (_potentialFriends.Count == 0)
		{
			SetScrollViewState(ScrollViewState.ComeBackSoon);
		}
		else
		{
			SetScrollViewState(ScrollViewState.Normal);
		}
	}

	public void OnSearchFieldChanged()
	{
		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_TextEntryCharacter, 1);
	}

	public void OnSearchClicked()
	{
		// Tags are matched without spaces or newlines and in upper case: " ab c\n" becomes "ABC".
		// An empty tag leaves the view unchanged.
		string tag = FriendTagInput.value.Trim().Replace(" ", string.Empty).Replace("\n", string.Empty).ToUpper();
		if (string.IsNullOrEmpty(tag))
		{
			return;
		}

		SetScrollViewState(ScrollViewState.Spinner);

		// A null user and a failed lookup both end in FriendNotFound.
		GGServices.GetFriendService().GetUserByTag(tag, delegate (GGUserModel user)
			{
				if (user == null)
				{
					SetScrollViewState(ScrollViewState.FriendNotFound);
				}
				else
				{
					// The result row may not exist yet if no suggestion list was ever built.
					if (InvitedFriendScrollItem == null)
					{
						CreateInvitedFriendScrollItem();
					}

					// The player's own tag goes through the one-argument Init, so no action
					// callbacks are passed.
					if (user.Tag == GGServices.GetFriendService().GetMyUserModel().Tag)
					{
						InvitedFriendScrollItem.Init(user);
					}
					else
					{
						InvitedFriendScrollItem.Init(user, GGServices.GetFriendService().HasInviteBeenSent(user), OnVisitClicked, OnFriendAdded, OnReportClicked);
					}

					SetScrollViewState(ScrollViewState.InvitedFriend);
					Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_SearchTriggered, 1);
				}
			}, () => SetScrollViewState(ScrollViewState.FriendNotFound)
		);
	}

	public void OnClearClicked()
	{
		// Returns to the list, or to ComeBackSoon when there are no suggestions.
		SetScrollViewState(_potentialFriends.Count == 0 ? ScrollViewState.ComeBackSoon : ScrollViewState.Normal);
		FriendTagInput.value = string.Empty;
		ScrollView.ResetPosition();
		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_Search_X, 1);
	}

	#region Scroll View State

	private enum ScrollViewState
	{
		None,
		Normal,
		Spinner,
		FriendNotFound,
		InvitedFriend,
		ComeBackSoon,
		Error
	}

	private void SetNormalScrollItemsActive(bool isActive)
	{
		foreach (Component_NGUI_FriendScrollItem item in _friendScrollItems)
		{
			if (item != null)
			{
				item.gameObject.SetActive(isActive);
			}
		}
	}

	private void SetInvitedFriendScrollItemActive(bool isActive)
	{
		if (InvitedFriendScrollItem != null)
		{
			InvitedFriendScrollItem.gameObject.SetActive(isActive);
		}
	}

	/// <summary>
	/// Serves the search result row: a successful invite plays the sound and logs the event but
	/// leaves the row in place, unlike OnAddClicked.
	/// </summary>
	private void OnFriendAdded(GGUserModel i_friend)
	{
		GGServices.GetFriendService().InviteFriend(i_friend, "INGAME", (a) =>
		{
			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_AddFriend, 1);
			GGAnalyticsHelper.SendFriendsEvent("add_friend", i_friend.ServogramId, i_friend.Tag);
		}, ShowGenericError);
	}

	private void OnReportClicked(GGUserModel model)
	{
		BrataRen.MergeDragons.BrataRen.Friends.GGFriendUtils.ShowBlockOrReportUserPopup(model, BrataRen.MergeDragons.BrataRen.Friends.GGFriendUtils.GetDefaultBlockAction(model));
	}

	/// <summary>
	/// _campVisitPending blocks repeated clicks while a visit is requested. Only the failure
	/// callback clears it, so after a success further visit clicks from this tab are ignored.
	/// </summary>
	private void OnVisitClicked(GGUserModel user)
	{
		if (_campVisitPending)
		{
			return;
		}

		// Without backend or network the whole tab switches to the error state instead of
		// attempting the visit.
		if (!IsConnectionActive())
		{
			ShowErrorMessage();
			return;
		}

		_campVisitPending = true;

		GGServices.GetFriendService().VisitCamp(user, () => { }, () =>
		{
			PopupManager.Show(
				ModalGeneric1ButtonDefinition.Presets.Simple1Button(
					ScriptLocalization.Dialogs.Friend_NoCamp_Error_Title,
					ScriptLocalization.Dialogs.Friend_NoCamp_Error,
					ScriptLocalization.Script.Button_Okay,
					true),
				PopupAdditionMode.STACK);

			_campVisitPending = false;
		});
	}

	/// <summary>
	/// On success the row slides away, the user leaves _potentialFriends, and the state is
	/// recomputed, so adding the last suggestion shows ComeBackSoon.
	/// </summary>
	private void OnAddClicked(GGUserModel i_user, Component_NGUI_FriendScrollItem friendScrollItem)
	{
		GGServices.GetFriendService().InviteFriend(i_user, "INGAME", (a) =>
		{
			Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_AddFriend, 1);
			RemoveItem(friendScrollItem);
			RemovePotentialFriend(i_user);
			SetScrollViewState(_potentialFriends.Count == 0 ? ScrollViewState.ComeBackSoon : ScrollViewState.Normal);
			GGAnalyticsHelper.SendFriendsEvent("add_friend", i_user.ServogramId, i_user.Tag);
		}, ShowGenericError);
	}

	/// <summary>
	/// Acts only on a Normal list that has rows; if every row has been deactivated, it switches to
	/// ComeBackSoon.
	/// </summary>
	private void CheckForFindFriendListDepleted()
	{
		if (_friendScrollItems.Count == 0 || _scrollViewState != ScrollViewState.Normal)
		{
			return;
		}

		int numActiveScrollItems = 0;
		foreach (Component_NGUI_FriendScrollItem friendScrollItem in _friendScrollItems)
		{
			if (friendScrollItem.gameObject.activeSelf)
			{
				numActiveScrollItems++;
			}
		}

		if (numActiveScrollItems == 0)
		{
			SetScrollViewState(ScrollViewState.ComeBackSoon);
		}
	}

	private IEnumerator RefreshDisplayTimeCoroutine()
	{
		while (true)
		{
			// Each tick with an expired cache calls Refresh, which clears the rows and shows the
			// spinner.
			if (GGServices.GetFriendService().IsSuggestionsCacheExpired())
			{
				Refresh();
			}
			else
			{
				SetRefreshTime();
			}

			yield return new WaitForSeconds(1);
		}
	}

	private IEnumerator RefreshCheckForDepletedFriends()
	{
		while (true)
		{
			CheckForFindFriendListDepleted();
			yield return new WaitForSeconds(60);
		}
	}

	private void SetRefreshTime()
	{
		RefreshLabel.text = string.Format(ScriptLocalization.Script.Friend_List_Refresh, GGServices.GetFriendService().GetFormattedFindFriendsCooldown());
	}

	/// <summary>
	/// The result row shows only in InvitedFriend and list rows only in Normal. SearchResultsLabel
	/// shows in every state except Normal, the refresh label only in Normal and ComeBackSoon. Each
	/// widget is optional, and the scroll position resets on every change.
	/// </summary>
	private void SetScrollViewState(ScrollViewState state)
	{
		_scrollViewState = state;

		if (state == ScrollViewState.InvitedFriend)
		{
			SetNormalScrollItemsActive(false);
			SetInvitedFriendScrollItemActive(true);
		}
		else
		{
			SetInvitedFriendScrollItemActive(false);
			SetNormalScrollItemsActive(state == ScrollViewState.Normal);
		}

		if (SuggestedFriendsLabel != null)
		{
			SuggestedFriendsLabel.SetActive(state == ScrollViewState.Normal);
		}

		if (RefreshLabel != null)
		{
			RefreshLabel.gameObject.SetActive(state == ScrollViewState.Normal || state == ScrollViewState.ComeBackSoon);
		}

		if (SearchResultsLabel != null)
		{
			SearchResultsLabel.SetActive(state != ScrollViewState.Normal);
		}

		if (Spinner != null)
		{
			Spinner.SetActive(state == ScrollViewState.Spinner);
		}

		if (FriendNotFoundLabel != null)
		{
			FriendNotFoundLabel.SetActive(state == ScrollViewState.FriendNotFound);
		}

		if (ComebackSoonContainer != null)
		{
			ComebackSoonContainer.SetActive(state == ScrollViewState.ComeBackSoon);
		}

		if (ErrorMessage != null)
		{
			ErrorMessage.SetActive(state == ScrollViewState.Error);
		}

		if (ScrollView != null)
		{
			ScrollView.ResetPosition();
		}
	}

	private void ShowGenericError()
	{
		string genericError = GGServices.GetGameBackendService().IsAvailable
			? ScriptLocalization.Script.Friend_Generic_Error
			: ScriptLocalization.Get("Dialogs/Friends_Connection_Error");

		PopupManager.Show(
			ModalGeneric1ButtonDefinition.Presets.Simple1Button(
				string.Empty,
				genericError,
				ScriptLocalization.Script.Button_Okay,
				true),
			PopupAdditionMode.STACK);
	}

	#endregion

	/// <summary>
	/// The row leaves _friendScrollItems at once, so layouts skip it. It then slides to x -1600
	/// over 0.2 seconds, is destroyed, and the remaining rows tween up to fill its slot.
	/// </summary>
	private void RemoveItem(Component_NGUI_FriendScrollItem scrollItem)
	{
		_friendScrollItems.Remove(scrollItem);
		LeanTween.moveLocalX(scrollItem.gameObject, -1600, 0.2f).setEaseInOutQuad().setOnComplete(() =>
		{
			Destroy(scrollItem.gameObject);
			LayoutScrollItems(true);
		});
	}

	/// <summary>
	/// Matches by Id and removes only the first match.
	/// </summary>
	private void RemovePotentialFriend(GGUserModel user)
	{
		for (int i = 0; i < _potentialFriends.Count; i++)
		{
			if (user.Id == _potentialFriends[i].Id)
			{
				_potentialFriends.RemoveAt(i);
				return;
			}
		}
	}

	private void DestroyAllScrollItems()
	{
		foreach (Component_NGUI_FriendScrollItem scrollItem in _friendScrollItems)
		{
			// Unity reports destroyed objects as null, so rows already destroyed are skipped.
			if (scrollItem != null)
			{
				Destroy(scrollItem.gameObject);
			}
		}

		_friendScrollItems.Clear();
	}

	/// <summary>
	/// Requires both an available backend and some network reachability.
	/// </summary>
	private static bool IsConnectionActive()
	{
		return GGServices.GetGameBackendService().IsAvailable && Application.internetReachability != NetworkReachability.NotReachable;
	}
}
