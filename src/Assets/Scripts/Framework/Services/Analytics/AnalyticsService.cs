/*
 * Sends analytics calls out to a list of adapters, by default GramAnalytics then Adjust. Awake
 * reads the environment from the "AnalyticsService" context and wakes each adapter. Start requires
 * a registered persistency service, starts the adapters in order and marks the service ready only
 * if all of them report ready. Tracking and event publishing are refused until then, while config
 * changes, destruction and server revenue events go through regardless. Adapters talk to each
 * other through implementationEventDelegate, which PublishEvent raises.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.Database;
using UnityEngine;

namespace BrataRen.Framework.Services.Analytics
{
    public class AnalyticsService : AbstractService, IAnalyticsService
    {

        private readonly List<IAnalyticsAdapter> implementations;

        [ServiceDependency(typeof(IPersistencyService))]
        private IPersistencyService db;
        
        /// <summary>
        /// State
        /// </summary>
        private bool isReady;
        /// <summary>
        /// Set in Awake; adapters read it in Start to choose between sandbox or safe modes and
        /// normal ones.
        /// </summary>
        public GGEnvironment Environment { get; private set; }
        private bool analyticsDataDestroyed = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public AnalyticsService(
            List<IAnalyticsAdapter> implementations=null
        ) : base(null)
        {
            // Order matters: Start stops at the first adapter that is not ready, so later ones are
            // never started.
            if(implementations==null) implementations = new List<IAnalyticsAdapter>{ new GramAnalyticsAdapter() , new AdjustAdapter() };
            this.implementations = implementations;
            var cnt = this.implementations.Count;
            for(int i=0;i<cnt;i++)
            {
                // Giving each adapter the service here lets GramAnalyticsAdapter subscribe to
                // implementationEventDelegate before anything is published.
                this.implementations[i].SetService(this);
            }
        }

        #region Service Interface
        public bool IsReady()
        {
            return isReady;
        }

        public void Awake()
        {
            var c = Context.Context.GetInstance();
            if (c.HasContext("AnalyticsService") == false)
            {
                logger.Critical("The context 'AnalyticsService' is not defined. Analytics Service will not be initialized.");
                // Returning here skips the adapters' Awake calls and leaves Environment at its
                // default value.
                return;
            }

            if (c.ContainsData("AnalyticsService", "Environment"))
            {
                // The stored object is unboxed directly, so a value of an incompatible type throws
                // InvalidCastException.
                Environment = (GGEnvironment)c.GetData("AnalyticsService", "Environment");
            }
            else
            {
                Environment = GGEnvironment.PRODUCTION;
            }

            var cnt = implementations.Count;
            for(int i=0;i< cnt;i++)
            {
                implementations[i].Awake();
            }
        }

        public void Start()
        {
            if (!ServiceLocator.Instance.HasService<IPersistencyService>())
            {
                logger.Critical("IPersistencyService is required for AnalyticsService. Please Boot this service first.");
                return;
            }
            var cnt = implementations.Count;
            for(int i=0;i< cnt;i++)
            {
                var s = implementations[i];
                s.Start();
                if(s.IsReady()==false)
                {
                    logger.Critical("'"+s.GetImplementationId()+"' AnalyticsAdapter is not ready. Please check the Config.");
                    // One failing adapter leaves isReady false and the remaining adapters
                    // unstarted, so every later tracking call is refused.
                    return;
                }
            }
            
            isReady = true;
        }

        /// <summary>
        /// GramAnalyticsAdapter's Destroy also unsubscribes it from implementationEventDelegate.
        /// </summary>
        public void Destroy()
        {
            var cnt = implementations.Count;
            for(int i=0;i< cnt;i++)
            {
                implementations[i].Destroy();
            }
        }

        public void AddConfigFromContext(string key, Func<string> data)
        {
            var cnt = implementations.Count;
            for(int i=0;i< cnt;i++)
            {
                // Each adapter decides what to do: GramAnalytics stores the provider as a payload
                // addition, while Adjust ignores it.
                implementations[i].AddConfigFromContext(key, data);
            }
        }

        public void RemoveConfigFromContext(string key)
        {
            var cnt = implementations.Count;
            for(int i=0;i< cnt;i++)
            {
                implementations[i].RemoveConfigFromContext(key);
            }
        }
        #endregion

        #region Server Revenue Event
        public object CreateServerRevenueEvent(string i_implementation, int i_amount, Dictionary<string, string> i_parameters = null)
        {
            object o = null;
            // Null, empty and unknown ids return null; this path does not require the service to
            // be ready.
            if (!string.IsNullOrEmpty(i_implementation))
            {
                var impl = GetImplementationById(i_implementation);
                if (impl != null)
                {
                    o = impl.CreateServerRevenueEvent(i_amount, i_parameters);
                }
            }
            return o;
        }
        #endregion

        #region Implementation Acces
        public IAnalyticsAdapter GetImplementationById(string i_id)
        {
            IAnalyticsAdapter a = null;
            var cnt = implementations.Count;
            for(int i=0;i< cnt;i++)
            {
                // The first adapter whose id matches wins; the result is null if none match.
                if(implementations[i].GetImplementationId()==i_id)
                {
                    a = implementations[i];
                    break;
                }
            }

            return a;
        }
        #endregion

        #region State
        /// <summary>
        /// Event Delegate
        /// </summary>
        public event Action<AnalyticsImplementationEvent> implementationEventDelegate;
        #endregion

        #region Tracking Implementation

        /// <summary>
        /// Track Revenue Events implementation
        /// </summary>
        public void TrackRevenue(int amount, Dictionary<string, string> parameters = null)
        {
            // The amount and parameters pass unchanged to every adapter, and each converts them
            // itself; Adjust, for example, divides by 100.
            if (!CheckIfReady()) return;
            var cnt = implementations.Count;
            for(int i=0;i<cnt;i++)
            {
                implementations[i].TrackRevenue(amount, parameters);
            }
        }

        /// <summary>
        /// Track Events implementation
        /// </summary>
        public void TrackEvent(string eventName, Dictionary<string, string> eventData = null)
        {
            if (!CheckIfReady()) return;
            var cnt = implementations.Count;
            for(int i=0;i<cnt;i++)
            {
                implementations[i].TrackEvent(eventName,eventData);
            }
        }

        public void PublishEvent(AnalyticsImplementationEvent i_e)
        {
            if(CheckIfReady())
            {
                // Raised synchronously, so subscribers such as GramAnalyticsAdapter handle the
                // event before this returns; events published before Start succeeds are discarded.
                if(implementationEventDelegate!=null) implementationEventDelegate(i_e);
            }
        }
        #endregion

        public void DestroyAnalyticsData()
        {
            // Not gated on readiness, so it reaches every adapter even if Start failed.
            var cnt = implementations.Count;
            for (int i = 0; i < cnt; i++)
            {
                Debug.Log("------------------------------- delete 001");
                implementations[i].DestroyAnalyticsData();
            }
        }

        #region Private Functions
        /// <summary>
        /// Logs a critical message on every refused call, not just the first.
        /// </summary>
        private bool CheckIfReady()
        {
            if(!isReady)
            {
                logger.Critical("You cannot use this service, because it is not ready. Please make sure that is properly booted.");
                return false;
            }
            
            return true;
        }
        #endregion
    }
}
