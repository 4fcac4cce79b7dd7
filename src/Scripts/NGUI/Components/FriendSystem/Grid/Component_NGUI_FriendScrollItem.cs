/*
 * Provides one row in the friend lists, reused for five layouts chosen by the Init overload that
 * is called. These are the profile-tint row, a friend-list entry, a find-friends result, an inbox
 * gift and an inbox friend request. Every Init calls SetUserInfo, stores only the callbacks its
 * layout uses and switches the containers on or off for that layout. Button handlers later pass
 * the stored model, and often this row, to those callbacks, so the owning list can call back into
 * the row through ShowGiftSentFX or UpdateGiftButtonState. Gift counts and sent status are read
 * from the friend service on each check rather than kept here.
 */
using BrataRen.Framework.SceneAttach;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using System;
using System.Collections;
using UnityEngine;

public class Component_NGUI_FriendScrollItem : MonoBehaviour
{
    public UILabel PlayerName;
    public UILabel DragonPower;
    public UILabel StarCount;

    public Component_NGUI_CampProfilePic ProfilePic;

    public UILabel ShowHideLabel;
    public UISprite ShowHideButtonSprite;

    public UILabel BlockLabel;
    public UISprite BlockButtonSprite;

    public GameObject GiftButtonContainer;
    public GameObject GiftAvailableContainer;
    public GameObject GiftSentContainer;
    public GameObject GiftDisabledContainer;
    public GameObject PlayerStatsContainer;
    public GameObject GiftVisitFriendContainer;
    public GameObject ShowHideFriendContainer;
    public GameObject AddFriendContainer;
    public GameObject InboxGiftContainer;
    public GameObject InboxFriendContainer;
    public GameObject PlayerProfileContainer;

    public GameObject FriendAddedGraphic;
    public GameObject AddButton;

    public UIButton GiftingButton;
    public UISprite GiftingIcon;
    public GameObject GiftFX;

    /// <summary>
    /// SetUserInfo sets this field in every Init, even to null.
    /// </summary>
    GGUserModel _user;
    /// <summary>
    /// Only the gift-inbox Init sets _gift, so IsGift tells gift rows apart from the others.
    /// </summary>
    GGGiftModel _gift;
    GGGiftRequestModel _giftRequest;
    GGFriendRequestModel _friendRequestModel;

    /// <summary>
    /// Each callback is set only by the Init overload whose layout has that button. Only
    /// OnCollectGiftClicked and OnReportClicked check for null before invoking.
    /// </summary>
    Action<GGUserModel, Component_NGUI_FriendScrollItem> _onSendGiftClicked;
    Action<GGGiftModel, Component_NGUI_FriendScrollItem> _onCollectGiftClicked;
    Action<GGGiftModel, Component_NGUI_FriendScrollItem> _onGiftDeclined;
    Action<GGGiftRequestModel, Component_NGUI_FriendScrollItem> _onBlockOrReportGiftRequestClicked;
    Action<GGUserModel> _onVisitClicked;
    Action<GGUserModel> _onAddFriendClicked;
    Action<GGFriendRequestModel, Component_NGUI_FriendScrollItem> _onAcceptRequestClicked;
    Action<GGFriendRequestModel, Component_NGUI_FriendScrollItem> _onDeclineRequestClicked;
    Action<GGFriendRequestModel, Component_NGUI_FriendScrollItem> _onBlockRequestClicked;
    Action<GGFriendRequestModel, Component_NGUI_FriendScrollItem> _onBlockOrReportFriendRequestClicked;
    Action<GGUserModel, bool> _onShowHideStatusChanged;
    Action<GGUserModel, bool> _onBlockFriendClicked;
    Action<GGUserModel> _onReportFriendClicked;

    /// <summary>
    /// Drives UpdateShowHideButtonState: false gives a red Hide button and true gives a green Show
    /// button.
    /// </summary>
    bool _isFriendHidden;
    public GameObject TextEffectContainer;

    public bool IsOwnProfile
    {
        get
        {
            // True only when the row's user is the GGUserModel.Player subtype.
            return _user is GGUserModel.Player;
        }
    }

    public bool IsGift
    {
        get
        {
            return _gift != null;
        }
    }

