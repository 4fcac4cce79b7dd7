using Newtonsoft.Json;


namespace BrataRen.MergeDragons
{

    using DragonBook;
    using Framework.Services;
    using Framework.Services.GameBackend;
    using Framework.Services.GameBackend.LiveEvent;
    using Goals;
    using UI;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Framework.Services.ABTest;
    using Framework.Services.AssetBundles;
    using SRF;
    using UnityEngine;
    using Debug = UnityEngine.Debug;

    public static class GGEventManager
    {

		#region EosIntegration

		public struct EosVariantInfo {
			public string eventVariant;
			public string dataVariant;
		}


		private static string environment = null;

        #endregion

        public enum EventFetchStatus
        {
            NotInitialized,
            InProgress,
            Success,
            Error,
            BundleFailed
        }
        private static EventFetchStatus eventFetchStatus = EventFetchStatus.NotInitialized;
        private static GGEventDefinition eventDefinition;

        private static List<SaveData_Event> userEventData = new List<SaveData_Event>();


        private static CRMImageDownloader imageDownloader;

		private static GGEventApi eventApi;
		private static int retry = 0;
		public static void Init() {
			eventApi = new GGEventApi(new Framework.Services.CRMService.WellezoEOS.WellezoEOSAdapter("<EOS_LINE_ID>", "<EOS_SPACE_ID>", environment, 15f), GGServices.GetZIDService(), "md_main_event");
			GameActionHandler.OnAction += OnGameAction;
		}

        public static void OnLoad(SaveData_PlayerData data)
        {
            userEventData = data.eventsData;
        }

        public static void OnSave(SaveData_PlayerData data)
        {
            data.eventsData = userEventData;
        }
        private static void OnEventSuccess(LiveEventRO i_liveEventRO)
        {
            if (IsEventOver(i_liveEventRO) && retry < 1) {
                retry++;
				SetEventFetchStatus(EventFetchStatus.Error);
				eventApi.ClearCache();
                LoadEvent();
                return;
            }
            retry = 0;
            try
            {
                GGEventCustomData customData  = JsonUtility.FromJson<GGEventCustomData>(i_liveEventRO.CustomData);
                eventDefinition = new GGEventDefinition(i_liveEventRO);
                GGTimedEventOfferManager.LoadTimedOffer(eventDefinition);
                SaveEventData(i_liveEventRO, customData, eventDefinition);
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to parse event data from server: " + e.Message);
                Globals.RecordException(e);
                SetEventFetchStatus(EventFetchStatus.Error);
                return;
            }

            imageDownloader = new CRMImageDownloader(GGServices.GetDB());

            if(!String.IsNullOrEmpty(eventDefinition.GetEventTeaserPath()))
            {
                imageDownloader.GetImage(eventDefinition.GetEventTeaserPath(), eventDefinition.SetEventTeaserTexture);
            }
            if(!String.IsNullOrEmpty(eventDefinition.GetEventButtonIconPath()))
            {
                imageDownloader.GetImage(eventDefinition.GetEventButtonIconPath(), eventDefinition.SetEventButtonIconTexture);
            }
            if(!String.IsNullOrEmpty(eventDefinition.GetEventCountdownIconPath()))
            {
                imageDownloader.GetImage(eventDefinition.GetEventCountdownIconPath(), eventDefinition.SetEventCountdownIconTexture);
            }

            Level.LoadAllRequiredAssetBundlesForLevel(eventDefinition.GetLevelId(), ((p, b, t) => { }), (bundles, error) =>
            {
                if (string.IsNullOrEmpty(error))
                {
                    foreach (var data in eventDefinition.GetRewardTiers())
                    {
                        if (data != null)
                        {
                            if (!PrefabDB.PrefabExists(data.rewardId))
                            {
                                Globals.RecordException("MissingEventRewardPrefab", "Missing event reward prefab: " + data.rewardId);
                                SetEventFetchStatus(EventFetchStatus.BundleFailed);
                                return;
                            }
                        }
                    }

                    SetEventFetchStatus(EventFetchStatus.Success);
                    Globals.RecordLog("Loaded all event asset bundles: " + eventDefinition.GetLevelId());
				}
				else
				{
                    SetEventFetchStatus(EventFetchStatus.BundleFailed);
                    Globals.RecordException("EventBundlesFail", "Failed to load event data: " + error);
                    Debug.LogError("Failed to load event data: " + error);
				}
			});
		}

