/*
 * Identifies an offer request by an event name and value, and gives it a combined string ID.
 */
using System;

namespace BrataRen.Framework.Services.CRMService
{
    class EosOfferRequest
    {
        public string eventName;
        public string eventValue;

        public EosOfferRequest(){}
        public EosOfferRequest(string eventName, string eventValue) {
            this.eventName = eventName;
            this.eventValue = eventValue;
        }

        public override bool Equals(object obj)
        {
            var request = (EosOfferRequest)obj;
            if (request == null)
                return false;

            // Two requests are equal when both the name and the value match by ordinal string
            // comparison.
            return request.eventName.Equals(eventName) && request.eventValue.Equals(eventValue);
        }

        /// <summary>
        /// Example: eventName "level" and eventValue "5" give "level_5".
        /// </summary>
        public string GetRequestID() {
            return eventName + "_" + eventValue;
        }
        
    }
}
