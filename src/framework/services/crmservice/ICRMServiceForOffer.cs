using System.Collections.Generic;

namespace BrataRen.Framework.Services.CRMService.WellezoEOS
{
    /// <summary>
    /// Asks the CRM (Wellezo EOS) for an offer. The answer comes as the event "crm_offer_request_success"
    /// (payload "req_id" and, when one was assigned, "offer": CRMOffer) or "crm_offer_request_fail" (payload "req_id").
    /// </summary>
    public interface ICRMServiceForOffer : IService
    {
        void RequestOffer(string i_requestID, Dictionary<string, object> i_attributes, List<Dictionary<string, object>> i_experiments);
    }
}
