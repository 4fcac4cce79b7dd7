/*
 * Collects the game's settings in one static class, drawn from four sources: fixed values, the
 * device's PlayerPrefs, the remote key/value store from GGServices.GetDB(), and data stored in the
 * shared Context under the "mdsettingsctx" name. Every property re-reads its source on each
 * access, so callers see remote or context changes without restarting. Context-backed getters
 * return a fallback (false, 0, 1f, 2f, 24, null or the type default) when no value is stored. Two
 * getters also check the backend connection and the server-adjusted clock before enabling a
 * time-boxed feature.
 */
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using BrataRen.Framework.Context;
using System;

namespace BrataRen.MergeDragons {
	public static class MergeDragonsAppConfig {

		#region CROSS-PROMO

		/// <summary>
		/// These are const, so their values are compiled into every assembly that reads them;
		/// changing them means rebuilding those callers too.
		/// </summary>
		public const string APPLICATION_ID_GARVOMEX = "YOUR_GARVOMEX_APP_ID";
		public const string APPLICATION_TOKEN_ADJUST = "YOUR_ADJUST_APP_TOKEN";

		public const string WELLEZO_APP_ID = "YOUR_WELLEZO_APP_ID";

		#endregion

		#region FEATURE TOGGLES

		/// <summary>
		/// A mutable public static shared by the whole process, so any code may switch it at
		/// runtime and every later reader sees the new value.
		/// </summary>
		public static bool COMPLETE_TRANSACTIONS = true;

		#endregion

		#region REMOTE VARIABLES

		/// <summary>
		/// A static field, not a property: PlayerPrefs is read once when the class is first
		/// initialized, and a later write to "child_mode_on" is not seen unless this field is also
		/// assigned.
		/// </summary>
		public static bool CHILD_MODE_ON = UnityEngine.PlayerPrefs.GetInt("child_mode_on", 0) == 1;

		/// <summary>
		/// Several getters in this region return a fixed true or a fixed number rather than reading
		/// any store, so their value changes only when the code does.
		/// </summary>
		public static bool PREMIUM_LAND_ENABLED {
			get {
				return true;
			}
		}

		public static bool STARTER_PACK_ENABLED {
			get {
				return true;
			}
		}

		public static bool LOCAL_NOTIFICATIONS_ENABLED {
			get {
				return true;
			}
		}

		public static bool REWARDED_VIDEO_ENABLED {
			get {
				return true;
            }
		}

		/// <summary>
		/// Remote store lookup with true passed as the fallback, read again on every access.
		/// </summary>
		public static bool USE_EOS_FOR_EVENTS {
			get {
				return GGServices.GetDB().GetBool("use_eos_for_events", true);
			}
		}

		public static bool ALARM_BONUSES_ENABLED {
			get {
				// Looks the key up twice: a missing entry gives false, otherwise the object is
				// unboxed to bool, so the stored value must be a boxed bool or the cast throws
				// InvalidCastException.
				return Context.GetInstance().GetData("mdsettingsctx", "abonus_enabled") != null && (bool)(Context.GetInstance().GetData("mdsettingsctx", "abonus_enabled"));
            }
		}

		public static ChaliceTestData CUSTOM_CHALICE_DATA {
			get {
				// A reference cast, so the stored object must be a ChaliceTestData (or derived); a
				// missing entry yields null, which callers must handle.
				if (Context.GetInstance().GetData("mdsettingsctx", "chalice_data") != null) {
					return (ChaliceTestData)Context.GetInstance().GetData("mdsettingsctx", "chalice_data");
				} else {
					return null;
				}
            }
		}

		public static bool RETENTION_CHESTS_ENABLED {
			get {
				return true;
            }
		}

		public static GGEggBankVariant EGG_BANK_DATA {
			get {
				if (Context.GetInstance().GetData("mdsettingsctx", "egg_bank") != null) {
					return (GGEggBankVariant)(Context.GetInstance().GetData("mdsettingsctx", "egg_bank"));
				} else {
					// A missing entry gives the type's default value rather than reading anything
					// else.
					return default(GGEggBankVariant);
				}
			}
		}

