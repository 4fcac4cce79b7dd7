using BrataRen.Framework.Core;
using BrataRen.Framework.Context;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services.CRMService.UserSegmentation;

namespace BrataRen.Framework.Services.CRMService
{
    class MockCRMServiceAPIAdapter : ICRMServiceAPIAdapter
    {

        public void RedeemCode(RedeemCodeRESTRequest i_request, CRMServiceConsts.InternalRedeemCodeAPISuccessHandler i_successResponseHandler, GGRESTConsts.InternalAPIErrorHandler i_errorResponseHandler)
        {
            // The empty response has RedeemedCode null, so RedeemCodeRESTResponse.Validate returns
            // false for it.
            i_successResponseHandler(new RedeemCodeRESTResponse(), string.Empty);
        }

        public void RedeemGift(RedeemGiftRESTRequest i_request, CRMServiceConsts.InternalRedeemGiftAPISuccessHandler i_successResponseHandler, GGRESTConsts.InternalAPIErrorHandler i_errorResponseHandler)
        {
            i_successResponseHandler(new RedeemGiftRESTResponse(), string.Empty);
        }

        public void FetchUserSegments(FetchUserSegmentsRESTRequest i_request
                                    , CRMServiceConsts.FetchUserSegmentsAPISuccessHandler i_successResponseHandler
                                    , GGRESTConsts.InternalAPIErrorHandler i_errorResponseHandler)
        {
            i_successResponseHandler(new FetchUserSegmentsRESTResponse(), string.Empty);
        }

        public void GetUserAttributes(GetUserAttributesRESTRequest i_request
                                    , CRMServiceConsts.GetUserAttributesSuccessHandler i_successResponseHandler
                                    , GGRESTConsts.InternalAPIErrorHandler i_errorResponseHandler)
        {
            i_successResponseHandler(new GetUserAttributesRESTResponse(), string.Empty);
        }
    }
}