    public GGGiftModel Gift
    {
        get
        {
            return _gift;
        }
    }

    public GGUserModel User
    {
        get
        {
            return _user;
        }
    }

    public bool IsFriendBlocked
    {
        get
        {
            // A null user, or any user that is not a Friend, gives null here, which counts as not
            // blocked.
            bool? isBlocked = (_user as GGUserModel.Friend)?.IsBlocked;
            return isBlocked.HasValue && isBlocked.Value == true;
        }
        set
        {
            (_user as GGUserModel.Friend).IsBlocked = value;
        }
    }

    void EnableGiftVisitContainer(bool enable)
    {
        if (enable)
        {
            // Enabling turns the container off now and back on one frame later. Disabling is
            // immediate.
            SceneAttachment.AttachCoroutine(TurnItOffAndOnAgain());
        }
        else
        {
            GiftVisitFriendContainer.SetActive(false);
        }
    }

    IEnumerator TurnItOffAndOnAgain()
    {
        GiftVisitFriendContainer.SetActive(false);
        yield return null;
        // Unity's overloaded equality makes a destroyed object compare equal to null. This check
        // therefore covers the container being destroyed during the one-frame wait.
        if (GiftVisitFriendContainer != null)
        {
            GiftVisitFriendContainer.SetActive(true);
        }
    }

    /// <summary>
    /// Sets up the profile-tint layout. It stores no callbacks and shows only the stats container.
    /// </summary>
    public
    void Init(GGUserModel user)
    {
        SetUserInfo(user);
        GetComponent<UISprite>().spriteName = "YourProfileTint";

        PlayerStatsContainer.SetActive(true);
        EnableGiftVisitContainer(false);
        ShowHideFriendContainer.SetActive(false);
        AddFriendContainer.SetActive(false);
        InboxGiftContainer.SetActive(false);
        InboxFriendContainer.SetActive(false);
        PlayerProfileContainer.SetActive(false);
        ToggleReportButton(false);
    }

    /// <summary>
    /// Sets up the friend-list layout with gift, visit, show/hide, block and report callbacks.
    /// </summary>
    public
    void Init(GGUserModel user, Action<GGUserModel, Component_NGUI_FriendScrollItem> onSendGiftClicked, Action<GGUserModel> onVisitClicked, Action<GGUserModel, bool> onShowHideStatusChanged, Action<GGUserModel, bool> onBlockFriendClicked, Action<GGUserModel> onReportFriendClicked)
    {
        SetUserInfo(user);
        UpdateShowHideButtonState();
        UpdateBlockButtonState();

        UpdateGiftButtonState();
        PlayerStatsContainer.SetActive(true);

        // FB-type friends lose the gift button entirely. This runs after UpdateGiftButtonState has
        // already set the gift sub-containers.
        if ((user as GGUserModel.Friend)?.ProfileType == GGUserModel.Friend.CampType.FB)
        {
            GiftButtonContainer.SetActive(false);
        }

        _onSendGiftClicked = onSendGiftClicked;
        _onVisitClicked = onVisitClicked;
        _onBlockFriendClicked = onBlockFriendClicked;
        _onReportFriendClicked = onReportFriendClicked;
        _onShowHideStatusChanged = onShowHideStatusChanged;

        EnableGiftVisitContainer(false);
        // When the user is the player, the profile container and the profile tint are shown
        // instead.
        bool isPlayerProfile = user is GGUserModel.Player;
        PlayerProfileContainer.SetActive(isPlayerProfile);
        ShowHideFriendContainer.SetActive(false);
        AddFriendContainer.SetActive(false);
        InboxGiftContainer.SetActive(false);
        InboxFriendContainer.SetActive(false);

        ToggleReportButton(!isPlayerProfile);

        if (isPlayerProfile)
        {
            GetComponent<UISprite>().spriteName = "YourProfileTint";
        }

    }

