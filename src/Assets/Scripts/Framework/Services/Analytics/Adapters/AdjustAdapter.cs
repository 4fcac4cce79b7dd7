/*
 * Sends revenue and custom events to the Adjust SDK and passes the attribution id Adjust reports
 * back to the analytics service. Start reads tokens from the "AnalyticsService" context. Only if
 * that succeeds does it build an AdjustConfig for sandbox or production and start the SDK with
 * four session and event callbacks. The success callbacks publish an AdjustAttributionEvent
 * through the service, where other adapters can consume it.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Core;
using UnityEngine;
using com.adjust.sdk;
using BrataRen.Framework.Logger;

namespace BrataRen.Framework.Services.Analytics
{
    public class AdjustAdapter : AbstractAnalyticsAdapter
    {
        public const string IMPLEMENTATION_ID = "Adjust";

        private string appToken;
        private string revenueEventToken;
        private string attributionEventToken;
        /// <summary>
        /// Maps framework event names to Adjust event tokens; names without an entry are not sent.
        /// </summary>
        private Dictionary<string, string> customEventTokenMap;

        private const string PARAMETER__ISO_CURRENCY_CODE = "isoCurrencyCode";

        public override void Start()
        {
            base.Start();

            isReady = SetConfigFromContext();

            if (isReady)
            {
                // DEVELOPMENT and TEST use the sandbox with verbose logging; every other
                // environment uses production with info logging. Because service.Environment is
                // read here, the service must be set and its Awake run before Start.
                var environment = service.Environment == GGEnvironment.DEVELOPMENT || service.Environment == GGEnvironment.TEST ? AdjustEnvironment.Sandbox : AdjustEnvironment.Production;
                var adjustConfig = new AdjustConfig(appToken,environment);
                adjustConfig.setLogLevel(environment == AdjustEnvironment.Sandbox ? AdjustLogLevel.Verbose : AdjustLogLevel.Info);
                adjustConfig.setSessionSuccessDelegate(OnAdjustSessionSuccessDelegate, IMPLEMENTATION_ID);
                adjustConfig.setSessionFailureDelegate(OnAdjustSessionFailureDelegate, IMPLEMENTATION_ID);
                adjustConfig.setEventSuccessDelegate(OnAdjustEventSuccessDelegate, IMPLEMENTATION_ID);
                adjustConfig.setEventFailureDelegate(OnAdjustEventFailureDelegate, IMPLEMENTATION_ID);
            
                Adjust.start(adjustConfig);
            }
        }

        public override void TrackRevenue(int i_amount, Dictionary<string, string> i_parameters = null)
        {
            var a = new AdjustEvent(revenueEventToken);
            // The amount is divided by 100, so 499 becomes 4.99 in the given or default currency.
            a.setRevenue(i_amount / 100f, getIsoCurrencyCode(i_parameters));
            Adjust.trackEvent (a);
        }

        public override object CreateServerRevenueEvent(int i_amount, Dictionary<string, string> i_parameters = null)
        {
            // Builds the same revenue event as TrackRevenue but returns it instead of sending it.
            var a = new AdjustEvent(revenueEventToken);
            a.setRevenue(i_amount / 100f, getIsoCurrencyCode(i_parameters));
            return a;
        }

        public override void TrackEvent(string i_eventName, Dictionary<string, string> i_eventData = null)
        {
            // A null map means no custom events were configured; event data is never forwarded,
            // only the mapped token.
            if (customEventTokenMap == null || customEventTokenMap.ContainsKey(i_eventName) == false)
            {
                logger.Debug("Event '" + i_eventName + "' is not defined for this adapter.");
                return;
            }
            Adjust.trackEvent(new AdjustEvent(customEventTokenMap[i_eventName]));
        }

        public override void AddConfigFromContext(string i_key, Func<string> i_data)
        {
            // do nothing
        }
        public override void RemoveConfigFromContext(string i_key)
        {
            // do nothing
        }

        void OnAdjustSessionSuccessDelegate(AdjustSessionSuccess i_obj)
        {
            logger.Debug("We got adjust adid via session. Publishing event through proxy.");
            // The service drops published events while it is not ready and logs a critical message
            // instead.
            GetService().PublishEvent(new AdjustAttributionEvent(i_obj.Adid));
        }

        void OnAdjustSessionFailureDelegate(AdjustSessionFailure i_obj)
        {
            logger.Debug("Ad ID cannot be retrieved because session failed.");
        }

        void OnAdjustEventSuccessDelegate(AdjustEventSuccess i_obj)
        {
            logger.Debug("We got adjust adid via event. Publishing event through proxy.");
            GetService().PublishEvent(new AdjustAttributionEvent(i_obj.Adid));
        }

        void OnAdjustEventFailureDelegate(AdjustEventFailure i_obj)
        {
            logger.Debug("Ad ID cannot be retrieved because event failed.");
        }

        #region Parameter Helpers

        private static string getIsoCurrencyCode(Dictionary<string, string> i_parameters)
        {
            // Falls back to USD when the parameters are null or lack isoCurrencyCode.
            if (i_parameters?.ContainsKey(PARAMETER__ISO_CURRENCY_CODE) == true) return i_parameters[PARAMETER__ISO_CURRENCY_CODE];
            return "USD";
        }

        #endregion

        #region Config Helpers
        public override string GetImplementationId()
        {
            return IMPLEMENTATION_ID;
        }

        private bool SetConfigFromContext()
        {
            var c = Context.Context.GetInstance();
            if (c.HasContext("AnalyticsService") == false)
            {
                logger.Critical("The context 'AnalyticsService' is not defined. Analytics Service will not be initialized.");
                return false;
            }

            // Only the app token is required. The other keys may be missing, but a present key
            // whose value is null or of the wrong type fails the whole setup.
            if (!SetConfigFromContext(ref appToken, "AdjustAppToken", ConfigOptions.Required)) return false;
            if (!SetConfigFromContext(ref revenueEventToken, "AdjustRevenueEventToken", ConfigOptions.None)) return false;
            if (!SetConfigFromContext(ref attributionEventToken, "AdjustAttributionEventToken", ConfigOptions.None)) return false;
            // The context value must be a Dictionary<string, string>; any other type counts as
            // invalid and stops Start.
            if (!SetConfigFromContext(ref customEventTokenMap, "AdjustCustomEventTokenMap", ConfigOptions.None)) return false;

            return true;
        }
        public override void DestroyAnalyticsData()
        {
            
        }
        #endregion
    }
}
