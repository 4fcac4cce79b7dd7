using BrataRen.MergeDragons;

// The daily quest's saved state (see DailyQuest.GetSaveDataObject); sync keys: SyncData_DailyQuest.Keys.
public class SaveData_DailyQuest : ISyncObject
{
    public int numOfTimesPlayerEnteredCamp;
    public int numOfQuestsCompleted;
    public bool isEnabled;
    public bool hasFeature;
    public bool playerHasLookedAtQuest;
    public long lastRefreshTime;
    public string previousQuestId = string.Empty;
    public bool hasActiveQuest;
    public string questId = string.Empty;
    public string questTextKey = string.Empty;
    public string requestedItemId = string.Empty;
    public int requestedItemCount;
    public int collectedItemCount;
    public string rewardedItemId = string.Empty;
    public int rewardItemCount;
    public float bonusChance;
    public string bonusItemId = string.Empty;
    public int bonusItemCount;

    #region Save/Load stuff

    public SaveData_DailyQuest() { }
    public SaveData_DailyQuest(GGBinaryReader r) { Read(r); }
    public SaveData_DailyQuest(SyncData_DailyQuest syncData) { Import(syncData); }

    public const int Format = 1;

    public GGSyncObject Export()
    {
        var syncData = new SyncData_DailyQuest();
        syncData.SetValue((int)SyncData_DailyQuest.Keys.NumOfTimesPlayerEnteredCamp, numOfTimesPlayerEnteredCamp);
        syncData.SetValue((int)SyncData_DailyQuest.Keys.NumOfQuestsCompleted, numOfQuestsCompleted);
        syncData.SetValue((int)SyncData_DailyQuest.Keys.IsEnabled, isEnabled);
        syncData.SetValue((int)SyncData_DailyQuest.Keys.HasFeature, hasFeature);
        syncData.SetValue((int)SyncData_DailyQuest.Keys.PlayerHasLookedAtQuest, playerHasLookedAtQuest);
        syncData.SetValue((int)SyncData_DailyQuest.Keys.LastRefreshTime, lastRefreshTime.ToString());
        syncData.SetValue((int)SyncData_DailyQuest.Keys.PreviousQuestId, previousQuestId ?? string.Empty);
        syncData.SetValue((int)SyncData_DailyQuest.Keys.HasActiveQuest, hasActiveQuest);
        syncData.SetValue((int)SyncData_DailyQuest.Keys.QuestId, questId ?? string.Empty);
        syncData.SetValue((int)SyncData_DailyQuest.Keys.QuestTextKey, questTextKey ?? string.Empty);
        syncData.SetValue((int)SyncData_DailyQuest.Keys.RequestedItemId, requestedItemId ?? string.Empty);
        syncData.SetValue((int)SyncData_DailyQuest.Keys.RequestedItemCount, requestedItemCount);
        syncData.SetValue((int)SyncData_DailyQuest.Keys.CollectedItemCount, collectedItemCount);
        syncData.SetValue((int)SyncData_DailyQuest.Keys.RewardedItemId, rewardedItemId ?? string.Empty);
        syncData.SetValue((int)SyncData_DailyQuest.Keys.RewardItemCount, rewardItemCount);
        syncData.SetValue((int)SyncData_DailyQuest.Keys.BonusChance, bonusChance);
        syncData.SetValue((int)SyncData_DailyQuest.Keys.BonusItemId, bonusItemId ?? string.Empty);
        syncData.SetValue((int)SyncData_DailyQuest.Keys.BonusItemCount, bonusItemCount);
        return syncData;
    }