        private static void SaveEventData(LiveEventRO i_liveEventRO, GGEventCustomData i_customEventData, GGEventDefinition i_eventDefinition)
        {
            var userSavedEvent = GetEventSaveData(i_eventDefinition);
            if (userSavedEvent == null)
            {
                userSavedEvent = new SaveData_Event
                {
                    m_eventId = i_eventDefinition.GetLevelId(),
                    m_eventProgress = 0,
                    m_hasUserStartedEvent = false,
                    m_timeOfEventEnd = i_liveEventRO.EndDateTimestamp,
                    m_timeOfLastFreeGacha = 0,
                    m_hasTeaserBeenShown = false,
                    m_hasEventStartedBeenShown = false,
                    m_eventName = i_eventDefinition.GetEventName()
                };
                string[] ids = new string[i_liveEventRO.RewardData.Tiers.Count];
                int[] ts = new int[i_liveEventRO.RewardData.Tiers.Count];
                for (int i = 0; i < i_liveEventRO.RewardData.Tiers.Count; i++)
                {
                    ids[i] = i_liveEventRO.RewardData.Tiers[i].RewardObjectID;
                    ts[i] = i_liveEventRO.RewardData.Tiers[i].Tier;
                }
                userSavedEvent.m_rewardIds = ids;
                userSavedEvent.m_rewardProgressThresholds = ts;
                userSavedEvent.m_hasUserSeenEventUpSellPopup = false;
                userSavedEvent.m_hasUserSeenDoubleOffer = false;
                userSavedEvent.m_eventAtlasName = i_customEventData.event_atlas_name;
                userSavedEvent.m_eventIconName = i_customEventData.event_icon_sprite_name;
                userEventData.Add(userSavedEvent);
                GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
            } else if (userSavedEvent.m_timeOfEventEnd != i_liveEventRO.EndDateTimestamp)
            {
                string[] ids = new string[i_liveEventRO.RewardData.Tiers.Count];
                int[] ts = new int[i_liveEventRO.RewardData.Tiers.Count];
                for (int i = 0; i < i_liveEventRO.RewardData.Tiers.Count; i++)
                {
                    ids[i] = i_liveEventRO.RewardData.Tiers[i].RewardObjectID;
                    ts[i] = i_liveEventRO.RewardData.Tiers[i].Tier;
                }
                userSavedEvent.m_rewardIds = ids;
                userSavedEvent.m_rewardProgressThresholds = ts;

                userSavedEvent.m_eventName = i_eventDefinition.GetEventName();
                userSavedEvent.m_timeOfEventEnd = i_liveEventRO.EndDateTimestamp;
                userSavedEvent.m_eventProgress = 0;
                userSavedEvent.m_hasUserStartedEvent = false;
                userSavedEvent.m_timeOfLastFreeGacha = 0;
                userSavedEvent.m_hasTeaserBeenShown = false;
                userSavedEvent.m_hasEventStartedBeenShown = false;
                userSavedEvent.m_hasUserSeenEventUpSellPopup = false;
                userSavedEvent.m_hasUserSeenDoubleOffer = false;
                userSavedEvent.m_eventAtlasName = i_customEventData.event_atlas_name;
                userSavedEvent.m_eventIconName = i_customEventData.event_icon_sprite_name;

                GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
            }
        }

