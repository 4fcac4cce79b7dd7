using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Purchasing;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// The game's analytics events: each Send* method builds the event's parameters from its arguments and hands
    /// them to the analytics service (IAnalyticsService.TrackEvent / TrackRevenue), which forwards them to every
    /// analytics adapter. Events are dropped (with a log line) while the service is not registered or not ready.
    /// </summary>
    public static class GGAnalyticsHelper
    {
        #region Event names

        public const string EVENT_STORE_FUNNEL = "store_funnel";
        public const string EVENT_ECON_SPEND = "econ_spend";
        public const string EVENT_ECON_EARN = "econ_earn";
        public const string EVENT_REVENUE = "revenue";
        public const string EVENT_TUTORIAL = "tutorial";
        public const string EVENT_FIRST_STEPS = "first_steps";
        public const string EVENT_EGG_BANK = "egg_bank";
        public const string EVENT_UI = "ui";
        public const string EVENT_USE = "use";
        public const string EVENT_TIMED_BUNDLE = "timed_bundle";
        public const string EVENT_REWARD_CLAIM = "reward_claim";
        public const string EVENT_REWARD_CHEST = "reward_chest";
        public const string EVENT_LEVEL_REWARD = "level_reward";
        public const string EVENT_FRIENDS = "friends";
        public const string EVENT_FRIEND_INVITE = "friend_invite";
        public const string EVENT_PROFILE = "profile";
        public const string EVENT_REWARDED_FUNNEL = "rewarded_funnel";
        public const string EVENT_PROGRESSION_DUPE = "progression_dupe";
        public const string EVENT_SAVE = "save";
        public const string EVENT_CLOUD_SAVE = "cloud_save";
        public const string EVENT_LOAD = "load";
        public const string EVENT_LOAD_FAILED = "load_failed";
        public const string EVENT_CRM_OFFER = "crm_offer";
        public const string EVENT_ALARM_FUNNEL = "alarm_funnel";
        public const string EVENT_OFAC = "ofac";
        public const string EVENT_HYPE = "hype";
        public const string EVENT_NO_PURCHASE_MODE = "no_purchase_mode";
        public const string EVENT_EVENT_FUNNEL = "event_funnel";
        public const string EVENT_EVENT_SCORE = "event_score";
        public const string EVENT_EVENT_REWARD = "event_reward";
        public const string EVENT_EVENT_QUEST = "event_quest";
        public const string EVENT_EVENT_OVER_DOUBLE = "event_over_double";
        public const string EVENT_EVENT_OVER_POPUP = "event_over_popup";
        public const string EVENT_DRAGON_BOOK = "dragon_book";
        public const string EVENT_DEVICE_INFO = "device_info";
        public const string EVENT_START_LEVEL = "start_level";
        public const string EVENT_END_LEVEL = "end_level";

        #endregion

        #region Store

        public static void SendStoreFunnelEvent(string storeType, string eventType, MatchObjectDefinition definition = null, long itemIID = -1, string statusChange = null)
        {
            Send(EVENT_STORE_FUNNEL,
                "store_type", storeType,
                "event_type", eventType,
                "item", DefinitionName(definition),
                "item_iid", itemIID >= 0 ? (object)itemIID : null,
                "location", statusChange);
        }

        public static void SendStoreFunnelIAPEvent(string storeType, string eventType, PremiumCurrencyPackDefinition pack, string location, string transactionId = null)
        {
            Send(EVENT_STORE_FUNNEL,
                "store_type", storeType,
                "event_type", eventType,
                "item", pack?.UnityID,
                "price", pack != null ? (object)pack.Cost : null,
                "location", location,
                "transaction_id", transactionId);
        }

        public static void SendTimedBundleEvent(string bundleType, string action, string bundleId, double remainingTime)
        {
            Send(EVENT_TIMED_BUNDLE,
                "bundle_type", bundleType,
                "action", action,
                "bundle_id", bundleId,
                "remaining_time", (long)Math.Max(0d, remainingTime));
        }

        public static void SendRevenueEvent(PremiumCurrencyPackDefinition pack, Product product)
        {
            IAnalyticsService analytics = GetReadyService(EVENT_REVENUE);
            if (analytics == null)
            {
                return;
            }
            analytics.TrackRevenue(RevenueInCents(pack, product), RevenueParameters(pack, product));
        }

        /// <summary>
        /// The revenue event of a purchase in the form the analytics backend receives it from the game server
        /// (sent with the receipt for verification), as JSON.
        /// </summary>
        public static string CreateServerRevenueEvent(PremiumCurrencyPackDefinition pack, Product product)
        {
            Dictionary<string, string> parameters = RevenueParameters(pack, product);
            IAnalyticsService analytics = GetReadyService(EVENT_REVENUE);
            object serverEvent = analytics?.CreateServerRevenueEvent(GramAnalyticsAdapter.IMPLEMENTATION_ID, RevenueInCents(pack, product), parameters);
            return JsonConvert.SerializeObject(serverEvent ?? parameters);
        }

        #endregion

        #region Economy

        public static void SendEconSpendEvent(CurrencyID currency, EnumEconSpendType spendType, string location, MatchObjectDefinition definition = null, long itemIID = -1, long cost = 0, string objectName = null, string objectFID = null)
        {
            Send(EVENT_ECON_SPEND,
                "currency", currency.ToString(),
                "spend_type", spendType.ToString(),
                "location", location,
                "item", objectName ?? DefinitionName(definition),
                "item_iid", itemIID >= 0 ? (object)itemIID : null,
                "item_fid", objectFID,
                "amount", cost);
        }

        public static void SendEconEarnEvent(CurrencyID currency, EnumEconEarnType earnType, string location, MatchObjectDefinition definition, long itemIID, int amount, string objectName, string objectFID, MDCRMOffer offer = null)
        {
            Send(EVENT_ECON_EARN,
                "currency", currency.ToString(),
                "earn_type", earnType.ToString(),
                "location", location,
                "item", objectName ?? DefinitionName(definition),
                "item_iid", itemIID >= 0 ? (object)itemIID : null,
                "item_fid", objectFID,
                "amount", amount,
                "offer_id", offer?.Id);
        }

        public static void SendEggBankEconSpendEvent(int cost, CurrencyID currency)
        {
            SendEconSpendEvent(currency, EnumEconSpendType.EGG_BANK, CurrentLevelId(), null, -1, cost);
        }

        public static void SendCRMOfferEconSpendEvent(string offerId, int price)
        {
            Send(EVENT_ECON_SPEND,
                "currency", CurrencyID.Premium.ToString(),
                "spend_type", EnumEconSpendType.BUY_BUNDLE.ToString(),
                "location", CurrentLevelId(),
                "item", offerId,
                "amount", price);
        }

        public static void SendCRMCodeRedeemEconEarnEvent(CurrencyID currency, int amount, string code)
        {
            SendEconEarnEvent(currency, EnumEconEarnType.CRM_CODE_REDEEM, CurrentLevelId(), null, -1, amount, code, null);
        }

        public static void SendCRMGiftRedeemEconEarnEvent(CurrencyID currency, int amount, string giftId)
        {
            SendEconEarnEvent(currency, EnumEconEarnType.CRM_GIFT_REDEEM, CurrentLevelId(), null, -1, amount, giftId, null);
        }

        /// <summary>A "return" code takes currency back from the player: sent as a spend.</summary>
        public static void SendCRMCodeReturnEconSpendEvent(CurrencyID currency, int amount, string code)
        {
            SendEconSpendEvent(currency, EnumEconSpendType.CODE_RETURN, CurrentLevelId(), null, -1, amount, code);
        }

        #endregion

        #region Gameplay

        public static void SendTutorialEvent(string levelId, string tipId, int page)
        {
            Send(EVENT_TUTORIAL, "level_id", levelId, "tip_id", tipId, "page", page);
        }

        public static void SendFirstStepsEvent(string levelId, string step, string stepNumber)
        {
            Send(EVENT_FIRST_STEPS, "level_id", levelId, "step", step, "step_number", stepNumber);
        }

        public static void SendEggBankEvent(string action, string levelId, MatchObjectDefinition definition, ulong itemIID)
        {
            Send(EVENT_EGG_BANK,
                "action", action,
                "level_id", levelId,
                "item", DefinitionName(definition),
                "item_iid", itemIID != 0 ? (object)itemIID : null,
                "eggs", GGEggBankCount());
        }

        public static void SendUseEvent(string levelId, MatchObjectDefinition definition, ulong itemIID, bool inHomeArea)
        {
            Send(EVENT_USE, "level_id", levelId, "item", DefinitionName(definition), "item_iid", itemIID, "camp", inHomeArea);
        }

        public static void SendRewardClaimEvent(string items, string action)
        {
            Send(EVENT_REWARD_CLAIM, "items", items, "action", action, "level_id", CurrentLevelId());
        }

        public static void SendRewardChestEvent(string chestType, string state, string chestId, int occupiedSlots, int unlockTimeSeconds = -1)
        {
            Send(EVENT_REWARD_CHEST,
                "chest_type", chestType,
                "state", state,
                "chest_id", chestId,
                "occupied_slots", occupiedSlots >= 0 ? (object)occupiedSlots : null,
                "unlock_time", unlockTimeSeconds >= 0 ? (object)unlockTimeSeconds : null);
        }

        public static void SendLevelRewardEvent(string levelId, MatchObjectDefinition definition, bool reward_selected, CurrencyID currency_type, int gem_cost)
        {
            Send(EVENT_LEVEL_REWARD,
                "level_id", levelId,
                "item", DefinitionName(definition),
                "selected", reward_selected,
                "currency", currency_type.ToString(),
                "cost", gem_cost);
        }

        public static void SendRewardedFunnelEvent(string rewardType, string action)
        {
            Send(EVENT_REWARDED_FUNNEL, "reward_type", rewardType, "action", action, "level_id", CurrentLevelId());
        }

        public static void SendProgressionDupeEvent(string action, MatchObjectDefinition definition, long itemIID, double remainingTime, int cost = 0)
        {
            Send(EVENT_PROGRESSION_DUPE,
                "action", action,
                "item", DefinitionName(definition),
                "item_iid", itemIID > 0 ? (object)itemIID : null,
                "remaining_time", (long)Math.Max(0d, remainingTime),
                "cost", cost > 0 ? (object)cost : null,
                "level_id", CurrentLevelId());
        }

        public static void SendDragonBookEvent<T>(Dictionary<string, T> breedPerLevelCollection)
        {
            var parameters = new Dictionary<string, string>();
            if (breedPerLevelCollection != null)
            {
                foreach (KeyValuePair<string, T> breed in breedPerLevelCollection)
                {
                    parameters[breed.Key] = breed.Value is string text ? text : JsonConvert.SerializeObject(breed.Value);
                }
            }
            Send(EVENT_DRAGON_BOOK, parameters);
        }

        public static void SendStartLevelEvent(bool isHomeArea, bool isFirstStart, string levelId, int timesWon, int timesPlayed, int stars,
            int coins, int gems, int stones, bool isSecret, bool isChallenge)
        {
            Send(EVENT_START_LEVEL,
                "camp", isHomeArea,
                "first_start", isFirstStart,
                "level_id", levelId,
                "times_won", timesWon,
                "times_played", timesPlayed,
                "stars", stars >= 0 ? (object)stars : null,
                "coins", coins,
                "gems", gems,
                "stones", stones,
                "secret", isSecret,
                "challenge", isChallenge);
        }

        public static void SendEndLevelEvent(EnumLevelEndStatus status, string levelId, int timesPlayed, int stars, float time, int points,
            int mergeCount, int movesCount, int orderCount, int comboCount,
            bool completedFirstChain, bool completedSecondChain, bool completedThirdChain,
            int coinsEarned, int gemsEarned, int stonesEarned,
            int tilesHealedByMerge, int tilesHealedByHearts, int tilesHealedByBoosts, int tilesHealedAutomaticallyAtEnd, bool allTilesHealed,
            bool isSecret, bool isHomeArea, bool isChallenge, bool isOptionalChallenge)
        {
            Send(EVENT_END_LEVEL,
                "status", status.ToString(),
                "level_id", levelId,
                "times_played", timesPlayed,
                "stars", stars >= 0 ? (object)stars : null,
                "time", (int)time,
                "points", points,
                "merges", mergeCount,
                "moves", movesCount,
                "orders", orderCount,
                "combos", comboCount,
                "chain_a", completedFirstChain,
                "chain_b", completedSecondChain,
                "chain_c", completedThirdChain,
                "coins_earned", coinsEarned,
                "gems_earned", gemsEarned,
                "stones_earned", stonesEarned,
                "healed_merge", tilesHealedByMerge,
                "healed_hearts", tilesHealedByHearts,
                "healed_boosts", tilesHealedByBoosts,
                "healed_end", tilesHealedAutomaticallyAtEnd,
                "all_healed", allTilesHealed,
                "secret", isSecret,
                "camp", isHomeArea,
                "challenge", isChallenge,
                "optional_challenge", isOptionalChallenge);
        }

        #endregion

        #region Live events

        public static void SendEventFunnelEvent(string eventName, string step)
        {
            Send(EVENT_EVENT_FUNNEL, "event_name", eventName, "step", step);
        }

        public static void SendEventScoreEvent(string eventName, string actionId, string prefabName, int score, int totalScore)
        {
            Send(EVENT_EVENT_SCORE, "event_name", eventName, "action", actionId, "item", prefabName, "score", score, "total_score", totalScore);
        }

        public static void SendEventRewardEvent(string eventName, string rewardLevel, MatchObjectDefinition reward)
        {
            Send(EVENT_EVENT_REWARD, "event_name", eventName, "reward_level", rewardLevel, "item", DefinitionName(reward));
        }

        public static void SendEventQuestEvent(string questId)
        {
            Send(EVENT_EVENT_QUEST, "quest_id", questId, "level_id", CurrentLevelId());
        }

        public static void SendEventOverDoubleEvent(string action, int[] objectIndices, int levelReached, int spinCount, string cost)
        {
            Send(EVENT_EVENT_OVER_DOUBLE,
                "action", action,
                "items", objectIndices != null ? string.Join(",", objectIndices) : null,
                "level_reached", levelReached,
                "spin_count", spinCount,
                "cost", cost);
        }

        public static void SendEventOverPopupEvent(string itemAwarded, MatchObjectDefinition item, int tier, string tierProgress, string cost)
        {
            Send(EVENT_EVENT_OVER_POPUP,
                "awarded", itemAwarded,
                "item", DefinitionName(item),
                "tier", tier,
                "tier_progress", tierProgress,
                "cost", cost);
        }

        #endregion

        #region UI

        public static void SendUIEvent(string screen, string element)
        {
            Send(EVENT_UI, "screen", screen, "element", element);
        }

        public static void SendHypeEvent(string popup, string action)
        {
            Send(EVENT_HYPE, "popup", popup, "action", action);
        }

        public static void SendNoPurchaseModeEvent(bool noPurchaseModeOn)
        {
            Send(EVENT_NO_PURCHASE_MODE, "enabled", noPurchaseModeOn);
        }

        /// <summary>Which screen the player is on, as the cloud save funnel names it.</summary>
        public static string GetCurrentScreenId()
        {
            if (Game.GameState == GameStateID.WorldMap)
            {
                return MDConsts.CLOUD_FUNNEL_SCREEN__MAP;
            }
            return Game.InAHomeArea ? "camp" : "in_game";
        }

        #endregion

        #region Friends, offers, services

        public static void SendFriendsEvent(string action, string friendId = null, string friendTag = null)
        {
            Send(EVENT_FRIENDS, "action", action, "friend_id", friendId, "friend_tag", friendTag);
        }

        public static void SendFriendInviteEvent(string channel, string[] invitedIds = null)
        {
            Send(EVENT_FRIEND_INVITE, "channel", channel, "count", invitedIds != null ? (object)invitedIds.Length : null);
        }

        public static void SendProfileEvent(string campName)
        {
            Send(EVENT_PROFILE, "action", "edit_camp_name", "camp_name", campName);
        }

        public static void SendCRMOfferEvent(string action, MDCRMOffer offer = null, string transactionId = null)
        {
            Send(EVENT_CRM_OFFER,
                "action", action,
                "offer_id", offer?.Id,
                "offer_type", offer?.OfferType,
                "bundle_id", offer?.BundleId,
                "price", offer != null ? (object)offer.Price : null,
                "currency", offer?.Currency,
                "transaction_id", transactionId);
        }

        public static void SendAlarmFunnelEvent(string action, string alarmClockId, string attachedObjectGuid)
        {
            Send(EVENT_ALARM_FUNNEL, "action", action, "alarm_id", alarmClockId, "item_iid", attachedObjectGuid);
        }

        public static void SendOfacEvent(string status)
        {
            Send(EVENT_OFAC, "status", status);
        }

        #endregion

        #region Saving and loading

        public static void SendSaveEvent(string status)
        {
            Send(EVENT_SAVE, "status", status);
        }

        public static void SendCloudSaveEvent(string action, string screen)
        {
            Send(EVENT_CLOUD_SAVE, "action", action, "screen", screen);
        }

        public static void SendLoadEvent(string step, int stepNumber)
        {
            Send(EVENT_LOAD, "step", step, "step_number", stepNumber, "time", (int)(Time.realtimeSinceStartup * 1000f));
        }

        public static void SendLoadFailedEvent(string levelId)
        {
            Send(EVENT_LOAD_FAILED, "level_id", levelId);
        }

        public static void SendDeviceInfoEvent()
        {
            Send(EVENT_DEVICE_INFO,
                "device_model", SystemInfo.deviceModel,
                "os", SystemInfo.operatingSystem,
                "memory", SystemInfo.systemMemorySize,
                "screen", Screen.width + "x" + Screen.height,
                "language", Application.systemLanguage.ToString(),
                "version", Application.version);
        }

        #endregion

        #region Helpers

        internal static void Send(string eventName, params object[] keyValues)
        {
            var parameters = new Dictionary<string, string>();
            for (int i = 0; i + 1 < keyValues.Length; i += 2)
            {
                string value = ToParameter(keyValues[i + 1]);
                if (value != null)
                {
                    parameters[(string)keyValues[i]] = value;
                }
            }
            Send(eventName, parameters);
        }

        private static void Send(string eventName, Dictionary<string, string> parameters)
        {
            IAnalyticsService analytics = GetReadyService(eventName);
            if (analytics != null)
            {
                analytics.TrackEvent(eventName, parameters);
            }
        }

        private static IAnalyticsService GetReadyService(string eventName)
        {
            IAnalyticsService analytics = ServiceLocator.Instance.HasService<IAnalyticsService>() ? GGServices.GetAnalytics() : null;
            if (analytics == null || !analytics.IsReady())
            {
                Debug.Log("[GGAnalyticsHelper] analytics not ready, event dropped: " + eventName);
                return null;
            }
            return analytics;
        }

        private static string ToParameter(object value)
        {
            switch (value)
            {
                case null: return null;
                case string text: return text;
                case bool flag: return flag ? "true" : "false";
                case IFormattable number: return number.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        private static string DefinitionName(MatchObjectDefinition definition)
        {
            return definition?.PrefabName;
        }

        private static string CurrentLevelId()
        {
            return Game.Instance != null && Game.Instance.CurrentLevel != null ? Game.Instance.CurrentLevel.ID : string.Empty;
        }

        private static int GGEggBankCount()
        {
            return global::BrataRen.MergeDragons.BrataRen.Game.EggBank.GGEggBankManager.GetCollectedEggsCount();
        }

        /// <summary>The price paid in cents: the store's localized price when it has one, else the pack's listed cost.</summary>
        private static int RevenueInCents(PremiumCurrencyPackDefinition pack, Product product)
        {
            decimal price = product?.metadata != null && product.metadata.localizedPrice > 0m
                ? product.metadata.localizedPrice
                : (decimal)(pack != null ? pack.Cost : 0f);
            return (int)Math.Round(price * 100m);
        }

        private static Dictionary<string, string> RevenueParameters(PremiumCurrencyPackDefinition pack, Product product)
        {
            var parameters = new Dictionary<string, string>();
            if (pack != null)
            {
                parameters["item"] = pack.UnityID;
                parameters["gems"] = pack.NumberOfGems.ToString(CultureInfo.InvariantCulture);
            }
            if (product != null)
            {
                parameters["product_id"] = product.definition?.id;
                parameters["transaction_id"] = product.transactionID;
                parameters["isoCurrencyCode"] = product.metadata?.isoCurrencyCode; // the key the Adjust adapter reads
            }
            parameters["level_id"] = CurrentLevelId();
            return parameters.Where(p => p.Value != null).ToDictionary(p => p.Key, p => p.Value);
        }

        #endregion
    }
}
