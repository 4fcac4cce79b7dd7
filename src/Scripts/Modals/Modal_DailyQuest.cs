/*
 * Fills the daily quest giver popup from DailyQuestManager: the requested item with its progress,
 * the reward, the bonus chance and the remaining time. Show reads everything once, shows the
 * transition and then notifies the manager that the popup opened. The give and collect buttons
 * only forward to the manager.
 */
using BrataRen.MergeDragons;
using I2.Loc;
using UnityEngine;


public class Modal_DailyQuest : MonoBehaviour
{
    public UILabel questTextLabel;
    // ReSharper disable once InconsistentNaming
    public UILabel requestedItemNameLabel, requestedItemLevelLabel;
    public Component_NGUI_DrawnObjectIcon requestedItemIcon;
    public UILabel requestedItemCountLabel, requestedItemProgressLabel;
    public UISprite requestedItemProgressBarImage;
    public UIButton giveNowButton;
    // ReSharper disable once InconsistentNaming
    public UILabel rewardItemNameLabel, rewardItemLevelLabel;
    public Component_NGUI_DrawnObjectIcon rewardItemIcon;
    public UILabel rewardItemCountLabel, bonusChanceLabel;
    public UILabel kalaHelpCountLabel;
    public GameObject timeRemainingContainer;
    public UILabel timeRemainingLabel;
    public UIButton collectRewardButton;
    /// <summary>
    /// Full pixel width of the progress bar at 100% completion.
    /// </summary>
    public int initialProgressBarSize;
    public Component_NGUI_UITransition transition;

    private DailyQuestManager questManager { get { return Game.Instance.DailyQuestManager; } }

	public void Show()
	{
        var requestItemDefinition = questManager.GetRequestedItemDefinition();
        var rewardItemDefinition = questManager.GetRewardItemDefinition();
        // Records an exception and shows nothing when either item definition is missing, because
        // the labels and icons below depend on both.
        if (requestItemDefinition == null || rewardItemDefinition == null)
        {
            Globals.RecordException("KalaItemException", "Kala's trying to show an object with no data");
            return;
        }
		questTextLabel.text = ScriptLocalization.Get(questManager.GetQuestText());

		requestedItemNameLabel.text = questManager.GetRequestedItemName();
        // Levels appear in parentheses after the name, and are left blank for items without a
        // visible level.
        requestedItemLevelLabel.text = (requestItemDefinition.HasVisibleLevel) ? ("(" + requestItemDefinition.GetVisibleLevelText() + ")") : string.Empty;
        requestedItemCountLabel.text = "x" + questManager.GetRequestItemCount();
        SetProgressLabel();
        // The width scales with collected/requested and is floored. With a full width of 200, 3 of
        // 5 collected gives FloorToInt(200 * 0.6) = 120.
        requestedItemProgressBarImage.width = Mathf.FloorToInt(initialProgressBarSize * ((float)questManager.GetCollectedItemCount() / (float)questManager.GetRequestItemCount()));
        // The give-now button appears only when at least one requested item is available in camp.
        giveNowButton.gameObject.SetActive(questManager.GetCountOfRequestedItemAvailableInCamp() > 0);

		rewardItemNameLabel.text = questManager.GetRewardItemName();
        rewardItemLevelLabel.text = (rewardItemDefinition.HasVisibleLevel) ? ("(" + rewardItemDefinition.GetVisibleLevelText() + ")") : string.Empty;
        rewardItemCountLabel.text = "x" + questManager.GetRewardItemCount();
        bonusChanceLabel.text = questManager.GetBonusChance() + "%";

        kalaHelpCountLabel.text = string.Format(ScriptLocalization.Script.Daily_Quest__Giver_UI_YourHelp, questManager.GetNumOfHelp());
        // The countdown and the collect-reward button are mutually exclusive, and both follow
        // ShouldShowCompleteQuestButton.
        timeRemainingContainer.SetActive(!questManager.ShouldShowCompleteQuestButton());
        collectRewardButton.gameObject.SetActive(questManager.ShouldShowCompleteQuestButton());
        timeRemainingLabel.text = string.Format(ScriptLocalization.Script.Daily_Quest__Giver_UI_TimeLeft, questManager.GetTimeRemainingFormatted());


        DrawnObject.CreateIcon_ForNGUI(questManager.GetRequestItemPrefab(), requestedItemIcon);
        DrawnObject.CreateIcon_ForNGUI(questManager.GetRewardItemPrefab(), rewardItemIcon);
        transition.Show();
        questManager.OnQuestPopupOpen();
    }

    private void SetProgressLabel()
    {

        // A completed quest shows the localized "complete" text instead of a count such as "3/5".
        if (questManager.IsCompleted())
        {
            requestedItemProgressLabel.text = ScriptLocalization.Script.Daily_Quest_Complete;
        }
        else
        {
            requestedItemProgressLabel.text = questManager.GetCollectedItemCount() + "/" + questManager.GetRequestItemCount();
        }
    }

    public void Hide()
    {
        transition.Hide();
    }

    /// <summary>
    /// Neither button handler refreshes the labels on this popup.
    /// </summary>
    public void OnGiveNow()
    {
        Game.Instance.DailyQuestManager.CollectAvailableItemsFromCamp();
	}

    public void OnCollectReward()
    {
        Game.Instance.DailyQuestManager.CompleteQuest();
    }
}