        public static bool ShouldShowEventTeaser()
        {
            if (!IsEventLoaded() || !DoesCurrentAndActiveEventExist() || Component_NGUI_IsModal.AreAnyPopupsShowing())
            {
                return false;
            }
            if(eventDefinition.GetEventState() == GGEventDefinition.EventState.PreEvent &&
                !HasEventBeenTeased(eventDefinition) &&
                eventDefinition.GetEventTeaserTexture() != null)
            {
                SetLevelToTeaserShown(eventDefinition);
                GGAnalyticsHelper.SendEventFunnelEvent(GetCurrentEvent().GetEventName(), "pre_event");
                return true;
            }
            return false;
        }

        public static bool ShouldShowEventPromo()
        {
            if(!IsEventLoaded() || !DoesCurrentAndActiveEventExist() || Component_NGUI_IsModal.AreAnyPopupsShowing())
            {
                return false;
            }

            if(eventDefinition.GetEventState() == GGEventDefinition.EventState.Live &&
              !HasEventStartPromoBeenShown(eventDefinition))
            {
                SetEventStartPromoShown(eventDefinition);
                return true;
            }
            return false;
        }

        public static SaveData_Event ShouldShowUpSellPopup()
        {
            if(GGServices.GetTimerService().isDirty)
            {
                return null;
            }
            foreach(SaveData_Event data in userEventData)
            {
                if(data.m_rewardIds != null
                && !data.m_hasUserSeenEventUpSellPopup
                && data.IsEventOver())
                {
                    int currentTierIndex = 0;
                    for(int index = 0; index < data.m_rewardProgressThresholds.Length; index++)
                    {
                        if(data.m_eventProgress < data.m_rewardProgressThresholds[index])
                        {
                            currentTierIndex = index;
                            break;
                        }
                    }
                    if(currentTierIndex > 3)
                    {
                        return data;
                    }
                    else
                    {
                        data.m_hasUserSeenEventUpSellPopup = true;
                        GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
                    }
                }
            }
            return null;
        }

        public static SaveData_Event ShouldShowEventDoublePopup()
        {
            if (GGServices.GetTimerService().isDirty)
            {
                return null;
            }
            foreach (SaveData_Event data in userEventData)
            {
                if (data.m_rewardIds != null
                && !data.m_hasUserSeenDoubleOffer
                && data.IsEventOver())
                {
                    int currentTierIndex = data.m_rewardProgressThresholds.Length;
                    for (int index = 0; index < data.m_rewardProgressThresholds.Length; index++)
                    {
                        if (data.m_eventProgress < data.m_rewardProgressThresholds[index])
                        {
                            currentTierIndex = index;
                            break;
                        }
                    }
                    if (currentTierIndex > 3)
                    {
                        return data;
                    }
                    else
                    {
                        data.m_hasUserSeenDoubleOffer = true;
                        GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
                    }
                }
            }
            return null;
        }


        /// <summary>On a screen the player arrives at: the teaser of an event that starts soon, once a screen; the
        /// end-of-event offers of an event that is over, one after the other: the upsell, then the double items.</summary>
        public static void ShowEventPopups()
        {
            if (!Game.TriggeredEventEntryPopup && ShouldShowEventTeaser())
            {
                Game.TriggeredEventEntryPopup = true;
                PopupManager.Show("Modal_EventEntry", PopupAdditionMode.ENQUEUE);
            }
            SaveData_Event upSell = ShouldShowUpSellPopup();
            if (upSell != null)
            {
                PopupManager.Show(new EventRewardPopupDefinition("ModalDialog_LiveEvent_Upsell", upSell), PopupAdditionMode.ENQUEUE);
            }
            SaveData_Event doubleItems = ShouldShowEventDoublePopup();
            if (doubleItems != null)
            {
                PopupManager.Show(new EventRewardPopupDefinition("ModalDialog_LiveEvent_DoubleItems", doubleItems), PopupAdditionMode.ENQUEUE);
            }
        }

        static void OnEventError(GameBackendServiceException i_ex)
        {
            SetEventFetchStatus(EventFetchStatus.Error);
        }
        public static void LoadEvent()
        {
            if (eventFetchStatus != EventFetchStatus.InProgress)
            {
                SetEventFetchStatus(EventFetchStatus.InProgress);

                if (MergeDragonsAppConfig.USE_EOS_FOR_EVENTS) {
					LoadEventFromEos();
				}
				else {
					eventApi.ClearCache();
					LoadEventFromGameSparks();
				}
			}
        }