		public static bool DAILY_QUEST_ENABLED {
			get {
				return true;
			}
		}

		public static bool TIMED_BUNDLE_CHESTS_ENABLED {
			get {
				return Context.GetInstance().GetData("mdsettingsctx", "timed_bundle_chests_enabled") != null && (bool)(Context.GetInstance().GetData("mdsettingsctx", "timed_bundle_chests_enabled"));
			}
		}

		public static int PREMIUM_TIMED_BUNDLE_CHESTS_STATE {
			get {
				if (Context.GetInstance().GetData("mdsettingsctx", "premium_timed_bundle_chests_state") != null) {
					// Unboxing needs an exact boxed int here; a missing entry maps to state 0.
					return (int)(Context.GetInstance().GetData("mdsettingsctx", "premium_timed_bundle_chests_state"));
				} else {
					return 0;
				}
			}
		}

		public static int RV_CHALICE_REWARD {
			get {
				// The chalice and dragon-sleep limits below come from the remote store, each with
				// its own fallback passed as the second argument.
				return GGServices.GetDB().GetInt("rv_chalice_reward", 1);
			}
		}

		public static int RV_CHALICE_COOLDOWN {
			get {
				return GGServices.GetDB().GetInt("rv_chalice_cooldown", -1);
			}
		}

		public static int RV_CHALICE_DAILY_THRESHOLD {
			get {
				return GGServices.GetDB().GetInt("rv_chalice_daily_limit", 2);
			}
        }

		public static int RV_DRAGON_SLEEP_COOLDOWN {
			get {
				return GGServices.GetDB().GetInt("rv_dragon_sleep_cooldown", 1440);
			}
		}

		public static int RV_DRAGON_SLEEP_DAILY_THRESHOLD {
			get {
				return GGServices.GetDB().GetInt("rv_dragon_sleep_limit", 2);
			}
        }

		public static string FRIENDS_INVITE_URL {
			get {
                return GGServices.GetDB().GetString("friends_invite_url" , "http://game.example/invite");
            }
		}

		public static bool CHALLENGE_LEVELS_ENABLED {
			get {
				return true;
            }
		}

		public static bool CHALLENGE_LEVELS_OPTIONAL {
			get {
				return Context.GetInstance().GetData("mdsettingsctx", "challenge_levels_optional") != null && (bool)(Context.GetInstance().GetData("mdsettingsctx", "challenge_levels_optional"));
			}
		}

		public static int PREMIUM_LAND_2_STATE {
			get {
                // Returns 3 only while the backend is reachable and the server-adjusted time lies
                // strictly inside a fixed UTC window; otherwise it is 2.
                if (GGServices.GetGameBackendService().IsAvailable) {
                	// Shifts local UTC by the remote/local delta in seconds to estimate server
                	// time, e.g. a delta of 90 puts remoteTime 90 seconds after the local UTC
                	// clock.
                	DateTime remoteTime = DateTime.UtcNow.AddSeconds(GGServices.GetTimerService().RemoteLocalTimeDelta);

					DateTime startTime = new DateTime(2018, 7, 31, 10, 0, 0, 0, DateTimeKind.Utc); // 31 July 2018, 10:00 (UTC)
					DateTime endTime = new DateTime(2018, 8, 9, 10, 0, 0, 0, DateTimeKind.Utc); // 9 August 2018, 10:00 (UTC)

					// Both comparisons are strict, so a remoteTime exactly equal to startTime or
					// endTime falls to the else branch and returns 2.
					if (startTime < remoteTime && remoteTime < endTime) {
						return 3; // If the premium land experiment 2 has started and is still ongoing. 3 also covers the case if the land is already purchased on the entry day of the experiment.
					} else {
						return 2; // else return 2 by default
					}
				} else {
					return 2; // if there is no network, the remote value defaults to 2
				}
			}
		}

