/*
 * Shows a found cloud save next to the current game so the player can pick one, and walks the
 * chosen path through follow-up popups. InitFromDefinition pulls the mismatch out of the popup
 * definition, fills every label from its local and remote metadata, then plays the show
 * transition; RefreshDynamicText also switches between the normal and the version-incompatible
 * layout. Retrieving goes through two confirmation popups, links this device to the remote save's
 * friend tag, resolves the mismatch by loading the remote data and reloads the game. Keeping the
 * local save hands the same mismatch on to a LOCAL_CHOICE popup. The handlers share the mismatch
 * field and set it to null when a path ends.
 */
using UnityEngine;
using System;
using I2.Loc;
using BrataRen.Framework.Core.App;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Services;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;

public class Modal_CloudSaveFound : MonoBehaviour, IModalDialog
{
    /// <summary>
    /// Placeholder in the incompatible subheader text that ShowCloudSaveSection replaces with the
    /// remote app version.
    /// </summary>
    public const string k_VERSION_REPLACE_TOKEN = "{VER}";

    public UILabel m_label_dateTime;
    public UILabel m_label_starProgress_cloud;
    public UILabel m_label_starProgress_local;
    public UILabel m_label_dragonPowerProgress_cloud;
    public UILabel m_label_dragonPowerProgress_local;
    public UILabel m_label_save_cloudHeader;
    public UILabel m_label_save_localHeader;

    public GameObject m_subheader_normal;
    public GameObject m_subheader_incompatible;
    public GameObject m_cloudSaveArea_normal;
    public GameObject m_cloudSaveArea_incompatible;

