/*
 * An adapter that only logs each call in the mock log colour and sends nothing; it reads no
 * context, so Start always marks it ready.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Core;
using BrataRen.Framework.Logger;
using UnityEngine;

namespace BrataRen.Framework.Services.Analytics
{
    class MockAnalyticsAdapter : AbstractAnalyticsAdapter
    {

        public const string IMPLEMENTATION_ID = "Mock";

        private const string INITIAL_EVENT_KEY = "analyticsInitEventSent";



        public override void Awake()
        {
            
        }

        public override void DestroyAnalyticsData()
        {
            logger.Log(LogLevel.Custom, "Destroy Analytics Data called...", GGLogger.DEFAULT_MOCK_LOG_COLOR);
        }

        public override void Start()
        {
            
            // Ready unconditionally, so it never stops AnalyticsService.Start.
            isReady = true;

            logger.Log(LogLevel.Custom, "Mock Analytics starting.", GGLogger.DEFAULT_MOCK_LOG_COLOR);
        }

        /// <summary>
        /// Unlike GramAnalyticsAdapter it holds no subscription, so destroying it only logs.
        /// </summary>
        public override void Destroy()
        {
            
            logger.Log(LogLevel.Custom, "Mock Analytics destroying.", GGLogger.DEFAULT_MOCK_LOG_COLOR);
        }

        public override void TrackRevenue(int i_amount, Dictionary<string, string> i_parameters = null)
        {
            // Only the amount is logged; the parameters are ignored.
            logger.Log(LogLevel.Custom, "Tracking Revenue: " + i_amount, GGLogger.DEFAULT_MOCK_LOG_COLOR);
        }

        public override void TrackEvent(string i_eventName, Dictionary<string, string> i_eventData = null)
        {
            // Only the name is logged; the event data is ignored.
            logger.Log(LogLevel.Custom, "Tracking Event: " + i_eventName, GGLogger.DEFAULT_MOCK_LOG_COLOR);
        }

        public override object CreateServerRevenueEvent(int i_amount, Dictionary<string, string> i_parameters = null)
        {
            logger.Log(LogLevel.Custom, "Creating Server Revenue Event: " + i_amount, GGLogger.DEFAULT_MOCK_LOG_COLOR);
            // Always null, so AnalyticsService.CreateServerRevenueEvent returns null for the
            // "Mock" id.
            return null;
        }

        public override void AddConfigFromContext(string i_key, Func<string> i_data)
        {
            // Config is not stored, so RemoveConfigFromContext has nothing to remove either.
            logger.Log(LogLevel.Custom, "Adding config from context: "+i_key, GGLogger.DEFAULT_MOCK_LOG_COLOR);
        }
        public override void RemoveConfigFromContext(string i_key)
        {
            logger.Log(LogLevel.Custom, "Removing config from context: "+i_key, GGLogger.DEFAULT_MOCK_LOG_COLOR);
        }
        /// <summary>
        /// AnalyticsService.GetImplementationById matches on this value to select the adapter.
        /// </summary>
        public override string GetImplementationId()
        {
            return IMPLEMENTATION_ID;
        }
    }
}
