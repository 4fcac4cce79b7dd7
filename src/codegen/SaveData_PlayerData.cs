/*
 * Captures player state held in static game managers into one record and moves it along two
 * routes: a keyed sync object through Export and Import, and a versioned binary stream through
 * Write and Read. GetSaveDataObject gathers state from currencies, game settings and sub-managers,
 * then lets several managers add their parts through OnSave hooks. InitGameWithLoadedPlayerData
 * pushes a loaded record back into the game and calls the matching OnLoad hooks. Write always
 * emits the newest layout, while Read takes the format number first and reads each later block
 * only when that format is high enough, so the field order in Write and Read must stay aligned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory;
using BrataRen.MergeDragons.BrataRen.Game.MergeDragon.Star;



public class SaveData_PlayerData : BrataRen.MergeDragons.IBinarySerialization, BrataRen.MergeDragons.ISyncObject
{
	/// <summary>
	/// Written first by Write. Read compares the stored value against thresholds from 2 up to this
	/// value to decide which trailing blocks exist. Raising it means adding a guarded block at the
	/// end of Read and the matching writes at the end of Write.
	/// </summary>
	public const int Format = 18;

	public bool m_showingInfoBar;

	public bool m_scrollLockActive;

	public bool m_optOutFromAnalytics;

	/// <summary>
	/// Copied from and back to DrawnObject.s_guidCounter by GetSaveDataObject and
	/// InitGameWithLoadedPlayerData.
	/// </summary>
	public ulong m_guidCounter;

	/// <summary>
	/// The four cap fields mirror Currencies.CurrencyCaps for the matching CurrencyID. The four
	/// balance fields below mirror the Currencies properties.
	/// </summary>
	public int m_cap_emblems;

	public int m_cap_stone;

	public int m_cap_premium;

	public int m_cap_energy;

	public int m_emblems;

	public int m_stone;

	public int m_premium;

	public int m_energy;

	public SaveData_TimeStamp m_saveDataNextEnergyTimestamp;

	public int m_earnedAdditionalConcurrentHarvesters;

	public string m_mostRecentHomeID;

	public bool m_unlockedAnyCamps;

	public bool m_wasSavedInLevel;

	/// <summary>
	/// Written and read in binary only when m_wasSavedInLevel is true. GetSaveDataObject sets it to
	/// the empty string otherwise.
	/// </summary>
	public string m_savedInLevelID;

	public SaveData_PermaCostIncs m_permaCostIncs;

	public SaveData_Shop m_shopSaveData;

	public SaveData_PurpleStarManager m_purpleStarManagerData;

	public SaveData_DailyQuest m_dailyQuestData;

	public bool m_notificationsPermission_asked_1;

	public bool m_notificationsPermission_asked_2;

	public int totalSleepReduction;

	public int eventCurrencyValue;

	/// <summary>
	/// The long time values go into the sync object as decimal strings and come back through
	/// GetLong.
	/// </summary>
	public long timeOfLastFreeGacha;

	public long timeOfEventEnd;

	public long timeOfLastDailyChest;

	public int totalDailyChestsReceived;

	public bool HasReceivedFreeTimeBoost;

    public bool m_campMergeRequiresOverlap;

    public SaveData_TimeStamp m_dragonWakingTimestamp;

    /// <summary>
    /// The social counters and the invite and gift reset timestamps are in the binary stream from
    /// format 17. The find-friends timestamp and cached ids arrive with format 18.
    /// </summary>
    public int m_socialDragonClaimed;
    public int m_invitesSent;
    public SaveData_TimeStamp m_inviteResetTimestamp;
    public int m_giftsSent;
    public SaveData_TimeStamp m_giftResetTimestamp;
    public SaveData_TimeStamp m_findFriendsResetTimestamp;




    // Starball Quest
    public List<int> spawnedStarGoals = new List<int>();


	// Iteration2 additions
    public List<string> purchasedAlarmIds = new List<string>();
    /// <summary>
    /// Read appends to these lists instead of replacing them, so they must be non-null before Read
    /// runs.
    /// </summary>
    public List<string> startedEvents = new List<string>();

    public List<SaveData_VictoryChest> victoryChestsInventory = new List<SaveData_VictoryChest>();
    public List<SaveData_Event> eventsData = new List<SaveData_Event>();

    /// <summary>
    /// Defaults to true, so a record read from a format below 14, which never assigns it, keeps
    /// chain reactions allowed.
    /// </summary>
    public bool m_campAllowChainReactions = true;
    /// <summary>
    /// Stays -1 after a binary Read of a format below 16, because Read then leaves it untouched.
    /// </summary>
    public int m_totalDragonActions = -1;

    public List<string> m_cachedFindFriendsIds = new List<string>();
    
    public SaveData_PlayerData()
	{
	}

	/// <summary>
	/// Fills the record from the stream, so the reader must be positioned at this record's format
	/// int.
	/// </summary>
	public SaveData_PlayerData(GGBinaryReader r)
	{
		Read(r);
	}

	public SaveData_PlayerData(SyncData_Player syncData)
	{
		Import(syncData);
	}

	public GGSyncObject Export()
	{
		var result = new SyncData_Player();
		
		result.SetValue((int)SyncData_Player.Keys.m_showingInfoBar, m_showingInfoBar);
		result.SetValue((int)SyncData_Player.Keys.m_scrollLockActive, m_scrollLockActive);
		result.SetValue((int)SyncData_Player.Keys.m_optOutFromAnalytics, m_optOutFromAnalytics);
		// The 64-bit counter is stored as its decimal string, and Import reads it back with
		// GetULong.
		result.SetValue((int)SyncData_Player.Keys.m_guidCounter, m_guidCounter.ToString());

		result.SetValue((int)SyncData_Player.Keys.m_cap_emblems, m_cap_emblems);
		result.SetValue((int)SyncData_Player.Keys.m_cap_stone, m_cap_stone);
		result.SetValue((int)SyncData_Player.Keys.m_cap_premium, m_cap_premium);
		result.SetValue((int)SyncData_Player.Keys.m_cap_energy, m_cap_energy);

		result.SetValue((int)SyncData_Player.Keys.m_emblems, m_emblems);
		result.SetValue((int)SyncData_Player.Keys.m_stone, m_stone);
		result.SetValue((int)SyncData_Player.Keys.m_premium, m_premium);
		result.SetValue((int)SyncData_Player.Keys.m_energy, m_energy);

		// Optional nested records are set only when non-null. Import looks for them with
		// TryGetSyncObject and leaves the field as it was when the key is missing.
		if (m_saveDataNextEnergyTimestamp != null)
		{
			result.SetValue((int)SyncData_Player.Keys.next_energy, m_saveDataNextEnergyTimestamp.Export());
		}

		result.SetValue((int)SyncData_Player.Keys.m_earnedAdditionalConcurrentHarvesters, m_earnedAdditionalConcurrentHarvesters);

		result.SetValue((int)SyncData_Player.Keys.m_mostRecentHomeID, m_mostRecentHomeID);
		result.SetValue((int)SyncData_Player.Keys.m_unlockedAnyCamps, m_unlockedAnyCamps);

		result.SetValue((int)SyncData_Player.Keys.m_wasSavedInLevel, m_wasSavedInLevel);
		result.SetValue((int)SyncData_Player.Keys.m_savedInLevelID, m_savedInLevelID);

		if (m_permaCostIncs != null)
		{
			result.SetValue((int)SyncData_Player.Keys.m_permaCostIncs, m_permaCostIncs.Export());
		}


		if (m_shopSaveData != null)
		{
			result.SetValue((int)SyncData_Player.Keys.m_shopSaveData, m_shopSaveData.Export());
		}


		if (m_purpleStarManagerData != null)
		{
			result.SetValue((int)SyncData_Player.Keys.m_purpleStarManagerData, m_purpleStarManagerData.Export());
		}

		if (m_dailyQuestData != null)
		{
			// The daily quest record goes under the key named m_dailyChestSaveData. Import reads
			// the same key, so both sides must change together.
			result.SetValue((int)SyncData_Player.Keys.m_dailyChestSaveData, m_dailyQuestData.Export());
		}

		result.SetValue((int)SyncData_Player.Keys.m_notificationsPermission_asked_1, m_notificationsPermission_asked_1);
		result.SetValue((int)SyncData_Player.Keys.m_notificationsPermission_asked_2, m_notificationsPermission_asked_2);

		if (spawnedStarGoals != null)
		{
			result.SetValue((int)SyncData_Player.Keys.spawnedStarGoals, GGSyncUtils.SerializeList(spawnedStarGoals));
		}
			
		if (purchasedAlarmIds != null)
		{
			result.SetValue((int)SyncData_Player.Keys.purchasedAlarmIds, GGSyncUtils.SerializeList(purchasedAlarmIds));
		}

		result.SetValue((int)SyncData_Player.Keys.totalSleepReduction, totalSleepReduction);
		result.SetValue((int)SyncData_Player.Keys.eventCurrencyValue, eventCurrencyValue);

		result.SetValue((int)SyncData_Player.Keys.timeOfLastFreeGacha, timeOfLastFreeGacha.ToString());

		if (startedEvents != null)
		{
			result.SetValue((int)SyncData_Player.Keys.startedEvents, GGSyncUtils.SerializeList(startedEvents));
		}

		result.SetValue((int)SyncData_Player.Keys.timeOfEventEnd, timeOfEventEnd.ToString());

		result.SetValue((int)SyncData_Player.Keys.timeOfLastDailyChest, timeOfLastDailyChest.ToString());
		result.SetValue((int)SyncData_Player.Keys.totalDailyChestsReceived, totalDailyChestsReceived);

		// Set even for an empty list, unlike eventsData below, which is skipped when empty.
		result.SetValue((int)SyncData_Player.Keys.victoryChestsInventory, GGSyncUtils.SerializeSyncObjectList(victoryChestsInventory));

		// Events are placed in one nested object, each keyed by its m_eventId, and nothing is set
		// when the list is empty or null.
		if (eventsData != null && eventsData.Count > 0)
		{
			GGSyncObject eventsSyncObject = new GGSyncObject();
			foreach (SaveData_Event sed in eventsData)
			{
				eventsSyncObject.SetValue(sed.m_eventId, sed.Export());
			}
			result.SetValue((int)SyncData_Player.Keys.eventsData, eventsSyncObject);
		}

		result.SetValue((int)SyncData_Player.Keys.HasReceivedFreeTimeBoost, HasReceivedFreeTimeBoost);

		result.SetValue((int)SyncData_Player.Keys.m_campMergeRequiresOverlap, m_campMergeRequiresOverlap);
        
		result.SetValue((int)SyncData_Player.Keys.m_campAllowChainReactions, m_campAllowChainReactions);

		if (m_dragonWakingTimestamp != null)
		{
			result.SetValue((int)SyncData_Player.Keys.m_dragonWakingTimestamp, m_dragonWakingTimestamp.Export());
		}
        
		result.SetValue((int)SyncData_Player.Keys.m_totalDragonActions, m_totalDragonActions);

		result.SetValue((int)SyncData_Player.Keys.m_socialDragonClaimed, m_socialDragonClaimed);
		result.SetValue((int)SyncData_Player.Keys.m_invitesSent, m_invitesSent);
		if (m_inviteResetTimestamp != null)
		{
			result.SetValue((int)SyncData_Player.Keys.m_inviteResetTimestamp, m_inviteResetTimestamp.Export());
		}
		result.SetValue((int)SyncData_Player.Keys.m_giftsSent, m_giftsSent);
		if (m_giftResetTimestamp != null)
		{
			result.SetValue((int)SyncData_Player.Keys.m_giftResetTimestamp, m_giftResetTimestamp.Export());
		}
		if (m_findFriendsResetTimestamp != null)
		{
			result.SetValue((int)SyncData_Player.Keys.m_findFriendsResetTimestamp, m_findFriendsResetTimestamp.Export());
		}
		// The cached ids are set without a null check, so the list is expected to exist here.
		result.SetValue((int)SyncData_Player.Keys.m_cachedFindFriends, GGSyncUtils.SerializeList(m_cachedFindFriendsIds));

		return result;
	}

	public void Import(GGSyncObject syncData)
	{
		m_showingInfoBar = syncData.GetBool((int)SyncData_Player.Keys.m_showingInfoBar);
		m_scrollLockActive = syncData.GetBool((int)SyncData_Player.Keys.m_scrollLockActive);
		m_optOutFromAnalytics = syncData.GetBool((int)SyncData_Player.Keys.m_optOutFromAnalytics);
		// Reads back the decimal string written by Export.
		m_guidCounter = syncData.GetULong((int)SyncData_Player.Keys.m_guidCounter);

		m_cap_emblems = syncData.GetInt((int)SyncData_Player.Keys.m_cap_emblems);
		m_cap_stone = syncData.GetInt((int)SyncData_Player.Keys.m_cap_stone);
		m_cap_premium = syncData.GetInt((int)SyncData_Player.Keys.m_cap_premium);
		m_cap_energy = syncData.GetInt((int)SyncData_Player.Keys.m_cap_energy);

		m_emblems = syncData.GetInt((int)SyncData_Player.Keys.m_emblems);
		m_stone = syncData.GetInt((int)SyncData_Player.Keys.m_stone);
		m_premium = syncData.GetInt((int)SyncData_Player.Keys.m_premium);
		m_energy = syncData.GetInt((int)SyncData_Player.Keys.m_energy);

		SyncData_TimeStamp nextEnergyTS;
		// The timestamp is rebuilt only when the key is present. Otherwise the field keeps its
		// current value, which is null on a new instance.
		if (syncData.TryGetSyncObject((int)SyncData_Player.Keys.next_energy, out nextEnergyTS))
		{
			m_saveDataNextEnergyTimestamp = new SaveData_TimeStamp(nextEnergyTS);
		}

		m_earnedAdditionalConcurrentHarvesters = syncData.GetInt((int)SyncData_Player.Keys.m_earnedAdditionalConcurrentHarvesters);

		m_mostRecentHomeID = syncData.GetString((int)SyncData_Player.Keys.m_mostRecentHomeID);
		m_unlockedAnyCamps = syncData.GetBool((int)SyncData_Player.Keys.m_unlockedAnyCamps);

		m_wasSavedInLevel = syncData.GetBool((int)SyncData_Player.Keys.m_wasSavedInLevel);
		m_savedInLevelID = syncData.GetString((int)SyncData_Player.Keys.m_savedInLevelID);

		SyncData_PermaCostIncs costIncs;
		if (syncData.TryGetSyncObject((int)SyncData_Player.Keys.m_permaCostIncs, out costIncs))
		{
			m_permaCostIncs = new SaveData_PermaCostIncs(costIncs);
		}


		SyncData_Shop shop;
		if (syncData.TryGetSyncObject((int)SyncData_Player.Keys.m_shopSaveData, out shop))
		{
			m_shopSaveData = new SaveData_Shop(shop);
		}


		SyncData_PurpleStarManager purpleStar;
		if (syncData.TryGetSyncObject((int)SyncData_Player.Keys.m_purpleStarManagerData, out purpleStar))
		{
			m_purpleStarManagerData = new SaveData_PurpleStarManager(purpleStar);
		}


		SyncData_DailyQuest dailyChest;
		if (syncData.TryGetSyncObject((int)SyncData_Player.Keys.m_dailyChestSaveData, out dailyChest))
		{
			m_dailyQuestData = new SaveData_DailyQuest(dailyChest);
		}
		
		m_notificationsPermission_asked_1 = syncData.GetBool((int)SyncData_Player.Keys.m_notificationsPermission_asked_1);
		m_notificationsPermission_asked_2 = syncData.GetBool((int)SyncData_Player.Keys.m_notificationsPermission_asked_2);

		// A null result from TryDeserializeList falls back to an empty list, so later Count calls
		// in Write see a non-null list.
		spawnedStarGoals = GGSyncUtils.TryDeserializeList<int>(syncData, (int)SyncData_Player.Keys.spawnedStarGoals) ?? new List<int>();

		purchasedAlarmIds = GGSyncUtils.TryDeserializeList<string>(syncData, (int)SyncData_Player.Keys.purchasedAlarmIds) ?? new List<string>();

		totalSleepReduction = syncData.GetInt((int)SyncData_Player.Keys.totalSleepReduction);
		eventCurrencyValue = syncData.GetInt((int)SyncData_Player.Keys.eventCurrencyValue);

		timeOfLastFreeGacha = syncData.GetLong((int)SyncData_Player.Keys.timeOfLastFreeGacha);

		startedEvents = GGSyncUtils.TryDeserializeList<string>(syncData, (int)SyncData_Player.Keys.startedEvents) ?? new List<string>();
		
		timeOfEventEnd = syncData.GetLong((int)SyncData_Player.Keys.timeOfEventEnd);

		timeOfLastDailyChest = syncData.GetLong((int)SyncData_Player.Keys.timeOfLastDailyChest);
		totalDailyChestsReceived = syncData.GetInt((int)SyncData_Player.Keys.totalDailyChestsReceived);

		// A missing or undeserializable victory chest list becomes an empty list through the else
		// branch.
		var victoryChests = GGSyncUtils.TryDeserializeSyncObjectList<SyncData_VictoryChest>(syncData, (int)SyncData_Player.Keys.victoryChestsInventory);
		if (victoryChests != null)
		{
			victoryChestsInventory = victoryChests.Select(s => new SaveData_VictoryChest(s)).ToList() ?? new List<SaveData_VictoryChest>();
		}
		else
		{
			victoryChestsInventory = new List<SaveData_VictoryChest>();
		}


		// eventsData is always replaced with a new list, so events already held are dropped even
		// when the key is absent.
		eventsData = new List<SaveData_Event>();
		GGSyncObject eventsData_syncData;
		if (syncData.TryGetSyncObject((int) SyncData_Player.Keys.eventsData, out eventsData_syncData))
		{
			// Each nested event object is turned into a SaveData_Event. Export keyed these entries
			// by event id, but only the values are used here.
			foreach (SyncData_Event syncEvent in eventsData_syncData.GetUnorderedList<SyncData_Event>())
			{
				eventsData.Add(new SaveData_Event(syncEvent));
			}
		}

		HasReceivedFreeTimeBoost = syncData.GetBool((int)SyncData_Player.Keys.HasReceivedFreeTimeBoost);
		m_campMergeRequiresOverlap = syncData.GetBool((int)SyncData_Player.Keys.m_campMergeRequiresOverlap);
		m_campAllowChainReactions = syncData.GetBool((int) SyncData_Player.Keys.m_campAllowChainReactions);
        
		SyncData_TimeStamp sdDragonWakingTimestamp;
		if (syncData.TryGetSyncObject((int)SyncData_Player.Keys.m_dragonWakingTimestamp, out sdDragonWakingTimestamp))
		{
			m_dragonWakingTimestamp = new SaveData_TimeStamp(sdDragonWakingTimestamp);
		}
        
		m_totalDragonActions = syncData.GetInt((int)SyncData_Player.Keys.m_totalDragonActions);

		m_socialDragonClaimed = syncData.GetInt((int) SyncData_Player.Keys.m_socialDragonClaimed);
		m_invitesSent = syncData.GetInt((int) SyncData_Player.Keys.m_invitesSent);
		SyncData_TimeStamp sdInviteResetTimestamp;
		if (syncData.TryGetSyncObject((int)SyncData_Player.Keys.m_inviteResetTimestamp, out sdInviteResetTimestamp))
		{
			m_inviteResetTimestamp = new SaveData_TimeStamp(sdInviteResetTimestamp);
		}
		m_giftsSent = syncData.GetInt((int) SyncData_Player.Keys.m_giftsSent);
		SyncData_TimeStamp sdGiftResetTimestamp;
		if (syncData.TryGetSyncObject((int)SyncData_Player.Keys.m_giftResetTimestamp, out sdGiftResetTimestamp))
		{
			m_giftResetTimestamp = new SaveData_TimeStamp(sdGiftResetTimestamp);
		}

		SyncData_TimeStamp sdFindFriendsResetTimestamp;
		if (syncData.TryGetSyncObject((int)SyncData_Player.Keys.m_findFriendsResetTimestamp, out sdFindFriendsResetTimestamp))
		{
			m_findFriendsResetTimestamp = new SaveData_TimeStamp(sdFindFriendsResetTimestamp);
		}

		m_cachedFindFriendsIds =GGSyncUtils.TryDeserializeList<string>(syncData, (int)SyncData_Player.Keys.m_cachedFindFriends) ?? new List<string>();
	}

	public void Write(GGBinaryWriter w)
	{
		// Always writes the current Format, then the fields in exactly the order Read reads them
		// for that format.
		w.Write(Format);

		w.Write(m_guidCounter);

		w.Write(m_cap_emblems);
		w.Write(m_cap_stone);
		w.Write(m_cap_premium);
		w.Write(m_cap_energy);

		w.Write(m_emblems);
		w.Write(m_stone);
		w.Write(m_premium);
		w.Write(m_energy);

		(m_saveDataNextEnergyTimestamp ?? new SaveData_TimeStamp()).Write(w);

		w.Write(m_earnedAdditionalConcurrentHarvesters);

		w.Write(m_mostRecentHomeID);

		w.Write(m_unlockedAnyCamps);
		// The order differs from Export. m_optOutFromAnalytics comes after m_unlockedAnyCamps
		// here, and Read follows the same order.
		w.Write(m_optOutFromAnalytics);

		w.Write(m_wasSavedInLevel);
		// The level ID is written only when the flag is true, and Read reads the string only in
		// the same case, so the flag must come first.
		if (m_wasSavedInLevel)
		{
			w.Write(m_savedInLevelID);
		}

		w.Write(m_showingInfoBar);
		w.Write(m_scrollLockActive);

		// Each nested record writes its own format header first. For example,
		// SaveData_PermaCostIncs writes its Format before its count.
		m_permaCostIncs.Write(w);

		m_shopSaveData.Write(w);

		// No purple star data is written. Read expects it only for formats below 2, which Write
		// never produces.
		w.Write(m_notificationsPermission_asked_1);
		w.Write(m_notificationsPermission_asked_2);


		// Each list is written as a count followed by its elements, matching the count-driven
		// loops in Read.
		w.Write(spawnedStarGoals.Count);
		foreach (var item in spawnedStarGoals)
		{
			w.Write(item);
		}

		w.Write(purchasedAlarmIds.Count);
		foreach (var item in purchasedAlarmIds)
		{
			w.Write(item);
		}

		w.Write(totalSleepReduction);

		w.Write(eventCurrencyValue);

		w.Write(timeOfLastFreeGacha);

		w.Write(startedEvents.Count);
		foreach (var item in startedEvents)
		{
			w.Write(item);
		}
		w.Write(timeOfEventEnd);
		w.Write(timeOfLastDailyChest);
		w.Write(totalDailyChestsReceived);
		w.Write(victoryChestsInventory.Count);
		foreach (var item in victoryChestsInventory)
		{
			item.Write(w);
		}

		// Daily quest data comes after the victory chests, inside what Read treats as the format 9
		// block.
		m_dailyQuestData.Write(w);

		w.Write(eventsData.Count);
		foreach (var item in eventsData)
		{
			item.Write(w);
		}

		w.Write(HasReceivedFreeTimeBoost);
        
		//others ( from older saves)
		//not used!
		w.Write(0); // additionalChallengeLevels.Count
		w.Write(0); // additionalChallengeLevelsRewards.Count
		new SaveData_TimeStamp().Write(w); // nextAdditionalChallengeLevel
		w.Write(0); //oldChallengeLevelSaveData.ChallengeLevelsExecuted
		w.Write(0); //oldChallengeLevelSaveData.TimesChallengePromoted
		w.Write(0); //challengeEvents.Count

		w.Write(0); //storedChallengeLevel
		w.Write(0); //storedCalendarEvent
		w.Write(0); //storedTimedEvent
        
		w.Write(m_campMergeRequiresOverlap);
		w.Write(m_campAllowChainReactions);

		// Unlike the other optional timestamps, a missing one here is stored back into the field
		// before it is written.
		if (m_dragonWakingTimestamp == null)
		{
			m_dragonWakingTimestamp = new SaveData_TimeStamp(); 
		}
		m_dragonWakingTimestamp.Write(w);

		w.Write(m_totalDragonActions);

		w.Write(m_socialDragonClaimed);
		w.Write(m_invitesSent);
		(m_inviteResetTimestamp ?? new SaveData_TimeStamp()).Write(w);
		w.Write(m_giftsSent);
		(m_giftResetTimestamp ?? new SaveData_TimeStamp()).Write(w);

		(m_findFriendsResetTimestamp ?? new SaveData_TimeStamp()).Write(w);
		// The count comes first, so Read's format 18 loop knows how many ids follow.
		w.Write(m_cachedFindFriendsIds.Count);
		foreach (var fa in m_cachedFindFriendsIds)
		{
			w.Write(fa);
		}
	}

	public void Read(GGBinaryReader r)
	{
		// The format number controls each later block. Fields that an older format does not cover
		// keep their current values, which are the field initializers on a new instance, except
		// where an else branch resets them.
		int format = r.Read<int>();

		m_guidCounter = r.Read<ulong>();

		m_cap_emblems = r.Read<int>();
		m_cap_stone = r.Read<int>();
		m_cap_premium = r.Read<int>();
		m_cap_energy = r.Read<int>();

		m_emblems = r.Read<int>();
		m_stone = r.Read<int>();
		m_premium = r.Read<int>();
		m_energy = r.Read<int>();

		m_saveDataNextEnergyTimestamp = new SaveData_TimeStamp(r);

		m_earnedAdditionalConcurrentHarvesters = r.Read<int>();

		m_mostRecentHomeID = r.Read<string>();
		m_unlockedAnyCamps = r.Read<bool>();

		m_optOutFromAnalytics = r.Read<bool>();

		m_wasSavedInLevel = r.Read<bool>();
		// This must match the conditional write of the level ID, or every later field would be
		// read from the wrong offset.
		if (m_wasSavedInLevel)
		{
			m_savedInLevelID = r.Read<string>();
		}

		m_showingInfoBar = r.Read<bool>();
		m_scrollLockActive = r.Read<bool>();

		m_permaCostIncs = new SaveData_PermaCostIncs(r);

		m_shopSaveData = new SaveData_Shop(r);


		// Only formats 0 and 1 carry purple star data at this position. From format 2 on, Read
		// leaves this field null.
		if ( format < 2 )
		{
			m_purpleStarManagerData = new SaveData_PurpleStarManager(r);
		}

		if ( format >= 3 )
		{
			m_notificationsPermission_asked_1 = r.Read<bool>();
			m_notificationsPermission_asked_2 = r.Read<bool>();
		}
		else
		{
			m_notificationsPermission_asked_1 = false;
			m_notificationsPermission_asked_2 = false;
		}


		if ( format >= 4 )
		{
			// Format 4 adds three items at once: star goal ids, purchased alarm ids and the sleep
			// reduction total.
			int spawnedStarGoalsCount = r.Read<int>();
			for ( int i = 0; i < spawnedStarGoalsCount; i++ )
			{
				spawnedStarGoals.Add(r.Read<int>());
			}
			int purchasedAlarmCount = r.Read<int>();
			for (int i = 0; i < purchasedAlarmCount; i++)
			{
				purchasedAlarmIds.Add(r.Read<string>());
			}
			totalSleepReduction = r.Read<int>();
		}

		if ( format >= 5 )
		{
			eventCurrencyValue = r.Read<int>();

		}
		else
		{
			eventCurrencyValue = 0;
		}

		if ( format >= 6 )
		{
			timeOfLastFreeGacha = r.Read<long>();
		}
		else
		{
			timeOfLastFreeGacha = 0;
		}

		if ( format >= 7 )
		{
			// Counts down from the stored count. For example, 2 reads two event ids, at i = 2 and
			// i = 1.
			int i = r.Read<int>();
			for (; i > 0; i--)
			{
				startedEvents.Add(r.Read<string>());
			}
		}

		if ( format >= 8 )
		{
			timeOfEventEnd = r.Read<long>();
		}

		if (format >= 9)
		{
			timeOfLastDailyChest = r.Read<long>();
			totalDailyChestsReceived = r.Read<int>();

			{
				// victoryChestCount-- > 0 runs exactly victoryChestCount times. For example, 3
				// runs the body with the counter at 3, 2 and 1 before the test.
				int victoryChestCount = r.Read<int>();
				while (victoryChestCount-- > 0)
				{
					victoryChestsInventory.Add(new SaveData_VictoryChest(r));
				}
			}

			m_dailyQuestData = new SaveData_DailyQuest(r);
		}
		else
		{
			// For formats below 9 the daily quest record stays null, and no victory chests are
			// added.
			timeOfLastDailyChest = 0;
			totalDailyChestsReceived = 0;
		}


		if ( format >= 10)
		{
			int i = r.Read<int>();
			for (; i > 0; i--)
			{
				eventsData.Add(new SaveData_Event(r));
			}
		}

		if (format >= 11)
		{
			HasReceivedFreeTimeBoost = r.Read<bool>();
		}
        
		if (format >= 12)
		{
			// Format 12 challenge data is read only to move the stream forward, and every value
			// and object here is discarded. Of these counts, only geCount drives a loop.
			int additionalChallengeLevelsCount = r.Read<int>();
			int additionalChallengeLevelsRewardsCount = r.Read<int>();
			new SaveData_TimeStamp(r); // nextAdditionalChallengeLevel
			int csExecutCount = r.Read<int>();
			int csPromCount = r.Read<int>();
			int geCount =  r.Read<int>();
			for (int i = 0; i < geCount; i++)
			{
				new SaveData_Event_Challenge(r);
			}		
		}

		if (format >= 13)
		{
			// Format 13 adds three ints, which are read and dropped in the same way.
			int storeChallengeLevelCount = r.Read<int>();
			int storeCalendarEventCount = r.Read<int>();
			int storeTimedEventCount = r.Read<int>();
		}

		if (format >= 14)
		{
			m_campMergeRequiresOverlap = r.Read<bool>();
			m_campAllowChainReactions = r.Read<bool>();
		}

		if (format >= 15)
		{
			// For formats below 15 this stays null. Write later replaces a null here with an empty
			// timestamp.
			m_dragonWakingTimestamp = new SaveData_TimeStamp(r);
		}

		if (format >= 16)
		{
			m_totalDragonActions = r.Read<int>();
		}

		if (format >= 17)
		{
			m_socialDragonClaimed = r.Read<int>();
			m_invitesSent = r.Read<int>();
			m_inviteResetTimestamp = new SaveData_TimeStamp(r);
			m_giftsSent = r.Read<int>();
			m_giftResetTimestamp = new SaveData_TimeStamp(r);
		}
		// 18 saves add FF version and cache
		if(format >= Format)
		{
			// Format 18 appends the find-friends timestamp and a count-prefixed id list, matching
			// the end of Write.
			m_findFriendsResetTimestamp = new SaveData_TimeStamp(r);
			int max = r.Read<int>();
			for(int i = 0; i < max; ++i)
			{
				m_cachedFindFriendsIds.Add(r.Read<string>());
			}
		}
	}

	/// <summary>
	/// Builds a record from live static state rather than from a stream. Social counters and
	/// timestamps are set to zero here and the cached ids are emptied, so unless an OnSave hook
	/// changes them, they are saved as zero.
	/// </summary>
	public static SaveData_PlayerData GetSaveDataObject()
	{
		SaveData_PlayerData playerData = new SaveData_PlayerData();

		playerData.m_guidCounter = DrawnObject.s_guidCounter;

		playerData.m_cap_emblems = Currencies.CurrencyCaps[CurrencyID.Emblems];
		playerData.m_cap_stone = Currencies.CurrencyCaps[CurrencyID.Stone];
		playerData.m_cap_premium = Currencies.CurrencyCaps[CurrencyID.Premium];
		playerData.m_cap_energy = Currencies.CurrencyCaps[CurrencyID.Energy];

		playerData.m_emblems = Currencies.Emblems;
		playerData.m_stone = Currencies.Stone;
		playerData.m_premium = Currencies.Premium;
		playerData.m_energy = Currencies.Energy;

		if (Currencies.s_nextEnergyTime != null)
		{
			playerData.m_saveDataNextEnergyTimestamp = Currencies.s_nextEnergyTime.GetSaveDataObject();
		}

		playerData.m_earnedAdditionalConcurrentHarvesters = Monster.s_earnedAdditionalConcurrentHarvesters;

		playerData.m_mostRecentHomeID = Game.Instance.m_mostRecentHomeID;
		playerData.m_unlockedAnyCamps = Level.UnlockedAnyCamps;

		// The level ID is recorded only when the game is in a level or home and not changing
		// scenes. Otherwise the flag is false and the ID is empty.
		if (Game.InLevelOrHome && !Game.IsChangingScenes)
		{
			playerData.m_wasSavedInLevel = true;
			playerData.m_savedInLevelID = Game.Instance.CurrentLevel.ID;
		}
		else
		{
			playerData.m_wasSavedInLevel = false;
			playerData.m_savedInLevelID = string.Empty;
		}

		playerData.m_showingInfoBar = Game.Instance.ShowingObjectInfoBar;
		playerData.m_scrollLockActive = Game.Instance.ScrollLock_SavedState;

		playerData.m_campMergeRequiresOverlap = Game.CampMergeRequiresOverlapToInitiate;
		playerData.m_campAllowChainReactions = Game.CampAllowChainReactions;

		playerData.m_permaCostIncs = PermaCostIncManager.GetSaveDataObject();
		playerData.m_shopSaveData = ShopSaveManager.GetSaveDataObject();

		playerData.m_notificationsPermission_asked_1 = Game.Instance.NotificationPermissionPromptShown_1;
		playerData.m_notificationsPermission_asked_2 = Game.Instance.NotificationPermissionPromptShown_2;

		// The null-conditional call leaves m_dailyQuestData null when no DailyQuestManager exists.
		playerData.m_dailyQuestData = Game.Instance.DailyQuestManager?.GetSaveDataObject();

		// social
		playerData.m_inviteResetTimestamp = new SaveData_TimeStamp();
		playerData.m_inviteResetTimestamp.m_timestamp = 0;
		playerData.m_socialDragonClaimed = 0;
		playerData.m_invitesSent = 0;
		playerData.m_giftResetTimestamp = new SaveData_TimeStamp();
		playerData.m_giftResetTimestamp.m_timestamp = 0;
		playerData.m_findFriendsResetTimestamp = new SaveData_TimeStamp();
		playerData.m_findFriendsResetTimestamp.m_timestamp = 0;
		playerData.m_cachedFindFriendsIds = new List<string>();

		playerData.m_giftsSent = 0;


		// The hooks run after the base fields are filled, so they can read or overwrite them. They
		// come in the same order as the OnLoad calls.
		GGAlarmClockManager.OnSave(playerData);
		GGEventManager.OnSave(playerData);
		GGDailyChestsManager.OnSave(playerData);
		VictoryChestManager.OnSave(playerData);
		GGChallengeLevelController.OnSave(playerData);

		return playerData;
	}

	/// <summary>
	/// Reverses GetSaveDataObject by writing each stored value back into the static game state and
	/// then running the OnLoad hooks.
	/// </summary>
	public void InitGameWithLoadedPlayerData()
	{
		DrawnObject.s_guidCounter = m_guidCounter;

		Currencies.CurrencyCaps[CurrencyID.Emblems] = m_cap_emblems;
		Currencies.CurrencyCaps[CurrencyID.Stone] = m_cap_stone;
		Currencies.CurrencyCaps[CurrencyID.Premium] = m_cap_premium;
		Currencies.CurrencyCaps[CurrencyID.Energy] = m_cap_energy;

		Currencies.Emblems = m_emblems;
		Currencies.Stone = m_stone;
		Currencies.Premium = m_premium;
		Currencies.Energy = m_energy;

		// When the record has no next-energy timestamp but the game has one, the game's value is
		// copied into the record instead of being cleared.
		if (m_saveDataNextEnergyTimestamp != null)
		{
			Currencies.s_nextEnergyTime = new TimeStamp(m_saveDataNextEnergyTimestamp);
		}
		else if (Currencies.s_nextEnergyTime != null)
		{
			m_saveDataNextEnergyTimestamp = Currencies.s_nextEnergyTime.GetSaveDataObject();
		}

		Monster.s_earnedAdditionalConcurrentHarvesters = m_earnedAdditionalConcurrentHarvesters;

		Game.Instance.m_mostRecentHomeID = m_mostRecentHomeID;
		Level.UnlockedAnyCamps = m_unlockedAnyCamps;


		// When the game was not saved in a level, GamePreviouslyExitedOnLevelID is left unchanged.
		if (m_wasSavedInLevel)
		{
			Game.Instance.GamePreviouslyExitedOnLevelID = m_savedInLevelID;
		}

		Game.Instance.ShowingObjectInfoBar = m_showingInfoBar;
		Game.Instance.ScrollLock_SavedState = m_scrollLockActive;


		Game.CampMergeRequiresOverlapToInitiate = m_campMergeRequiresOverlap;

		Game.CampAllowChainReactions = m_campAllowChainReactions;

		// Null nested records, as left by an Import without those keys, are skipped, and the
		// managers keep their current state.
		if ( m_permaCostIncs != null )
		{
			PermaCostIncManager.InitFromSaveData(m_permaCostIncs);
		}

		if ( m_shopSaveData != null )
		{
			ShopSaveManager.InitFromSaveData(m_shopSaveData);
		}

		Game.Instance.NotificationPermissionPromptShown_1 = m_notificationsPermission_asked_1;
		Game.Instance.NotificationPermissionPromptShown_2 = m_notificationsPermission_asked_2;

		// A new GGPlayer is created before the OnLoad hooks run.
		Game.Instance.player = new GGPlayer();

		GGAlarmClockManager.OnLoad(this);
		GGEventManager.OnLoad(this);

		GGDailyChestsManager.OnLoad(this);

		VictoryChestManager.OnLoad(this);

		GGChallengeLevelController.OnLoad(this);
	}

}
