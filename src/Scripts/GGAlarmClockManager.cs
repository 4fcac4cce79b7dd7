/*
 * Tracks alarm clock bonuses: which were bought, which star goals have already spawned one, and
 * the total sleep reduction. OnLoad restores this state and OnSave writes it back. OnEnterHome and
 * OnStarCountUpdated compare the level's star count with starGoals and spawn "Alarm_Bonus_0"
 * objects in free cells. The spawn count is capped by how many alarms are neither bought nor
 * already on the board or inside loot orbs. Board state is looked up with FindObjectsOfType on
 * each call, not cached.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BrataRen.MergeDragons {
  public static class GGAlarmClockManager {
    /// <summary>
    /// OnPurchaseAlarm derives the total from the purchase count, so two purchases give 30.
    /// </summary>
    const int SLEEP_REDUCTION_AMOUNT = 15;
		
    static readonly List<GGAlarmClock> alarmClocks = new List<GGAlarmClock> {
      new GGAlarmClock("alarm_bonus_1", "alarm_bonus_1", "Alarm_Bonus_0", 15, 1800, 75),
      new GGAlarmClock("alarm_bonus_2", "alarm_bonus_2", "Alarm_Bonus_0", 15, 7200, 25),
      new GGAlarmClock("alarm_bonus_3", "alarm_bonus_3", "Alarm_Bonus_0", 15, 86400, 0)
    };
		
    /// <summary>
    /// Each goal spawns at most once; spent goals are kept in spawnedStarGoals.
    /// </summary>
    static readonly List<int> starGoals = new List<int> {10, 15, 22, 40, 55, 70, 125, 135, 145};

    static HashSet<string> purchasedAlarmIds = new HashSet<string>();
    static HashSet<int> spawnedStarGoals = new HashSet<int>();
		
    /// <summary>
    /// Purchases recompute this value from the count. OnAlarmsMerge replaces it with a flat 50.
    /// </summary>
    static int totalSleepReduction;
		
    /// <summary>
    /// Saved lists are copied into new sets, so duplicates in the save collapse.
    /// </summary>
    public static void OnLoad(SaveData_PlayerData playerData) {
      spawnedStarGoals = new HashSet<int>(playerData.spawnedStarGoals);
      purchasedAlarmIds = new HashSet<string>(playerData.purchasedAlarmIds);
      totalSleepReduction = playerData.totalSleepReduction;
    }

    public static void OnSave(SaveData_PlayerData playerData) {
      playerData.spawnedStarGoals = spawnedStarGoals.ToList();
      playerData.purchasedAlarmIds = purchasedAlarmIds.ToList();
      playerData.totalSleepReduction = totalSleepReduction;
    }

    /// <summary>
    /// Returns the first alarm, in list order, that is not bought and not held by an on-cell bonus,
    /// or null when every alarm is taken. Purchases are matched by iapId, which equals id in every
    /// entry of the table.
    /// </summary>
    public static GGAlarmClock GetNextAlarmClock() {
      return alarmClocks.Where(a => !purchasedAlarmIds.Contains(a.iapId))
        .Except(GetAlarmBonusesOnBoard().Where(a => a.alarmClock != null).Select(a => a.alarmClock))
        .FirstOrDefault();
    }
    
    public static GGAlarmClock GetAlarmClockWithId(string id) {
      return alarmClocks.FirstOrDefault(a => a.id.Equals(id));
    }
    
    public static GGAlarmClock GetAlarmClockWithStoreId(string storeId) {
      return alarmClocks.FirstOrDefault(a => a.iapId.Equals(storeId));
    }
    
    public static void OnStarCountUpdated() {
      if (!IsEnabled() || !IsInHome() || !CanSpawnAlarm()) {
        return;
      }

      foreach (var newSpawnStarGoal in GetAwardingStarGoals(GetStarCount())) {
        SpawnFor(newSpawnStarGoal);
      }
    }

    /// <summary>
    /// Example: 1 bonus on the board and 1 bought leave 3-2=1. With 30 stars and spawned {10},
    /// goals 15 and 22 qualify, and Take(1) yields only 15.
    /// </summary>
    static IEnumerable<int> GetAwardingStarGoals(int starCount) {
      var alarmBonusCount = GetAlarmBonusCountOnBoard();
      var purchasedAlarmCount = purchasedAlarmIds.Count();
      // The clamp keeps the count between 0 and 3 even when the board and purchases together
      // exceed the list.
      var remainingAlarmCount = Mathf.Clamp(alarmClocks.Count - (alarmBonusCount + purchasedAlarmCount), 0, 3);
      return starGoals.Where(s => s <= starCount).Except(spawnedStarGoals).Take(remainingAlarmCount);
    }

    static bool IsEnabled() {
      return MergeDragonsAppConfig.ALARM_BONUSES_ENABLED;
    }

    static bool HasRemainingAlarms() {
      return purchasedAlarmIds.Count < alarmClocks.Count;
    }

    static bool HasRemainingStarGoals() {
      return spawnedStarGoals.Count < starGoals.Count;
    }
    
    static bool CanSpawnAlarm() {
      // The cap of 3 counts bonuses in cells and bonuses waiting inside loot orbs.
      return HasRemainingAlarms() && HasRemainingStarGoals() && GetAlarmBonusCountOnBoard() < 3;
    }
    
    public static void OnEnterHome() {
      if (!IsEnabled() || !CanSpawnAlarm()) {
        return;
      }

      var stars = GetStarCount();
      // Goals already passed among all but the last three are marked spent without spawning. Only
      // 125, 135 and 145 can then spawn here: with 60 stars nothing spawns, and with 130 stars
      // only 125 does.
      foreach (var s in starGoals.Take(starGoals.Count - 3).Where(g => g <= stars && !spawnedStarGoals.Contains(g))) {
        spawnedStarGoals.Add(s);
      }

      foreach (var newSpawnStarGoal in GetAwardingStarGoals(stars)) {
        SpawnFor(newSpawnStarGoal);
      }
    }

    public static void OnPurchaseAlarm(string alarmStoreId) {
      var alarm = GetAlarmClockWithStoreId(alarmStoreId);
      purchasedAlarmIds.Add(alarm.id);
      // Recomputed from the set, so buying the same id twice adds nothing.
      totalSleepReduction = purchasedAlarmIds.Count * SLEEP_REDUCTION_AMOUNT;

      // The purchase is saved before any board change.
      GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());

      if (IsInHome()) {
        // destroy alarm bonus on cell
        var onCellAlarmBonus = GetInGameAlarmBonusWithId(alarm.id);
        if (onCellAlarmBonus != null) {
          onCellAlarmBonus.drawnObject.DestroyDrawnObject();
        }

        // The bought alarm comes back as "Alarm_Bonus_1" with the same impact effect that SpawnFor
        // uses.
        DrawnObject.CreateInFreeCell("Alarm_Bonus_1", PrefabDB.GetPrefab("ParticleRoot_EarthImpact"), true, true, false, default(Vector3), -0.5f);
      }

      // notify purchase listeners
      Modal_TimedBonus.Event_PurchaseSuccess(alarm);
    }

    static Component_AlarmBonus GetInGameAlarmBonusWithId(string alarmId) {
      foreach (var alarmBonus in GetAlarmBonusesOnBoard()) {
        if (alarmBonus.alarmClock == null) {
          continue;
        }
        if (alarmBonus.alarmClock.id.Equals(alarmId)) {
          return alarmBonus;
        }
      }

      return null;
    }
    
    static int GetAlarmBonusCountOnBoard() {
      // Orbs count toward the total so that loot still waiting to drop also limits new spawns.
      return GetAlarmBonusesOnBoard().Count() + GetAlarmBonusesInsideOrbs().Count();
    }
    
    static IEnumerable<Component_AlarmBonus> GetAlarmBonusesOnBoard() {
      return Object.FindObjectsOfType<Component_AlarmBonus>().Where(a => a.isOnCell);
    }
    
    public static IEnumerable<DrawnObject> GetAlarmBonusesInsideOrbs() {
      // An orb counts only when the prefab at index 0 of its custom loot bundle is
      // "Alarm_Bonus_0"; later indexes are ignored.
      return Object.FindObjectsOfType<LootOrb>().Select(o => o.GetComponent<DrawnObject>())
        .Where(obj => obj.HasCustomLoot).Where(obj => obj.CustomLootBundle.GetPrefabAtIndex(0).Equals("Alarm_Bonus_0"));
    }

    public static void OnAlarmsMerge() {
      totalSleepReduction = 50;
      
      GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
    }

    public static int GetSleepReduction() {
      return totalSleepReduction;
    }

    static bool IsInHome() {
      return Game.InAHomeArea;
    }
    
    static int GetStarCount() {
      // Stars are the goals completed across all chains of the current level.
      return Game.Instance.CurrentLevel.Data.GoalsCompleteInAllChains;
    }

    static void SpawnFor(int starGoal) {
      // The goal is recorded before the object is created, so it is not offered again.
      spawnedStarGoals.Add(starGoal);
      var spawnedObject = DrawnObject.CreateInFreeCell("Alarm_Bonus_0", PrefabDB.GetPrefab("ParticleRoot_EarthImpact"), true, true, false, default(Vector3), -0.5f);
      Singleton<AudioManager>.Instance.PlayAt(Singleton<AudioManager>.Instance.SFX_StarImpact, spawnedObject.Root);
    }

   
  }

}
