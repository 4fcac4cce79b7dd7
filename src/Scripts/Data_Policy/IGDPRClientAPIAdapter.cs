namespace BrataRen.Framework.Services.DataPolicy
{
    /// <summary>
    /// REST adapter of the GDPR client service (terms of service, consent, personal data requests).
    /// </summary>
    public interface IGDPRClientAPIAdapter
    {
        void AcceptToS(AcceptToSRESTRequest i_request, GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler, GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler);

        void AcceptConsent(AcceptConsentRESTRequest i_request, GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler, GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler);

        void DenyConsent(DenyConsentRESTRequest i_request, GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler, GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler);

        void ShowPersonalDataRequest(ShowPersonalDataRequestRESTRequest i_request, GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler, GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler);

        void VerifyEmailForShowPersonalData(VerifyEmailForShowPersonalDataRESTRequest i_request, GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler, GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler);

        void DeletePersonalDataRequest(DeletePersonalDataRequestRESTRequest i_request, GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler, GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler);

        void GetTextRequest(GetTextRESTRequest i_request, GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler, GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler);

        void GetLanguageContentRequest(GetLanguageContentRESTRequest i_request, GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler, GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler);

        void GetUserData(GetUserDataRESTRequest i_request, GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler, GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler);
    }
}
