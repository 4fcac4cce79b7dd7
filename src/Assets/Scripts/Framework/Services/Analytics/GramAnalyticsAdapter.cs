/*
 * Forwards tracking calls to the GA SDK and records an Adjust attribution only once, remembered
 * through the persistency service. Start fills a GAConfig from app settings, the user service and
 * the "AnalyticsService" context. It initialises GA only when both the context reading and GA's
 * own validation succeed. Setting the service subscribes to its implementationEventDelegate, so
 * attribution ids published by AdjustAdapter reach this adapter; Destroy unsubscribes.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.GGAnalytics.SDK;
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.User;
using UnityEngine;

namespace BrataRen.Framework.Services.Analytics
{
    public class GramAnalyticsAdapter : AbstractAnalyticsAdapter
    {
        public const string IMPLEMENTATION_ID = "GramAnalytics";

        /// <summary>
        /// Shared by Start and by the payload methods, which can change PayloadAdditions at any
        /// time.
        /// </summary>
        private readonly GAConfig config = new GAConfig(true);
        
        private const string ATTRIBUTION_SENT_DB_KEY = "AttributionSent";

        public override void Start() 
        {
            base.Start();

            // && short-circuits, so GA.IsValidConfig is not called when reading the context fails.
            isReady = SetConfigFromContext() && GA.IsValidConfig(config);

            if (isReady)
            {
                GA.Init(config);
            }
        }

        public override void Destroy()
        {
            SetService(null); // unregister implementation event
            base.Destroy();
        }

        public override void SetService(IAnalyticsService i_service)
        {
            if (i_service != null)
            {
                i_service.implementationEventDelegate += OnImplementationEventReceived;
            }
            else if (service != null)
            {
                // A null argument removes the handler from the current service before
                // base.SetService overwrites the field; reversing the order would lose the
                // reference needed to unsubscribe.
                service.implementationEventDelegate -= OnImplementationEventReceived;
            }
            
            base.SetService(i_service);
        }

        public override void TrackRevenue(int i_amount, Dictionary<string, string> i_parameters = null)
        {
            GA.TrackRevenue(i_amount, i_parameters);
        }

        public override void TrackEvent(string i_eventName, Dictionary<string, string> i_eventData = null)
        {
            GA.TrackEvent(i_eventName, i_eventData);
        }

        public override object CreateServerRevenueEvent(int i_amount, Dictionary<string, string> i_parameters = null)
        {
            return GA.CreateServerRevenueEvent(i_amount, i_parameters);
        }

        public override void AddConfigFromContext(string i_key, Func<string> i_data)
        {
            // Inserts or replaces, so the latest provider for a key wins.
            if (config.PayloadAdditions.ContainsKey(i_key) == false)
            {
                config.PayloadAdditions.Add(i_key, i_data);
            }
            else
            {
                config.PayloadAdditions[i_key] = i_data;
            }
        }
        public override void RemoveConfigFromContext(string i_key)
        {
            if (config.PayloadAdditions.ContainsKey(i_key) == true)
            {
                // Keys that are absent are ignored.
                config.PayloadAdditions.Remove(i_key);
            }
        }

        #region Implementation Event Methods
        private void OnImplementationEventReceived(AnalyticsImplementationEvent i_e)
        {
            if (i_e.type == AdjustAttributionEvent.TYPE)
            {
                var p = ServiceLocator.Instance.GetService<IPersistencyService>();
                // The persisted flag stops attribution from being sent again in later sessions; it
                // is set only after GA.TrackAttribution returns.
                var hasAttributionBeenSent = p.GetBool(ATTRIBUTION_SENT_DB_KEY, false);
                if (hasAttributionBeenSent == false)
                {
                    // The cast relies on the type string; an event of another class that reused
                    // this TYPE would throw InvalidCastException.
                    var e = (AdjustAttributionEvent)i_e;
                    GA.TrackAttribution(e.adId, null, null);
                    p.SetBool(ATTRIBUTION_SENT_DB_KEY, true, false);
                    
                }
                else
                {
                    logger.Debug("Adjust attribution sent previously. Skipping resending.");
                }
            }
        }
        #endregion

        #region Config Helpers

        public override string GetImplementationId()
        {
            return IMPLEMENTATION_ID;
        }

        public bool SetConfigFromContext()
        {
            // Defaults come first from app settings and the user service; the optional context
            // keys below overwrite them only when present.
            config.ApplicationVersion = AppSettings.version;
            if (ServiceLocator.Instance.HasService<IUserService>())
            {
                var u = ServiceLocator.Instance.GetService<IUserService>();
                config.SetIDFA(u.GetIDFA());
                config.SetUserId(u.GetUserID());
            }

            var c = Context.Context.GetInstance();
            if (c.HasContext("AnalyticsService") == false)
            {
                logger.Critical("The context 'AnalyticsService' is not defined. Analytics Service will not be initialized.");
                return false;
            }

            // Only ApplicationId is required, but a present optional key with a null or mistyped
            // value still fails Start.
            if (!SetConfigFromContext(ref config.ApplicationId, "ApplicationId", ConfigOptions.Required)) return false;
            if (!SetConfigFromContext(ref config.ApplicationVersion, "ApplicationVersion", ConfigOptions.None)) return false;
            if (!SetConfigFromContext(ref config.IDFA, "IDFA", ConfigOptions.None)) return false;
            if (!SetConfigFromContext(ref config.UserUniqueId, "UserUniqueId", ConfigOptions.None)) return false;
            // A PayloadExtras value replaces the whole PayloadAdditions dictionary, so entries
            // added earlier through AddConfigFromContext are not carried over.
            if (!SetConfigFromContext(ref config.PayloadAdditions, "PayloadExtras", ConfigOptions.None)) return false;

            if (c.ContainsData("AnalyticsService", "BufferType"))
            {
                // Unboxed directly; defaults to SYNC when the key is missing.
                config.bufferType = (BufferType)c.GetData("AnalyticsService", "BufferType");
            }
            else
            {
                config.bufferType = BufferType.SYNC;
            }

            // DEVELOPMENT and TEST select SAFE mode. Because this reads service.Environment, the
            // service must be set and its Awake done first.
            config.SetMode(service.Environment == GGEnvironment.DEVELOPMENT || service.Environment == GGEnvironment.TEST ? Mode.SAFE : Mode.NORMAL);
            return true;
        }

        public override void DestroyAnalyticsData()
        {
            Debug.Log("------------------------------- delete 002");
            GA.DestroyAnalyticsData();
        }

        #endregion

    }
}