        private static void LoadEventFromEos() {
			Dictionary<string, object> requestParameters = new Dictionary<string, object> {
				{ "request.client.appversion", Application.version },
				{ "request.custom.platform", GetPlatform() }
			};


			var abtest = GGServices.GetABTestService().GetRegisteredTest();
			if (GGServices.GetABTestService().IsInABTest() && abtest != null) {
				requestParameters.Add("request.custom.abtest.key", abtest.TestKey);
				requestParameters.Add("request.custom.abtest.variant", abtest.VariantKey);
			}

			eventApi.RequestEvent(requestParameters, (response) => {
                if (!String.IsNullOrEmpty(response)) {
                    var i_liveEventRO = JsonConvert.DeserializeObject<LiveEventRO>(response);
                    OnEventSuccess(i_liveEventRO);
                }
				else {
                    OnEventError(new GameBackendServiceException("request failed"));
                }
            });
		}
		private static void LoadEventFromGameSparks() {
			GameBackend.LiveEventModule.GetActiveLiveEvent(OnEventSuccess, OnEventError);
		}

        private static void SetEventFetchStatus(EventFetchStatus status)
        {
            eventFetchStatus = status;
            Globals.RecordKey("event_fetch_status", status.ToString());
        }

        public static GGEventDefinition GetCurrentEvent()
        {
            return eventDefinition;
        }

        public static bool IsEventLoaded()
        {
            return eventFetchStatus == EventFetchStatus.Success;
        }

        public static bool IsEventLoadedWithError()
        {
            return eventFetchStatus == EventFetchStatus.Error || eventFetchStatus == EventFetchStatus.BundleFailed;
        }

        public static bool IsEventLoadInProgress()
        {
            return eventFetchStatus == EventFetchStatus.InProgress;
        }

        public static bool ShouldTryLoadEvent()
        {
            return eventFetchStatus == EventFetchStatus.NotInitialized;
        }

        public static bool ShouldTryFetchNewEvent()
        {
            if ((eventFetchStatus != EventFetchStatus.Success && eventFetchStatus != EventFetchStatus.InProgress))
            {
                return true;
            }
            if (eventDefinition == null)
            {
                return true;
            }
            if (eventDefinition.GetEventState() == GGEventDefinition.EventState.Finished)
            {
                return true;
            }
            return false;
        }

        public static SaveData_Event GetEventSaveDataForCurrentEvent()
        {
            var currentEvent = GetCurrentEvent();
            if (currentEvent != null)
            {
                return GetEventSaveData(currentEvent);
            }
            return null;
        }
        public static bool HasEventBeenStarted(GGEventDefinition eventDefinition)
        {
            var eventData = GetEventSaveData(eventDefinition);
            return eventData != null ? eventData.m_hasUserStartedEvent : false;
        }

        public static void AddLevelToStartedList(GGEventDefinition eventDefinition)
        {
            var eventData = GetEventSaveData(eventDefinition);
            if (eventData != null)
            {
                eventData.m_hasUserStartedEvent = true;
            }
            GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
        }

        public static bool HasEventBeenTeased(GGEventDefinition eventDefinition)
        {
            var eventData = GetEventSaveData(eventDefinition);
            return eventData != null ? eventData.m_hasTeaserBeenShown : false;
        }

        public static void SetLevelToTeaserShown(GGEventDefinition eventDefinition)
        {
            var eventData = GetEventSaveData(eventDefinition);
            if (eventData != null)
            {
                eventData.m_hasTeaserBeenShown = true;
                GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
            }
        }

        public static bool HasEventStartPromoBeenShown(GGEventDefinition eventDefinition)
        {
            var eventData = GetEventSaveData(eventDefinition);
            return eventData != null ? (eventData.m_hasUserStartedEvent || eventData.m_hasEventStartedBeenShown) : false;

        }