    public
    void UpdateGiftButtonState()
    {
        // The states are checked in order. A user who has already been gifted shows as sent even
        // when no gifts are left. Otherwise a null user or a count of zero or less shows as
        // disabled, and only the remaining case enables the button.
        if (GGServices.GetFriendService().HasUserBeenSentGift(_user))
        {
            GiftAvailableContainer.SetActive(false);
            GiftSentContainer.SetActive(true);
            GiftDisabledContainer.SetActive(false);
            GiftingButton.isEnabled = false;
        }
        else if (_user == null || GGServices.GetFriendService().GetNumberOfGiftsLeftToSend() <= 0)
        {
            GiftAvailableContainer.SetActive(false);
            GiftSentContainer.SetActive(false);
            GiftDisabledContainer.SetActive(true);
            GiftingButton.isEnabled = false;
        }
        else
        {
            GiftAvailableContainer.SetActive(true);
            GiftSentContainer.SetActive(false);
            GiftDisabledContainer.SetActive(false);
            GiftingButton.isEnabled = true;
        }
    }

    void ToggleReportButton(bool isActive)
    {

    }

    public void OnSendGiftClicked()
    {
        // Both gates are checked again at click time, so a stale button cannot send a second gift
        // or exceed the remaining count.
        if (GGServices.GetFriendService().GetNumberOfGiftsLeftToSend() > 0 && !GiftSentContainer.activeSelf)
        {
            _onSendGiftClicked(_user, this);
        }
    }

    public
    void ShowGiftSentFX()
    {
        // The burst is spawned at the sent container's world position, parented to this row, and
        // destroyed 2 seconds later. The floating text is placed over the gifting icon and
        // reparented under TextEffectContainer.
        GameObject fx = Instantiate(GiftFX, GiftSentContainer.transform.position, Quaternion.identity, transform);
        fx.transform.localScale = Vector3.one;

        GameObject ftgo = FloatingText.CreateGameObject(InfoTextColorID.Green);
        string text = ScriptLocalization.Dialogs.Friend_Sent_Button;
        FloatingText.InitTextToggler(ftgo, text);
        FloatingText.FinishCreation(
            ftgo, 
            text, 
            TextTypeID.Text, 
            TextEffectContainer.transform.position)
            .OverUI(GiftingIcon)
            .Reparent(TextEffectContainer);
        StartCoroutine(DestroyGiftFXAfterDelay(fx));
    }

    private
    IEnumerator DestroyGiftFXAfterDelay(GameObject giftFX)
    {
        yield return new WaitForSeconds(2f);
        Destroy(giftFX);
    }

