using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// Kala's daily quest: once a day a quest is drawn from the "_Data_DailyQuests" sheet (by weight, among the quests
    /// whose level range holds the player's stars, not the previous one); the player hands in the requested objects
    /// from the camp and, once all are in, collects the reward (and maybe the bonus). The feature opens after the
    /// player has entered the camp k_campEntriesToEnable times.
    /// </summary>
    public class DailyQuestManager
    {
        public const int k_campEntriesToEnable = 3;
        public static readonly TimeSpan k_questDuration = TimeSpan.FromDays(1);

        private readonly List<DailyQuestData> m_quests = new List<DailyQuestData>();
        private readonly DailyQuest m_dailyQuest;

        public DailyQuestManager(ExcelTextDatabase database) : this(database, null) { }

        public DailyQuestManager(ExcelTextDatabase database, SaveData_DailyQuest saveData)
        {
            foreach (ExcelRow row in database.Rows)
            {
                if (row["Quest ID"].HasValue) m_quests.Add(new DailyQuestData(row));
            }
            m_dailyQuest = saveData != null ? new DailyQuest(saveData) : new DailyQuest(true);
        }

        public SaveData_DailyQuest GetSaveDataObject()
        {
            return m_dailyQuest.GetSaveDataObject();
        }

        private DailyQuestActiveInfo Active { get { return m_dailyQuest.activeQuestInfo; } }

        #region State

        public bool IsEnabled() { return m_dailyQuest.hasFeature && m_dailyQuest.isEnabled; }
        public bool HasQuest() { return IsEnabled() && Active != null; }
        public bool IsCompleted() { return Active != null && Active.collectedItemCount >= Active.requestedItemCount; }
        public bool ShouldShowCompleteQuestButton() { return IsCompleted(); }
        public int GetNumOfHelp() { return m_dailyQuest.numOfQuestsCompleted; }

        public TimeSpan GetTimeRemaining()
        {
            TimeSpan left = m_dailyQuest.lastRefreshTime + k_questDuration - DateTime.UtcNow;
            return left > TimeSpan.Zero ? left : TimeSpan.Zero;
        }

        public string GetTimeRemainingFormatted()
        {
            return Timer.GetDisplayString((float)GetTimeRemaining().TotalSeconds, false, 2);
        }

        #endregion

        #region Quest data

        public string GetQuestText() { return Active != null ? Active.questTextKey : string.Empty; }
        public string GetRequestItemPrefab() { return Active != null ? Active.requestedItemId : string.Empty; }
        public string GetRewardItemPrefab() { return Active != null ? Active.rewardedItemId : string.Empty; }
        public int GetRequestItemCount() { return Active != null ? Active.requestedItemCount : 0; }
        public int GetCollectedItemCount() { return Active != null ? Active.collectedItemCount : 0; }
        public int GetRemainingItemCount() { return Math.Max(0, GetRequestItemCount() - GetCollectedItemCount()); }
        public int GetRewardItemCount() { return Active != null ? Active.rewardItemCount : 0; }
        public float GetBonusChance() { return Active != null ? Active.bonusChance : 0f; }

        private static MatchObjectDefinition FindDefinition(string prefab)
        {
            MatchObjectDefinition def;
            return !string.IsNullOrEmpty(prefab) && MatchObjectDefinition.Definitions.TryGetValue(prefab, out def) ? def : null;
        }

        public MatchObjectDefinition GetRequestedItemDefinition() { return FindDefinition(GetRequestItemPrefab()); }
        public MatchObjectDefinition GetRewardItemDefinition() { return FindDefinition(GetRewardItemPrefab()); }

        public string GetRequestedItemName()
        {
            MatchObjectDefinition def = GetRequestedItemDefinition();
            return def != null ? def.Name : string.Empty;
        }

        public string GetRewardItemName()
        {
            MatchObjectDefinition def = GetRewardItemDefinition();
            return def != null ? def.Name : string.Empty;
        }

        #endregion

        #region Camp

        // Called when the camp has loaded. Opens the feature after enough visits and draws a new quest when the day is over;
        // Kala's shop gets its new stock with the new quest (else the stock saved with the day's quest).
        public void OnEnterCamp(bool shipIsMissing)
        {
            if (!m_dailyQuest.hasFeature) return;
            m_dailyQuest.numOfTimesPlayerEnteredCamp++;
            if (!m_dailyQuest.isEnabled && m_dailyQuest.numOfTimesPlayerEnteredCamp >= k_campEntriesToEnable)
                m_dailyQuest.isEnabled = true;
            if (!m_dailyQuest.isEnabled) return;

            if (GetTimeRemaining() <= TimeSpan.Zero)
            {
                StartNewQuest();
                Component_NGUI_TimedShopMenu.GenerateItemsForSmartTimedShop();
            }
            else if (Component_NGUI_TimedShopMenu.smartTimedShopIds.Count == 0)
                Component_NGUI_TimedShopMenu.LoadItemsForSmartTimedShopFromSave();

            if (shipIsMissing && Active != null)
                DrawnObject.CreateInFreeCell("Kala_Ship", PrefabDB.GetPrefab("ParticleRoot_EarthImpact"));
        }

        private void StartNewQuest()
        {
            int stars = LevelDataManager.TotalStarsEarned;
            List<DailyQuestData> candidates = m_quests.Where(q => (q.levelRange == null || q.levelRange.Contains(stars))
                                                                  && q.questId != m_dailyQuest.previousQuestId
                                                                  && FindDefinition(q.requestedItemId) != null).ToList();
            if (candidates.Count == 0) candidates = m_quests.Where(q => FindDefinition(q.requestedItemId) != null).ToList();
            m_dailyQuest.lastRefreshTime = DateTime.UtcNow;
            m_dailyQuest.playerHasLookedAtQuest = false;
            if (candidates.Count == 0)
            {
                m_dailyQuest.activeQuestInfo = null;
                return;
            }

            var bag = new ChanceBag<DailyQuestData>();
            foreach (DailyQuestData quest in candidates) bag.Add(quest, Math.Max(1, quest.weight));
            DailyQuestData chosen = bag.Random();
            m_dailyQuest.activeQuestInfo = new DailyQuestActiveInfo(chosen, "Daily_Quest_Text_" + chosen.questId);
            m_dailyQuest.previousQuestId = chosen.questId;
        }

        // The requested objects now standing in the camp (objects being carried or in use don't count).
        private List<DrawnObject> GetRequestedObjectsInCamp()
        {
            MatchObjectDefinition def = GetRequestedItemDefinition();
            List<DrawnObject> objects;
            if (def == null || !Game.InAHomeArea || !DrawnObject.DrawnObjectLists.TryGetValue(def, out objects)) return new List<DrawnObject>();
            return objects.Where(o => o != null).ToList();
        }

        public int GetCountOfRequestedItemAvailableInCamp()
        {
            return IsCompleted() ? 0 : GetRequestedObjectsInCamp().Count;
        }

        // Hands in as many of the requested objects from the camp as the quest still needs.
        public void CollectAvailableItemsFromCamp()
        {
            if (Active == null) return;
            foreach (DrawnObject obj in GetRequestedObjectsInCamp().Take(GetRemainingItemCount()))
            {
                obj.DestroyDrawnObject();
                Active.collectedItemCount++;
            }
        }

        // Gives the reward (and, by chance, the bonus) in the camp and ends the quest.
        public void CompleteQuest()
        {
            if (!IsCompleted()) return;
            DropReward(Active.rewardedItemId, Active.rewardItemCount);
            if (UnityEngine.Random.value * 100f < Active.bonusChance)
                DropReward(Active.bonusItemId, Active.bonusItemCount);
            m_dailyQuest.numOfQuestsCompleted++;
            m_dailyQuest.previousQuestId = Active.questId;
            m_dailyQuest.activeQuestInfo = null;
        }

        private static void DropReward(string prefab, int count)
        {
            if (FindDefinition(prefab) == null) return;
            for (int i = 0; i < count; i++)
            {
                if (Game.InAHomeArea)
                    DrawnObject.CreateInFreeCell(prefab, PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"));
                else
                    SaveLoad.AddItemToSavedBringHomeRewards(prefab);
            }
        }

        // Kala's ship was tapped: show the quest.
        public void OnTap()
        {
            if (!HasQuest()) return;
            Modal_DailyQuest modal = UnityEngine.Object.FindObjectOfType<Modal_DailyQuest>(true);
            if (modal != null) modal.Show();
        }

        public void OnQuestPopupOpen()
        {
            m_dailyQuest.playerHasLookedAtQuest = true;
        }

        #endregion
    }
}
