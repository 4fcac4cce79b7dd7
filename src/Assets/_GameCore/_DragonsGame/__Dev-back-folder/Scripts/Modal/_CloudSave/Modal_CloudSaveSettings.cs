/*
 * Shows the cloud-save settings popup: whether cloud saving is active, whether the first-time gem
 * bonus is still open, how long ago the last successful sync was, and a spinner or failure marker
 * that follows the sync state. Update polls the cloud save manager every frame to switch the
 * spinner and failure marker, and each spinner switch rebuilds the last-save text. The connect and
 * disconnect buttons close the popup and hand off to the Facebook adapter, with an error popup if
 * login fails.
 */
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using System;
using UnityEngine;

public class Modal_CloudSaveSettings : MonoBehaviour, IModalDialog
{
    public GameObject Container_NotConnected;
    public GameObject Container_Connected_Facebook;
    public GameObject Container_FirstTimeGemBonus;

    public GameObject Sync_Spinner;
    public GameObject Container_SyncFailed_Icon;
    public GameObject Container_SyncFailed_Label;

    public UILabel Label_FirstTimeGemBounsAmount;
    public UILabel Label_LastSave;
    private Component_NGUI_UITransition _transitioner;

    /// <summary>
    /// Read on each call, so the containers reflect the manager's state at the moment
    /// InitFromDefinition runs.
    /// </summary>
    bool CloudSaveActive => Game.Instance.CloudSaveManager.isActive;

    /// <summary>
    /// Syncing shows the spinner and hides the failure marker; otherwise the failure marker shows
    /// only when cloud saving is active and the manager is either not ready or its last sync
    /// failed.
    /// </summary>
    private void Update()
    {
        if (Game.Instance.CloudSaveManager.isSyncing)
        {
            ShowSpinner();
            HideSyncFailed();
        }
        else
        {
            HideSpinner();

            GGCloudSaveManager csm = Game.Instance.CloudSaveManager;
            if (csm.isActive)
            {
                if (!csm.isReady || csm.didLastSyncFail)
                {
                    ShowSyncFailed();
                }
                else
                {
                    HideSyncFailed();
                }
            }
            else
            {
                HideSyncFailed();
            }
        }
    }

    public void ShowSpinner()
    {
        // The activeSelf checks make these calls no-ops while nothing changes, so the label is
        // rebuilt only when the spinner actually toggles, not each frame.
        if (Sync_Spinner.activeSelf == false)
        {
            // The spinner is switched before the label update because GetLastSaveString reads the
            // spinner's state to pick its text.
            Sync_Spinner.SetActive(true);
            UpdateLastSaveString();
        }
    }

    public void HideSpinner()
    {
        if (Sync_Spinner.activeSelf == true)
        {
            Sync_Spinner.SetActive(false);
            UpdateLastSaveString();
        }
    }

    public void ShowSyncFailed()
    {
        // The icon's state alone decides, and the label is switched together with it, so the two
        // stay in step as long as nothing else toggles them.
        if (!Container_SyncFailed_Icon.activeSelf)
        {
            Container_SyncFailed_Icon.SetActive(true);
            Container_SyncFailed_Label.SetActive(true);
        }
    }

    public void HideSyncFailed()
    {
        if(Container_SyncFailed_Icon.activeSelf)
		{
            Container_SyncFailed_Icon.SetActive(false);
            Container_SyncFailed_Label.SetActive(false);
        }
    }

    void UpdateLastSaveString()
    {
        Label_LastSave.text = GetLastSaveString();
    }

