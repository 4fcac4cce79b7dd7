using BrataRen.Framework.Core;
using BrataRen.Framework.Services.CRMService.UserSegmentation;

namespace BrataRen.Framework.Services.CRMService
{
    /// <summary>
    /// REST adapter of the CRM service (the CRM backend or a mock).
    /// </summary>
    public interface ICRMServiceAPIAdapter
    {
        void RedeemCode(RedeemCodeRESTRequest i_request, CRMServiceConsts.InternalRedeemCodeAPISuccessHandler i_successResponseHandler, GGRESTConsts.InternalAPIErrorHandler i_errorResponseHandler);

        void RedeemGift(RedeemGiftRESTRequest i_request, CRMServiceConsts.InternalRedeemGiftAPISuccessHandler i_successResponseHandler, GGRESTConsts.InternalAPIErrorHandler i_errorResponseHandler);

        void FetchUserSegments(FetchUserSegmentsRESTRequest i_request, CRMServiceConsts.FetchUserSegmentsAPISuccessHandler i_successResponseHandler, GGRESTConsts.InternalAPIErrorHandler i_errorResponseHandler);

        void GetUserAttributes(GetUserAttributesRESTRequest i_request, CRMServiceConsts.GetUserAttributesSuccessHandler i_successResponseHandler, GGRESTConsts.InternalAPIErrorHandler i_errorResponseHandler);
    }
}
