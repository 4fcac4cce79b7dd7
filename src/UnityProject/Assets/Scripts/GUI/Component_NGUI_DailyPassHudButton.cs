/*
 * Handles the HUD button that collects the daily free pass. It finds the button through whichever
 * UI handler matches the current scene.
 */
using UnityEngine;
using BrataRen.MergeDragons;

/// <summary>
/// Controls button to collect daily free pass.
/// </summary>
public class Component_NGUI_DailyPassHudButton : MonoBehaviour
{
    static public GameObject DailyPassButtonObj
    {
        get
        {
            if (Game.InWorld)
            {
                return Singleton<WorldMap_UIEventHandler>.Instance.DailyPassHudButton;
            }
            else if (Game.InLevelOrHome)
            {
                return Singleton<InLevel_UIEventHandler>.Instance.DailyPassHudButton;
            }
            // Returns null when the game is neither on the world map nor in a level or home.
            return null;
        }
    }

    public void Pressed()
    {
        DailyPass.ShowDailyGemsCollectedDialogAndTryGiveGems();
        // Refreshes the HUD button layout after the gem attempt.
        Singleton<HUDButtonSpotManager>.Instance.UpdateButtonVisibility();
    }
    public void Show()
    {
    }
}
