/*
 * Shows progress toward a social dragon reward using data from the friend service. While enabled,
 * a coroutine rewrites the progress label once a second with either the invite cooldown or a daily
 * description. UpdateUI sets the invite fill and the count of dragons left, stores the reward id,
 * then attempts a claim. A successful claim awards the dragon and calls UpdateUI again, which
 * attempts another claim. This repeats until the backend, the claim limit of 9 or the service's
 * own check stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Friends;
using BrataRen.MergeDragons.Saving;
using BrataRen.MergeDragons.UI;

public class Component_NGUI_SocialDragonProgress : MonoBehaviour
{
    public Component_NGUI_DrawnObjectIcon RewardIcon;
    public UILabel ProgressLabel;
    public UISprite ProgressFill;
    public UILabel DragonsLeft;

    /// <summary>
    /// Total claims allowed; once reached, UpdateUI hides the whole object.
    /// </summary>
    private static int SocialDragonClaimLimit = 9;
    private string _rewardId;
    private bool _isCooldownCoroutineActive;

    /// <summary>
    /// Read from the friend service's user model on every access; nothing is cached.
    /// </summary>
    private int socialDragonClaimed => GGServices.GetFriendService().GetMyUserModel().RewardsClaimed;

    private void Awake()
    {
        // Hidden until UpdateUI has a reward id to show.
        RewardIcon.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        // Started on each enable and stopped in OnDisable, so only one loop runs while visible.
        StartCoroutine(RefreshInviteCooldown());
    }
    
    private IEnumerator RefreshInviteCooldown()
    {
        while (true)
        {
            if (GGServices.GetFriendService().IsSocialInviteInCooldown())
            {
                ProgressLabel.text = GGServices.GetFriendService().GetFormattedInviteCooldown();
            }
            else
            {
                ProgressLabel.text = I2.Loc.ScriptLocalization.Dialogs.Friend_Social_Dragon_Desc_Short_Daily;
            }
            yield return new WaitForSeconds(1f);
        }
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    public void TryClaimDragon()
    {
        // Each gate returns silently; no message is shown for an unavailable backend, a reached
        // limit or a refused claim.
        if (!GGServices.GetGameBackendService().IsAvailable)
        {
            return;
        }

        if (socialDragonClaimed >= SocialDragonClaimLimit)
        {
            return;
        }

        if (!GGServices.GetFriendService().CanClaimSocialDragon())
        {
            return;
        }
        
        GGServices.GetFriendService().TryClaimSocialDragon(success =>
        {
            if (success)
            {
                AwardDragon();
                UpdateUI();
                GGAnalyticsHelper.SendFriendsEvent("get_social_dragon");
                return;
            }

            // Backend availability is checked again at callback time to choose between a
            // connection error and a generic one.
            string errorToShow = !GGServices.GetGameBackendService().IsAvailable ? 
                I2.Loc.ScriptLocalization.Get("Dialogs/Friends_Connection_Error") : 
                I2.Loc.ScriptLocalization.Script.Friend_Generic_Error;
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(string.Empty, errorToShow, I2.Loc.ScriptLocalization.Script.Button_Okay));
        });
    }

    public void UpdateUI()
    {
        if (socialDragonClaimed < SocialDragonClaimLimit)
        {
            DrawnObject.CreateIcon_ForNGUI("Dragon_Friend_0", RewardIcon, false);
            // Four invites fill the bar. For example, 3 invites give 0.75, and 6 are clamped to 1.
            ProgressFill.fillAmount = Mathf.Clamp01(GGServices.GetFriendService().GetMyUserModel().InvitesSent / 4f);

            // For example, 7 claimed leaves 9 - 7 = 2; Max keeps the value from going negative.
            int dragonsLeft = Mathf.Max(SocialDragonClaimLimit - socialDragonClaimed, 0);
            DragonsLeft.text = string.Format(I2.Loc.ScriptLocalization.Script.Smart_Timed_Shop_Quantity_Left, dragonsLeft);
            
            _rewardId = "Dragon_Friend_0";
            RewardIcon.gameObject.SetActive(true);
            TryClaimDragon();
        }
        else
        {
            // Deactivating also fires OnDisable, which stops the cooldown coroutine.
            gameObject.SetActive(false);
        }
    }

    private void AwardDragon()
    {
        // Depends on _rewardId having been set by UpdateUI before the claim succeeded.
        MatchObjectDefinition dragonDef = MatchObjectDefinition.Definitions[_rewardId];
        GGFriendUtils.DropGiftsInCamp(new List<string>(){ _rewardId });
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(I2.Loc.ScriptLocalization.Script.Friend_Social_Dragon_Title, string.Format(I2.Loc.ScriptLocalization.Script.Friend_Social_Dragon_Obtained, dragonDef.Name), I2.Loc.ScriptLocalization.Script.Button_Okay, true, dragonDef));
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_SocialDragonGet);
    }

    public void OnSocialDragonClicked()
    {
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Friend_SocialDragonProgress);
        // Shows the reward description with the icon of _rewardId, which UpdateUI sets.
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(I2.Loc.ScriptLocalization.Script.Friend_Social_Dragon_Title, I2.Loc.ScriptLocalization.Dialogs.Friend_Social_Dragon_Desc, I2.Loc.ScriptLocalization.Script.Button_Okay, true, MatchObjectDefinition.Definitions[_rewardId]));
    
    }
}
