/*
 * Runs a three-tab friends dialog with a friends list, an inbox and find friends, and sends
 * invites through native share or a Facebook app request. Each tab handler shows its own tab root
 * and highlight and hides the other two. The handlers share _tabIndex, so tapping the tab that is
 * already current does nothing: no refresh and no page-flip sound. InitFromDefinition opens the
 * friends tab and refreshes find friends. When a gift is collected in the inbox, the dialog closes
 * and the camera moves to the gift.
 */
using System.Collections;
using BrataRen.Framework;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

public class Component_NGUI_FriendHub : MonoBehaviour, IModalDialog
{
    public Component_NGUI_SocialDragonProgress SocialDragonProgress;
    public GameObject FriendTabSelected, InboxTabSelected, FindFriendsSelected;

    public Component_NGUI_FriendsTab FriendsTab;
    public Component_NGUI_InboxTab InboxTab;
    public Component_NGUI_FindFriendsTab FindFriendsTab;
    public GameObject LowerPanelContainer;

    /// <summary>
    /// -1 means no tab has been shown yet, so the first InitFromDefinition always goes through
    /// OnFriendsTabClicked. Tabs are 0 friends, 1 inbox and 2 find friends.
    /// </summary>
    int _tabIndex = -1;
    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        // OnFriendsTabClicked does nothing when tab 0 is already current, so that case needs the
        // explicit Refresh in the else branch.
        if (_tabIndex != 0) 
        {
            OnFriendsTabClicked();
        }
        else
        {
            FriendsTab.Refresh();
        }
        // Find friends is refreshed whatever tab is current, so its content is up to date when the
        // user switches to it.
        FindFriendsTab.Refresh();

    }

    void Start()
    {
        UpdateSocialInvitesUI();
    }

    void UpdateSocialInvitesUI()
    {
        SocialDragonProgress.UpdateUI();
    }

    public void OnSendInviteClicked()
    {
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_TapInvite, 1f);
        GGNativeShare.Share(string.Format(ScriptLocalization.Script.Friend_Email_Body, GGServices.GetFriendService().GetMyUserModel().Tag, MergeDragonsAppConfig.FRIENDS_INVITE_URL));
        // The invite is counted 5 seconds later, not right away. The coroutine runs on this
        // component, so it stops if this GameObject is deactivated or destroyed before then.
        StartCoroutine(IncrementSocialInviteSentAfterDelay());
    }

    private
    IEnumerator IncrementSocialInviteSentAfterDelay()
    {
        yield return new WaitForSeconds(5f);
        GGAnalyticsHelper.SendFriendInviteEvent("native_message");
        // The progress bar is refreshed again inside the callback, but only on success. The
        // UpdateSocialInvitesUI call below does not wait for this callback.
        GGServices.GetFriendService().SocialInviteSent((success) =>
        {
            if (success)
            {
                SocialDragonProgress.UpdateUI();
            }
        });
        UpdateSocialInvitesUI();
    }

    public void OnFacebookInfoClicked()
    {
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Dialogs.Facebook_Info_Title, ScriptLocalization.Dialogs.Facebook_Info_Desc), PopupAdditionMode.STACK);
    }

    public void OnFacebookClicked()
    {
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_TapInvite, 1f);
        // Only the success callback is supplied. The ids it receives are passed on to the invite
        // analytics event.
        GGServices.GetFacebookAdapter().SendAppRequest(ScriptLocalization.Script.Friend_Email_Subject, null, null, null, null,
            (ids) =>
            {
                GGAnalyticsHelper.SendFriendInviteEvent("facebook", ids);
            }, null);
    }
    public void OnCloseClicked()
    {
        GetComponent<Component_NGUI_UITransition>().Hide();
        // Edit mode is switched off on close, so the friends tab does not reopen in edit mode.
        FriendsTab.TurnEditModeOff();
        AudioManager.PlayDialogClosedSound();
    }

    public void OnFriendsTabClicked()
    {
        if (_tabIndex != 0)
        {
            // Edit mode is reset each time the friends tab is entered.
            FriendsTab.TurnEditModeOff();
            FriendsTab.gameObject.SetActive(true);
            InboxTab.gameObject.SetActive(false);
            FindFriendsTab.gameObject.SetActive(false);
            // The lower panel is visible only on the friends tab. The other two tab handlers hide
            // it.
            LowerPanelContainer.SetActive(true);
            FriendTabSelected.SetActive(true);
            InboxTabSelected.SetActive(false);
            FindFriendsSelected.SetActive(false);
            FriendsTab.Refresh();
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_PageFlipSound, BundlePlayTypeID.Random);
            _tabIndex = 0;
        }
    }

    public void OnInboxTabClicked()
    {
        if (_tabIndex != 1)
        {
            FriendsTab.gameObject.SetActive(false);
            InboxTab.gameObject.SetActive(true);
            FindFriendsTab.gameObject.SetActive(false);
            LowerPanelContainer.SetActive(false);
            FriendTabSelected.SetActive(false);
            InboxTabSelected.SetActive(true);
            FindFriendsSelected.SetActive(false);
            // The gift callback is assigned again each time the inbox becomes current.
            InboxTab.SetGiftCollectedCallback(OnInboxTabGiftCollected);
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_PageFlipSound, BundlePlayTypeID.Random);
            _tabIndex = 1;
        }
    }

    /// <summary>
    /// Closes the hub first. The camera then follows the gift, but only when a CameraManager exists
    /// and giftObj is not null.
    /// </summary>
    private void OnInboxTabGiftCollected(DrawnObject giftObj)
    {
        OnCloseClicked();
        if (CameraManager.Instance != null && giftObj != null)
        {
            CameraManager.Instance.SetFollowTarget(giftObj, true);
        }
    }

    public void OnFindFriendsTabClicked()
    {
        if (_tabIndex != 2)
        {
            FriendsTab.gameObject.SetActive(false);
            InboxTab.gameObject.SetActive(false);
            FindFriendsTab.gameObject.SetActive(true);
            LowerPanelContainer.SetActive(false);
            FriendTabSelected.SetActive(false);
            InboxTabSelected.SetActive(false);
            FindFriendsSelected.SetActive(true);
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_PageFlipSound, BundlePlayTypeID.Random);
            _tabIndex = 2;
        }
    }
}
