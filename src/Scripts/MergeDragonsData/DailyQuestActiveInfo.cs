/*
 * Holds one active daily quest. A new quest is rolled from a DailyQuestData row, with a random
 * requested count and random reward and bonus items. A saved quest is restored field by field.
 * Only the first constructor draws random values, so a restored quest keeps the values it was
 * saved with.
 */
using UnityEngine;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// DailyQuest 的 Active 组成部分
    /// </summary>
    public class DailyQuestActiveInfo
    {
        public string questId;
        public string questTextKey;
        public string requestedItemId;
        public int requestedItemCount;
        //before the user completes the quest, this should be hidden.
        public int collectedItemCount;
        //in case requested ItemId is currency, we can use the lootTable to show a different icon at the UI.
        public string rewardedItemId;
        public int rewardItemCount;
        //chance that user gets a bonus reward of bonusItemId amount.
        public float bonusChance;
        public string bonusItemId;
        public int bonusItemCount;

        /// <summary>
        /// Rolls a new quest; collectedItemCount starts at zero.
        /// </summary>
        public DailyQuestActiveInfo(DailyQuestData data, string questTextKey)
        {
            this.questTextKey = questTextKey;
            questId = data.questId;
            requestedItemId = data.requestedItemId;
            requestedItemCount = data.requestItemCount.Random();
            rewardedItemId = GetRandomLootItem(data.rewardLootTable);
            rewardItemCount = data.rewardItemCount;
            // Scales the chance by 100, so 0.25 becomes 25; the save constructor copies the stored
            // value without scaling, so it stays scaled.
            bonusChance = data.bonusChance * 100;
            // With no bonus table the reward table is used, so the bonus may be drawn from the
            // same items as the reward.
            bonusItemId = GetRandomLootItem(data.bonusLootTable != null ? data.bonusLootTable : data.rewardLootTable);
            bonusItemCount = data.bonusItemCount;
        }

        public DailyQuestActiveInfo(SaveData_DailyQuest saveData)
        {
            questId = saveData.questId;
            questTextKey = saveData.questTextKey;
            requestedItemId = saveData.requestedItemId;
            requestedItemCount = saveData.requestedItemCount;
            collectedItemCount = saveData.collectedItemCount;
            rewardedItemId = saveData.rewardedItemId;
            rewardItemCount = saveData.rewardItemCount;
            bonusChance = saveData.bonusChance;
            bonusItemId = saveData.bonusItemId;
            bonusItemCount = saveData.bonusItemCount;
        }

        public override string ToString()
        {
            return
                $"QuestId: {questId}, QuestTextKey: {questTextKey}, RequestedItemId: {requestedItemId}, RequestedItemCount: {requestedItemCount}, CollectedItemCount: {collectedItemCount}, RewardedItemId: {rewardedItemId}, RewardItemCount: {rewardItemCount}, BonusChance: {bonusChance}, BonusItemId: {bonusItemId}, BonusItemCount: {bonusItemCount}";
        }

        /// <summary>
        /// Unity's integer Random.Range excludes its upper bound, so any index from 0 to Count - 1
        /// can be drawn.
        /// </summary>
        private string GetRandomLootItem(LootTable lootTable)
        {
            var allLoots = lootTable.GetAllLoots();
            return allLoots[Random.Range(0, allLoots.Count)];
        }
    }
}
