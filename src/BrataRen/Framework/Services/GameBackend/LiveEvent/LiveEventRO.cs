using System.Collections.Generic;

namespace BrataRen.Framework.Services.GameBackend.LiveEvent {
    /// <summary>
    /// Read only class defining properties of a LiveEvent.
    /// </summary>
    public class LiveEventRO {

        /// <summary>
        /// Live event id.
        /// </summary>
        /// <value>Live event id.</value>
        public string ID {get; set;}

        /// <summary>
        /// Live event name.
        /// </summary>
        /// <value>Live event name.</value>
        public string Name {get; set;}

        /// <summary>
        /// Live event description.
        /// </summary>
        /// <value>Live event description</value>
        public string Description {get; set;}

        /// <summary>
        /// Helper flag to indicate if the live event is activated
        /// </summary>
        /// <value>Activated flag</value>
        public bool IsActive {get; set;}

        /// <summary>
        /// Indicates status of live event
        /// </summary>
        /// <value>Status</value>
        public EnumLiveEventStatus Status {get; set;}

        /// <summary>
        /// Platform associated with live event (AndroidPlayer, iOSPlayer, etc.)
        /// </summary>
        /// <value>Platform</value>
        public string Platform {get; set;}

        /// <summary>
        /// Application id for Platform.
        /// </summary>
        /// <value>Application id.</value>
        public string AppId {get; set;}

        /// <summary>
        /// Minimum version of app released on Platform to run live event.
        /// </summary>
        /// <value>Minimum app version.</value>
        public string MinAppVersion {get; set;}

        /// <summary>
        /// The start date of the teaser
        /// </summary>
        /// <returns>Start datetime of the teaser</returns>
        public long TeaserStartDateTimestamp {get;set;}

        /// <summary>
        /// The start date of the event
        /// </summary>
        /// <returns>Start datetime of the event</returns>
        public long StartDateTimestamp { get; set; }

        /// <summary>
        /// The end date of the event/teaser
        /// </summary>
        /// <returns>End datetime of the event</returns>
        public long EndDateTimestamp { get; set; }

        /// <summary>
        /// Live event's reward data
        /// </summary>
        /// <value>Reward Data</value>
        public LiveEventRewardRO RewardData {get;set;}

        /// <summary>
        /// Live event's gacha data
        /// </summary>
        /// <value>Gacha Data</value>
        public LiveEventGachaRO GachaData {get;set;}

        /// <summary>
        /// A dictionary mapping the CurrencyType to the currencies cdn prefab name.
        /// </summary>
        public Dictionary<int, string> CurrencyToPrefabNameDict;

        /// <summary>
        /// Name of live event icon.
        /// </summary>
        public string ResourceIcon;

        /// <summary>
        /// A dictionary of added custom resource files.
        /// </summary>
        public Dictionary<string, string> ExternalResources {get;set;}

        /// <summary>
        /// A dictionary of key, value dictionaries where top level dictionary's keys represent individual locale texts
        /// while the nested dictionaries represent languages and the given text corresponding to that language.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> Localizations {get;set;}

        /// <summary>
        /// Custom data of live event. Can be used to create custom functionalities.
        /// </summary>
        public string CustomData;

        /// <summary>
        /// Used by JsonConvert in the GameSparks adapter. Properties and public fields are matched
        /// by name from the liveEventData JSON. Absent ones keep their defaults: null, 0 or false.
        /// </summary>
        public LiveEventRO() { }

        /// <summary>
        /// The timestamp parameters come in the order start, end, teaser start. A positional caller
        /// passing the teaser first would silently swap the dates. All dictionaries and data
        /// objects are kept by reference.
        /// </summary>
        public LiveEventRO(string i_id, string i_name, string i_description, bool i_isActive, EnumLiveEventStatus i_status, string i_platform, string i_appId, string i_minAppVersion, long i_startDateTimstamp, long i_endDateTimestamp, long i_teaserStartDateTimestamp, LiveEventRewardRO i_rewardData, LiveEventGachaRO i_gachaData, string i_resourceIcon,Dictionary<int , string> i_currencyToPrefabNameDict, Dictionary<string, string> i_externalResources = null,
            Dictionary<string, Dictionary<string, string>> i_localizations = null, string i_customData = null) {
            ID = i_id;
            Name = i_name;
            Description = i_description;
            IsActive = i_isActive;
            Status = i_status;
            Platform = i_platform;
            AppId = i_appId;
            MinAppVersion = i_minAppVersion;
            // The teaser start is the third timestamp argument, even though it is assigned first.
            TeaserStartDateTimestamp = i_teaserStartDateTimestamp;
            StartDateTimestamp = i_startDateTimstamp;
            EndDateTimestamp = i_endDateTimestamp;
            RewardData = i_rewardData;
            GachaData = i_gachaData;
            ResourceIcon = i_resourceIcon;
            CurrencyToPrefabNameDict = i_currencyToPrefabNameDict;
            ExternalResources = i_externalResources;
            Localizations = i_localizations;
            CustomData = i_customData;
        }

        /// <summary>
        /// This function returns the localized version (if any) of a given text key.
        /// </summary>
        /// <param name="key">Identifier for the localized text.</param>
        /// <param name="lang">Identifier for language</param>
        /// <returns>Returns the localized version of text key or empty string if no matching language can be found</returns>
        public string GetLocalization(string key, string lang) {
            // Every missing level gives string.Empty, so a missing text looks the same as a stored
            // empty one. Example: with {"title": {"en": "Hi"}}, ("title", "en") gives "Hi" and
            // ("title", "de") gives "". A null key or lang throws ArgumentNullException from
            // Dictionary.
            if (Localizations == null) {
                return string.Empty;
            }
            if (!Localizations.ContainsKey(key)) {
                return string.Empty;
            }
            if (!Localizations[key].ContainsKey(lang)) {
                return string.Empty;
            }
            // Both lookups were checked above, so this indexer cannot throw KeyNotFoundException.
            return Localizations[key][lang];
        }
    }
}