        public static void SetEventStartPromoShown(GGEventDefinition eventDefinition)
        {
            var eventData = GetEventSaveData(eventDefinition);
            if (eventData != null)
            {
                eventData.m_hasEventStartedBeenShown = true;
                GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
            }
        }

        public static bool CanSeeEventPopup()
        {
            return (DrawnObject.GetCampDragonPower() >= 7);
        }

        public static bool AreEventsUnlockedForPlayer()
        {
            if(eventDefinition == null)
            {
                return false;
            }
            LogAdhoc("[AreEventsUnlockedForPlayer] " + DrawnObject.GetCampDragonPower() + " " + eventDefinition.GetDragonPowerThreshold());
            return (DrawnObject.GetCampDragonPower() >= eventDefinition.GetDragonPowerThreshold());
        }

        public static bool AreAnyEventsUnderway()
        {
            foreach (SaveData_Event data in userEventData)
            {
                if (data.m_hasUserStartedEvent)
                {
                    DateTime endDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    endDate = endDate.AddSeconds(data.m_timeOfEventEnd);
                    if (DateTime.UtcNow.AddSeconds(GGServices.GetTimerService().RemoteLocalTimeDelta) < endDate)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static SaveData_Event GetEventUnderWay()
        {
            foreach (SaveData_Event data in userEventData)
            {
                if (data.m_hasUserStartedEvent)
                {
                    DateTime endDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    endDate = endDate.AddSeconds(data.m_timeOfEventEnd);
                    if (DateTime.UtcNow.AddSeconds(GGServices.GetTimerService().RemoteLocalTimeDelta) < endDate)
                    {
                        return data;
                    }
                }
            }
            return null;
        }

        public static bool DoesCurrentAndActiveEventExist()
        {
			return CanSeeEventPopup()
                && !GGServices.GetTimerService().isDirty
                && eventDefinition != null
                && eventDefinition.GetEventState() != GGEventDefinition.EventState.Finished;
        }

        public static void EnterEvent()
        {
            GGAnalyticsHelper.SendEventFunnelEvent(GetCurrentEvent().GetEventName(), "confirm_okay");
            WorldMapManager.TryEnterLevelAndChargeProperEnergyCost(GetCurrentEvent().GetLevelId(), true, null, null);
        }

        static SaveData_Event GetEventSaveData(GGEventDefinition eventDefinition)
        {
            SaveData_Event ret = null;
            foreach (SaveData_Event data in userEventData)
            {
                if (!string.IsNullOrEmpty(eventDefinition.GetID()) && data.m_eventId == eventDefinition.GetID())
                {
                    return data;
                }
                if (data.m_eventId == eventDefinition.GetLevelId())
                {
                    return data;
                }
            }
            return ret;
        }

        private static void OnGameAction(GameActionTypeID actionId, DrawnObject target, int actionCount)
        {
            if (!IsPlayerInEventLevelAndEventIsPlayable(Game.Instance.CurrentLevel?.ID) 
             || GGServices.GetTimerService().isDirty 
             || Game.Instance.CurrentLevel?.ID != GetCurrentEvent().GetLevelId())
            {
                return;
            }
            var saveData = GetEventSaveDataForCurrentEvent();
            if (saveData == null)
            {
                return;
            }
            int currentProgress = saveData.m_eventProgress;
            int? level = eventDefinition.GetEventProgress(currentProgress)?.level;
            if (level == eventDefinition.GetMaxLevel()) {
                return;
            }
            int rewardValue = GetActionRewardValue(actionId, target.Definition);
            if(rewardValue == 0)
            {
                return;
            }
            rewardValue = rewardValue * actionCount;
            Vector2 pos = target.Position2D;
            RecieveEventCurrency(rewardValue, pos);
            FloatingText text = FloatingText.CreateEventCurrencyAtLocation(target.transform.position, rewardValue);
            text.AddCompleteCallback(() =>
            {
                if (Singleton<Component_NGUI_EventBar>.Exists)
                {
                    Singleton<Component_NGUI_EventBar>.Instance.AnimateIncrease(eventDefinition.GetEventProgress(currentProgress), eventDefinition.GetEventProgress(currentProgress + rewardValue), eventDefinition.GetRewardTiers());
                }
            });
            FloatingText.MuteFor(1);
            GGAnalyticsHelper.SendEventScoreEvent(eventDefinition.GetEventName(), actionId.ToString(), target.Definition.PrefabName, rewardValue, GetCurrentEventCurrency() + rewardValue);
        }

        public static int GetActionRewardValue(GameActionTypeID actionId, MatchObjectDefinition targetDefinition)
        {
            var actionRewards = eventDefinition != null ? eventDefinition.GetActionRewards() : null;
            if (actionRewards == null)
            {
                return 0;
            }
            foreach (GGEventActionReward awardType in actionRewards)
            {
                if (awardType.Action == actionId)
                {
                    int score = 0;
                    foreach (GGeventActionRewardMultiplier multiplier in awardType.Multipliers)
                    {
                        if ((multiplier.PrefabName == null || multiplier.PrefabName == targetDefinition.PrefabName)
                            && (multiplier.Level == 0 || multiplier.Level == targetDefinition.ItemLevel)
                            && (multiplier.Category == CategoryID.ANY || targetDefinition.HasCategory(multiplier.Category))
                            && (multiplier.BreedRarity == 0 || DragonBook.GameData.breeds.Any(b => b.id == targetDefinition.ChainLocID && b.rarity == multiplier.BreedRarity)))
                        {
                            score = score != 0 ? score * multiplier.CurrencyMultiplier : (multiplier.CurrencyMultiplier);
                        }
                    }
                    return score;
                }
            }
            return 0;
        }

        public static int GetCurrentEventCurrency()
        {
            return GetEventSaveDataForCurrentEvent()?.m_eventProgress ?? 0;
        }

        public static List<MatchObjectDefinition> RecieveEventCurrency(int value, Vector2 pos = new Vector2())
        {
            SaveData_Event data = GetEventSaveDataForCurrentEvent();
            GGEventProgress beforeProgress = eventDefinition.GetEventProgress(data.m_eventProgress);
            if (beforeProgress.level == eventDefinition.GetMaxLevel())
            {
                return new List<MatchObjectDefinition>();
            }
            data.m_eventProgress += value;
            GGEventProgress afterProgress = eventDefinition.GetEventProgress(data.m_eventProgress);
            List<MatchObjectDefinition> returnObjects = new List<MatchObjectDefinition>();
            if (afterProgress.level > beforeProgress.level)
            {
                bool save = false;
                for (int i=beforeProgress.level; i < afterProgress.level; i++) {
                    GGEventRewardTier reward = eventDefinition.GetRewardTierAtIndex(i);
                    if (reward == null)
                    {
                        Globals.RecordException("NullEventRewardTier", $"Event reward tier at index {i} is null!");
                        continue;
                    }
                        string prefabName = reward.rewardId;
                    if (MatchObjectDefinition.Definitions.ContainsKey(prefabName))
                    {
                        MatchObjectDefinition droppedObject = MatchObjectDefinition.Definitions[prefabName];
                        returnObjects.Add(droppedObject);
                        GGAnalyticsHelper.SendEventRewardEvent(eventDefinition.GetEventName(), (reward.level + 1).ToString(), droppedObject);
                        if (!Game.InAHomeArea)
                        {
                            SaveLoad.AddItemToSavedBringHomeRewards(prefabName);
                            save = true;
                        }
                        else
                        {
                            LootOrb lootOrb = LootOrb.Create(droppedObject.PrefabName);
                            lootOrb.ScaleRestingScale(1.5f);
                            lootOrb.RestoreLocalScale();
                            lootOrb.SetRootPosition(pos);
                            lootOrb.SetLabel("Script/Event_OrbRewardsLabel");
                            lootOrb.CustomLootBundle.IsLevelReward = true;
                            _requiresHighlight.Add(lootOrb);
                        }
                    }
                }
                if (save)
                {
                    GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
                }
                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Moon_RewardObtained);
            }
            else
            {
                PlayMeterGainedProgressAudio();
            }
            return returnObjects;
        }

        private static void PlayMeterGainedProgressAudio()
        {
            if (eventDefinition.GetLevelId() == "Level_Home")
            {
                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_ModularPointsBanked, BundlePlayTypeID.Random);
            }
            else
            {
                Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Moon_GaugeUp);
            }
        }

