/*
 * Holds event settings that GGEventDefinition parses from a live event's custom JSON with
 * JsonUtility, which matches JSON keys to these field names. Fields with initializers start from
 * those defaults, and plain string fields default to empty rather than null.
 */
using System;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    [Serializable]
    public class GGEventCustomData
    {
        public string level_name;
        public string event_type;
        public int gacha_unlock_threshold;
        public int gacha_progress_unlock_threshold;
        public int shop_unlock_threshold = 70;
        public int offer_notification_threshold = 2;
        public string event_icon_sprite_name = string.Empty;
        public string event_resource_id = string.Empty;
        public string event_resource_icon_sprite_name = string.Empty;
        public string event_timed_offer_icon_sprite_name = string.Empty;
        public string event_teaser_sprite_name = string.Empty;
        public string event_backdrop_sprite_name = string.Empty;
        public string event_localized_name_key = string.Empty;
        public string event_dragon_id = string.Empty;
        public int event_currency = 1100;
        public int soft_currency = 3000;
        public string[] soft_currency_rewards = null;
        public GGEventActionReward[] action_rewards = null;
        public int dragon_power_threshold = 25;
        /// <summary>
        /// GGEventDefinition.GetAssetBundleNames substitutes an empty array when this is null.
        /// </summary>
        public string[] asset_bundles;
        public string event_atlas_name;
    }
}
