/*
 * Advertising provider that shows no real ads. Every availability check reports ready, and each
 * show, hide or prepare call logs a line and then fires the matching events at once with null
 * event data. ResetListeners builds the per-event listener tables, and Start calls it, so
 * AddListener and the methods that fire events fail on a null dictionary until Start has run.
 * Single-fire listeners are drained before the persistent ones each time an event fires.
 */
using BrataRen.Framework.Services.Analytics;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Services.Advertising
{
    public class DummyAdAdapter : IAdvertising, IProvider, IService, IHasOPDependency<IAnalyticsService>
    {
        readonly string _prefix = "[DummyAdAdapter] ";
        /// <summary>
        /// Persistent callbacks per event, kept until RemoveListener or ResetListeners.
        /// </summary>
        Dictionary<AdEvent, List<Action<AdEvent, AdEventData>>> _listeners;
        /// <summary>
        /// Single-fire callbacks per event, removed as they run.
        /// </summary>
        Dictionary<AdEvent, Queue<Action<AdEvent, AdEventData>>> _oneTimeListeners;

        private void Log(IComparable<string> toPrint) => Debug.Log(this._prefix + toPrint);

        public void Awake()
        {
            //Do nothing
        }

        public void Start()
        {
            ResetListeners();
        }

        public void Destroy()
        {
            //Do nothing
        }

        void OnAdSettingChange()
        {
            //Do nothing
        }

        public void EnableRewardedVideo()
        {
            Log("Enabling rewarded video!");
        }

        public void PrepareRewardedVideo(string infoId)
        {
            Log("Preparing rewarded video!");
        }

        public bool CanShowRewardedVideo(string infoId)
        {
            return true;
        }

        public void ShowRewardedVideo(string infoId, bool reloadAfterDismiss = false)
        {
            Log("Showing rewarded video!");
            // The three events fire back to back in this order, so a listener sees shown,
            // dismissed and reward before the call returns.
            FireListeners(AdEvent.REWARDED_SHOWN, null);
            FireListeners(AdEvent.REWARDED_DISMISSED, null);
            FireListeners(AdEvent.REWARDED_REWARD_RECEIVED, null);
        }

        public bool IsRewardedVideoLoaded(string infoId)
        {
            return true;
        }

        public bool IsRewardedVideoLoading(string infoId)
        {
            return false;
        }

        public void ShowBanner()
        {
            Log("Showing banner");
            FireListeners(AdEvent.BANNER_SHOWN, null);
        }

        public void HideBanner()
        {
            Log("Hiding banner");
            FireListeners(AdEvent.BANNER_DISMISSED, null);
        }

        public bool IsBannerShown()
        {
            // Reports true even after HideBanner.
            return true;
        }

        public void SetBannerPosition(BannerPosition bannerPosition)
        {
            Log("Banner position is set to: " + bannerPosition);
        }

        public bool CanShowInterstitial(string infoId)
        {
            return true;
        }

        public void ShowInterstitial(string infoId, bool reloadAfterDismiss = false)
        {
            Log("Showing interstitial of type: " + infoId);
            FireListeners(AdEvent.INTERSTITIAL_SHOWN, null);
            FireListeners(AdEvent.INTERSTITIAL_DISMISSED, null);
        }

        public void PrepareInterstitial(string infoId)
        {
            Log("Preparing interstitial of type: " + infoId);
            FireListeners(AdEvent.INTERSTITIAL_LOADED, null);
        }

        public bool IsInterstitialLoaded(string infoId)
        {
            return true;
        }

        public bool IsInterstitialLoading(string infoId)
        {
            return false;
        }

        public void ResetListeners()
        {
            _listeners = new Dictionary<AdEvent, List<Action<AdEvent, AdEventData>>>();
            _oneTimeListeners = new Dictionary<AdEvent, Queue<Action<AdEvent, AdEventData>>>();
            // Every AdEvent value gets an empty list and queue, so the lookups in AddListener,
            // RemoveListener and FireListeners always find their key.
            foreach (AdEvent eventType in Enum.GetValues(typeof(AdEvent)))
            {
                _listeners[eventType] = new List<Action<AdEvent, AdEventData>>();
                _oneTimeListeners[eventType] = new Queue<Action<AdEvent, AdEventData>>();
            }
        }

        /// <summary>
        /// With singleFire, the callback is queued to run once on the next firing of that event.
        /// </summary>
        public void AddListener(AdEvent eventType, Action<AdEvent, AdEventData> callBack, bool singleFire = false)
        {
            if (singleFire)
            {
                _oneTimeListeners[eventType].Enqueue(callBack);
            }
            else
            {
                _listeners[eventType].Add(callBack);
            }
        }

        public void RemoveListener(AdEvent eventType, Action<AdEvent, AdEventData> callBack)
        {
            // Only persistent listeners can be removed. A queued single-fire callback stays until
            // it fires or the listeners are reset.
            _listeners[eventType].Remove(callBack);
        }

        /// <summary>
        /// Queued callbacks run first, each dequeued before it runs, so one queued for the same
        /// event during this loop runs in the same firing. The persistent list is copied with
        /// ToArray, so callbacks may add or remove listeners while it is walked.
        /// </summary>
        void FireListeners(AdEvent eventType, AdEventData eventData)
        {
            while (_oneTimeListeners[eventType].Count > 0) _oneTimeListeners[eventType].Dequeue().Invoke(eventType, eventData);
            foreach (Action<AdEvent, AdEventData> action in _listeners[eventType].ToArray())
                action.Invoke(eventType, eventData);
        }

        /// <summary>
        /// The given analytics service is not kept; only a log line is written.
        /// </summary>
        public void RegisterProvider(IAnalyticsService provider)
        {
            UnityEngine.Debug.Log("[DummyAdAdapter] Analytics disabled for editor!");
        }
    }
}
