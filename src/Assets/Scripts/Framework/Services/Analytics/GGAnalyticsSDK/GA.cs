using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using BrataRen.Framework.SceneAttach;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.Framework.GGAnalytics.SDK
{
    /// <summary>
    /// The GGAnalytics SDK. Events are stamped with the app, the user and the payload additions and written,
    /// one JSON line each, to the analytics file under Application.persistentDataPath (the batch an uploader sends on).
    /// With BufferType.ASYNC events wait in a buffer that is written out once a frame.
    /// </summary>
    public static class GA
    {
        #region Private fields
        const string EVENTS_FILE_NAME = "gganalytics_events.jsonl";
        static GAConfig config;
        static readonly List<Dictionary<string, object>> pending = new List<Dictionary<string, object>>();
        static bool flushScheduled;
        static long sequence;
        #endregion

        #region Public properties
        public static bool Initialized => config != null;
        public static string EventsFilePath => Path.Combine(Application.persistentDataPath, EVENTS_FILE_NAME);
        #endregion

        #region Public methods
        public static bool IsValidConfig(GAConfig i_config)
        {
            return i_config != null && i_config.Enabled && !string.IsNullOrEmpty(i_config.ApplicationId);
        }

        public static void Init(GAConfig i_config)
        {
            if (!IsValidConfig(i_config))
            {
                Debug.LogError("[GA] Invalid configuration, analytics not started.");
                return;
            }
            config = i_config;
        }

        public static void TrackEvent(string i_eventName, Dictionary<string, string> i_eventData = null)
        {
            if (config == null || string.IsNullOrEmpty(i_eventName))
            {
                return;
            }
            enqueue(createEvent("event", i_eventName, i_eventData));
        }

        public static void TrackRevenue(int i_amount, Dictionary<string, string> i_parameters = null)
        {
            if (config == null)
            {
                return;
            }
            Dictionary<string, object> e = createEvent("revenue", "revenue", i_parameters);
            e["amount"] = i_amount;
            enqueue(e);
        }

        public static void TrackAttribution(string i_adId, string i_network, string i_campaign)
        {
            if (config == null)
            {
                return;
            }
            Dictionary<string, object> e = createEvent("attribution", "attribution", null);
            e["ad_id"] = i_adId;
            e["network"] = i_network;
            e["campaign"] = i_campaign;
            enqueue(e);
        }

        /// <summary>
        /// The revenue event as JSON, for the server to send on (receipt verification).
        /// </summary>
        public static object CreateServerRevenueEvent(int i_amount, Dictionary<string, string> i_parameters = null)
        {
            Dictionary<string, object> e = createEvent("revenue", "revenue", i_parameters);
            e["amount"] = i_amount;
            return JsonConvert.SerializeObject(e);
        }

        public static bool HasPendingEvents()
        {
            return pending.Count > 0;
        }

        public static void DestroyAnalyticsData()
        {
            pending.Clear();
            if (File.Exists(EventsFilePath))
            {
                File.Delete(EventsFilePath);
            }
        }
        #endregion

        #region Private methods
        static Dictionary<string, object> createEvent(string i_kind, string i_name, Dictionary<string, string> i_data)
        {
            Dictionary<string, object> e = new Dictionary<string, object>
            {
                { "kind", i_kind },
                { "name", i_name },
                { "seq", ++sequence },
                { "ts", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "app_id", config != null ? config.ApplicationId : null },
                { "app_version", config != null ? config.ApplicationVersion : null },
                { "user_id", config != null ? config.UserUniqueId : null },
                { "idfa", config != null ? config.IDFA : null }
            };
            if (config != null)
            {
                foreach (KeyValuePair<string, Func<string>> addition in config.PayloadAdditions)
                {
                    e[addition.Key] = addition.Value != null ? addition.Value() : null;
                }
            }
            if (i_data != null)
            {
                e["data"] = new Dictionary<string, string>(i_data);
            }
            return e;
        }

        static void enqueue(Dictionary<string, object> i_event)
        {
            pending.Add(i_event);
            if (config.Mode == Mode.SAFE)
            {
                Debug.Log("[GA] " + JsonConvert.SerializeObject(i_event));
            }
            if (config.bufferType == BufferType.SYNC)
            {
                flush();
            }
            else if (!flushScheduled)
            {
                flushScheduled = true;
                SceneAttachment.AttachCoroutine(flushNextFrame());
            }
        }

        static IEnumerator flushNextFrame()
        {
            yield return null;
            flushScheduled = false;
            flush();
        }

        static void flush()
        {
            if (pending.Count == 0)
            {
                return;
            }
            try
            {
                using (StreamWriter writer = File.AppendText(EventsFilePath))
                {
                    foreach (Dictionary<string, object> e in pending)
                    {
                        writer.WriteLine(JsonConvert.SerializeObject(e));
                    }
                }
                pending.Clear();
            }
            catch (IOException ex)
            {
                Debug.LogError("[GA] Could not write the analytics events: " + ex.Message);
            }
        }
        #endregion
    }
}
