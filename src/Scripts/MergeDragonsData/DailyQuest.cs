/*
 * Holds the in-memory state of the daily quest feature and converts it to and from
 * SaveData_DailyQuest. Loading from save data sets hasFeature to true and rebuilds the active
 * quest only when hasActiveQuest is set. Saving sets hasActiveQuest from whether activeQuestInfo
 * exists and copies the quest's fields flat into the same save object. The refresh time is stored
 * as a UTC file-time number.
 */
using System;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// Memory 中的结构
    /// </summary>
    public class DailyQuest
    {
        /// <summary>
        /// Default for a fresh state; a loaded state replaces it with the saved time.
        /// </summary>
        public DateTime lastRefreshTime = new DateTime(1970, 1, 1);

        public int numOfTimesPlayerEnteredCamp = 0;
        public int numOfQuestsCompleted = 0;
        public bool isEnabled = false;
        public bool hasFeature = false;
        public bool playerHasLookedAtQuest = false;
        /// <summary>
        /// Null means no active quest, and this null check decides hasActiveQuest when saving.
        /// </summary>
        public DailyQuestActiveInfo activeQuestInfo;
        public string previousQuestId = string.Empty;

        /// <summary>
        /// Fresh state with zero counters, features off unless hasFeature is passed, and no active
        /// quest.
        /// </summary>
        public DailyQuest(bool hasFeature)
        {
            this.hasFeature = hasFeature;
        }

        /// <summary>
        /// Sets hasFeature to true without reading the saved hasFeature value.
        /// </summary>
        public DailyQuest(SaveData_DailyQuest saveData)
        {
            hasFeature = true;
            numOfTimesPlayerEnteredCamp = saveData.numOfTimesPlayerEnteredCamp;
            numOfQuestsCompleted = saveData.numOfQuestsCompleted;
            isEnabled = saveData.isEnabled;
            playerHasLookedAtQuest = saveData.playerHasLookedAtQuest;
            // FromFileTimeUtc gives a UTC time; GetSaveDataObject converts it back with
            // ToFileTimeUtc.
            lastRefreshTime = DateTime.FromFileTimeUtc(saveData.lastRefreshTime);
            previousQuestId = saveData.previousQuestId;
            if (saveData.hasActiveQuest)
            {
                activeQuestInfo = new DailyQuestActiveInfo(saveData);
            }
        }

        public SaveData_DailyQuest GetSaveDataObject()
        {
            var saveData = new SaveData_DailyQuest();
            saveData.numOfTimesPlayerEnteredCamp = numOfTimesPlayerEnteredCamp;
            saveData.numOfQuestsCompleted = numOfQuestsCompleted;
            saveData.isEnabled = isEnabled;
            saveData.hasFeature = hasFeature;
            saveData.playerHasLookedAtQuest = playerHasLookedAtQuest;
            saveData.lastRefreshTime = lastRefreshTime.ToFileTimeUtc();
            saveData.previousQuestId = previousQuestId;
            saveData.hasActiveQuest = activeQuestInfo != null;
            // Quest fields are written only when a quest is active; otherwise they keep the save
            // object's defaults.
            if (saveData.hasActiveQuest)
            {
                saveData.questId = activeQuestInfo.questId;
                saveData.questTextKey = activeQuestInfo.questTextKey;
                saveData.requestedItemId = activeQuestInfo.requestedItemId;
                saveData.requestedItemCount = activeQuestInfo.requestedItemCount;
                saveData.collectedItemCount = activeQuestInfo.collectedItemCount;
                saveData.rewardedItemId = activeQuestInfo.rewardedItemId;
                saveData.rewardItemCount = activeQuestInfo.rewardItemCount;
                saveData.bonusChance = activeQuestInfo.bonusChance;
                saveData.bonusItemId = activeQuestInfo.bonusItemId;
                saveData.bonusItemCount = activeQuestInfo.bonusItemCount;
            }

            return saveData;
        }

        public override string ToString()
        {
            return
                $"NumOfTimesPlayerEnteredCamp: {numOfTimesPlayerEnteredCamp}, NumOfQuestsCompleted: {numOfQuestsCompleted}, IsEnabled: {isEnabled}, PlayerHasLookedAtQuest: {playerHasLookedAtQuest}, LastRefreshTime: {lastRefreshTime}, ActiveQuestInfo: {activeQuestInfo}, PreviousQuestId: {previousQuestId}";
        }
    }
}