		public static bool BABY_DRAGON_PACK_2_ENABLED {
			get {
				// True needs four things at once: a reachable backend, a non-null store,
				// server-adjusted time before the fixed UTC deadline, and the remote flag set; any
				// failed check returns false.
				if (GGServices.GetGameBackendService().IsAvailable) {
					if (GGServices.GetDB() != null) {
                        DateTime remoteTime = DateTime.UtcNow.AddSeconds(GGServices.GetTimerService().RemoteLocalTimeDelta);
						DateTime endTime = new DateTime(2018, 9, 25, 23, 59, 59, 0, DateTimeKind.Utc); // 25 Sep 2018, 23:59:59 (UTC)

						// check if baby dragon has reached expiration
						if (remoteTime < endTime && GGServices.GetDB().GetBool("baby_dragon_pack_two_enabled", false))
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
					} else {
						return false; // if the database entry/value is unavailable
					}
				} else {
					return false; // if there is no network, the remote value defaults to false
				}
			}
		}

		public static bool MANUAL_WAKE_SLEEP_ENABLED {
			get {
				return Context.GetInstance().GetData("mdsettingsctx", "dragon_sleep_manual_control_enabled") != null && (bool)(Context.GetInstance().GetData("mdsettingsctx", "dragon_sleep_manual_control_enabled"));
			}
		}

		public static int PREMIUM_SHOP_2_STATE {
			get {
				return 1;
			}
		}

		/// <summary>
		/// Because the variant getter below returns 1, this currently evaluates to true.
		/// </summary>
		public static bool CHALLENGE_LEVEL_VERSION_2_ACTIVE {
			get {
				return CHALLENGE_LEVEL_VERSION_2_VARIANT != 0; // 0 means that it isn't in experiment, so the premium land should display
			}
		}
		
		public static int CHALLENGE_LEVEL_VERSION_2_VARIANT {
			get {
				return 1;
			}
		}

		public static ChallengeLevelV2VariantID CHALLENGE_LEVEL_VARIANT {
			get {
				if (CHALLENGE_LEVEL_VERSION_2_ACTIVE) {
					// Shifts the 1-based variant down by one, so variant 1 becomes enum value 0
					// and variant 3 would become 2.
					return (ChallengeLevelV2VariantID)(CHALLENGE_LEVEL_VERSION_2_VARIANT - 1);
				}
				return ChallengeLevelV2VariantID.Variant2_Normal;
			}
		}

		public static int PURPLE_STARS_AB_TEST {
			get {
				if (Context.GetInstance().GetData("mdsettingsctx", "purple_star_drop_rate") != null) {
					// The drop-rate value must be stored as a boxed int; a missing entry gives 0.
					return (int)(Context.GetInstance().GetData("mdsettingsctx", "purple_star_drop_rate"));
				} else {
					return 0;
				}
			}
		}

		public static bool IN_PEPPE_TEST {
			get {
				// Reads the context flag, unlike PEPPE_ENABLED below, which reads the current
				// player's own flag.
				return Context.GetInstance().GetData("mdsettingsctx", "peppe_enabled") != null && (bool)(Context.GetInstance().GetData("mdsettingsctx", "peppe_enabled"));
			}
		}

		public static bool PEPPE_ENABLED {
			get {
				// False while Game.Instance.player is null, so before a player exists this reports
				// disabled whatever the player data holds.
				return Game.Instance.player != null && Game.Instance.player.isPeppeEnabled;
			}
        }

		public static bool ASSET_BUNDLE_ENABLED {
			get {
				return (GGServices.GetDB().GetBool("asset_bundle_enabled", true));
			}
		}

		public static bool PROGRESS_LOSS_DETECTION_ENABLED {
			get {
				return GGServices.GetDB().GetBool("ploss_detection_enabled", true);
			}
		}

		public static bool MINUTE_TRACKING_ENABLED {
			get{
				return GGServices.GetDB().GetBool("minute_tracking_enabled", true);
			}
		}

		public static bool LOOT_BOX_INFO_ENABLED {
			get {
				// The keys for this getter and the following ones come from MDConsts rather than
				// inline strings.
				return GGServices.GetDB().GetBool(MDConsts.LOOT_BOX_INFO_ENABLED_FIELD, false);
			}
		}

