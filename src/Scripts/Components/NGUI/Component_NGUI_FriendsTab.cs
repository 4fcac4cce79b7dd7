/*
 * Shows the player's friends list with gifting, camp visits, and show/hide/block controls. Refresh
 * makes two chained requests: first NPCs, then friend lists. OnFriendsLoaded merges NPCs and
 * friends, sorts them by DragonPower from highest to lowest, puts the player's own model first,
 * and rebuilds one scroll item per model. LayoutScrollItems then stacks the rows that should be
 * visible. _friends and _friendScrollItems are paired by index. Edit mode changes which rows and
 * panels appear, and leaving it reloads the list. While the tab is enabled, a coroutine refreshes
 * the gift counters once per second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Friends;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

public class Component_NGUI_FriendsTab : MonoBehaviour
{
    #region Inspector Values
    // Settings
    public Transform ScrollViewParent;
    public UILabel FriendCountLabel;
    public UILabel GiftsLeftLabel;
    public UILabel GiftsCooldownLabel;
    public UIScrollView ScrollView;
    public GameObject GiftContainer;
    public GameObject EditLabel;
    public GameObject LowerPanel;
    public GameObject SaveButton;
    public Component_NGUI_FriendScrollItem FriendScrollItemPrefab;
    public GameObject Spinner;
    public GameObject ErrorMessage;
    #endregion
    #region Private Values

    /// <summary>
    /// Paired by index with _friends: LayoutScrollItems reads _friends[i] for item i, so both lists
    /// must be rebuilt together.
    /// </summary>
    private readonly List<Component_NGUI_FriendScrollItem> _friendScrollItems = new List<Component_NGUI_FriendScrollItem>();
    private readonly List<GGUserModel> _friends = new List<GGUserModel>();
    /// <summary>
    /// Holds the NPCs from the first request until the friend list arrives, when they are merged
    /// ahead of the friends before sorting.
    /// </summary>
    private readonly List<GGUserModel.Friend> _npcs = new List<GGUserModel.Friend>();
    /// <summary>
    /// Changed only by OnEditClicked; it decides which rows appear, whether row controls show, and
    /// which panels RefreshIconStatus turns on.
    /// </summary>
    private bool _inEditMode;

    #endregion

    private void Awake()
    {
        RefreshIconStatus();
        GiftsLeftLabel.text = string.Empty;
        GiftsCooldownLabel.text = string.Empty;
        // _friends is empty at this point, so no rows are laid out and the friend count label
        // shows zero.
        LayoutScrollItems();
    }

    #region Menu Methods

    public void Refresh()
    {
        ShowSpinner();
        // Either request failing goes to ShowErrorMessage, which clears the rows and replaces the
        // spinner with the error.
        GGServices.GetFriendService().GetNPCs(OnNPCLoaded, ShowErrorMessage);
    }

    private void ShowSpinner()
    {
        ErrorMessage.SetActive(false);
        Spinner.SetActive(true);
    }

    private void ShowErrorMessage()
    {
        DestroyAllScrollItems();
        if (ErrorMessage != null)
        {
            ErrorMessage.SetActive(true);
        }

        if (Spinner != null)
        {
            Spinner.SetActive(false);
        }
    }

    private void OnNPCLoaded(List<GGUserModel.Friend> npcs)
    {
        _npcs.Clear();
        _npcs.AddRange(npcs);
        // The friend request starts only after NPCs arrive, so _npcs is filled before
        // OnFriendsLoaded merges it.
        GGServices.GetFriendService().GetFriendLists(OnFriendsLoaded, ShowErrorMessage);
    }

    private void OnFriendsLoaded(List<GGUserModel.Friend> friends)
    {
        // Refresh the user model
        _friends.Clear();
        _friends.AddRange(_npcs.Concat(friends));
        // Descending by DragonPower, so a friend with power 300 sorts before one with 120.
        _friends.Sort((a, b) => { return b.DragonPower - a.DragonPower; });
        // The player's own model is inserted after sorting, so it stays at index 0 whatever its
        // power.
        _friends.Insert(0, GGServices.GetFriendService().GetMyUserModel());

        // We should stop showing the spinner messages
        if (Spinner != null)
        {
            Spinner.SetActive(false);
        }

        // Old rows are destroyed before the prefab check, so a missing prefab leaves the list
        // empty and not stale.
        DestroyAllScrollItems();

        // Then create a new instance
        if (FriendScrollItemPrefab == null)
        {
            return;
        }

        _friendScrollItems.Clear();
        foreach (GGUserModel user in _friends)
        {
            Component_NGUI_FriendScrollItem item = Instantiate(FriendScrollItemPrefab);
            item.gameObject.transform.parent = ScrollViewParent;
            // The scale is reset after reparenting so each row keeps unit scale under
            // ScrollViewParent.
            item.transform.localScale = 1f * Vector3.one;
            item.Init(user, OnGiftClicked, OnVisitClicked, OnShowHideClicked, OnBlockFriendClicked, OnReportFriendClicked);

            _friendScrollItems.Add(item);
        }

        LayoutScrollItems();
    }

    /// <summary>
    /// Hidden rows take no slot; visible rows sit 152 units apart starting at y=245. For example,
    /// the third visible row is at 245 - 2*152 = -59.
    /// </summary>
    private void LayoutScrollItems()
    {
        int dragonIndex = 0;
        for (int i = 0; i < _friendScrollItems.Count; i++)
        {
            var item = _friendScrollItems[i];
            var model = _friends[i];
            if (model.ShouldAppear(_inEditMode))
            {
                item.gameObject.SetActive(true);
                item.transform.localPosition = new Vector3(0, 245 - (dragonIndex * 152), 0);
                var friendModel = model as GGUserModel.Friend;
                // The player's own model is not a Friend, so its hidden and blocked flags are
                // passed as false.
                item.SetShowHideUIActive(_inEditMode, friendModel != null && friendModel.IsHidden, friendModel != null && friendModel.IsBlocked);
                dragonIndex++;
            }
            else
            {
                item.gameObject.SetActive(false);
            }
        }

        FriendCountLabel.text = string.Format(ScriptLocalization.Script.Friend_Count,
            _friends.Count(f => f is GGUserModel.Friend && ((GGUserModel.Friend)f).IsBlocked == false));
    }

    /// <summary>
    /// Called every second by RefreshGiftingCountdown and after each successful gift; it also
    /// refreshes every row's gift button.
    /// </summary>
    private void RefreshGiftsLeftLabel()
    {
        GiftsLeftLabel.text = GGServices.GetFriendService().GetNumberOfGiftsLeftToSend().ToString();

        if (GGServices.GetFriendService().IsGiftingInCooldown())
        {
            GiftsCooldownLabel.text = GGServices.GetFriendService().GetFormattedGiftCooldown();
        }
        else
        {
            GiftsCooldownLabel.text = string.Empty;
        }

        UpdateGiftButtonStates();
    }

    private void OnEnable()
    {
        // Paired with StopAllCoroutines in OnDisable, so the countdown runs only while the tab is
        // active.
        StartCoroutine(RefreshGiftingCountdown());
    }

    private void UpdateGiftButtonStates()
    {
        foreach (var item in _friendScrollItems)
        {
            item.UpdateGiftButtonState();
        }
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    private void OnEditClicked()
    {
        _inEditMode = !_inEditMode;

        Singleton<AudioManager>.Instance.Play(_inEditMode
            ? Singleton<AudioManager>.Instance.SFX_Friend_List_EditOn
            : Singleton<AudioManager>.Instance.SFX_Friend_List_EditOff);

        // Leaving edit mode reloads from the service to pick up show/hide changes; entering it
        // only re-lays out the existing rows so that hidden ones appear.
        if (!_inEditMode)
        {
            Refresh();
        }
        else
        {
            LayoutScrollItems();
        }

        RefreshIconStatus();
    }

    public void TurnEditModeOff()
    {
        if (_inEditMode)
        {
            OnEditClicked();
        }
    }

    public void OnSaveClicked()
    {
        // The edit-mode toggle goes through OnEditClicked, which reloads when leaving edit mode;
        // Refresh is then called again here.
        OnEditClicked();
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_ListEditSave);

        Refresh();
    }

    private void RefreshIconStatus()
    {
        GiftContainer.SetActive(!_inEditMode);
        EditLabel.SetActive(_inEditMode);

        LowerPanel.SetActive(!_inEditMode);
        SaveButton.SetActive(_inEditMode);
    }

    /// <summary>
    /// Blocks further gift requests until the success or failure callback clears it.
    /// </summary>
    private bool _isSendingGift;

    private void OnGiftClicked(GGUserModel user, Component_NGUI_FriendScrollItem scrollItem)
    {
        if (_isSendingGift)
        {
            return;
        }

        var friendService = GGServices.GetFriendService();
        // Local checks run before any request, so an exhausted quota or repeat recipient shows the
        // generic error without contacting the service.
        if (friendService.GetNumberOfGiftsLeftToSend() <= 0)
        {
            Debug.LogError("No gifts left to send!");
            ShowGenericError();
            return;
        }

        if (friendService.HasUserBeenSentGift(user))
        {
            Debug.LogError("Already sent a gift to this user!");
            ShowGenericError();
            return;
        }

        _isSendingGift = true;

        GGGiftModel giftModel = new GGGiftModel(user.Id, GGGiftManager.GetRandomGift().rewardId, null);

        friendService.SendGiftToUser(user, giftModel,
            () =>
            {
                GGAnalyticsHelper.SendFriendsEvent("send_gift", user.ServogramId, user.Tag);

                RefreshGiftsLeftLabel();
                scrollItem.ShowGiftSentFX();
                _isSendingGift = false;
            },
            result =>
            {
                _isSendingGift = false;

                // Result -2 gets its own can't-send dialog; any other code is logged as a
                // GiftErrorCode and shown as the generic error.
                if (result == -2)
                {
                    PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                        ScriptLocalization.Dialogs.Friend_Cant_Send_Gift_Title,
                        ScriptLocalization.Dialogs.Friend_Cant_Send_Gift_Desc,
                        ScriptLocalization.Script.Button_Okay));
                }
                else
                {
                    Debug.LogError("Failed to send gift, result=" + (GiftErrorCode)result);
                    ShowGenericError();
                }
            });

        // The sound plays as soon as the request is issued, before either callback runs.
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_SendGift);
    }

    /// <summary>
    /// Set when a visit starts; only the failure callback clears it.
    /// </summary>
    private bool _campVisitPending;

    private void OnVisitClicked(GGUserModel user)
    {
        if (_campVisitPending)
        {
            return;
        }

        if (!IsConnectionActive())
        {
            ShowGenericError();
            return;
        }

        _campVisitPending = true;
        GGServices.GetFriendService().VisitCamp(user, () => { }, () =>
        {
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                ScriptLocalization.Dialogs.Friend_NoCamp_Error_Title,
                ScriptLocalization.Dialogs.Friend_NoCamp_Error,
                ScriptLocalization.Script.Button_Okay));
            _campVisitPending = false;
        });
    }

    private void OnShowHideClicked(GGUserModel friend, bool isFriendHidden)
    {
        ((GGUserModel.Friend) friend).IsHidden = isFriendHidden;
        GGServices.GetFriendService().SetUserShowHideStatus(friend, isFriendHidden,
            () =>
            {
                GGAnalyticsHelper.SendFriendsEvent(isFriendHidden ? "hide_friend" : "show_friend", friend.ServogramId,
                    friend.Tag);
            }, ShowGenericError);
    }

    private void OnBlockFriendClicked(GGUserModel friend, bool isFriendBlocked)
    {
        // Sets the local blocked flag, then calls BlockPlayer or UnblockPlayer according to
        // isFriendBlocked.
        Action onUserBlocked = () =>
        {
            ((GGUserModel.Friend) friend).IsBlocked = isFriendBlocked;
            if (!isFriendBlocked)
            {
                GGServices.GetFriendService().UnblockPlayer(friend,
                    () =>
                    {
                        GGAnalyticsHelper.SendFriendsEvent(isFriendBlocked ? "block_friend" : "unblock_friend",
                            friend.ServogramId, friend.Tag);
                    }, ShowGenericError);
            }
            else
            {
                GGServices.GetFriendService().BlockPlayer(friend,
                    () =>
                    {
                        GGAnalyticsHelper.SendFriendsEvent(isFriendBlocked ? "block_friend" : "unblock_friend",
                            friend.ServogramId, friend.Tag);
                    }, ShowGenericError);
            }
        };

        // With reporting enabled, the block action runs only through the confirmation popup;
        // otherwise it runs immediately.
        if (MergeDragonsAppConfig.FRIEND_REPORTING_ENABLED)
        {
            PopupManager.Show(new ModalBlockUnBlockDefinition(isFriendBlocked, friend, onUserBlocked));
        }
        else
        {
            onUserBlocked.Invoke();
        }
    }

    private void OnReportFriendClicked(GGUserModel userModel)
    {
        GGFriendUtils.ShowBlockOrReportUserPopup(userModel, GGFriendUtils.GetDefaultBlockAction(userModel));
    }

    private static void ShowGenericError()
    {
        // The connection message is shown when the backend is unavailable or the device has no
        // network; otherwise the generic friend error is shown.
        var body = IsConnectionActive()
            ? ScriptLocalization.Script.Friend_Generic_Error
            : ScriptLocalization.Get("Dialogs/Friends_Connection_Error");
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
            string.Empty,
            body,
            ScriptLocalization.Script.Button_Okay));
    }

    private IEnumerator RefreshGiftingCountdown()
    {
        // This loop never exits on its own; only StopAllCoroutines in OnDisable ends it.
        while (true)
        {
            RefreshGiftsLeftLabel();

            yield return new WaitForSeconds(1);
        }
    }

    #endregion

    private void DestroyAllScrollItems()
    {
        foreach (var item in _friendScrollItems)
            if (item != null)
                Destroy(item.gameObject);
        _friendScrollItems.Clear();
    }

    private static bool IsConnectionActive()
    {
        return GGServices.GetGameBackendService().IsAvailable &&
               Application.internetReachability != NetworkReachability.NotReachable;
    }
}