    public void Import(GGSyncObject syncData)
    {
        if (syncData.ContainsKey((int)SyncData_DailyQuest.Keys.NumOfTimesPlayerEnteredCamp)) numOfTimesPlayerEnteredCamp = syncData.GetInt((int)SyncData_DailyQuest.Keys.NumOfTimesPlayerEnteredCamp);
        if (syncData.ContainsKey((int)SyncData_DailyQuest.Keys.NumOfQuestsCompleted)) numOfQuestsCompleted = syncData.GetInt((int)SyncData_DailyQuest.Keys.NumOfQuestsCompleted);
        if (syncData.ContainsKey((int)SyncData_DailyQuest.Keys.IsEnabled)) isEnabled = syncData.GetBool((int)SyncData_DailyQuest.Keys.IsEnabled);
        if (syncData.ContainsKey((int)SyncData_DailyQuest.Keys.HasFeature)) hasFeature = syncData.GetBool((int)SyncData_DailyQuest.Keys.HasFeature);
        if (syncData.ContainsKey((int)SyncData_DailyQuest.Keys.PlayerHasLookedAtQuest)) playerHasLookedAtQuest = syncData.GetBool((int)SyncData_DailyQuest.Keys.PlayerHasLookedAtQuest);
        if (syncData.ContainsKey((int)SyncData_DailyQuest.Keys.LastRefreshTime)) lastRefreshTime = syncData.GetLong((int)SyncData_DailyQuest.Keys.LastRefreshTime);
        if (syncData.ContainsKey((int)SyncData_DailyQuest.Keys.PreviousQuestId)) previousQuestId = syncData.GetString((int)SyncData_DailyQuest.Keys.PreviousQuestId);
        if (syncData.ContainsKey((int)SyncData_DailyQuest.Keys.HasActiveQuest)) hasActiveQuest = syncData.GetBool((int)SyncData_DailyQuest.Keys.HasActiveQuest);
        if (syncData.ContainsKey((int)SyncData_DailyQuest.Keys.QuestId)) questId = syncData.GetString((int)SyncData_DailyQuest.Keys.QuestId);
        if (syncData.ContainsKey((int)SyncData_DailyQuest.Keys.QuestTextKey)) questTextKey = syncData.GetString((int)SyncData_DailyQuest.Keys.QuestTextKey);
        if (syncData.ContainsKey((int)SyncData_DailyQuest.Keys.RequestedItemId)) requestedItemId = syncData.GetString((int)SyncData_DailyQuest.Keys.RequestedItemId);
        if (syncData.ContainsKey((int)SyncData_DailyQuest.Keys.RequestedItemCount)) requestedItemCount = syncData.GetInt((int)SyncData_DailyQuest.Keys.RequestedItemCount);
        if (syncData.ContainsKey((int)SyncData_DailyQuest.Keys.CollectedItemCount)) collectedItemCount = syncData.GetInt((int)SyncData_DailyQuest.Keys.CollectedItemCount);
        if (syncData.ContainsKey((int)SyncData_DailyQuest.Keys.RewardedItemId)) rewardedItemId = syncData.GetString((int)SyncData_DailyQuest.Keys.RewardedItemId);
        if (syncData.ContainsKey((int)SyncData_DailyQuest.Keys.RewardItemCount)) rewardItemCount = syncData.GetInt((int)SyncData_DailyQuest.Keys.RewardItemCount);
        if (syncData.ContainsKey((int)SyncData_DailyQuest.Keys.BonusChance)) bonusChance = syncData.GetFloat((int)SyncData_DailyQuest.Keys.BonusChance);
        if (syncData.ContainsKey((int)SyncData_DailyQuest.Keys.BonusItemId)) bonusItemId = syncData.GetString((int)SyncData_DailyQuest.Keys.BonusItemId);
        if (syncData.ContainsKey((int)SyncData_DailyQuest.Keys.BonusItemCount)) bonusItemCount = syncData.GetInt((int)SyncData_DailyQuest.Keys.BonusItemCount);
    }

    #endregion

    #region Binary Serialization

    public void Write(GGBinaryWriter w)
    {
        // changelog:
        // format 1: initial.
        w.Write(Format);
        w.Write(numOfTimesPlayerEnteredCamp);
        w.Write(numOfQuestsCompleted);
        w.Write(isEnabled);
        w.Write(hasFeature);
        w.Write(playerHasLookedAtQuest);
        w.Write(lastRefreshTime);
        w.Write(previousQuestId ?? string.Empty);
        w.Write(hasActiveQuest);
        w.Write(questId ?? string.Empty);
        w.Write(questTextKey ?? string.Empty);
        w.Write(requestedItemId ?? string.Empty);
        w.Write(requestedItemCount);
        w.Write(collectedItemCount);
        w.Write(rewardedItemId ?? string.Empty);
        w.Write(rewardItemCount);
        w.Write(bonusChance);
        w.Write(bonusItemId ?? string.Empty);
        w.Write(bonusItemCount);
    }

    public void Read(GGBinaryReader r)
    {
        int format = r.Read<int>();
        if (format >= 1)
        {
            numOfTimesPlayerEnteredCamp = r.Read<int>();
            numOfQuestsCompleted = r.Read<int>();
            isEnabled = r.Read<bool>();
            hasFeature = r.Read<bool>();
            playerHasLookedAtQuest = r.Read<bool>();
            lastRefreshTime = r.Read<long>();
            previousQuestId = r.Read<string>();
            hasActiveQuest = r.Read<bool>();
            questId = r.Read<string>();
            questTextKey = r.Read<string>();
            requestedItemId = r.Read<string>();
            requestedItemCount = r.Read<int>();
            collectedItemCount = r.Read<int>();
            rewardedItemId = r.Read<string>();
            rewardItemCount = r.Read<int>();
            bonusChance = r.Read<float>();
            bonusItemId = r.Read<string>();
            bonusItemCount = r.Read<int>();
        }
        else
        {
            GuiManager.ErrorMessage("Unsupported save format (" + format + ") when loading: " + this);
        }
    }

    #endregion
}