        private static readonly List<DrawnObject> _requiresHighlight = new List<DrawnObject>();
        public static void HighlightReceivedRewards() {
            try
            {
                while (_requiresHighlight.Count > 0)
                {
                    DrawnObject target = _requiresHighlight.PopLast();
                    if (target != null)
                    {
                        target.AttachParticles(PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"), 1.5f);
                    }
                }
                return;
            }
            catch (Exception caught)
            {
                GuiManager.ErrorMessage(caught, $"Failed to highlight an in-camp event reward");
                return;
            }
            finally
            {
                if (_requiresHighlight != null)
                {
                    _requiresHighlight.Clear();
                }
            }
        }

        public static void RefreshEventUI(GGEventProgress progress = null)
        {
            if (progress == null)
            {
                progress = eventDefinition.GetEventProgress(GetCurrentEventCurrency());
            }
            Singleton<Component_NGUI_EventBar>.Instance.SetReward(progress.rewardId);
            Singleton<Component_NGUI_EventBar>.Instance.SetCurrentRewardProgress(progress.progressInCurrentTier, progress.pointsInCurrentTier);
            Singleton<Component_NGUI_EventBar>.Instance.SetOverallRewardProgress(progress.level);
        }

        public static void OnDragonPowerChanged(int prevDragonPower, int currentDragonPower) {
            var gameState = Game.GameState;
            if(gameState == GameStateID.LoadingLevel || !Game.InAHomeArea)
            {
                return;
            }
            if (currentDragonPower > prevDragonPower)
            {
                GGCRMOfferHelper.RequestDragonPowerOffer();
            }
        }

        private static float _lastWaitAndFetchTime = 0;
        private const float WAIT_AND_FETCH_INTERVAL = 1800; // 30 minutes
        public static IEnumerator WaitAndFetchEventData()
        {
            if (Time.time < _lastWaitAndFetchTime + WAIT_AND_FETCH_INTERVAL) {
                yield break;
            }
            _lastWaitAndFetchTime = Time.time;
            yield return new WaitForSeconds(1.0f);
            if (ShouldTryFetchNewEvent())
            {
                LoadEvent();
            }
            yield break;
        }

        [Conditional("ADHOC")]
        static void LogAdhoc(string message)
        {
            UnityEngine.Debug.Log(string.Format("({0}) [Event] {1}", UnityEngine.Time.time, message));
        }

        public static bool IsPlayerInEventLevelAndEventIsPlayable(string currentLevelID)
        {
            return IsEventLoaded()
                && !string.IsNullOrEmpty(currentLevelID)
                && currentLevelID == GGEventManager.GetCurrentEvent()?.GetLevelId()
                && GGEventManager.AreEventsUnlockedForPlayer()
                && GGEventManager.GetCurrentEvent()?.GetEventState() == GGEventDefinition.EventState.Live;
        }

        static bool IsEventOver(LiveEventRO liveEvent)
        {
            DateTime now = GGServices.GetTimerService().UtcNow();
            DateTime endDateTime = GGDate.FromUnixTime(liveEvent.EndDateTimestamp);
            return now > endDateTime;
        }

        static string GetPlatform() {
#if UNITY_ANDROID
			return "android";
#elif UNITY_IOS
			return "ios";
#elif UNITY_WEBGL
			return "webgl";
#else
			return "unknown";
#endif
        }

        public static GGEventManager.EosVariantInfo GetVariantInfo() {
			return new GGEventManager.EosVariantInfo {
				eventVariant = eventApi.eventVariantKey,
				dataVariant = eventApi.dataVariantKey
			};
		}
	}
}