    string GetLastSaveString()
    {
        string prefaceText = ScriptLocalization.Script.CloudSave_LastSave_SavingNow;
        if (Sync_Spinner.activeSelf)
        {
            return prefaceText;
        }
        // From here the preface is followed by a space; with no recorded successful sync, the
        // preface alone is returned.
        prefaceText = ScriptLocalization.Script.CloudSave_LastSave_Preface + " ";

        if (!Game.Instance.CloudSaveManager.lastSuccessfullSync.HasValue)
            return prefaceText;

        // Local time, compared with the sync time stored by the manager.
        DateTime current = DateTime.Now;
        GGCloudSaveManager.SyncInfo syncInfo = Game.Instance.CloudSaveManager.lastSuccessfullSync.Value;
        TimeSpan diff = current - syncInfo.time;
        // All three are floored totals, not components: 26 hours gives 1 day, 90 minutes gives 0
        // days and 1 hour, 150 seconds gives 2 minutes. Days are tested first, so the hours branch
        // only sees 1 to 23.
        int deltaDays = Mathf.FloorToInt((float)diff.TotalDays);
        int deltaHours = Mathf.FloorToInt((float)diff.TotalHours);
        int deltaMinutes = Mathf.FloorToInt((float)diff.TotalMinutes);

        if (deltaDays > 0)
        {
            if (deltaDays > 1)
                return prefaceText + string.Format(ScriptLocalization.Script.CloudSave_LastSave_Days_Plural, deltaDays);
            else
                return prefaceText + ScriptLocalization.Script.CloudSave_LastSave_Days_Singular;
        }
        else if (deltaHours > 0)
        {
            if (deltaHours > 1)
                return prefaceText + string.Format(ScriptLocalization.Script.CloudSave_LastSave_Hours_Plural, deltaHours);
            else
                return prefaceText + ScriptLocalization.Script.CloudSave_LastSave_Hours_Singular;
        }
        else if (deltaMinutes > 1)
        {
            // Reached only below one hour, for 2 to 59 whole minutes.
            return prefaceText + string.Format(ScriptLocalization.Script.CloudSave_LastSave_Minutes_Plural, deltaMinutes);
        }
        else if (deltaMinutes == 1)
        {
            return prefaceText + ScriptLocalization.Script.CloudSave_LastSave_Minutes_Singular;
        }
        else
        {
            // Anything under one minute ends here, and so does a sync time later than the clock,
            // since its negative deltas fail every test above.
            return prefaceText + ScriptLocalization.Script.CloudSave_LastSave_JustNow;
        }
    }

    #region IModalDialog
    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        GGAnalyticsHelper.SendCloudSaveEvent("open", "map");
        Container_Connected_Facebook.SetActive(CloudSaveActive);
        Container_NotConnected.SetActive(!CloudSaveActive);
        // The bonus banner shows only until the manager records that the bonus was collected.
        Container_FirstTimeGemBonus.SetActive(!Game.Instance.CloudSaveManager.collectedFirstTimeGemBonus);
        Label_FirstTimeGemBounsAmount.text = "+" + 25;
        UpdateLastSaveString();
    }

    public void Hide()
	{
        // The transition is looked up on each Hide call rather than cached.
        _transitioner = GetComponent<Component_NGUI_UITransition>();
        _transitioner.Hide();
    }
    #endregion

    #region Events
    public void Event_ButtonPress_Okay()
    {
        Hide();
    }

    public void Event_ButtonPress_CloseX()
    {
        Hide();
    }

    public void Event_ButtonPress_ConnectFacebook()
    {
        Hide();
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OptionToggleOn);
        GGAnalyticsHelper.SendCloudSaveEvent("connect", "cloud_settings");
        // The success callback is empty; only the failure callback does anything, logging and
        // showing the error popup, and its bool argument is ignored.
        GGServices.GetFacebookAdapter().Login(delegate { }, delegate (bool a) 
        {
            GGAnalyticsHelper.SendCloudSaveEvent("fb_fail", "cloud_settings");
            Event_ConnectFacebook_Fail();
        });
    }

    void Event_ConnectFacebook_Fail()
	{
        string title = ScriptLocalization.Script.Cloud_Modal_ConnectFB_Fail_Header;
        string body = ScriptLocalization.Script.Cloud_Modal_ConnectFB_Fail_Body;
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(title, body));
        HUD_Button_CloudSettings.Instance.RefreshVisualState();
    }

    public void Event_ButtonPress_DisconnectFacebook()
    {
        Hide();
        // The popup is hidden before logging out, and no callback follows the logout.
        GGServices.GetFacebookAdapter().Logout();
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_OptionToggleOff);
    }

    #endregion
}
