// Stand-in for the Adjust SDK for Unity (com.adjust.sdk): no Adjust server is reached. Adjust.start keeps the
// config and answers a session with an adid of this install; trackEvent keeps each event and answers it as tracked
// (as failed while the SDK is not started or the event has no token). Everything is logged and kept in
// Adjust.Events for a run to read.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment { Sandbox, Production }

    public enum AdjustLogLevel { Verbose = 1, Debug, Info, Warn, Error, Assert, Suppress }

    public class AdjustConfig
    {
        internal Action<AdjustSessionSuccess> sessionSuccess;
        internal Action<AdjustSessionFailure> sessionFailure;
        internal Action<AdjustEventSuccess> eventSuccess;
        internal Action<AdjustEventFailure> eventFailure;

        public AdjustConfig(string appToken, AdjustEnvironment environment)
        {
            AppToken = appToken;
            Environment = environment;
        }

        public string AppToken { get; private set; }
        public AdjustEnvironment Environment { get; private set; }
        public AdjustLogLevel LogLevel { get; private set; } = AdjustLogLevel.Info;

        public void setLogLevel(AdjustLogLevel logLevel) { LogLevel = logLevel; }
        public void setSessionSuccessDelegate(Action<AdjustSessionSuccess> callback, string sceneName = "Adjust") { sessionSuccess = callback; }
        public void setSessionFailureDelegate(Action<AdjustSessionFailure> callback, string sceneName = "Adjust") { sessionFailure = callback; }
        public void setEventSuccessDelegate(Action<AdjustEventSuccess> callback, string sceneName = "Adjust") { eventSuccess = callback; }
        public void setEventFailureDelegate(Action<AdjustEventFailure> callback, string sceneName = "Adjust") { eventFailure = callback; }
    }

    public class AdjustEvent
    {
        public AdjustEvent(string eventToken) { EventToken = eventToken; }

        public string EventToken { get; private set; }
        public double? Revenue { get; private set; }
        public string Currency { get; private set; }

        public void setRevenue(double amount, string currency)
        {
            Revenue = amount;
            Currency = currency;
        }
    }

    public class AdjustSessionSuccess { public string Adid; public string Message; public string Timestamp; }
    public class AdjustSessionFailure { public string Adid; public string Message; public string Timestamp; public bool WillRetry; }
    public class AdjustEventSuccess { public string Adid; public string Message; public string Timestamp; public string EventToken; }
    public class AdjustEventFailure { public string Adid; public string Message; public string Timestamp; public string EventToken; public bool WillRetry; }

    public static class Adjust
    {
        const string ADID_KEY = "adjust.standin.adid";

        public static AdjustConfig Config { get; private set; }
        public static readonly List<AdjustEvent> Events = new List<AdjustEvent>();

        static string Adid
        {
            get
            {
                string adid = PlayerPrefs.GetString(ADID_KEY, "");
                if (adid.Length == 0) { adid = Guid.NewGuid().ToString("N"); PlayerPrefs.SetString(ADID_KEY, adid); }
                return adid;
            }
        }

        static string Now { get { return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"); } }

        public static void start(AdjustConfig config)
        {
            Config = config;
            Debug.Log("[Adjust stand-in] start, app token " + config.AppToken + ", " + config.Environment);
            if (string.IsNullOrEmpty(config.AppToken))
            {
                config.sessionFailure?.Invoke(new AdjustSessionFailure { Message = "Missing app token", Timestamp = Now });
                return;
            }
            // As the SDK, the session's answer comes later (after the frame), not inside start.
            FrameDriver.EndOfFrame(() => config.sessionSuccess?.Invoke(new AdjustSessionSuccess { Adid = Adid, Message = "Session tracked", Timestamp = Now }));
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            Events.Add(adjustEvent);
            Debug.Log("[Adjust stand-in] event " + adjustEvent.EventToken + (adjustEvent.Revenue.HasValue ? " revenue " + adjustEvent.Revenue + " " + adjustEvent.Currency : ""));
            if (Config == null) return;
            if (string.IsNullOrEmpty(adjustEvent.EventToken))
                Config.eventFailure?.Invoke(new AdjustEventFailure { Adid = Adid, Message = "Missing event token", Timestamp = Now, EventToken = adjustEvent.EventToken });
            else
                Config.eventSuccess?.Invoke(new AdjustEventSuccess { Adid = Adid, Message = "Event tracked", Timestamp = Now, EventToken = adjustEvent.EventToken });
        }
    }
}
