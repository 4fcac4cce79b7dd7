/*
 * Keys for daily quest counters and flags and for the active quest's items, counts and bonus.
 */
using BrataRen.MergeDragons;

public class SyncData_DailyQuest: GGSyncObject
{
	public enum Keys
	{
		NumOfTimesPlayerEnteredCamp,
		NumOfQuestsCompleted,
		IsEnabled,
		HasFeature,
		PlayerHasLookedAtQuest,

		/// <summary>
		/// LastRefreshTime is 5, coming after the five counters and flags above it.
		/// </summary>
		LastRefreshTime,
		PreviousQuestId,
		HasActiveQuest,
		QuestId,
		QuestTextKey,
		RequestedItemId,
		RequestedItemCount,
		CollectedItemCount,
		RewardedItemId,
		RewardItemCount,
		BonusChance,
		BonusItemId,
		BonusItemCount,
	}
}
