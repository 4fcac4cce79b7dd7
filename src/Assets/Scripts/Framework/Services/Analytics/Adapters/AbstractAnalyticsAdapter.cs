/*
 * Base for analytics adapters. It keeps the owning service and a readiness flag, supplies a lazily
 * created logger, and provides helpers that copy values from the "AnalyticsService" context into
 * adapter fields. Subclasses implement tracking and set isReady in Start, usually from the result
 * of these helpers. A false result means a required or mistyped value was logged as critical.
 */
using System.Collections.Generic;
using System;

namespace BrataRen.Framework.Services.Analytics
{
    public abstract class AbstractAnalyticsAdapter : IAnalyticsAdapter
    {
        protected IAnalyticsService service;
        /// <summary>
        /// Stays false until a subclass sets it; the service reads it through IsReady after calling
        /// Start.
        /// </summary>
        protected bool isReady;

        #region Private Members
        protected Logger.LogWriter logger
        {
            get
            {
                if (_logger == null)
                {
                    // Created on first access with the runtime type, so each subclass logs under
                    // its own type; the setter below discards anything assigned.
                    _logger = Logger.GGLogger.GetLogWriter(GetType(), false);
                }
                return _logger;
            }
            private set { }
        }
        private Logger.LogWriter _logger;
        #endregion


        public virtual void SetService(IAnalyticsService i_service)
        {
            service = i_service;
        }

        public IAnalyticsService GetService()
        {
            return service;
        }

        public virtual void Start() { }
        public virtual void Awake() { }
        public virtual void Destroy() { }

        public bool IsReady()
        {
            return isReady;
        }

        public abstract object CreateServerRevenueEvent(int i_amount, Dictionary<string, string> i_parameters = null);
        public abstract void TrackRevenue(int i_amount, Dictionary<string, string> i_parameters = null);
        public abstract void TrackEvent(string i_eventName, Dictionary<string, string> i_eventData = null);
        public abstract void AddConfigFromContext(string i_key, Func<string> i_data);
        public abstract void RemoveConfigFromContext(string i_key);
        public abstract void DestroyAnalyticsData();

        #region Config Helpers
        protected readonly string CONTEXT_DOES_NOT_CONTAIN_MANDATORY_X = "The context does not contain mandatory property '{0}'. Analytics Service will not be initialized.";
        protected readonly string CONTEXT_DOES_NOT_CONTAIN_A_VALID_X_TYPE_Y = "The context does not contain a valid {0}. It should be type of {1}.";

        public abstract string GetImplementationId();

        /// <summary>
        /// If the key is missing, this fails only when Required is set; otherwise it returns true
        /// and leaves i_configVar unchanged. If the key is present, the value is cast with as, so a
        /// wrong type yields null just like a stored null. A null fails unless Nullable is set;
        /// otherwise the value, even null, overwrites i_configVar.
        /// </summary>
        protected bool SetConfigFromContext<T>(ref T i_configVar, string i_contextKey, int i_options = 0) where T : class
        {
            var c = Context.Context.GetInstance();
            if (c.ContainsData("AnalyticsService", i_contextKey) == false)
            {
                if (CheckOption(i_options, ConfigOptions.Required))
                {
                    logger.Critical(string.Format(CONTEXT_DOES_NOT_CONTAIN_MANDATORY_X, i_contextKey));
                    return false;
                }
                else
                {
                    return true;
                }
            }

            var a = c.GetData("AnalyticsService", i_contextKey) as T;
            if (a == null && !CheckOption(i_options, ConfigOptions.Nullable))
            {
                logger.Critical(string.Format(CONTEXT_DOES_NOT_CONTAIN_A_VALID_X_TYPE_Y, i_contextKey, typeof(T)));
                return false;
            }

            i_configVar = a;
            return true;
        }

        /// <summary>
        /// Follows the same steps as SetConfigFromContext, with the extra IComparable constraint on
        /// T.
        /// </summary>
        protected bool SetConfigEnumFromContext<T>(ref T i_configVar, string i_contextKey, int i_options = 0) where T : class, IComparable
        {
            var c = Context.Context.GetInstance();
            if (c.ContainsData("AnalyticsService", i_contextKey) == false)
            {
                if (CheckOption(i_options, ConfigOptions.Required))
                {
                    logger.Critical(string.Format(CONTEXT_DOES_NOT_CONTAIN_MANDATORY_X, i_contextKey));
                    return false;
                }
                else
                {
                    return true;
                }
            }

            var a = c.GetData("AnalyticsService", i_contextKey) as T;
            if (a == null && !CheckOption(i_options, ConfigOptions.Nullable))
            {
                logger.Critical(string.Format(CONTEXT_DOES_NOT_CONTAIN_A_VALID_X_TYPE_Y, i_contextKey, typeof(T)));
                return false;
            }

            i_configVar = a;
            return true;
        }

        protected static bool CheckOption(int i_options, int i_option)
        {
            // Tests whether every bit of i_option is set. For example, options 3 (Required |
            // Nullable) with option 2 gives 3 & 2 = 2, which is true, while options 1 gives 0,
            // which is false.
            return (i_options & i_option) == i_option;
        }
        #endregion
    }
}
