/*
 * Keeps a queue of CRM offer requests, saves it as JSON after each change and sends only the head
 * of the queue at a time. The constructor loads the saved queue and subscribes to the dispatcher's
 * success and fail events. On success the head is dropped, the queue is saved, the next request is
 * sent and OnNewOffer is raised with any offer in the payload. On failure the pending slot is
 * cleared and a retry is scheduled through the timer service with a growing delay; retries stop
 * after a few attempts until a new request or a success resets the counter.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services.CRMService;
using BrataRen.Framework.Services.CRMService.WellezoEOS;
using BrataRen.Framework.Services.Database;
using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// 负责 CRM 请求的管理，包含请求队列、错误重试等。
    /// </summary>
    public class CRMRequestController
    {
        /// <summary>
        /// Signature for OnNewOffer subscribers; each receives the offer taken from a success
        /// payload.
        /// </summary>
        public delegate void NewOffer(CRMOffer offer);

        private const string EXPERIMENT_KEY = "experiment";
        /// <summary>
        /// One shared timer id, so stopping this id cancels whichever retry is scheduled.
        /// </summary>
        private const string REQUEST_ATTEMPT_TIMER_ID = "crm_request_attempt_timer";
        /// <summary>
        /// Consecutive failures 1 to 3 each schedule a retry; the fourth failure in a row does not.
        /// </summary>
        private const int MAX_REQUEST_ATTEMPT = 3;

        /// <summary>
        /// Key of the older saved format, read and removed only by MigrateV1Requests.
        /// </summary>
        private const string PERSISTENCY__REQUEST_QUEUE_KEY_V1 = "crm_offerqueue";
        private const string PERSISTENCY__REQUEST_QUEUE_KEY = "crm_request_queue";

        private readonly LogWriter logger;
        private readonly IPersistencyService persistencyService;
        private readonly ICRMServiceForOffer crmService;
        private readonly ITimerService timerService;
        /// <summary>
        /// Requests not yet confirmed, in order; while pendingRequest is set, index 0 is the one in
        /// flight.
        /// </summary>
        private readonly List<OfferRequest> requestQueue;

        /// <summary>
        /// The request that was sent and still awaits a success or fail event; null lets
        /// RequestNext send the head.
        /// </summary>
        private OfferRequest pendingRequest;
        /// <summary>
        /// Failures since the last reset; it drives both the retry cap and the retry delay.
        /// </summary>
        private int requestAttemptCounter;

        public event NewOffer OnNewOffer;

        public CRMRequestController(IPersistencyService persistencyService,
            ICRMServiceForOffer crmService,
            ITimerService timerService,
            LogWriter logger)
        {
            this.logger = logger;
            this.crmService = crmService;
            this.timerService = timerService;
            this.persistencyService = persistencyService;
            // Restores requests saved by an earlier session, so unsent offers survive a restart;
            // they are not sent until RequestOffer or RequestNext runs.
            requestQueue = LoadRequestQueueFromDisk();

            // Results arrive as dispatcher events, not callbacks; the success handler treats the
            // head of the queue as the finished request.
            EventDispatcher.AddEventListener("crm_offer_request_success", OnRequestSuccess);
            EventDispatcher.AddEventListener("crm_offer_request_fail", OnRequestFail);
        }

        /// <summary>
        /// Unsubscribes both handlers when the object is finalized.
        /// </summary>
        ~CRMRequestController()
        {
            EventDispatcher.RemoveEventListener("crm_offer_request_success", OnRequestSuccess);
            EventDispatcher.RemoveEventListener("crm_offer_request_fail", OnRequestFail);
        }

        /// <summary>
        /// 发起一个 Offer 请求。overwrite 表示是否覆盖之前队列中的请求。
        /// </summary>
        /// <param name="experimentID">实验名</param>
        /// <param name="attributes">附带的玩家属性</param>
        /// <param name="overwrite">是否覆盖之前队列中相同业务类型的请求，比如重复请求离开关卡的 Offer 会导致重复的弹窗。</param>
        public void RequestOffer(string experimentID, Dictionary<string, object> attributes, bool overwrite)
        {
            // 如果需要覆盖，搜索队列中相同实验的请求，将其从队列中移除。
            if (overwrite)
            {
                // Walks backward so RemoveAt does not shift the indexes still to be visited.
                for (int i = requestQueue.Count - 1; i >= 0; i--)
                {
                    OfferRequest request = requestQueue[i];
                    // 不移除正在发送的请求。
                    if (request.experimentID.Equals(experimentID) && request != pendingRequest)
                    {
                        requestQueue.RemoveAt(i);
                    }
                }
            }

            // The new request goes to the back; it is sent now only if nothing is pending,
            // otherwise after the requests ahead of it finish.
            requestQueue.Add(new OfferRequest(experimentID, attributes));
            PersistRequestQueue();
            
            // 重置请求重试的 Timer。
            ResetRequestAttemptTimer();
            // The reset above clears the failure count and cancels any scheduled retry, so a queue
            // that stopped after failures starts sending again here.
            RequestNext();
        }

        public void RequestNext()
        {
            // Sends only when nothing is in flight, keeping at most one request outstanding; an
            // empty queue does nothing.
            if (pendingRequest == null && requestQueue.Count > 0)
            {
                // The head stays in the queue until success, so a failed request is resent from
                // the same saved entry.
                OfferRequest nextRequest = requestQueue[0];
                pendingRequest = nextRequest;
                Request(nextRequest.experimentID, nextRequest.attributes);
            }
        }

        /// <summary>
        /// 请求成功后，队列移除请求并请求下一个。
        /// </summary>
        /// <param name="iEventType"></param>
        /// <param name="iEventPayload"></param>
        private void OnRequestSuccess(string iEventType, Dictionary<string, object> iEventPayload)
        {
            // Removes the head, the request that was pending, and saves before the next one is
            // sent.
            requestQueue.RemoveAt(0);
            PersistRequestQueue();

            pendingRequest = null;
            RequestNext();

            // The offer is optional; with no offer key or no subscribers, the success still
            // advances the queue.
            if (iEventPayload.ContainsKey("offer") && OnNewOffer != null)
            {
                OnNewOffer((CRMOffer)iEventPayload["offer"]);
            }
            // 重置请求重试的 Timer。
            ResetRequestAttemptTimer();
        }

        /// <summary>
        /// 请求失败后，启动重试 Timer。失败次数超过一定上限后不再重试。
        /// </summary>
        /// <param name="iEventType"></param>
        /// <param name="iEventPayload"></param>
        private void OnRequestFail(string iEventType, Dictionary<string, object> iEventPayload)
        {
            // Clearing the slot lets the timer's RequestNext call resend the same head request.
            pendingRequest = null;
            requestAttemptCounter++;

            // 超过尝试上限，不再尝试。
            if (requestAttemptCounter > MAX_REQUEST_ATTEMPT)
            {
                return;
            }

            timerService.StopTimer(REQUEST_ATTEMPT_TIMER_ID);
            // Delay in seconds is (count + 1) squared: the first failure waits 4, the second 9,
            // the third 16.
            double duration = Math.Pow(requestAttemptCounter + 1, 2);

            var timer = new TimerData(REQUEST_ATTEMPT_TIMER_ID, DateTime.Now, duration, false);
            // The Dictionary indexer throws if the fail payload has no req_id key.
            logger.Info($"Will attempt to request offer '{iEventPayload["req_id"]}' again in {duration} seconds!");
            timerService.AddTimer(timer, true);

            // Only expiry resends the head; other timer statuses are ignored.
            timerService.AddListener(REQUEST_ATTEMPT_TIMER_ID, (s, d, arg3, status) =>
            {
                if (status.Equals(EnumTimerStatus.EXPIRED))
                {
                    RequestNext();
                }
            });
        }

        /// <summary>
        /// Called on each new request and on each success, so the cap counts only failures in a
        /// row.
        /// </summary>
        private void ResetRequestAttemptTimer()
        {
            requestAttemptCounter = 0;
            timerService.StopTimer(REQUEST_ATTEMPT_TIMER_ID);
        }

        private void Request(string experimentID, Dictionary<string, object> attributesDataMap)
        {
            List<Dictionary<string, object>> experimentNamesMapList = new List<Dictionary<string, object>>()
            {
                new Dictionary<string, object> { { EXPERIMENT_KEY, experimentID } }
            };
            // The request id joins the experiment id and the attributes dictionary's hash code,
            // which comes from the instance rather than its contents; the experiment is also
            // passed as a one-entry list keyed by EXPERIMENT_KEY.
            crmService.RequestOffer(experimentID + "_" + ((object)attributesDataMap).GetHashCode(), attributesDataMap, experimentNamesMapList);
        }

        private void PersistRequestQueue()
        {
            // Serializes the whole queue, attributes included, with Json.NET; each change rewrites
            // the full list.
            string json = JsonConvert.SerializeObject(requestQueue);
            persistencyService.SetString(PERSISTENCY__REQUEST_QUEUE_KEY, json, false);
            logger.Info($"Persisted request queue[{requestQueue.Count}] to disk: {json}");
        }

        private List<OfferRequest> LoadRequestQueueFromDisk()
        {
            string json = persistencyService.GetString(PERSISTENCY__REQUEST_QUEUE_KEY, string.Empty);
            // A missing or empty saved value gives a fresh empty queue.
            if (string.IsNullOrEmpty(json))
            {
                return new List<OfferRequest>();
            }

            // Restores the list in saved order, so the old head is sent first.
            return JsonConvert.DeserializeObject<List<OfferRequest>>(json);
        }

        /// <summary>
        /// 兼容 v1 的请求。
        /// </summary>
        public void MigrateV1Requests()
        {
            // Does nothing unless a v1 queue was saved.
            if (!persistencyService.HasKey(PERSISTENCY__REQUEST_QUEUE_KEY_V1))
            {
                return;
            }

            string jsonString = persistencyService.GetString(PERSISTENCY__REQUEST_QUEUE_KEY_V1, string.Empty);
            // The key is removed before parsing, so a parse failure does not leave the old queue
            // to be migrated again.
            persistencyService.Remove(PERSISTENCY__REQUEST_QUEUE_KEY_V1);
            
            var deserializeObject = JsonConvert.DeserializeObject<List<EosOfferRequest>>(jsonString);
            // Each old entry is re-requested through the helper that matches its event name;
            // unknown event names are skipped.
            foreach (EosOfferRequest eosOfferRequest in deserializeObject)
            {
                switch (eosOfferRequest.eventName)
                {
                    case "md_dragon_power_offer":
                        // This case does not use eventValue.
                        GGCRMOfferHelper.RequestDragonPowerOffer();
                        break;
                    case "md_level_complete_offer":
                        GGCRMOfferHelper.RequestLevelCompletedOffer(eosOfferRequest.eventValue);
                        break;
                    case "md_loyalty_offer":
                        GGCRMOfferHelper.RequestLoyaltyOffer(eosOfferRequest.eventValue);
                        break;
                    case "md_welcome_back_offer":
                        GGCRMOfferHelper.RequestWelcomeBackOffer(eosOfferRequest.eventValue);
                        break;
                }
            }
            logger.Info("Migrated persisted requests.");
        }
    }
}
