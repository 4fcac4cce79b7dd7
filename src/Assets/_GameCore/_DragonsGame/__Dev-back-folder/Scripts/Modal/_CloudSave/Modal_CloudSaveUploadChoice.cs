/*
 * Offers a player who kept the local game the choice of uploading it over the cloud save or
 * leaving it local. InitFromDefinition stores the mismatch from the popup definition; keeping
 * local resolves it at once with KeepLocalAndDisconnect, while uploading goes through a
 * confirmation popup, takes over the Facebook link, then resolves it by overriding the remote
 * save. Each upload outcome ends in a one-button popup and a refresh of the HUD cloud button.
 */
using System;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Components;
using BrataRen.MergeDragons.UI;
using UnityEngine;

public class Modal_CloudSaveUploadChoice : MonoBehaviour, IModalDialog
{
    Component_NGUI_UITransition _transitioner;
    /// <summary>
    /// Read by both resolve paths, so InitFromDefinition must set it before either button is used.
    /// </summary>
    GGCloudSaveMismatch _mismatchData;

    public void InitFromDefinition(ModalDialogDefinition definition)
    {
        // Cached on first use; Hide relies on it, so InitFromDefinition must run first.
        if (_transitioner == null)
		{
            _transitioner = GetComponent<Component_NGUI_UITransition>();
		}
        _transitioner.Show();
        // Null when the definition is not a CloudSaveMismatchPopupDefinition.
        _mismatchData = (definition as CloudSaveMismatchPopupDefinition)?.Mismatch;
    }

    public void Hide()
	{
        _transitioner.Hide();
    }

    #region Events
    public void Event_ButtonPress_CloseX()
	{
        Hide();
    }

    public void Event_ButtonPress_KeepLocal()
    {
        Hide();
        GGAnalyticsHelper.SendCloudSaveEvent("dont_upload", "cloud_upload_choice");
        // No completion callback is passed, so this path shows no popup for the outcome.
        Game.Instance.CloudSaveManager.ResolveMismatch(_mismatchData, GGCloudSaveMismatch.Action.KeepLocalAndDisconnect);
        _mismatchData = null;
        HUD_Button_CloudSettings.Instance.RefreshVisualState();
    }

    public void Event_ButtonPress_Upload()
	{
        // Unlike keep-local, this modal is not hidden here, and the mismatch is kept for
        // Event_InitiateUploadNow.
        GGAnalyticsHelper.SendCloudSaveEvent("upload_save", "cloud_upload_choice");
        string title = "Upload";
        string body = "Your current game will be now be uploaded to the cloud.";
        string confirmButtonText = "Upload Now";

        ModalGeneric2ButtonDefinition def = ModalGeneric2ButtonDefinition.Presets.Simple2Button(
                    title,
                    body,
                    confirmButtonText,
                    I2.Loc.ScriptLocalization.Script.Button_Cancel,
                    Event_InitiateUploadNow,
                    null,
                    Event_UploadConfirmation_DialogCancelled
                    );
        PopupManager.Show(def);
    }

    void Event_UploadConfirmation_DialogCancelled()
    {
        GGAnalyticsHelper.SendCloudSaveEvent("upload_save_cancel", "cloud_upload_choice");
    }

    public void Event_InitiateUploadNow()
    {
        GGAnalyticsHelper.SendCloudSaveEvent("upload_save_confirm", "cloud_upload_choice");
        // The mismatch is resolved only once the link takeover reports success; the override
        // result then picks the success or failure popup.
        GGServices.GetFriendService().HijackFacebookLink(delegate (bool hijacked) 
        {
                if (hijacked)
                {
                    Game.Instance.CloudSaveManager.ResolveMismatch(_mismatchData, GGCloudSaveMismatch.Action.OverrideRemoteWithLocal, delegate (bool success) 
                    { 
                            if (success)
                            {
                                Event_UploadSuccessful();
                            }
                            else
                            {
                                Event_UploadFailed();
                            }
                    });
                }
                else
                {
                    //unexpected error, close connection
                    Game.Instance.CloudSaveManager.Deactivate();
                    // The same failure popup serves both a failed link takeover and a failed
                    // override.
                    Event_UploadFailed();
                }
        });
    }

    public void Event_UploadSuccessful()
    {
        string title = "Success!";
        string body = "Your current game is now in the cloud and available for playing on other devices.";
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(title, body));
        HUD_Button_CloudSettings.Instance.RefreshVisualState();
    }

    public void Event_UploadFailed()
    {
        string title = "Whoops!";
        string body = "Upload failed for some reason. Cloud save will not be used for now. Try again later.";
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(title, body));
        HUD_Button_CloudSettings.Instance.RefreshVisualState();
    }

    #endregion
}
