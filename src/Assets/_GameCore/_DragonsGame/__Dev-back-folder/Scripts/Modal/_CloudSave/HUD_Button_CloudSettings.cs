using BrataRen.MergeDragons.UI;
using UnityEngine;

/// <summary>
/// The world map's and the camp's cloud save button: shows whether cloud saving is on, and a busy mark while it
/// syncs; a tap opens the cloud save settings.
/// </summary>
public class HUD_Button_CloudSettings : Singleton<HUD_Button_CloudSettings>
{
    public GameObject Icon_Connected;
    public GameObject Icon_NotConnected;
    public GameObject Icon_Syncing;

    void Start()
    {
        RefreshVisualState();
    }

    public void Event_Pressed()
    {
        PopupManager.Show(ModalDialogDefinition.Create("ModalCloudSaveSettings").SetExternalTapClose(false));
    }

    public void RefreshVisualState()
    {
        var cloudSave = Game.Instance != null ? Game.Instance.CloudSaveManager : null;
        bool connected = cloudSave != null && cloudSave.isActive;
        if (Icon_Connected != null)
        {
            Icon_Connected.SetActive(connected);
        }
        if (Icon_NotConnected != null)
        {
            Icon_NotConnected.SetActive(!connected);
        }
        if (Icon_Syncing != null)
        {
            Icon_Syncing.SetActive(cloudSave != null && cloudSave.isSyncing);
        }
    }
}
