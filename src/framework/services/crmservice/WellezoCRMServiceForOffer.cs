using System.Collections.Generic;
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Services.CRMService.WellezoEOS.Request;
using BrataRen.Framework.Services.CRMService.WellezoEOS.Response;
using BrataRen.Framework.Services.ID;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.CRMService.WellezoEOS
{
    /// <summary>
    /// Offers from Wellezo EOS: asks the assignments of the given experiments for the player (by ZID); the
    /// offer is the JSON of the first assignment's variables (none for the "holdout" and "control" variants).
    /// Answers with the events "crm_offer_request_success" (req_id, and offer when there is one) or "crm_offer_request_fail" (req_id).
    /// </summary>
    public class WellezoCRMServiceForOffer : ICRMServiceForOffer
    {
        public const string EVENT_REQUEST_SUCCESS = "crm_offer_request_success";
        public const string EVENT_REQUEST_FAIL = "crm_offer_request_fail";

        private WellezoEOSAdapter eos;

        public void Awake()
        {
            eos = new WellezoEOSAdapter("<EOS_LINE_ID>", "<EOS_SPACE_ID>", null, 15f);
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }

        public void RequestOffer(string i_requestID, Dictionary<string, object> i_attributes, List<Dictionary<string, object>> i_experiments)
        {
            IZIDService zidService = ServiceLocator.Instance.GetService<IZIDService>();
            if (eos == null || zidService == null)
            {
                dispatchFail(i_requestID);
                return;
            }

            zidService.GetZID(zid =>
            {
                EOSGetAssignmetsRequest request = new EOSGetAssignmetsRequest
                {
                    Attributes = i_attributes ?? new Dictionary<string, object>(),
                    Assignments = i_experiments ?? new List<Dictionary<string, object>>()
                };
                eos.GetAssignments(i_requestID, zid, request,
                    (requestID, response, rawResponse) => dispatchSuccess(requestID, readOffer(response)),
                    (requestID, error, rawResponse) => dispatchFail(requestID));
            }, () => dispatchFail(i_requestID));
        }

        private static CRMOffer readOffer(EOSGetAssignmentsResponse i_response)
        {
            if (i_response?.Data == null)
                return null;

            foreach (EOSGetAssignmentsResponse.Assignment assignment in i_response.Data)
            {
                if (assignment == null || assignment.Error != null || assignment.Variant == "holdout" || assignment.Variant == "control")
                    continue;
                string json = assignment.Variables?.Data;
                if (string.IsNullOrEmpty(json))
                    continue;
                try
                {
                    CRMOffer offer = JsonConvert.DeserializeObject<CRMOffer>(json);
                    if (offer != null && !string.IsNullOrEmpty(offer.Id))
                        return offer;
                }
                catch (JsonException)
                {
                }
            }
            return null;
        }

        private static void dispatchSuccess(string i_requestID, CRMOffer i_offer)
        {
            Dictionary<string, object> payload = new Dictionary<string, object> { { "req_id", i_requestID } };
            if (i_offer != null)
                payload["offer"] = i_offer;
            EventDispatcher.DispatchEvent(EVENT_REQUEST_SUCCESS, payload);
        }

        private static void dispatchFail(string i_requestID)
        {
            EventDispatcher.DispatchEvent(EVENT_REQUEST_FAIL, new Dictionary<string, object> { { "req_id", i_requestID } });
        }
    }
}
