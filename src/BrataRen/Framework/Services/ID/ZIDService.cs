/*
 * Fetches an ID for the current user from a remote lookup endpoint and caches it in the
 * persistency service. GetZID answers straight from the cached value when one exists. Otherwise it
 * posts the user ID as JSON, parses the reply, stores the matching value and tracks an analytics
 * event, then calls back with the cached value read back from storage. The service fields are
 * filled through ServiceDependency attributes and the HTTP adapter is created in Awake, so both
 * must be in place before GetZID is called.
 */
using BrataRen.Framework.Http;
using BrataRen.Framework.Services.ID;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.User;
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.Logger;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.ID
{
    public class ZIDService : AbstractService, IZIDService
    {
        private const string _Url = "https://api.zid-lookup.example/zids/map";
        /// <summary>
        /// getPersistedZID uses the same string as a literal, so reads and writes go to one
        /// persistency entry only while the two stay equal.
        /// </summary>
        private const string _ZIDKey = "wellezo_zid";
        /// <summary>
        /// Inner response key read in parseResponse. A reply without this key counts as a failure.
        /// </summary>
        private const string _GamesCode = "18";
        private const string _ContentType = "Content-Type";
        private const string _ContentTypeValue = "application/json";
        private const string _LinkIdType = "type";
        private const string _LinkIdKey = "wellezo_zid";
        private const string _LinkIdValue = "linked_id";
        private const string _LinkIdEventName = "link_id";

        private readonly LogWriter logger = GGLogger.GetLogWriter(typeof(ZIDService), false);

        [ServiceDependency(typeof(IAnalyticsService))]
        private IAnalyticsService analyticsService;

        [ServiceDependency(typeof(IUserService))]
        private IUserService userService;

        [ServiceDependency(typeof(IPersistencyService))]
        private IPersistencyService persistencyService;

        /// <summary>
        /// Set only by parseResponse; the rest of the class reads the cached value back from
        /// persistency instead of this field.
        /// </summary>
        private string zid = null;

        private HttpAdapterUnityImpl httpAdapter = null;

        public void Awake()
        {
            ICoroutineController controller = new CoroutineContollerImpl();
            httpAdapter = new HttpAdapterUnityImpl(controller, 15f);
        }

        public void Start()
        {
            // no-op
        }

        public void Destroy()
        {
            // no-op
        }

        /// <summary>
        /// When a cached value exists, success runs synchronously and fail is never called. If
        /// success is null in that case, nothing happens at all.
        /// </summary>
        public void GetZID(Action<string> success, Action fail)
        {
            string zidLocal = getPersistedZID();

            // An empty stored string is treated the same as a missing entry, so it also triggers a
            // new request.
            if (string.IsNullOrEmpty(zidLocal))
            {
                // Make the call if not found in the persisted data
                createRequest(success, fail);
            }
            else if (success != null)
            {
                success(zidLocal);
            }
        }

        private string getPersistedZID()
        {
            if (persistencyService.HasKey("wellezo_zid"))
            {
                return persistencyService.GetString("wellezo_zid", string.Empty);
            }
            return string.Empty;
        }

        private void createRequest(Action<string> onSuccess, Action onFail)
        {
            Dictionary<string, string> headers = createRequestHeaders();

            // The body holds a single user ID and serializes as
            // {"fromNetwork":50,"uids":["<userId>"]}.
            string requestString = JsonConvert.SerializeObject(createRequestData(50, userService.GetUserID()));

            byte[] requestBytes = string.IsNullOrEmpty(requestString) ? null : Encoding.UTF8.GetBytes(requestString);

            // A non-empty MD_ZID_URL environment variable replaces the default endpoint. Trailing
            // slashes are trimmed before the same path is appended, so a value with or without a
            // final slash gives exactly one separator.
            string host = System.Environment.GetEnvironmentVariable("MD_ZID_URL");
            httpAdapter.Post(string.IsNullOrEmpty(host) ? _Url : host.TrimEnd('/') + "/zids/map",
                             requestBytes,
                             delegate (string text, HttpError error, byte[] bytes, string payload, Dictionary<string, string> header)
                             {
                                 if (error.Equals(HttpError.None))
                                 {
                                     if (parseResponse(text))
                                     {
                                         if (onSuccess != null)
                                         {
                                             // Reads the value back from persistency, which
                                             // parseResponse has just written, instead of from the
                                             // zid field.
                                             onSuccess(getPersistedZID());
                                         }
                                     }
                                     else
                                     {
                                         if (onFail != null)
                                         {
                                             onFail();
                                         }
                                     }
                                 }
                                 else
                                 {
                                     // Only transport errors are logged, together with the
                                     // payload. A body that parses to no usable value leads to the
                                     // fail callback without a log entry.
                                     logger.Warning(string.Format("Request error: {0} Payload : {1}", error, payload));
                                     if (onFail != null)
                                     {
                                         onFail();
                                     }
                                 }
                             }
                             ,false
                             , headers);
        }

        /// <summary>
        /// Expects a JSON object keyed by user ID whose values are objects keyed by code, such as
        /// {"&lt;userId&gt;":{"&lt;code&gt;":"&lt;zid&gt;"}}. Returns true only when the current
        /// user's entry holds the _GamesCode key.
        /// </summary>
        private bool parseResponse(string text)
        {
            if(string.IsNullOrEmpty(text) == false)
            {
                Dictionary<string, Dictionary<string, string>> deserializeObject;
                try
                {
                    deserializeObject = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(text);
                }
                catch (JsonException)
                {
                    // Malformed JSON is reported as false instead of throwing out of the HTTP
                    // callback.
                    return false;
                }

                if (deserializeObject.ContainsKey(userService.GetUserID()))
                {
                    Dictionary<string, string> obj = deserializeObject[userService.GetUserID()];
                    if (obj.ContainsKey(_GamesCode))
                    {
                        zid = obj[_GamesCode];
                        // The value is persisted before the analytics event is tracked, so the
                        // cached value is already in place even if tracking throws.
                        persistencyService.SetString(_ZIDKey, zid, true);
                        trackAnalyticEvent(zid);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        private ZIDRequestData createRequestData(int networkId, string userId)
        {
            var zIdRequestData = new ZIDRequestData();

            zIdRequestData.FromNetwork = networkId;
            zIdRequestData.UserIds = new List<string>();
            zIdRequestData.UserIds.Add(userId);

            return zIdRequestData;
        }

        private Dictionary<string, string> createRequestHeaders()
        {
            return new Dictionary<string, string> {
                { _ContentType, _ContentTypeValue }
            };
        }

        /// <summary>
        /// Sends a link_id event whose type field is the persistency key name and whose linked_id
        /// field is the fetched value.
        /// </summary>
        private void trackAnalyticEvent(string zid)
        {
            var eventData = new Dictionary<string, string>();
            eventData.Add(_LinkIdType, _LinkIdKey);
            eventData.Add(_LinkIdValue, zid);

            analyticsService.TrackEvent(_LinkIdEventName, eventData);
        }
    }
}
