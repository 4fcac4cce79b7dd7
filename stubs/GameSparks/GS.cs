// Stand-in for GameSparks.Core.GS of the GameSparks SDK for Unity: availability, authentication state, the device
// id, and the one place where every request is answered (GS.Handler). The default handler answers in process
// (GSInProcessBackend); a server stand-in replaces GS.Handler to answer over the network.
using System;
using UnityEngine;

namespace GameSparks.Core
{
    /// <summary>Answers one request (its JSON as GSRequestData) by calling respond once with the response JSON.</summary>
    public delegate void GSRequestHandler(GSRequestData request, Action<GSData> respond);

    public interface IGSPlatform
    {
        string DeviceId { get; }
        string DeviceOS { get; }
    }

    public class GSInstance
    {
        class Platform : IGSPlatform
        {
            const string KEY = "gamesparks.standin.deviceId";

            public string DeviceId
            {
                get
                {
                    string id = PlayerPrefs.GetString(KEY, "");
                    if (id.Length == 0)
                    {
                        id = Guid.NewGuid().ToString("N");
                        PlayerPrefs.SetString(KEY, id);
                        PlayerPrefs.Save();
                    }
                    return id;
                }
            }

            public string DeviceOS { get { return "ANDROID"; } }
        }

        public IGSPlatform GSPlatform { get; } = new Platform();
    }

    public static class GS
    {
        public const string Version = "standin-1.0";

        public static GSInstance Instance { get; } = new GSInstance();

        /// <summary>Where requests go. Defaults to the in-process answers; a server stand-in sets its own.</summary>
        public static GSRequestHandler Handler = GSInProcessBackend.Answer;

        static bool s_Available = true;
        static Action<bool> s_AvailableListener;

        public static bool Available
        {
            get { return s_Available; }
            set
            {
                if (s_Available == value) return;
                s_Available = value;
                if (!value) Authenticated = false;
                if (s_AvailableListener != null) s_AvailableListener(value);
            }
        }

        /// <summary>Called with the new availability whenever it changes.</summary>
        public static Action<bool> GameSparksAvailable
        {
            get { return s_AvailableListener; }
            set { s_AvailableListener = value; }
        }

        public static bool Authenticated { get; internal set; }

        /// <summary>Sends a request through Handler; an unavailable service answers with a timeout error.</summary>
        internal static void Send(GSRequestData request, Action<GSData> respond)
        {
            Debug.Log("[GameSparks stand-in] request " + request.JSON);
            if (!Available)
            {
                respond(new GSData(new System.Collections.Generic.Dictionary<string, object> {
                    { "@class", request.GetString("@class")?.Replace("Request", "Response") },
                    { "error", new System.Collections.Generic.Dictionary<string, object> { { "error", "timeout" } } } }));
                return;
            }
            Handler(request, response =>
            {
                Debug.Log("[GameSparks stand-in] response " + response.JSON);
                respond(response);
            });
        }
    }
}
