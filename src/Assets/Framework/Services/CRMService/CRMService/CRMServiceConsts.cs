using System.Collections.Generic;
using BrataRen.Framework.Services.CRMService.UserSegmentation;

namespace BrataRen.Framework.Services.CRMService
{
    /// <summary>
    /// Constants and callback types of the CRM service and its REST adapters.
    /// </summary>
    public static class CRMServiceConsts
    {
        public delegate void InternalRedeemCodeAPISuccessHandler(RedeemCodeRESTResponse i_successResponse, string i_rawResponse);

        public delegate void InternalRedeemGiftAPISuccessHandler(RedeemGiftRESTResponse i_successResponse, string i_rawResponse);

        public delegate void FetchUserSegmentsAPISuccessHandler(FetchUserSegmentsRESTResponse i_successResponse, string i_rawResponse);

        public delegate void GetUserAttributesSuccessHandler(GetUserAttributesRESTResponse i_successResponse, string i_rawResponse);

        public static class Config
        {
            /// <summary>
            /// Payload sent with the user attributes request (the attribute names the game asks for; empty asks for all).
            /// </summary>
            public static Dictionary<string, object> PAYLOAD = new Dictionary<string, object>();
        }
    }
}
