using UnityEngine;

/// <summary>
/// NGUI component for the daily quest piece shown by Kala the otter.
/// </summary>
public class Component_NGUI_DailyQuest_Progress : MonoBehaviour
{
    public GameObject giveNowButton;        /// Button to collect daily item request from camp.
    public UILabel progressLabel;           /// Progress tracker for display.
    public UISprite progressSprite;         /// Progress tracker for the fill in the amount bar.
    public Component_NGUI_DrawnObjectIcon itemIcon;   /// The graphical display of what items are being requested. Deactivated upon completion.
    public GameObject doneCheckmark;        /// Checkmark for when the player is done.
    public UILabel pipCount;                /// Number of the item the player has in the camp

    public int initialProgressFillWidth;    /// Initial width of the progressBar at 0/X, as an int.

    private DrawnObject requestedItemIcon;  /// Animation of the item being requested.

    /// <summary>
    /// Sets the 3D icon to present to the player. This also sets the button to
    /// be disabled when the player is done.
    /// </summary>
    /// <param name="itemId">Identifier of the item being requested.</param>
    public void SetItemIcon(string itemId)
    {
        // A completed quest shows only the checkmark, and no icon is created.
        if (Game.Instance.DailyQuestManager.IsCompleted())
        {
            ShowCheckmarkIcon();
            return;
        }

        requestedItemIcon = DrawnObject.CreateIcon_ForNGUI(itemId, itemIcon);
        // Every 2D collider on the icon is turned off, so it takes no part in hits.
        Collider2D[] components = requestedItemIcon.gameObject.GetComponentsInChildren<Collider2D>();
        foreach (Collider2D collider in components)
        {
            collider.enabled = false;
        }

        doneCheckmark.SetActive(false);
    }

    /// <summary>
    /// Updates the progress of the obtained items being requested.
    /// </summary>
    /// <param name="current">Number of items obtained thus far.</param>
    /// <param name="requested">Number of items requested.</param>
    public void SetProgress(int current, int requested)
    {
        // Only an exact match counts as complete. A count above the target shows as plain
        // progress, for example "5/3".
        if (current == requested)
        {
            // Render a compliment to the user, and mark them as complete.
            progressLabel.text = I2.Loc.ScriptLocalization.Script.Daily_Quest_Complete;
            ShowCheckmarkIcon();
        }
        else
        {
            // Quest is not yet complete. Display the typical progress report.
            progressLabel.text = string.Format("{0}/{1}", current, requested);
        }

        // Update the fill bar progress proportionally.
        progressSprite.width = Mathf.FloorToInt((current / (float)requested) * initialProgressFillWidth);
    }
    
    /// <summary>
    /// Toggle the visibility of the Give button.
    /// </summary>
    /// <param name="isShown">Flag to determine the new state of the button.</param>
    public void ToggleGiveButton(bool isShown)
    {
        giveNowButton.SetActive(isShown);
        if (isShown)
        {
            // This shows the lesser of camp stock and remaining need, for example 7 in camp with 4
            // left shows 4.
            int numThatCanBeTurnedIn = Mathf.Min(Game.Instance.DailyQuestManager.GetCountOfRequestedItemAvailableInCamp(), Game.Instance.DailyQuestManager.GetRemainingItemCount());
            pipCount.text = numThatCanBeTurnedIn.ToString();
        }
    }

    /// <summary>
    /// Gives requested items to Kala.
    /// </summary>
    public void OnClickGiveNow()
    {
        Game.Instance.DailyQuestManager.CollectAvailableItemsFromCamp();
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Kala_TapGiveButton);
    }

    // <summary>
    // Shows the green checkmark when the quest is complete.
    // </summary>
    void ShowCheckmarkIcon()
    {
        // Destroy the request icon asap to avoid hanging audio if possible.
        if (requestedItemIcon.IsNotNull() && requestedItemIcon.Verify())
        {
            requestedItemIcon.DestroyDrawnObject_UI_Icon();
        }

        // The icon slot is hidden even when no drawn object was made.
        itemIcon.gameObject.SetActive(false);
        doneCheckmark.SetActive(true);
    }
}
