/*
 * Builds the game's hard-coded bundle catalog, tracks each bundle's status and drives bundle
 * timers. Awake must run before Start, because Start fills the two dictionaries that Awake
 * creates. The catalog is keyed by bundle ID, and the status map holds a status for each catalog
 * key, read from the database with ENABLED as the default. Start also subscribes to the home total
 * star stat. When that stat equals a timed bundle's threshold, the bundle may drop onto the map,
 * is marked enabled and starts a timer. The timer listener records expiry, reports it to analytics
 * and stops the timer.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework;
using BrataRen.Framework.Services;
using UnityEngine;

namespace BrataRen.MergeDragons
{
	public class BundleService : AbstractService, IBundleService
	{
		/// <summary>
		/// Bundle catalog keyed by the ID as stored. The builders lowercase their IDs, and
		/// GetBundle and GetBundleStatus lowercase the query, so a stored key must be lowercase for
		/// those lookups to find it.
		/// </summary>
		private Dictionary<string, BundleData> bundleMap;
		/// <summary>
		/// Cached status for each catalog key. After constructBundleStatusMap runs, its keys are
		/// exactly bundleMap's keys.
		/// </summary>
		private Dictionary<string, BundleStatus> bundleStatusMap;

		public BundleService() : base(null)
		{
		}

		public void Awake()
		{
			bundleMap = new Dictionary<string, BundleData>();
			bundleStatusMap = new Dictionary<string, BundleStatus>();
		}

		public void Start()
		{
			// Statuses are read for each catalog key, so the catalog has to be built first.
			constructBundleMap();
			constructBundleStatusMap();

			// RefreshBundleData skips this step, so the subscription is made once for each Start.
			constructStatListenerData();
		}

		public void Destroy()
		{

		}

		/// <summary>
		/// Null bundles and empty IDs are ignored. A bundle whose ID already exists replaces the
		/// old entry, and its status is re-read from the database instead of carried over.
		/// </summary>
		public void AddBundle(BundleData i_bundle)
		{
			if (i_bundle != null && !string.IsNullOrEmpty(i_bundle.ID))
			{
				if (bundleMap.ContainsKey(i_bundle.ID))
				{
					bundleMap.Remove(i_bundle.ID);
				}

				bundleMap.Add(i_bundle.ID, i_bundle);

				// Add status as well
				if (bundleStatusMap.ContainsKey(i_bundle.ID))
				{
					bundleStatusMap.Remove(i_bundle.ID);
				}
				bundleStatusMap.Add(i_bundle.ID, readPersistedBundleStatus(i_bundle.ID));
			}
		}

		/// <summary>
		/// Lowercases the query before the lookup, and returns null for an empty or unknown ID.
		/// Example: GetBundle("TimedBundleChest_3") finds the entry stored as timedbundlechest_3.
		/// </summary>
		public BundleData GetBundle(string i_bundleID)
		{
			BundleData foundBundle = null;
			i_bundleID = i_bundleID.ToLower();

			if (!string.IsNullOrEmpty(i_bundleID) 
				&& bundleMap != null 
				&& bundleMap.ContainsKey(i_bundleID))
			{
				foundBundle = bundleMap[i_bundleID];
			}

			return foundBundle;
		}

		/// <summary>
		/// An unknown ID reports EXPIRED, unlike persisted reads, which default to ENABLED.
		/// </summary>
		public BundleStatus GetBundleStatus(string i_bundleID)
		{
			i_bundleID = i_bundleID.ToLower();
			BundleStatus bundleStatus = BundleStatus.EXPIRED;

			if (!string.IsNullOrEmpty(i_bundleID) 
				&& bundleStatusMap != null
				&& bundleStatusMap.ContainsKey(i_bundleID))
			{
				bundleStatus = bundleStatusMap[i_bundleID]; 
			}

			return bundleStatus;
		}

		/// <summary>
		/// Only a bundle present in both maps is updated. The value is persisted under
		/// "bundlestatus/" plus the lowercased ID, the same key readPersistedBundleStatus reads,
		/// and the cache is changed to match.
		/// </summary>
		public void SetBundleStatus(string i_bundleID, BundleStatus i_bundleStatus)
		{
			if (!string.IsNullOrEmpty(i_bundleID))
			{
				i_bundleID = i_bundleID.ToLower();
				if (bundleMap.ContainsKey(i_bundleID) && bundleStatusMap.ContainsKey(i_bundleID))
				{
					GGServices.GetDB().SetInt("bundlestatus/" + i_bundleID, (int)i_bundleStatus, false);
					bundleStatusMap[i_bundleID] = i_bundleStatus;
				}
			}
		}

		/// <summary>
		/// Rebuilds the catalog, which re-evaluates config flags such as STARTER_PACK_ENABLED, then
		/// reloads all statuses from the database. Timers and the stat subscription are left as
		/// they are.
		/// </summary>
		public void RefreshBundleData()
		{
			constructBundleMap();
			constructBundleStatusMap();
		}

		/// <summary>
		/// The ID is matched against the catalog without lowercasing, so callers must pass the
		/// stored lowercase ID. The timer length is the bundle's ExpireSeconds cut to whole
		/// seconds. For example, the starter bundle's 10 * 60 gives 600 seconds. When i_listen is
		/// set, timerListener receives this timer's updates, and that is how expiry gets recorded.
		/// </summary>
		public void StartBundleTimer(string i_bundleID, bool i_listen = true)
		{
			if (!string.IsNullOrEmpty(i_bundleID) && bundleMap.ContainsKey(i_bundleID))
			{
				BundleData bundleData = bundleMap[i_bundleID];
				GGServices.GetTimerService().AddTimer(new TimerData(bundleData.ID, DateTime.UtcNow, 
																	new TimeSpan(0, 0, (int)bundleData.Config.ExpireSeconds).TotalSeconds,
																	false),	true);
				
				if (i_listen)
				{
					Debug.Log(">>>>>>>>>>>>> ADd listener > " + i_bundleID);
					GGServices.GetTimerService().AddListener(i_bundleID, timerListener);
				}

				Debug.Log(">>>>>>>>>>>>> StartBundleTimer > " + i_bundleID);
			}
		}

		/// <summary>
		/// Stops the timer by ID without checking the catalog, so any timer ID is accepted.
		/// </summary>
		public void StopBundleTimer(string i_bundleID)
		{
			if (!string.IsNullOrEmpty(i_bundleID))
			{
				GGServices.GetTimerService().StopTimer(i_bundleID);
				Debug.Log(">>>>>>>>>>>>> StopBundleTimer > " + i_bundleID);
			}
		}

		/// <summary>
		/// Clears and refills the catalog from code. Each bundle goes through AddBundle, which also
		/// writes its status entry, so the catalog and the status map stay in step while this runs.
		/// </summary>
		private void constructBundleMap()
		{
			bundleMap.Clear();

			// Starter Bundle
			BundleData bundleData = new BundleData("starter_pack_bundle", null, null, BundleType.STARTER_BUNDLE, 
											new BundleConfig(	BundlePurchaseType.IAP, 
																0,
																"starter_pack", 
																null,
																10 * 60,	// 10 mins
																"starter_pack_expired_bundle"),
   											new BundleEnableConfig(	BundleEnableAction.STATIC_ON_MAP, BundleEnableRuleType.MANUALLY_TRIGGERED, null, null), null);

			// The starter bundle is bought as the IAP pack starter_pack, runs a 600 second timer
			// and names starter_pack_expired_bundle as its expired bundle. Its GEM entry carries
			// an amount of 250, while the IN_GAME_ITEM entries use 0.
			bundleData.AddBundleItem(new BundleItem("Dragon_Crimson_Nest", BundleItemType.IN_GAME_ITEM, 0));
			bundleData.AddBundleItem(new BundleItem("Dragon_Crimson_Nest", BundleItemType.IN_GAME_ITEM, 0));
			bundleData.AddBundleItem(new BundleItem("GoldStorage_5", BundleItemType.IN_GAME_ITEM, 0));
			bundleData.AddBundleItem(new BundleItem("Dragon_Pegasus_Nest", BundleItemType.IN_GAME_ITEM, 0));
			bundleData.AddBundleItem(new BundleItem("Dragon_Pegasus_Nest", BundleItemType.IN_GAME_ITEM, 0));
			bundleData.AddBundleItem(new BundleItem("Dragon_Pegasus_Nest", BundleItemType.IN_GAME_ITEM, 0));
			bundleData.AddBundleItem(new BundleItem("Premium_2_Root", BundleItemType.GEM, 250));

			AddBundle(bundleData);

			// Starter Expired Bundle
			bundleData = new BundleData("starter_pack_expired_bundle", null, null, BundleType.STARTER_BUNDLE, 
											new BundleConfig(	BundlePurchaseType.FREE, 
																0,
																null,
																null,
																-1,
																null),
   											new BundleEnableConfig(	BundleEnableAction.STATIC_ON_MAP, BundleEnableRuleType.MANUALLY_TRIGGERED, null, null), null);
												
			// A free bundle with -1 expiry seconds and no pack or item ID. It is the bundle that
			// the starter bundle's ExpiredBundleId names.
			bundleData.AddBundleItem(new BundleItem("Bones 1", BundleItemType.IN_GAME_ITEM, 0));
			bundleData.AddBundleItem(new BundleItem("Bones 1", BundleItemType.IN_GAME_ITEM, 0));
			bundleData.AddBundleItem(new BundleItem("Bones 1", BundleItemType.IN_GAME_ITEM, 0));
			bundleData.AddBundleItem(new BundleItem("Bones 1", BundleItemType.IN_GAME_ITEM, 0));
			bundleData.AddBundleItem(new BundleItem("NullSkull1", BundleItemType.IN_GAME_ITEM, 0));
			bundleData.AddBundleItem(new BundleItem("NullSkull2", BundleItemType.IN_GAME_ITEM, 0));

			AddBundle(bundleData);

			// Starter Bundle
			bundleData = new BundleData("starter_pack_goldchest_bundle", null, null, BundleType.STARTER_BUNDLE, 
											new BundleConfig(	BundlePurchaseType.FREE, 
																0,
																null,
																null,
																-1,
																null),
   											new BundleEnableConfig(	BundleEnableAction.STATIC_ON_MAP, BundleEnableRuleType.MANUALLY_TRIGGERED, null, null), null);
			
			bundleData.AddBundleItem(new BundleItem("Magic_Coin_4_Root", BundleItemType.IN_GAME_ITEM, 0));
			bundleData.AddBundleItem(new BundleItem("Dragon_Pegasus_0", BundleItemType.IN_GAME_ITEM, 0));
			bundleData.AddBundleItem(new BundleItem("Dragon_Grass_Chest", BundleItemType.IN_GAME_ITEM, 0));
			// This flag is evaluated each time the catalog is built, so the gold vault item is
			// present only if the flag was on at Start or at the last RefreshBundleData.
			if (MergeDragonsAppConfig.STARTER_PACK_ENABLED)
			{
				bundleData.AddBundleItem(new BundleItem("Gold_Vault_1", BundleItemType.IN_GAME_ITEM, 0));
			}

			AddBundle(bundleData);

			// Each timed bundle below reuses this array variable. The AddTimedBundle arguments are
			// ID, timer seconds, the star count that spawns the bundle, items, purchase type and
			// gem cost.
			BundleItem[] items;
			
			// Pack - 1
			items = new BundleItem[]{new BundleItem("Dreamflower_5", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Grass_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Grass_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Grass_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Grass_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Butterfly_1_Root", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("MonsterHouse_4", BundleItemType.IN_GAME_ITEM, 0)};
			// Example: this bundle falls at exactly 10 home stars, lasts 20 * 60 = 1200 seconds
			// and costs 100 gems.
			AddTimedBundle("TimedBundleChest_1", 20 * 60, 10, items, BundlePurchaseType.GEM, 100);

			// Pack - 2
			items = new BundleItem[]{new BundleItem("Green_Tree_4", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Green_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Green_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Green_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Green_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Green_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Green_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Pegasus_1_Root", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("ChestOfStones_1", BundleItemType.IN_GAME_ITEM, 0)};
			AddTimedBundle("TimedBundleChest_2", 60 * 60, 25, items, BundlePurchaseType.GEM, 250);

			// Pack - 3
			items = new BundleItem[]{new BundleItem("PileOfRiches_2", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Crimson_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Crimson_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Crimson_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Crimson_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Butterfly_1_Root", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("GoldStorage_5", BundleItemType.IN_GAME_ITEM, 0)};
			AddTimedBundle("TimedBundleChest_3", 15 * 60, 40, items, BundlePurchaseType.GEM, 150);

			// Pack - 4
			items = new BundleItem[]{new BundleItem("Dragon_Moon_0", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Moon_0", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Moon_0", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Rock_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Rock_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Rock_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Rock_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Pegasus_1_Root", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("StoneStorage_5", BundleItemType.IN_GAME_ITEM, 0)};
			AddTimedBundle("TimedBundleChest_4", 9 * 60, 62, items, BundlePurchaseType.GEM, 150);

			// Pack - 5
			items = new BundleItem[]{new BundleItem("Dragon_Skeleton_0", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Skeleton_0", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Skeleton_0", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Spotted_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Spotted_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Spotted_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Spotted_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Butterfly_2_Root", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("CloudyMountain_1", BundleItemType.IN_GAME_ITEM, 0)};
			AddTimedBundle("TimedBundleChest_5", 45 * 60, 95, items, BundlePurchaseType.GEM, 250);

			// Pack - 6
			items = new BundleItem[]{new BundleItem("Dragon_Wood_0", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Wood_0", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Wood_0", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Sharp_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Sharp_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Sharp_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Sharp_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Pegasus_1_Root", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Idol_Kattryx", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Idol_Kattryx", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Idol_Kattryx", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Idol_Kattryx", BundleItemType.IN_GAME_ITEM, 0)};
			AddTimedBundle("TimedBundleChest_6", 120 * 60, 130, items, BundlePurchaseType.GEM, 150);

			// Pack - 7
			items = new BundleItem[]{new BundleItem("Dragon_Nature_0", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Nature_0", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Nature_0", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Nature_0", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Nature_0", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Tribal_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Tribal_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Tribal_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Tribal_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_MidasDuck_2_Root", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Idol_Gromblin", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Idol_Gromblin", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Idol_Gromblin", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Idol_Gromblin", BundleItemType.IN_GAME_ITEM, 0)};
			AddTimedBundle("TimedBundleChest_7", 11 * 60, 148, items, BundlePurchaseType.GEM, 300);

			// Pack - 8
			items = new BundleItem[]{new BundleItem("Dragon_Sun_0", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Sun_0", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Sun_0", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Cosmos_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Cosmos_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Cosmos_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Cosmos_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Cosmos_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_MidasDuck_2_Root", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Mystery_Egg_1_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Mystery_Egg_1_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Mystery_Egg_1_Nest", BundleItemType.IN_GAME_ITEM, 0)};
			AddTimedBundle("TimedBundleChest_8", 25 * 60, 176, items, BundlePurchaseType.GEM, 250);


			// Pack - 9
			items = new BundleItem[]{new BundleItem("Dragon_Ice_0", BundleItemType.IN_GAME_ITEM, 0),
									 new BundleItem("Dragon_Ice_0", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Ice_0", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Sentinal_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Life_2_Root", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Fallen_Star_4", BundleItemType.IN_GAME_ITEM, 0)};
			AddTimedBundle("TimedBundleChest_9", 200 * 60, 201, items, BundlePurchaseType.GEM, 400);

			// Pack - 10
			items = new BundleItem[]{new BundleItem("Dragon_Ice_0", BundleItemType.IN_GAME_ITEM, 0),
									 	new BundleItem("Dragon_Ice_0", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Ice_0", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Sentinal_Nest", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Dragon_Life_2_Root", BundleItemType.IN_GAME_ITEM, 0),
									new BundleItem("Fallen_Star_4", BundleItemType.IN_GAME_ITEM, 0)};
			// Manually triggered, so it has no stat key and star changes never enable it. Once
			// started, its timer runs 2000 * 60 = 120000 seconds.
			AddManuallyTriggeredBundle("remotetimedbundle_test", 2000 * 60, items, BundlePurchaseType.GEM, 150);


			// Baby dragon evolve bundle 
			items = new BundleItem[] {new BundleItem("Dragon_Terra_1_Root", BundleItemType.IN_GAME_ITEM, 0),
									 new BundleItem("Dragon_Blaze_1_Root", BundleItemType.IN_GAME_ITEM, 0),
									 new BundleItem("Dragon_Zephyr_1_Root", BundleItemType.IN_GAME_ITEM, 0),
									 new BundleItem("Dragon_River_1_Root", BundleItemType.IN_GAME_ITEM, 0),
									 new BundleItem("Dragon_Jungle_1_Root", BundleItemType.IN_GAME_ITEM, 0),
									 new BundleItem("Dragon_Terra_Nest", BundleItemType.IN_GAME_ITEM, 0),
									 new BundleItem("Dragon_Blaze_Nest", BundleItemType.IN_GAME_ITEM, 0),
									 new BundleItem("Dragon_Zephyr_Nest", BundleItemType.IN_GAME_ITEM, 0),
									 new BundleItem("Dragon_River_Nest", BundleItemType.IN_GAME_ITEM, 0),
									 new BundleItem("Dragon_Jungle_Nest", BundleItemType.IN_GAME_ITEM, 0)};
			// IAP purchase with gem cost 0 and a 72 hour timer of 259200 seconds.
			AddManuallyTriggeredBundle("baby_dragons_2", 72 * 60 * 60, items, BundlePurchaseType.IAP, 0);
		}

		/// <summary>
		/// Builds an ENABLE_BY_RULE bundle that sits statically on the map. Its enable config has
		/// an empty stat key, which statValueChangeListener filters out, so star changes never
		/// enable it. The lowercased ID is both the catalog key and the premium pack ID, while
		/// InGameItemID keeps the original casing.
		/// </summary>
		private void AddManuallyTriggeredBundle(string i_bundleID, int duration, BundleItem[] items, 
												BundlePurchaseType purchaseType, int gemCost = 0)
		{
			BundleData bundleData = new BundleData(	i_bundleID.ToLower(), string.Empty, null, BundleType.ENABLE_BY_RULE, 
											new BundleConfig(purchaseType, 
															 gemCost,  
															 i_bundleID.ToLower(),
															 i_bundleID,
															 duration,
															 null),
   											new BundleEnableConfig(	BundleEnableAction.STATIC_ON_MAP, 
																	BundleEnableRuleType.MANUALLY_TRIGGERED,
																	string.Empty, 0), null);

			foreach (BundleItem item in items)
			{
				bundleData.AddBundleItem(item);
			}

			AddBundle(bundleData);
		}

		/// <summary>
		/// Builds a bundle that drops from the sky when the "hometotalstar" stat equals
		/// starsToSpawn. Example: TimedBundleChest_2 is stored as timedbundlechest_2 with a 3600
		/// second timer, a threshold of 25 and a gem cost of 250. Its InGameItemID stays
		/// TimedBundleChest_2, and that is the item spawned on the map.
		/// </summary>
		private void AddTimedBundle(string i_bundleID, int duration, int starsToSpawn, BundleItem[] items, BundlePurchaseType purchaseType, int gemCost = 0)
		{
			BundleData bundleData = new BundleData(	i_bundleID.ToLower(), string.Empty, null, BundleType.ENABLE_BY_RULE,
											new BundleConfig(purchaseType, 
															gemCost, 
															i_bundleID.ToLower(), 
						 									i_bundleID,	
															duration,
															null),
   											new BundleEnableConfig(	BundleEnableAction.FALL_FROM_SKY, 
																	BundleEnableRuleType.CAMP_STARS, 
																	"hometotalstar",
																	starsToSpawn), null);

			foreach (BundleItem item in items)
			{
				bundleData.AddBundleItem(item);
			}

			AddBundle(bundleData);
		}

		/// <summary>
		/// Clearing first drops any status whose bundle no longer exists in the catalog, so
		/// afterwards both maps hold the same keys.
		/// </summary>
		private void constructBundleStatusMap()
		{
			bundleStatusMap.Clear();

			foreach(string bundleID in bundleMap.Keys)
			{
				bundleStatusMap.Add(bundleID, readPersistedBundleStatus(bundleID));
			}
		}

		/// <summary>
		/// A bundle with no value in the database defaults to ENABLED.
		/// </summary>
		private BundleStatus readPersistedBundleStatus(string i_bundleID)
		{
			return (BundleStatus)GGServices.GetDB().GetInt("bundlestatus/" + i_bundleID, (int)BundleStatus.ENABLED);
		}

		/// <summary>
		/// Only the home total star stat is tracked here, so it is the only key this subscription
		/// delivers to statValueChangeListener.
		/// </summary>
		private void constructStatListenerData()
		{
			GGServices.GetGameStatsService().TrackStat("hometotalstar", statValueChangeListener);
		}

		/// <summary>
		/// Runs when the tracked stat changes. Nothing happens unless timed chests are enabled or
		/// the premium state is nonzero. A bundle matches only if its purchase type equals the type
		/// chosen below and the stat equals its threshold exactly. If one change jumps past a
		/// threshold, that bundle is skipped.
		/// </summary>
		private void statValueChangeListener(string i_statKey, object i_statValue)
		{
			if (!MergeDragonsAppConfig.TIMED_BUNDLE_CHESTS_ENABLED
				&& MergeDragonsAppConfig.PREMIUM_TIMED_BUNDLE_CHESTS_STATE == 0)
			{
				return;
			}
			// Example: with TIMED_BUNDLE_CHESTS_ENABLED off and a nonzero premium state, GEM is
			// chosen, so a stat value of 25 enables timedbundlechest_2.
			BundlePurchaseType purchaseType = MergeDragonsAppConfig.TIMED_BUNDLE_CHESTS_ENABLED ? BundlePurchaseType.IAP : BundlePurchaseType.GEM;

			if (bundleMap != null && bundleMap.Count > 0)
			{
				foreach (BundleData bundleData in bundleMap.Values)
				{
					if (bundleData.Type == BundleType.ENABLE_BY_RULE
						&& bundleData.EnableConfig != null
						&& !string.IsNullOrEmpty(bundleData.EnableConfig.StatKey)
						&& i_statKey.Equals(bundleData.EnableConfig.StatKey)
						&& (int)bundleData.EnableConfig.StatValue == (int)i_statValue
						&& (purchaseType == bundleData.Config.PurchaseType))
					{
						Debug.Log("---- ENABLE ----- " + bundleData.ID + " [" + i_statKey + " =  " + (int)i_statValue + "]");
						// enable
						if (bundleData.EnableConfig.EnableAction == BundleEnableAction.FALL_FROM_SKY)
						{
							// Spawns the item named by InGameItemID in a free cell with the earth
							// impact particle prefab, then plays the star impact sound at the
							// spawned object's root.
							DrawnObject starImpactRootObject = DrawnObject.CreateInFreeCell(bundleData.Config.InGameItemID,
																					 PrefabDB.GetPrefab("ParticleRoot_EarthImpact"), 
	                                                                                 true, true, false, default(Vector3), -.5f, false);
							Singleton<AudioManager>.Instance.PlayAt(Singleton<AudioManager>.Instance.SFX_StarImpact, starImpactRootObject.Root);
						}
						
						// Writes ENABLED under the bare bundle ID, then starts the timer with its
						// listener attached so that its expiry is recorded.
						GGServices.GetDB().SetInt(bundleData.ID, (int)BundleStatus.ENABLED, false);
						StartBundleTimer(bundleData.ID, true);
					}
				}
			}
		}

		/// <summary>
		/// Binds the chest object to the bundle and replaces any loot it already held with the
		/// bundle's item IDs. Only IN_GAME_ITEM and MONSTER entries become loot. GEM entries such
		/// as Premium_2_Root are skipped, and amounts are ignored. Repeated IDs add repeated loot,
		/// so the starter bundle yields two Dragon_Crimson_Nest items.
		/// </summary>
		public void CreateLootContentsFromBundle(BundleData i_bundleData, DrawnObject i_bundleChestDrawnObject)
		{
			i_bundleChestDrawnObject.AssignedBundleID = i_bundleData.ID;
			if (i_bundleChestDrawnObject.CustomLootBundle.HasLoot)
			{
				i_bundleChestDrawnObject.CustomLootBundle.Clear();
			}

			if (i_bundleData != null && i_bundleData.BundleItems != null && i_bundleData.BundleItems.Count > 0)
			{
				for (int i = 0 ; i < i_bundleData.BundleItems.Count ; ++i)
				{
					if (i_bundleData.BundleItems[i].Type == BundleItemType.IN_GAME_ITEM 
						|| i_bundleData.BundleItems[i].Type == BundleItemType.MONSTER)
					{
						i_bundleChestDrawnObject.CustomLootBundle.AddLoot(i_bundleData.BundleItems[i].BundleItemID);
					}
				}
			}
		}

		/// <summary>
		/// Acts only on EXPIRED updates and ignores every other status. It writes EXPIRED to the
		/// database under the timer ID, which is the bundle ID, reports the expiry to analytics,
		/// then stops the timer.
		/// </summary>
		private void timerListener(string i_timerID, double i_duration, double i_remaining, EnumTimerStatus i_timerStatus)
		{
			if (i_timerStatus == EnumTimerStatus.EXPIRED)
			{
				GGServices.GetDB().SetInt(i_timerID, (int)BundleStatus.EXPIRED, false);
				// Read while the timer is still running, before StopBundleTimer, so the remaining
				// time sent to analytics comes from that timer.
				TimerData timerData = GGServices.GetTimerService().GetTimer(i_timerID);

				// Every ID with the starter_pack prefix, such as starter_pack_goldchest_bundle, is
				// reported under the single label starter_pack instead of its own ID.
				if (i_timerID.StartsWith("starter_pack"))
				{
					GGAnalyticsHelper.SendTimedBundleEvent("starter_pack", "expired", "starter_pack", timerData.RemainingTime);
				}
				else
				{
					GGAnalyticsHelper.SendTimedBundleEvent("timed_bundle", "expired", i_timerID, timerData.RemainingTime);
				}

				StopBundleTimer(i_timerID);
			}
		}
	}

}