    Component_NGUI_UITransition m_transitioner;
    /// <summary>
    /// Set by InitFromDefinition and read by the retrieve and keep-local handlers, so it must stay
    /// set until a path resolves it; the close, keep-local and final retrieve callbacks clear it.
    /// </summary>
    GGCloudSaveMismatch mismatchData;

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        GGAnalyticsHelper.SendCloudSaveEvent("save_found", "cloud_save_found");
        // RefreshDynamicText reads this mismatch's metadata straight away, so the definition must
        // be a CloudSaveMismatchPopupDefinition carrying a mismatch.
        mismatchData = (definition as CloudSaveMismatchPopupDefinition)?.Mismatch;
        RefreshDynamicText();
        // The transition component is looked up once and cached; Hide uses the cached one, so Hide
        // only works after this method has run at least once.
        if (m_transitioner == null)
		{
            m_transitioner = GetComponent<Component_NGUI_UITransition>();
		}
        m_transitioner.Show();
    }

    public void Hide()
	{
        m_transitioner.Hide();
    }

    void RefreshDynamicText()
	{
        // Values named game come from the local metadata, values named cloud from the remote
        // metadata.
        int gameStars = mismatchData.localMetadata.stars;
        int gameDragonPower = mismatchData.localMetadata.dragonPower;

        // Day and month are zero-padded and the year has four digits; the time uses a 24-hour
        // clock with no leading zero on the hour, so five past nine in the morning renders as
        // "9:05" and in the evening as "21:05".
        string cloudDate = mismatchData.remoteMetadata.date.ToString("dd/MM/yyyy");
        string cloudTime = mismatchData.remoteMetadata.date.ToString("H:mm");
        int cloudStars = mismatchData.remoteMetadata.stars;
        int cloudDragonPower = mismatchData.remoteMetadata.dragonPower;

        // The localized template is filled in two passes, first {DATE} then {TIME}; a translation
        // that lacks a placeholder simply shows no value for it.
        m_label_dateTime.text = ScriptLocalization.Script.CloudSave_SaveFound_When.Replace("{DATE}", cloudDate);
        m_label_dateTime.text = m_label_dateTime.text.Replace("{TIME}", cloudTime);

        m_label_starProgress_cloud.text = ScriptLocalization.Script.CloudSave_StarProgress.Replace("{STARCOUNT}", cloudStars.ToString());
        m_label_starProgress_local.text = ScriptLocalization.Script.CloudSave_StarProgress.Replace("{STARCOUNT}", gameStars.ToString());

        m_label_dragonPowerProgress_cloud.text = ScriptLocalization.Script.CloudSave_DragonPowerProgress.Replace("{DPCOUNT}", cloudDragonPower.ToString());
        m_label_dragonPowerProgress_local.text = ScriptLocalization.Script.CloudSave_DragonPowerProgress.Replace("{DPCOUNT}", gameDragonPower.ToString());

        // Both headers are reset to their plain text first, so at most one of them gets the
        // most-progress tag below.
        m_label_save_localHeader.text = ScriptLocalization.Script.CurrentGame;
        m_label_save_cloudHeader.text = ScriptLocalization.Script.CloudSave;

        // A side is tagged only when it is strictly ahead on both stars and dragon power; with
        // local 10 stars and 500 power against cloud 8 and 600, neither header is tagged, and ties
        // also leave both plain.
        if (gameStars > cloudStars && gameDragonPower > cloudDragonPower)
        {
            m_label_save_localHeader.text = ScriptLocalization.Script.CurrentGame + " " + ScriptLocalization.Script.CloudSave_SaveFound_MostProgress;
        }
        else if (cloudStars > gameStars && cloudDragonPower > gameDragonPower)
        {
            m_label_save_cloudHeader.text = ScriptLocalization.Script.CloudSave + " " + ScriptLocalization.Script.CloudSave_SaveFound_MostProgress;
        }

        string remoteVersion = mismatchData.remoteMetadata.appVersion;
        // A local version equal to or newer than the remote one shows the normal layout; an older
        // local version shows the incompatible layout.
        ShowCloudSaveSection(IsLocalVersionEqualOrGreaterThanRemoteVersion(remoteVersion), remoteVersion);
    }

    bool IsLocalVersionEqualOrGreaterThanRemoteVersion(string remoteVersion)
	{
        // CompareAppVersions is called with the local version first, so any result of zero or more
        // counts as compatible.
        return GGUtils.CompareAppVersions(GGApp.AppVersion, remoteVersion) >= 0; 
	}

    void ShowCloudSaveSection(bool isSaveCompatible, string remoteVersion)
	{
        // Normal and incompatible objects are toggled as opposite pairs, so exactly one subheader
        // and one cloud-save area is visible.
        m_subheader_normal.SetActive(isSaveCompatible);
        m_subheader_incompatible.SetActive(!isSaveCompatible);
        m_cloudSaveArea_normal.SetActive(isSaveCompatible);
        m_cloudSaveArea_incompatible.SetActive(!isSaveCompatible);

        if (!isSaveCompatible)
		{
            UILabel label = m_subheader_incompatible.GetComponent<UILabel>();
            // Disabling the I2 Localize component keeps it from rewriting the label with its
            // translated term, which would drop the inserted version.
            label.GetComponent<Localize>().enabled = false;
            // The replace works on the label's current text, which holds the template with the
            // {VER} token.
            label.text = label.text.Replace(k_VERSION_REPLACE_TOKEN, remoteVersion);
        }
	}


    #region Events
    public void Event_ButtonPress_CloseX()
	{
        Hide();
        // Clearing the mismatch here ends the flow without resolving it.
        mismatchData = null;
    }

    public void Event_ButtonPress_RetrieveCloudSave()
    {
        // The mismatch is not cleared here, because Event_RetrieveCloudSave_Confirmed_Step2 still
        // needs it after both confirmations.
        Hide();
        GGAnalyticsHelper.SendCloudSaveEvent("retrieve_save", "cloud_save_found");

        string title = ScriptLocalization.Script.RetrieveCloudSave_Header;
        string body = ScriptLocalization.Script.RetrieveCloudSave_Body;
        string confirmButtonText = ScriptLocalization.Script.RetrieveCloudSave_ConfirmButton;

        // Confirming moves to the second confirmation step; cancelling only logs a cancel event,
        // and this modal stays hidden.
        ModalGeneric2ButtonDefinition def = ModalGeneric2ButtonDefinition.Presets.Simple2Button(
                    title,
                    body,
                    confirmButtonText,
                    ScriptLocalization.Script.Button_Cancel,
                    Event_RetrieveCloudSave_Confirmed_Step1,
                    null,
                    Event_RetrieveCloudSave_DialogCancelled1
                    );
        PopupManager.Show(def);
    }

    public void Event_RetrieveCloudSave_Confirmed_Step1()
    {
        GGAnalyticsHelper.SendCloudSaveEvent("retrieve_save_confirm", "cloud_save_found");
        string title = ScriptLocalization.Script.RetrieveCloudSave_Confirmed_Header;
        string body = ScriptLocalization.Script.RetrieveCloudSave_Confirmed_Body;
        string confirmButtonText = ScriptLocalization.Script.Button_Continue;

        // Second confirmation; only its confirm button starts the actual retrieval in Step2.
        ModalGeneric2ButtonDefinition def = ModalGeneric2ButtonDefinition.Presets.Simple2Button(
                    title,
                    body,
                    confirmButtonText,
                    ScriptLocalization.Script.Button_Cancel,
                    Event_RetrieveCloudSave_Confirmed_Step2,
                    null,
                    Event_RetrieveCloudSave_DialogCancelled2
                    );
        PopupManager.Show(def);
    }

    void Event_RetrieveCloudSave_DialogCancelled1()
    {
        GGAnalyticsHelper.SendCloudSaveEvent("retrieve_save_cancel", "cloud_save_found");
    }

    void Event_RetrieveCloudSave_DialogCancelled2()
    {
        GGAnalyticsHelper.SendCloudSaveEvent("retrieve_save_cancel2", "cloud_save_found");
    }

    public void Event_RetrieveCloudSave_Confirmed_Step2()
    {
        // The screen transition covers the game while the link and download run; it is hidden
        // again on both failure paths but left up on success, where ReloadFromSave takes over.
        Game.ShowScreenTransition(string.Empty);
        GGAnalyticsHelper.SendCloudSaveEvent("retrieve_save_confirm2", "cloud_save_found");
        // Linking this device to the remote save's friend tag comes first; the mismatch is
        // resolved with LoadFromRemote only once that link reports success.
        GGServices.GetFriendService().SetAsSecondaryDevice(mismatchData.remoteMetadata.friendTag, delegate (bool success) 
        {
                if (success)
                {
                    Game.Instance.CloudSaveManager.ResolveMismatch(mismatchData, GGCloudSaveMismatch.Action.LoadFromRemote, delegate (bool isSucessfull) 
                    {
                          if (isSucessfull)
                          {
                              GGAnalyticsHelper.SendCloudSaveEvent("retrieve_success", "cloud_save_found");
                              Game.Instance.ReloadFromSave();
                          }
                          else
                          {
                              Game.HideScreenTransition();
                              GGAnalyticsHelper.SendCloudSaveEvent("retrieve_fail", "cloud_save_found");
                              Event_RetrieveCloudSaveFailed();
                          }

                          // Runs after both outcomes of the load, so the mismatch is dropped and
                          // the HUD cloud button redrawn whether or not the reload started.
                          mismatchData = null;
                          HUD_Button_CloudSettings.Instance.RefreshVisualState();
                    });  
                }
                else
                {
                    // When the link fails, cloud saving is also deactivated besides showing the
                    // failure popup.
                    Game.HideScreenTransition();
                    mismatchData = null;
                    Event_RetrieveCloudSaveFailed();
                    Game.Instance.CloudSaveManager.Deactivate();
                    HUD_Button_CloudSettings.Instance.RefreshVisualState();
                }
        });
    }

    public void Event_RetrieveCloudSaveFailed()
	{
        string title = ScriptLocalization.Script.Cloud_Modal_RetrieveSaveFailed_Header;
        string body = ScriptLocalization.Script.Cloud_Modal_RetrieveSaveFailed_Body;
        // Shared failure popup for both retrieval failure paths; it also refreshes the HUD cloud
        // button.
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(title, body));
        HUD_Button_CloudSettings.Instance.RefreshVisualState();
	}

    public void Event_ButtonPress_KeepLocalSave()
    {
        Hide();
        GGAnalyticsHelper.SendCloudSaveEvent("keep_current", "cloud_save_found");

        // Offer upload options
        PopupManager.Show(new CloudSaveMismatchPopupDefinition(CloudSaveMismatchPopupDefinition.Type.LOCAL_CHOICE, mismatchData));
        // The mismatch is passed to the new popup before being cleared here; the other order would
        // hand that popup null.
        mismatchData = null;
        HUD_Button_CloudSettings.Instance.RefreshVisualState();
    }

    public void Event_ButtonPress_CheckForUpdates()
	{
        // Opens the game's store page; nothing else in this modal changes.
        GGUtils.OpenMergeDragonsStorePage();	
	}
    #endregion
}
