using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.CRMService
{
    /// <summary>
    /// CRM service: promo codes, gifts and server-side user attributes.
    /// </summary>
    public interface ICRMService : IService
    {
        void RedeemPromoCode(string i_codeToRedeem, Action i_successCallback, Action i_errorCallback);

        void RedeemGift(Action i_successCallback, Action i_errorCallback);

        void GetServerUserAttributes(Action<Dictionary<string, object>> i_successCallback, Action i_errorCallback);

        void SetUserAttributesEnabled(bool i_enabled);

        bool IsUserAttributesEnabled();
    }
}