    /// <summary>
    /// forceCollect only suppresses the sound. The collect callback still runs whenever it is set.
    /// </summary>
    public void OnCollectGiftClicked(bool forceCollect = false)
    {
        if (_onCollectGiftClicked != null)
        {
            _onCollectGiftClicked(_gift, this);
        }
        if (!forceCollect)
        {
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_CollectGift, 1f);
        }
    }

    public void OnGiftDeclined()
    {
        _onGiftDeclined(_gift, this);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_ShowHideFriend, 1f);
    }

    public void OnVisitClicked()
    {
        _onVisitClicked(_user);

    }

    public void OnAddFriendClicked()
    {
        // The row switches to the added graphic before the callback runs, so it shows the request
        // as sent without waiting.
        FriendAddedGraphic.SetActive(true);
        AddButton.SetActive(false);
        _onAddFriendClicked(_user);
    }

    public void OnAcceptFriendClicked()
    {
        _onAcceptRequestClicked(_friendRequestModel, this);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_AcceptFriend, 1f);
    }

    public void OnDeclineFriendClicked()
    {
        _onDeclineRequestClicked(_friendRequestModel, this);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_ShowHideFriend, 1f);
    }

    public void OnBlockFriendClicked()
    {
        _onBlockRequestClicked(_friendRequestModel, this);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_ShowHideFriend, 1f);
    }

    public void OnProfileClicked()
    {
        PopupManager.Show(ModalDialogDefinition.Create("ModalEditCamp").SetExternalTapClose(false), PopupAdditionMode.STACK);
    }

    public void OnReportClicked()
    {
        // Reporting is allowed only when the config flag is on, the user is not an FB friend and
        // the row is not the player's own profile.
        if (!MergeDragonsAppConfig.FRIEND_REPORTING_ENABLED)
        {
            return;
        }

        bool isFacebook = (_user as GGUserModel.Friend)?.ProfileType == GGUserModel.Friend.CampType.FB;

        if (MergeDragonsAppConfig.FRIEND_REPORTING_ENABLED && !isFacebook && !IsOwnProfile)
        {
            // The first matching pair wins: the friend-report callback with a user, then the
            // friend-request callback with a request, then the gift-request callback with a gift
            // request. SetUserInfo has set _user for every layout, so the first branch is taken
            // whenever its callback is present.
            if (_onReportFriendClicked != null && _user != null)
            {
                _onReportFriendClicked.Invoke(_user);
            }
            else if (_onBlockOrReportFriendRequestClicked != null && _friendRequestModel != null)
            {
                _onBlockOrReportFriendRequestClicked(_friendRequestModel, this);
            }
            else if (_onBlockOrReportGiftRequestClicked != null && _giftRequest != null)
            {
                _onBlockOrReportGiftRequestClicked(_giftRequest, this);
            }
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_ShowHideFriend, 1f);
        }
    }

    /// <summary>
    /// Sets up the find-friends layout. hasFriendRequestBeenSent chooses between the added graphic
    /// and the Add button.
    /// </summary>
    public
    void Init(GGUserModel user, bool hasFriendRequestBeenSent, Action<GGUserModel> onVisitClicked, Action<GGUserModel> onAddFriendClicked, Action<GGUserModel> onReportFriendClicked)
    {
        SetUserInfo(user);

        PlayerStatsContainer.SetActive(true);

        _onAddFriendClicked = onAddFriendClicked;
        _onVisitClicked = onVisitClicked;
        _onReportFriendClicked = onReportFriendClicked;

        FriendAddedGraphic.SetActive(hasFriendRequestBeenSent);
        AddButton.SetActive(!hasFriendRequestBeenSent);

        EnableGiftVisitContainer(false);
        ShowHideFriendContainer.SetActive(false);
        // The add container is shown only for users who are not already Friend instances.
        AddFriendContainer.SetActive(!(user is GGUserModel.Friend));
        InboxGiftContainer.SetActive(false);
        InboxFriendContainer.SetActive(false);
        PlayerProfileContainer.SetActive(false);

        ToggleReportButton(true);
    }

    /// <summary>
    /// Sets up the gift-inbox layout. The row shows the gift's sender, taken from giftRequest.From,
    /// and hides the stats.
    /// </summary>
    public void Init(GGGiftRequestModel giftRequest, GGGiftModel gift, Action<GGGiftModel, Component_NGUI_FriendScrollItem> onCollectGiftClicked, Action<GGGiftModel, Component_NGUI_FriendScrollItem> onGiftDeclined, Action<GGGiftRequestModel, Component_NGUI_FriendScrollItem> onBlockOrReportGiftRequestClicked)
    {
        SetUserInfo(giftRequest.From);

        PlayerStatsContainer.SetActive(false);

        _gift = gift;
        _giftRequest = giftRequest;
        _onCollectGiftClicked = onCollectGiftClicked;
        _onGiftDeclined = onGiftDeclined;
        _onBlockOrReportGiftRequestClicked = onBlockOrReportGiftRequestClicked;

        EnableGiftVisitContainer(false);
        ShowHideFriendContainer.SetActive(false);
        AddFriendContainer.SetActive(false);
        InboxGiftContainer.SetActive(true);
        InboxFriendContainer.SetActive(false);
        PlayerProfileContainer.SetActive(false);
        ToggleReportButton(false);
    }

    /// <summary>
    /// Sets up the friend-request inbox layout with accept, decline, block and report callbacks.
    /// The stats are hidden.
    /// </summary>
    public void Init(GGUserModel user, GGFriendRequestModel friendRequest, Action<GGFriendRequestModel, Component_NGUI_FriendScrollItem> onAcceptRequestClicked, Action<GGFriendRequestModel, Component_NGUI_FriendScrollItem> onDeclineRequestClicked, Action<GGFriendRequestModel, Component_NGUI_FriendScrollItem> onBlockRequestClicked, Action<GGFriendRequestModel, Component_NGUI_FriendScrollItem> onBlockOrReportRequestClicked)
    {
        SetUserInfo(user);

        PlayerStatsContainer.SetActive(false);

        _friendRequestModel = friendRequest;
        _onAcceptRequestClicked = onAcceptRequestClicked;
        _onDeclineRequestClicked = onDeclineRequestClicked;
        _onBlockRequestClicked = onBlockRequestClicked;
        _onBlockOrReportFriendRequestClicked = onBlockOrReportRequestClicked;

        EnableGiftVisitContainer(false);
        ShowHideFriendContainer.SetActive(false);
        AddFriendContainer.SetActive(false);
        InboxGiftContainer.SetActive(false);
        InboxFriendContainer.SetActive(true);
        PlayerProfileContainer.SetActive(false);

        ToggleReportButton(true);
    }

    void SetUserInfo(GGUserModel user)
    {
        // The user is stored before the null check. A null user logs an error and leaves the
        // labels and picture as they were.
        _user = user;
        if (_user == null)
        {
            Debug.LogError("[Nakama] Scroll item set user info to null");
            return;
        }
        PlayerName.text = user.Name;
        // "N0" adds group separators and no decimals, so 12345 becomes "12,345" under an English
        // culture.
        DragonPower.text = user.DragonPower.ToString("N0");
        StarCount.text = user.StarCount.ToString();

        ProfilePic.Init(user.ProfilePicUrl);
        // FB friends have their frame hidden. The name turns blue only if the frame is still
        // active after ProfilePic.Init.
        if ((user as GGUserModel.Friend)?.ProfileType == GGUserModel.Friend.CampType.FB)
        {
            ProfilePic.FbFrame.SetActive(false);
        }
        if (ProfilePic.FbFrame.activeSelf)
        {
            PlayerName.color = Color.blue;
        }
    }

    public
    void SetShowHideUIActive(bool isActive, bool isHidden = false, bool isBlocked = false)
    {
        isHidden = false;
        // The player's own profile never changes here. For other rows, the show/hide container and
        // the gift/visit container swap places, and both buttons are redrawn.
        if (!IsOwnProfile)
        {
            EnableGiftVisitContainer(!isActive);
            ShowHideFriendContainer.SetActive(isActive);
            if (isActive)
            {
                ToggleReportButton(false);
            }
            _isFriendHidden = isHidden;
            UpdateShowHideButtonState();
            UpdateBlockButtonState();
        }
    }

    public void OnToggleShowHideClicked()
    {
    }

    void UpdateShowHideButtonState()
    {
        ShowHideButtonSprite.spriteName = !_isFriendHidden ? "SimpleButtonRed" : "SimpleButtonGreen";
        // normalSprite is kept the same as the sprite so the UIButton does not switch back to the
        // old colour when its hover or press state ends.
        ShowHideButtonSprite.GetComponent<UIButton>().normalSprite = ShowHideButtonSprite.spriteName;
        ShowHideLabel.text = !_isFriendHidden ? ScriptLocalization.Script.Friend_Hide : ScriptLocalization.Script.Friend_Show;
    }

    public void OnToggleBlockFriendClicked()
    {
        // With reporting enabled, the row only passes the requested new state to the callback and
        // leaves the flag and button alone. Otherwise it flips IsFriendBlocked itself, redraws the
        // button and then passes the new state. An unblocked friend produces true in both
        // branches.
        if (MergeDragonsAppConfig.FRIEND_REPORTING_ENABLED)
        {
            _onBlockFriendClicked(_user, !IsFriendBlocked);
        }
        else
        {
            IsFriendBlocked = !IsFriendBlocked;
            UpdateBlockButtonState();
            _onBlockFriendClicked(_user, IsFriendBlocked);
        }
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_ShowHideFriend, 1f);
    }

    void UpdateBlockButtonState()
    {
        // An orange Block button appears while the friend is not blocked, and a green Unblock
        // button while they are.
        BlockButtonSprite.spriteName = !IsFriendBlocked ? "SimpleButtonOrange" : "SimpleButtonGreen";
        BlockButtonSprite.GetComponent<UIButton>().normalSprite = BlockButtonSprite.spriteName;
        BlockLabel.text = ScriptLocalization.Get(!IsFriendBlocked ? "Dialogs/Friend_Block_Button" : "Dialogs/Friend_Unblock_Button");
    }

}