		public static bool UPDATE_OPTIMISATION_ENABLED {
			get {
				return GGServices.GetDB().GetBool(MDConsts.UPDATE_OPTIMISATION_ENABLED, true);
			}
		}

		public static int FRIENDS_NOTIFICATIONS_POLLING_INTERVAL {
			get {
				return GGServices.GetDB().GetInt(MDConsts.FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_FIELD, MDConsts.FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_DEFAULT);
			}
		}

		public static bool UPLOAD_CAMP_TO_NAKAMA_ENABLED {
			get {
				return GGServices.GetDB().GetBool(MDConsts.UPLOAD_CAMP_TO_NAKAMA, false);
			}
		}

		public static bool FRIEND_REPORTING_ENABLED {
			get {
				return GGServices.GetDB().GetBool(MDConsts.REPORTING_ENABLED, true);
			}
		}

		public static bool CRM_SERVER_ATTRIBUTES_ENABLED {
			get {
				return MDConsts.crmUseServerAttributes;
			}
			// USED FOR BACKWARD COMPATIBILITY. DO NOT REMOVE.
		}

        // we are using assetbundles for the challenge crates, and this is for the A/B test if we should download asset bundles or use the inscene (old) method
		public static bool IN_BUNDLE_TEST {
			get {
				return Context.GetInstance().GetData("mdsettingsctx", "download_asset_bundles") != null && (bool)(Context.GetInstance().GetData("mdsettingsctx", "download_asset_bundles"));
			}
		}

		public static bool REMOTE_TIMED_BUNDLES_ENABLED {
			get {
				return Context.GetInstance().GetData("mdsettingsctx", "remote_bundles_enabled") != null && (bool)(Context.GetInstance().GetData("mdsettingsctx", "remote_bundles_enabled"));
			}
		}

		public static float LOCKED_CHEST_APPEARANCE_MULTIPLIER {
			get {
				if (Context.GetInstance().GetData("mdsettingsctx", "locked_chest_appearance") != null) {
					// The three locked-chest values must be stored as boxed floats, since unboxing
					// a boxed double or int to float throws; the fallbacks are 1f, 1f and 2f.
					return (float)(Context.GetInstance().GetData("mdsettingsctx", "locked_chest_appearance"));
				} else {
					return 1f;
				}
			}
		}

		public static float LOCKED_CHEST_FREQUENCY_MULTIPLIER {
			get {
				if (Context.GetInstance().GetData("mdsettingsctx", "locked_chest_frequency") != null) {
					return (float)(Context.GetInstance().GetData("mdsettingsctx", "locked_chest_frequency"));
				} else {
					return 1f;
				}
			}
		}

		public static float LOCKED_CHEST_TIER_CONST {
			get {
				if (Context.GetInstance().GetData("mdsettingsctx", "locked_chest_tier") != null) {
					return (float)(Context.GetInstance().GetData("mdsettingsctx", "locked_chest_tier"));
				} else {
					return 2f;
				}
			}
		}

		public static int KALA_REFRESH_TIME {
			get {
				if (Context.GetInstance().GetData("mdsettingsctx", "kala_refresh_time") != null) {
					// A missing entry gives 24.
					return (int)(Context.GetInstance().GetData("mdsettingsctx", "kala_refresh_time"));
				} else {
					return 24;
				}
			}
		}

		public static int AUTO_SAVE_INTERVAL {
			get {
                // The null-conditional call makes this getter and the two dupe-duration getters
                // below fall back (300, 3600, 600) even when GetDB() returns null.
                return GGServices.GetDB()?.GetInt("autoSaveInterval", 300) ?? 300;
			}
		}

		public static int PROGRESSION_HOME_DUPE_DURATION {
			get {
				return GGServices.GetDB()?.GetInt("progressionDupeDurationHome", 3600) ?? 3600;
			}
		}
		public static int PROGRESSION_EVENT_DUPE_DURATION {
			get {
				return GGServices.GetDB()?.GetInt("progressionDupeDurationEvent", 600) ?? 600;
            }
		}

		#endregion
		
	}
}
