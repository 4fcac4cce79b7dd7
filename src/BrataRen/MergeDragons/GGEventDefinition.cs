/*
 * Wraps one live event record. The constructor converts its Unix start and end seconds to UTC
 * times, parses the custom JSON into GGEventCustomData, builds the reward tier list and pushes a
 * three-hour unlock period and the gacha data into GGGachaManager. Most getters read the parsed
 * settings or the record's external resource map, and callers load textures from the returned
 * paths and hand them back through the setters. Timing methods shift the device clock by the timer
 * service's remote-local delta, and GetEventState derives the phase from those offsets.
 * GetEventProgress turns a running currency total into the current tier and the progress inside
 * it.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.GameBackend.LiveEvent;
using I2.Loc;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class GGEventDefinition
    {
        /// <summary>
        /// PreEvent and Teased share Countdown's value, so all three compare equal and
        /// GetEventState only ever yields one of the three distinct values.
        /// </summary>
        public enum EventState
        {
            Countdown,
            Live,
            Finished,
            PreEvent = Countdown,
            Teased = Countdown
        }

        
        private DateTime eventStart;
        private DateTime eventEnd;
        private GGEventCustomData ggEventCustomData;
        private TimeSpan gachaUnlockPeriod = new TimeSpan(3, 0, 0);
        private List<GGEventRewardTier> rewardTiers;
        private LiveEventRO liveEventRO;

        private Texture2D teaserTexture;
        private Texture2D iconTexture;
        private Texture2D _countdownIconTexture;

        /// <summary>
        /// Empty when there is no record; otherwise the title localized for the current language.
        /// </summary>
        public string EventName => liveEventRO == null ? string.Empty : liveEventRO.GetLocalization("title", LocalizationManager.CurrentLanguageCode);

        public GGEventDefinition(LiveEventRO liveEventRo)
        {
            // Timestamps are seconds since the Unix epoch, read as UTC.
            eventStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(liveEventRo.StartDateTimestamp);
            eventEnd = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(liveEventRo.EndDateTimestamp);
            ggEventCustomData = JsonUtility.FromJson<GGEventCustomData>(liveEventRo.CustomData);
            
            GGGachaManager.SetGachaUnlockPeriod(gachaUnlockPeriod);
            InitRewards(liveEventRo.RewardData);
            GGGachaManager.SetGachaDefinition(liveEventRo.GachaData);
            
            liveEventRO = liveEventRo;
        }

        public string GetID()
        {
            return liveEventRO?.ID ?? string.Empty;
        }

        public string GetLevelId()
        {
            return ggEventCustomData.level_name;
        }

        public string GetEventName()
        {
            return liveEventRO?.Name ?? "UNDEFINED";
        }


        public int GetOfferNotificationThreshold()
        {
            return ggEventCustomData.offer_notification_threshold;
        }

        public int GetShopUnlockThreshold()
        {
            return ggEventCustomData.shop_unlock_threshold;
        }

        public int GetGachaUnlockThreshold()
        {
            return ggEventCustomData.gacha_unlock_threshold;
        }

        public int GetGachaProgressUnlockThreshold()
        {
            return ggEventCustomData.gacha_progress_unlock_threshold;
        }


        public string GetEventCountdownIconPath()
        {
            // Returns an empty string when the record, its resource map or the countdown_icon
            // entry is missing.
            if (liveEventRO?.ExternalResources != null && liveEventRO.ExternalResources.ContainsKey("countdown_icon"))
            {
                return liveEventRO.ExternalResources["countdown_icon"];
            }

            return string.Empty;
        }

        public Texture2D GetEventCountdownIconTexture()
        {
            // Null until SetEventCountdownIconTexture is called.
            return _countdownIconTexture;
        }

        public void SetEventCountdownIconTexture(Texture2D value)
        {
            _countdownIconTexture = value;
        }

        public string GetEventButtonIconPath()
        {
            if (liveEventRO != null && liveEventRO.ExternalResources != null && liveEventRO.ExternalResources.ContainsKey("icon"))
            {
                return liveEventRO.ExternalResources["icon"];
            }

            return string.Empty;
        }

        public Texture2D GetEventButtonIconTexture()
        {
            return iconTexture;
        }

        public void SetEventButtonIconTexture(Texture2D iconTexture)
        {
            this.iconTexture = iconTexture;
        }

        public string GetEventTimedOfferIconSpriteName()
        {
            return ggEventCustomData.event_timed_offer_icon_sprite_name;
        }

        public string GetEventResourceId()
        {
            return ggEventCustomData.event_resource_id;
        }

        public string GetEventResourceIconSpriteName()
        {
            return ggEventCustomData.event_resource_icon_sprite_name;
        }

        public string GetEventTeaserPath()
        {
            if (liveEventRO != null && liveEventRO.ExternalResources != null && liveEventRO.ExternalResources.ContainsKey("teaser"))
            {
                return liveEventRO.ExternalResources["teaser"];
            }

            return string.Empty;
        }

        public Texture2D GetEventTeaserTexture()
        {
            return teaserTexture;
        }

        public void SetEventTeaserTexture(Texture2D tex)
        {
            teaserTexture = tex;
        }

        public string GetEventBackdropSpriteName()
        {
            return ggEventCustomData.event_backdrop_sprite_name;
        }

        public string GetDragonId()
        {
            return ggEventCustomData.event_dragon_id;
        }

        public int GetEventCurrency()
        {
            return ggEventCustomData.event_currency;
        }

        public int GetSoftCurrency()
        {
            return ggEventCustomData.soft_currency;
        }

        public string[] GetSoftCurrencyRewards()
        {
            return ggEventCustomData.soft_currency_rewards;
        }

        public string GetEventAtlasName()
        {
            return ggEventCustomData.event_atlas_name;
        }

        public int GetMaxLevel()
        {
            // Each reward tier is one level, so the tier count is the top level.
            return rewardTiers.Count;
        }

        public DateTime GetEventEndTime()
        {
            return eventEnd;
        }

        public long GetEventEndTimeEpoch()
        {
            // Raw Unix seconds from the record, unlike the DateTime from GetEventEndTime.
            return liveEventRO.EndDateTimestamp;
        }

        public string[] GetAssetBundleNames()
        {
            return ggEventCustomData?.asset_bundles ?? new string[0];
        }

        /// <summary>
        /// Tier values are cumulative score thresholds; each entry gets its index as level and the
        /// gap from the previous threshold, e.g. thresholds 100, 250, 500 give points 100, 150,
        /// 250.
        /// </summary>
        private void InitRewards(LiveEventRewardRO rewardData)
        {
            var tiers = rewardData.Tiers;
            rewardTiers = new List<GGEventRewardTier>();
            int count = 0;
            int previousTierScore = 0;

            foreach (var tier in tiers)
            {
                int pointsInTier = tier.Tier - previousTierScore;
                var rewardTier = new GGEventRewardTier(count, tier.Tier, tier.RewardObjectID, pointsInTier);
                rewardTiers.Add(rewardTier);
                count++;
                previousTierScore = tier.Tier;
            }
        }

        public Dictionary<int, string> GetCurrencyToPrefabNameDict()
        {
            return liveEventRO?.CurrencyToPrefabNameDict ?? new Dictionary<int, string>();
        }

        public List<GGEventRewardTier> GetRewardTiers()
        {
            return rewardTiers;
        }

        public GGEventRewardTier GetRewardTierAtIndex(int index)
        {
            // Out-of-range indexes give null instead of throwing.
            if (index < 0 || index >= rewardTiers.Count)
            {
                return null;
            }

            return rewardTiers[index];
        }

        public string[] GetRewardsIds()
        {
            string[] rewardsIds = new string[rewardTiers.Count];

            for (int i = 0; i < rewardTiers.Count; i++)
            {
                rewardsIds[i] = rewardTiers[i].rewardId;
            }

            return rewardsIds;
        }

        public int[] GetRewardTierSegments()
        {
            // One entry per tier holding its own point span, e.g. 100, 150, 250 for thresholds
            // 100, 250, 500.
            int[] segments = new int[rewardTiers.Count];
            for (int i = 0; i < rewardTiers.Count; i++)
            {
                segments[i] = rewardTiers[i].pointsInTier;
            }

            return segments;
        }
        

        public GGEventActionReward[] GetActionRewards()
        {
            if (ggEventCustomData == null)
            {
                return null;
            }
            
            return ggEventCustomData.action_rewards;

        }
        
        /// <summary>
        /// Finds the first tier whose threshold is above the total, or the last tier, and measures
        /// progress from the previous threshold. With thresholds 100, 250, 500 and 180 currency:
        /// tier 0 is passed, tier 1 matches, giving level 1, span 150, progress 80. With 600: the
        /// last tier matches, span 250, raw progress 350 is capped to 250 and the level becomes 3.
        /// </summary>
        public GGEventProgress GetEventProgress(int eventCurrency)
        {
            GGEventProgress progress = null;
            var tierZero = new GGEventRewardTier(-1, 0, string.Empty, 0);
            foreach (GGEventRewardTier tier in rewardTiers)
            {
                // The level test uses the index from InitRewards, so it is true only for the last
                // tier and stops any total from running past it.
                if (eventCurrency < tier.scoreThreshold || tier.level == rewardTiers.Count - 1)
                {
                    int n = tier.level;
                    int threshold = tier.scoreThreshold - tierZero.scoreThreshold;
                    int commonCurrency = eventCurrency - tierZero.scoreThreshold;

                    // Only a total beyond the last threshold can reach this, since earlier tiers
                    // match only when the total is below their threshold.
                    if (commonCurrency > threshold)
                    {
                        n++;
                        commonCurrency = threshold;
                    }

                    string id = tier.rewardId;

                    return new GGEventProgress(n, threshold, commonCurrency, id);
                }

                tierZero = tier;
            }

            // Reached only when there are no tiers, so the result is null.
            return progress;
        }

        public TimeSpan GetTimeUntilEventStarts()
        {
            // Adds the timer service's remote-local offset in seconds so phases follow the remote
            // clock rather than the device clock alone.
            DateTime timeNow = DateTime.UtcNow.AddSeconds(GGServices.GetTimerService().RemoteLocalTimeDelta);
            return eventStart - timeNow;
        }

        public TimeSpan GetTimeUntilEventEnds()
        {
            DateTime timeNow = DateTime.UtcNow.AddSeconds(GGServices.GetTimerService().RemoteLocalTimeDelta);
            return eventEnd - timeNow;
        }

        public EventState GetEventState()
        {
            // Countdown while the start is ahead, Live until the end passes, then Finished.
            if (GetTimeUntilEventStarts() > TimeSpan.Zero)
            {
                return EventState.Countdown;
            }

            if (GetTimeUntilEventEnds() > TimeSpan.Zero)
            {
                return EventState.Live;
            }
            return EventState.Finished;
        }
        /// <summary>
        /// Shows the two largest nonzero units, e.g. 1 day 5 h 3 min shows days and hours, 4 min 20
        /// s shows minutes and seconds.
        /// </summary>
        public static string FormatTimeSpan(TimeSpan timeSpan)
        {
            // A negative span, such as a time already passed, shows as zero seconds.
            if (timeSpan.Ticks < 0)
            {
                return string.Format(ScriptLocalization.Script.Time_Second_Plural, 0);
            }

            if (timeSpan.Days > 0)
            {
                return string.Format(ScriptLocalization.Script.Time_Day_Plural, timeSpan.Days) + ", " +
                       string.Format(ScriptLocalization.Script.Time_Hour_Plural, timeSpan.Hours);
            }

            if (timeSpan.Hours > 0)
            {
                return string.Format(ScriptLocalization.Script.Time_Hour_Plural, timeSpan.Hours) + ", " +
                       string.Format(ScriptLocalization.Script.Time_Minute_Plural, timeSpan.Minutes);
            }

            if (timeSpan.Minutes > 0)
            {
                return string.Format(ScriptLocalization.Script.Time_Minute_Plural, timeSpan.Minutes) + ", " +
                       string.Format(ScriptLocalization.Script.Time_Second_Plural, timeSpan.Seconds);
            }

            return string.Format(ScriptLocalization.Script.Time_Second_Plural, timeSpan.Seconds);
        }


        public static string FormatTimeSpanWithUnits(TimeSpan timeSpan)
        {
            if (timeSpan.Ticks < 0)
            {
                return string.Format(ScriptLocalization.Script.Time_Second_Unit, 0);
            }

            // Days are folded into hours, e.g. 1 day 2 h 30 min gives 26 hours and 30 minutes.
            if (timeSpan.TotalHours >= 1)
            {
                return string.Format(ScriptLocalization.Script.Time_Hour_Unit, timeSpan.Hours + timeSpan.Days * 24) +
                       " " +
                       string.Format(ScriptLocalization.Script.Time_Minute_Unit, timeSpan.Minutes);
            }

            if (timeSpan.Minutes > 0)
            {
                return string.Format(ScriptLocalization.Script.Time_Minute_Unit, timeSpan.Minutes) + " " +
                       string.Format(ScriptLocalization.Script.Time_Second_Unit, timeSpan.Seconds);
            }

            return string.Format(ScriptLocalization.Script.Time_Second_Unit, timeSpan.Seconds);
        }

        public int GetDragonPowerThreshold()
        {
            return ggEventCustomData.dragon_power_threshold;
        }
    }
}
