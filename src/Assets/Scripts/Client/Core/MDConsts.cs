/*
 * Collects shared keys and values for the game: remote config field names with defaults, feature
 * toggle names, CRM redeem and return product keys, store types, store and cloud funnel event and
 * screen names, settings keys, bundle ids, persistency keys and AB test keys. It has no methods;
 * other code reads these members directly. Most members are const, so their values are copied into
 * calling code at compile time. A group declared static without const can be reassigned at
 * runtime, and the array is readonly only as a reference.
 */
using BrataRen.Framework.Context;
using BrataRen.Framework.Services.GameBackend.LiveEvent;
using I2.Loc;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public static class MDConsts
    {
        /// <summary>
        /// Six entries, indexes 0 to 5; index 0 is 170 and indexes 1 to 5 double from 20 to 320.
        /// Overwriting an element changes the cost for every reader.
        /// </summary>
        public static readonly int[] EVENT_DOUBLE_SPIN_COSTS = { 170, 20, 40, 80, 160, 320 };

        public const int EVENT_POPUP_DRAGON_POWER = 7;
        public const float GEM_COST_PER_EVENT_CURRENCY_EVENT_OVER_OFFER = 0.15f;
        public const int NUMBER_OF_REWARDS_TO_UNLOCK_EVENT_OVER_OFFER = 3;

        /// <summary>
        /// Each _DEFAULT value sits next to the _FIELD name it accompanies; units come from the
        /// code that reads them, not from this class.
        /// </summary>
        public const int AUTO_SAVE_INTERVAL_DEFAULT = 300;
        public const string AUTO_SAVE_INTERVAL_FIELD = "autoSaveInterval";

        /// <summary>
        /// These two names differ in both spelling and case style, so a lookup with one will not
        /// find a value stored under the other.
        /// </summary>
        public const string BABY_DRAGON_PACK_TWO_FIELD = "enableBabyDragonPackTwo";
        public const string BABY_DRAGON_PACK_TWO_TOGGLE = "baby_dragon_pack_two_enabled";

        /// <summary>
        /// Snake_case toggle names; no default values are declared here for them.
        /// </summary>
        public const string ASSET_BUNDLE_ENABLED = "asset_bundle_enabled";
        public const string MINUTE_TRACKING_ENABLED = "minute_tracking_enabled";
        public const string PROGRESS_LOSS_DETECTION_ENABLED = "ploss_detection_enabled";
        public const string USE_EOS_FOR_EVENTS = "use_eos_for_events";


        /// <summary>
        /// The THRESHOLD constants map to strings ending in _limit, so search by value rather than
        /// by member name when tracing config.
        /// </summary>
        public const string RV_CHALICE_REWARD = "rv_chalice_reward";
        public const string RV_CHALICE_COOLDOWN = "rv_chalice_cooldown";       
        public const string RV_CHALICE_DAILY_THRESHOLD = "rv_chalice_daily_limit";

        public const string RV_DRAGON_SLEEP_COOLDOWN = "rv_dragon_sleep_cooldown";
        public const string RV_DRAGON_SLEEP_DAILY_THRESHOLD = "rv_dragon_sleep_limit";

        public const string FRIENDS_INVITE_URL = "friends_invite_url";
        public const int FRIENDS_REPORT_MIN_CHARACTER = 1;
        /// <summary>
        /// Every static field from here to crmUseServerAttributes is initialised once when the
        /// class is first used; a reassignment from any code is then seen by every later reader.
        /// </summary>
        public static string LOOT_BOX_INFO_ENABLED_FIELD = "lootBoxInfoEnabled";

        /// <summary>
        /// Built by concatenation, so the stored key is "friendsNotificationsPollingInterval_v2"; a
        /// lookup using the name without the suffix will not match.
        /// </summary>
        public static string FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_FIELD = "friendsNotificationsPollingInterval"+"_v2";
        public static int FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_DEFAULT = 30;

        public static string FRIENDS_ENABLED_FIELD = "friendsEnabledField";
        public static bool FRIENDS_ENABLED_DEFAULT = true;

        public static string UPLOAD_CAMP_TO_NAKAMA = "upload_camp_to_nakama_enabled";
        public static string REPORTING_ENABLED = "reporting_enabled";
        public static string UPDATE_OPTIMISATION_ENABLED = "update_optimisation_enabled";
        public static string CRM_SERVER_ATTRIBUTES_ENABLED = "crm_server_attributes_enabled";
        /// <summary>
        /// Shared flag, false until some code sets it; it returns to false whenever static state is
        /// reinitialised.
        /// </summary>
        public static bool crmUseServerAttributes = false;

        /// <summary>
        /// Member names are shared with CRMModuleReturnProductKeys, so GEM, EMBLEM, STONE and
        /// GEM_PACK_30_DAY each exist in both classes with different values.
        /// </summary>
        public static class CRMModuleRedeeemProductKeys
        {
            public const string GEM = "merge_dragons_gem";
            public const string EMBLEM = "merge_dragons_coin";
            public const string STONE = "merge_dragons_stone";
            public const string GEM_PACK_30_DAY = "merge_dragons_gempack30day";
        }

        /// <summary>
        /// Each value is the redeem key of the same member name with "_return" appended, e.g.
        /// merge_dragons_gem becomes merge_dragons_gem_return.
        /// </summary>
        public static class CRMModuleReturnProductKeys
        {
            public const string GEM = "merge_dragons_gem_return";
            public const string EMBLEM = "merge_dragons_coin_return";
            public const string STONE = "merge_dragons_stone_return";
            public const string GEM_PACK_30_DAY = "merge_dragons_gempack30day_return";
        }

        public const int SYNC_DATA_VERSION_KEY = -1;

        /// <summary>
        /// Home and event variants have separate field names and defaults, 3600 and 600, so
        /// changing one leaves the other unaffected.
        /// </summary>
        public const int PROGRESSION_DUPE_DURATION_HOME_DEFAULT = 3600;
        public const string PROGRESSION_DUPE_DURATION_HOME_FIELD = "progressionDupeDurationHome";
        public const int PROGRESSION_DUPE_DURATION_EVENT_DEFAULT = 600;
        public const string PROGRESSION_DUPE_DURATION_EVENT_FIELD = "progressionDupeDurationEvent";

        /// <summary>
        /// SLOT is 4, which lies between MIN 0 and MAX 5 whether callers treat MAX as inclusive or
        /// exclusive.
        /// </summary>
        public const int RIGGED_VICTORY_MIN = 0;
        public const int RIGGED_VICTORY_MAX = 5;
        public const int RIGGED_VICTORY_SLOT = 4;

        public const string GOOGLE_PLAY_LINK = "market://details?id=com.example.app";
        public const string APPLE_STORE_LINK = "itms-apps://itunes.apple.com/app/id0000000000";

        /// <summary>
        /// Several values are prefixes of others (premium_land, premium_land_2, premium_land_2a),
        /// so matching with StartsWith instead of equality would conflate them.
        /// </summary>
        public const string STORE_TYPE__EGG = "egg_shop";
        public const string STORE_TYPE__IAP = "iap";
        public const string STORE_TYPE__BUILD = "build_shop";
        public const string STORE_TYPE__SHOP = "shop";
        public const string STORE_TYPE__PREMIUM_LAND = "premium_land";
        public const string STORE_TYPE__PREMIUM_LAND_2 = "premium_land_2";
        public const string STORE_TYPE__PREMIUM_LAND_2a = "premium_land_2a";
        public const string STORE_TYPE__PREMIUM_LAND_2b = "premium_land_2b";
        public const string STORE_TYPE__PREMIUM_LAND_2c = "premium_land_2c";
        public const string STORE_TYPE__PREMIUM_LAND_3 = "premium_land_3";
        public const string STORE_TYPE__CRM_PREMIUM_LAND_BUNDLE = "crm_premium_land_bundle";
        /// <summary>
        /// Same string as BUNDLE__STARTER_PACK__PREMIUM_PACK_ID, so a string comparison cannot tell
        /// this store type from that bundle id.
        /// </summary>
        public const string STORE_TYPE__STARTER_PACK = "starter_pack";
        public const string STORE_TYPE__GACHA = "gacha";
        public const string STORE_TYPE__EVENT_TIMED_OFFER = "event_offer";
        public const string STORE_TYPE__TIMEDBUNDLECHEST = "timedbundlechest";

        /// <summary>
        /// Values are camelCase or single lower-case words, unlike the snake_case used elsewhere
        /// here, so spell them exactly when comparing.
        /// </summary>
        public const string STORE_FUNNEL_EVENT_TYPE__STORE_OPEN = "storeOpen";
        public const string STORE_FUNNEL_EVENT_TYPE__ITEM_CLICKED = "itemClicked";
        public const string STORE_FUNNEL_EVENT_TYPE__CANCEL = "cancel";
        public const string STORE_FUNNEL_EVENT_TYPE__FAIL = "fail";
        public const string STORE_FUNNEL_EVENT_TYPE__SUCCESS = "success";
        public const string STORE_FUNNEL_EVENT_TYPE__RESTORE = "restore";
        public const string STORE_FUNNEL_EVENT_TYPE__ACHIEVE = "achieve";
        public const string STORE_FUNNEL_EVENT_TYPE__STARTER_PACK_CLICKED = "starterPackClicked";

        /// <summary>
        /// No value here equals any STORE_FUNNEL value, e.g. open versus storeOpen; the CONFIRM2
        /// and CANCEL2 entries are distinct strings from their CONFIRM and CANCEL counterparts.
        /// </summary>
        public const string CLOUD_FUNNEL_EVENT_TYPE__OPEN_SETTINGS = "open";
        public const string CLOUD_FUNNEL_EVENT_TYPE__FB_CONNECT = "connect";
        public const string CLOUD_FUNNEL_EVENT_TYPE__FB_SUCCESS = "fb_success";
        public const string CLOUD_FUNNEL_EVENT_TYPE__FB_FAIL = "fb_fail";
        public const string CLOUD_FUNNEL_EVENT_TYPE__CLOUD_SUCCESS = "cloud_success";
        public const string CLOUD_FUNNEL_EVENT_TYPE__CLOUD_FAIL = "cloud_fail";
        public const string CLOUD_FUNNEL_EVENT_TYPE__GIFT_REWARDED = "claim_gift";
        public const string CLOUD_FUNNEL_EVENT_TYPE__CLOUD_LOGOUT = "cloud_logout";
        public const string CLOUD_FUNNEL_EVENT_TYPE__CLOUD_DEACTIVATE = "deactivate";
        public const string CLOUD_FUNNEL_EVENT_TYPE__REMOTE_SAVE_FOUND = "save_found";
        public const string CLOUD_FUNNEL_EVENT_TYPE__RETRIEVE_REMOTE_SAVE = "retrieve_save";
        public const string CLOUD_FUNNEL_EVENT_TYPE__RETRIEVE_REMOTE_SAVE_CONFIRM = "retrieve_save_confirm";
        public const string CLOUD_FUNNEL_EVENT_TYPE__RETRIEVE_REMOTE_SAVE_CONFIRM2 = "retrieve_save_confirm2";
        public const string CLOUD_FUNNEL_EVENT_TYPE__RETRIEVE_REMOTE_SAVE_CANCEL = "retrieve_save_cancel";
        public const string CLOUD_FUNNEL_EVENT_TYPE__RETRIEVE_REMOTE_SAVE_CANCEL2 = "retrieve_save_cancel2";
        public const string CLOUD_FUNNEL_EVENT_TYPE__RETRIEVE_REMOTE_SUCCESS = "retrieve_success";
        public const string CLOUD_FUNNEL_EVENT_TYPE__RETRIEVE_REMOTE_FAIL = "retrieve_fail";
        public const string CLOUD_FUNNEL_EVENT_TYPE__KEEP_LOCAL_SAVE = "keep_current";
        public const string CLOUD_FUNNEL_EVENT_TYPE__UPLOAD_LOCAL_TO_REMOTE = "upload_save";
        public const string CLOUD_FUNNEL_EVENT_TYPE__UPLOAD_LOCAL_TO_REMOTE_CONFIRM = "upload_save_confirm";
        public const string CLOUD_FUNNEL_EVENT_TYPE__UPLOAD_LOCAL_TO_REMOTE_CANCEL = "upload_save_cancel";
        public const string CLOUD_FUNNEL_EVENT_TYPE__DONT_UPLOAD_LOCAL_TO_REMOTE = "dont_upload";

        /// <summary>
        /// MAP is "map" while the other screen names carry a cloud_ prefix.
        /// </summary>
        public const string CLOUD_FUNNEL_SCREEN__MAP = "map";
        public const string CLOUD_FUNNEL_SCREEN__SETTINGS = "cloud_settings";
        public const string CLOUD_FUNNEL_SCREEN__SAVE_FOUND = "cloud_save_found";
        public const string CLOUD_FUNNEL_SCREEN__UPLOAD_CHOICE = "cloud_upload_choice";

        /// <summary>
        /// This context key is not under the sttg/ prefix that every SETTINGS__KEY entry below
        /// uses.
        /// </summary>
        public const string SETTINGS__CONTEXT_KEY = "mdsettingsctx";
        public const string SETTINGS__KEY__IAP_VERIFICATION_POLICY = "sttg/iapvpolicy";
        public const string SETTINGS__KEY__IAP_ACTIVE_ITEMS_FILTER_ENABLED = "sttg/iapitemfilterenabled";
        public const string SETTINGS__KEY__IAP_ACTIVE_ITEMS_LIST = "sttg/iapactiveilist";
        public const string SETTINGS__KEY__STARTER_PACK_ENABLED = "sttg/starterpackenabled";
        public const string SETTINGS__KEY__PREMIUM_LAND_ENABLED = "sttg/premiumlandenabled";
        public const string SETTINGS__KEY__LOCAL_NOTIF_ENABLED = "sttg/localnotifenabled";
        public const string SETTINGS__KEY__REWARDED_VIDEO_ENABLED = "sttg/rewardedenabled";
        public const string SETTINGS__KEY__CHALICE_DATA = "sttg/chalicedata";
        public const string SETTINGS__KEY__ALARM_BONUSES_ENABLED = "sttg/alarmbonusenabled";
        public const string SETTINGS__KEY__RETENTION_CHESTS_ENABLED = "sttg/retentionchestsenabled";
        public const string SETTINGS__KEY__QUEST_ENABLED = "sttg/questenabled";
        public const string SETTINGS__KEY__TIMED_BUNDLES_ENABLED = "sttg/timedchestbundlesenabled";
        public const string SETTINGS__KEY__PREMIUM_TIMED_BUNDLE_CHESTS_STATE = "sttg/premiumtimedbundlecheststate";
        public const string SETTINGS__KEY__CHALLENGE_LEVELS_ENABLED = "sttg/challengelevelsenabled";
        public const string SETTINGS__KEY__PREMIUM_LAND_2_STATE = "sttg/premiumland2state";
        public const string SETTINGS__KEY__PREMIUM_SHOP_2_STATE = "sttg/premiumshop2state";
        public const string SETTINGS__KEY__CHALLENGE_LEVEL_2_VARIANT = "sttg/challengeversion2";
        public const string SETTINGS__KEY__LOCKED_CHEST_MERGE_VARIANT = "sttg/lockedchestmerge";
        public const string SETTINGS__KEY__PURPLE_STAR_DROP_RATE = "sttg/purplestardroprate";
        public const string SETTINGS__KEY__DOWNLOAD_ASSET_BUNDLES = "sttg/downloadassetbundles";
        public const string SETTINGS__KEY__PEPPE_ENABLED = "sttg/peppeenabled";
        public const string SETTINGS__KEY__MANUAL_WAKE_SLEEP_ENABLED = "sttg/manualwakesleepenabled";
        public const string SETTINGS__KEY__REMOTE_TIMED_BUNDLES_ENABLED = "sttg/remotetimedbundlesenabled";
        public const string SETTINGS__KEY__HOME_CAP_VALUE_FIX_EXECUTED = "sttg/homecapvaluefixexecuted";
        public const string SETTINGS__KEY__INITIAL_GEM_AMOUNT = "sttg/initialgemamount";
        /// <summary>
        /// These five names carry a triple underscore, but their string values still use the sttg/
        /// prefix.
        /// </summary>
        public const string SETTINGS__KEY___LOCKED_CHEST_APPEARANCE = "sttg/lockedchestappearance";
        public const string SETTINGS__KEY___LOCKED_CHEST_FREQUENCY = "sttg/lockedchestfrequency";
        public const string SETTINGS__KEY___LOCKED_CHEST_TIER = "sttg/lockedchesttier";
        public const string SETTINGS__KEY___KALA_REFRESH_TIME = "sttg/kalarefreshtime";
        public const string SETTINGS__KEY___EGG_BANK_DATA = "sttg/eggbankenabled";

        /// <summary>
        /// Ends in a slash; appending an id such as BUNDLE__STARTER_PACK__ID would give
        /// "bundlestatus/starter_pack_bundle".
        /// </summary>
        public const string PERSISTENCY_KEY__BUNDLE_STATUS_KEY_PREFIX = "bundlestatus/";

        public const string BUNDLE__STARTER_PACK__ID = "starter_pack_bundle";
        public const string BUNDLE__STARTER_PACK__PREMIUM_PACK_ID = "starter_pack";
        public const string BUNDLE__STARTER_PACK_EXPIRED__ID = "starter_pack_expired_bundle";
        public const string BUNDLE__STARTER_PACK_GOLDCHEST__ID = "starter_pack_goldchest_bundle";
        /// <summary>
        /// Nine numbered ids, TimedBundleChest_1 to _9, in PascalCase unlike the snake_case ids
        /// around them; default string comparison is case-sensitive, so spelling must match
        /// exactly.
        /// </summary>
        public const string BUNDLE__TIMED_BUNDLE_1__ID = "TimedBundleChest_1";
        public const string BUNDLE__TIMED_BUNDLE_2__ID = "TimedBundleChest_2";
        public const string BUNDLE__TIMED_BUNDLE_3__ID = "TimedBundleChest_3";
        public const string BUNDLE__TIMED_BUNDLE_4__ID = "TimedBundleChest_4";
        public const string BUNDLE__TIMED_BUNDLE_5__ID = "TimedBundleChest_5";
        public const string BUNDLE__TIMED_BUNDLE_6__ID = "TimedBundleChest_6";
        public const string BUNDLE__TIMED_BUNDLE_7__ID = "TimedBundleChest_7";
        public const string BUNDLE__TIMED_BUNDLE_8__ID = "TimedBundleChest_8";
        public const string BUNDLE__TIMED_BUNDLE_9__ID = "TimedBundleChest_9";
        public const string BUNDLE__TIMED_REMOTE_TEST_ID = "remotetimedbundle_test";
        public const string BUNDLE__PREMIUM_BUNDLE_TEST__ID = "PremiumBundleTest_1";
        public const string BUNDLE__BABY_DRAGON_PACK = "baby_dragons_1";
        public const string BUNDLE__BABY_DRAGON_PACK_2 = "baby_dragons_2";

        /// <summary>
        /// Uses a double underscore rather than the slash form of the bundle status prefix.
        /// </summary>
        public const string PERSISTENCY_KEY__TIMER_MANAGER_DATA = "md__timermanager";

        /// <summary>
        /// AB test keys are snake_case with no prefix; nothing in this class links a key here to a
        /// similarly named SETTINGS__KEY entry, so renaming one side does not update the other.
        /// </summary>
        public const string AB_TEST_KEY__STARTER_PACK_ENABLED = "sp_enabled";
        public const string AB_TEST_KEY__PREMIUM_LAND_ENABLED = "pl_enabled";
        public const string AB_TEST_KEY__LOCAL_NOTIF_ENABLED = "ln_enabled";
        public const string AB_TEST_KEY__REWARDED_VIDEO_ENABLED = "rv_enabled";
        public const string AB_TEST_KEY__CHALICE_DATA = "chalice_data";
        public const string AB_TEST_KEY__ALARM_BONUSES_ENABLED = "abonus_enabled";
        public const string AB_TEST_KEY__RETENTION_CHESTS_ENABLED = "retention_chests_enabled";
        public const string AB_TEST_KEY__QUEST_ENABLED = "dq_enabled";
        public const string AB_TEST_KEY__TIMED_BUNDLES_ENABLED = "timed_bundle_chests_enabled";
        public const string AB_TEST_KEY__PREMIUM_TIMED_BUNDLE_CHESTS_STATE = "premium_timed_bundle_chests_state";
        public const string AB_TEST_KEY__CHALLENGE_LEVELS_ENABLED = "challenge_levels_enabled";
        public const string AB_TEST_KEY__CHALLENGE_LEVELS_OPTIONAL = "challenge_levels_optional";
        public const string AB_TEST_KEY__PREMIUM_LAND_2_STATE = "premium_land_2_state";
        public const string AB_TEST_KEY__PREMIUM_SHOP_2_STATE = "premium_shop_2_state";
        public const string AB_TEST_KEY__CHALLENGE_VERSION_2 = "challenge_version_2";
        public const string AB_TEST_KEY__LOCKED_CHEST_MERGE_VARIANT = "local_chest_merge_variant";
        public const string AB_TEST_KEY__PURPLE_STAR_DROP_RATE = "purple_star_drop_rate";
        public const string AB_TEST_KEY__PEPPE_ENABLED = "peppe_enabled";
        public const string AB_TEST_KEY__DRAGON_SLEEP_MANUAL_CONTROL_ENABLED = "dragon_sleep_manual_control_enabled";
        public const string AB_TEST_KEY__REMOTE_TIMED_BUNDLES_ENABLED = "remote_bundles_enabled";
        public const string AB_TEST_KEY__DOWNLOAD_ASSET_BUNDLES = "download_asset_bundles";
        public const string AB_TEST_KEY__LOCKED_CHEST_APPEARANCE = "locked_chest_appearance";
        public const string AB_TEST_KEY__LOCKED_CHEST_FREQUENCY = "locked_chest_frequency";
        public const string AB_TEST_KEY__LOCKED_CHEST_TIER = "locked_chest_tier";
        public const string AB_TEST_KEY__KALA_REFRESH_TIME = "kala_refresh_time";
        public const string AB_TEST_KEY__INITIAL_GEM_AMOUNT = "initial_gem_amount";
        public const string AB_TEST_KEY__EGG_BANK = "egg_bank";

        public const string TAG_FIELD_DEFAULT = "default";
        public const string IAP_AB_TEST_DATA_KEY = "iap_tags";
    }
}
