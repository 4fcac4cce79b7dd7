/*
 * Shows a cloud save alongside the current game with both app versions, letting the player close
 * or keep the local game. Unlike the other cloud-save modals it is opened by calling Show with the
 * mismatch directly, which stores it, fills the labels and plays the show transition. Keeping the
 * local save passes the stored mismatch to a LOCAL_CHOICE popup and then clears it.
 */
using System;
using UnityEngine;
using I2.Loc;
using BrataRen.Framework.Core.App;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;

public class Modal_CloudSaveVersionIncompatible : MonoBehaviour
{
    public UILabel m_label_dateTime;
    public UILabel m_label_remoteAppVersion;
    public UILabel m_label_localAppVersion;
    public UILabel m_label_starProgress_cloud;
    public UILabel m_label_starProgress_local;
    public UILabel m_label_dragonPowerProgress_cloud;
    public UILabel m_label_dragonPowerProgress_local;
    public UILabel m_label_save_cloudHeader;
    public UILabel m_label_save_localHeader;

    Component_NGUI_UITransition m_transitioner;
    /// <summary>
    /// Set by Show and cleared on close and after keep-local, so those handlers must come after
    /// Show.
    /// </summary>
    GGCloudSaveMismatch mismatchData;

    public void Show(GGCloudSaveMismatch mismatch)
    {
        mismatchData = mismatch;
        RefreshDynamicText();
        // Cached on first Show; Hide relies on this, so Hide before any Show has no transition to
        // use.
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
        int gameStars = mismatchData.localMetadata.stars;
        int gameDragonPower = mismatchData.localMetadata.dragonPower;

        // Day and month are zero-padded with a four-digit year; the time is 24-hour with no
        // leading zero on the hour, so "9:05" or "21:05".
        string cloudDate = mismatchData.remoteMetadata.date.ToString("dd/MM/yyyy");
        string cloudTime = mismatchData.remoteMetadata.date.ToString("H:mm");
        int cloudStars = mismatchData.remoteMetadata.stars;
        int cloudDragonPower = mismatchData.remoteMetadata.dragonPower;

        m_label_dateTime.text = ScriptLocalization.Script.CloudSave_SaveFound_When.Replace("{DATE}", cloudDate);
        m_label_dateTime.text = m_label_dateTime.text.Replace("{TIME}", cloudTime);

        m_label_starProgress_cloud.text = ScriptLocalization.Script.CloudSave_StarProgress.Replace("{STARCOUNT}", cloudStars.ToString());
        m_label_starProgress_local.text = ScriptLocalization.Script.CloudSave_StarProgress.Replace("{STARCOUNT}", gameStars.ToString());

        m_label_dragonPowerProgress_cloud.text = ScriptLocalization.Script.CloudSave_DragonPowerProgress.Replace("{DPCOUNT}", cloudDragonPower.ToString());
        m_label_dragonPowerProgress_local.text = ScriptLocalization.Script.CloudSave_DragonPowerProgress.Replace("{DPCOUNT}", gameDragonPower.ToString());

        m_label_save_localHeader.text = ScriptLocalization.Script.CurrentGame;
        m_label_save_cloudHeader.text = ScriptLocalization.Script.CloudSave;

        // Only a side strictly ahead on both stars and dragon power is tagged; a tie or a split
        // lead leaves both headers plain.
        if (gameStars > cloudStars && gameDragonPower > cloudDragonPower)
        {
            m_label_save_localHeader.text = ScriptLocalization.Script.CurrentGame + " " + ScriptLocalization.Script.CloudSave_SaveFound_MostProgress;
        }
        else if (cloudStars > gameStars && cloudDragonPower > gameDragonPower)
        {
            m_label_save_cloudHeader.text = ScriptLocalization.Script.CloudSave + " " + ScriptLocalization.Script.CloudSave_SaveFound_MostProgress;
        }

        // A null version from either side shows as an empty label.
        m_label_remoteAppVersion.text = mismatchData.remoteMetadata.appVersion ?? "";
        m_label_localAppVersion.text = GGApp.AppVersion ?? "";
    }

    #region Events
    public void Event_ButtonPress_CloseX()
    {
        Hide();
        mismatchData = null;
    }

    public void Event_ButtonPress_KeepLocalSave()
    {
        // Logged under the same "cloud_save_found" source as the found-save modal.
        GGAnalyticsHelper.SendCloudSaveEvent("keep_current", "cloud_save_found");
        Hide();

        // Offer upload options
        PopupManager.Show(new CloudSaveMismatchPopupDefinition(CloudSaveMismatchPopupDefinition.Type.LOCAL_CHOICE, mismatchData));
        // Cleared only after the popup definition has taken the mismatch.
        mismatchData = null;
        HUD_Button_CloudSettings.Instance.RefreshVisualState();
    }
    #endregion
}
