namespace BrataRen.Framework.Services.ABTest
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using CoroutineController;
    using Http;
    using Logger;
    using Newtonsoft.Json;

    /// <summary>
    /// Calls the A/B test server with JSON POSTs. The server's address is the MD_ABTEST_URL setting, else the
    /// production address.
    /// </summary>
    internal class BrataRenABTestAPIAdapter : IABTestAPIAdapter
    {
        private const string PRODUCTION_URL = "https://abtest.service.example/v2";
        private const string PATH_REGISTER = "/register";
        private const string PATH_GET_TEST_STATUS = "/test/status";
        private const string PATH_NOTIFY_STATUS = "/test/notify";

        private readonly IHttpAdapter httpAdapter;
        private readonly LogWriter logger = GGLogger.GetLogWriter(typeof(BrataRenABTestAPIAdapter), false);

        public BrataRenABTestAPIAdapter(float i_timeoutSeconds)
        {
            this.httpAdapter = new HttpAdapterUnityImpl(new CoroutineContollerImpl(), i_timeoutSeconds);
        }

        public void Register(RegisterRequest i_request, ABTestServiceConsts.InternalRegisterSuccessHandler i_successHandler, ABTestServiceConsts.InternalRegisterErrorHandler i_errorHandler)
        {
            post<RegisterResponse>(PATH_REGISTER, i_request, (r, raw) => i_successHandler(r, raw), (e, raw) => i_errorHandler(e, raw));
        }

        public void GetTestStatus(GetTestStatusRequest i_request, ABTestServiceConsts.InternalGetTestStatusSuccessHandler i_successHandler, ABTestServiceConsts.InternalGetTestStatusErrorHandler i_errorHandler)
        {
            post<GetTestStatusResponse>(PATH_GET_TEST_STATUS, i_request, (r, raw) => i_successHandler(r, raw), (e, raw) => i_errorHandler(e, raw));
        }

        public void NotifyStatus(NotifyStatusRequest i_request, ABTestServiceConsts.InternalNotifyStatusSuccessHandler i_successHandler, ABTestServiceConsts.InternalNotifyStatusErrorHandler i_errorHandler)
        {
            post<NotifyStatusResponse>(PATH_NOTIFY_STATUS, i_request, (r, raw) => i_successHandler(r, raw), (e, raw) => i_errorHandler(e, raw));
        }

        public static string GetEndpointURL()
        {
            string url = Environment.GetEnvironmentVariable("MD_ABTEST_URL");
            return string.IsNullOrEmpty(url) ? PRODUCTION_URL : url.TrimEnd('/');
        }

        private void post<RESPONSE>(string i_path, BaseRequest i_request, Action<RESPONSE, string> i_onSuccess, Action<ErrorResponse, string> i_onError) where RESPONSE : BaseResponse
        {
            string url = GetEndpointURL() + i_path;
            string payload = JsonConvert.SerializeObject(i_request);
            logger.Info("POST " + url + " " + payload);

            this.httpAdapter.Post(url, Encoding.UTF8.GetBytes(payload), (string i_responseAsText, HttpError i_httpError, byte[] i_responseAsBytes, string i_errorPayload, Dictionary<string, string> i_headers) =>
            {
                if (i_httpError != HttpError.NONE)
                {
                    i_onError(parseError(i_errorPayload, 900, i_httpError.ToString()), i_errorPayload ?? i_responseAsText);
                    return;
                }

                RESPONSE response = null;
                try
                {
                    response = JsonConvert.DeserializeObject<RESPONSE>(i_responseAsText);
                }
                catch (JsonException)
                {
                }

                if (response == null)
                {
                    i_onError(createError(904, "INVALID_JSON"), i_responseAsText);
                }
                else if (!string.IsNullOrEmpty(response.ResponseStatus) && response.ResponseStatus != "ok")
                {
                    i_onError(parseError(i_responseAsText, 903, response.ResponseStatus), i_responseAsText);
                }
                else
                {
                    i_onSuccess(response, i_responseAsText);
                }
            });
        }

        private static ErrorResponse parseError(string i_payload, int i_defaultCode, string i_defaultMessage)
        {
            if (!string.IsNullOrEmpty(i_payload))
            {
                try
                {
                    ErrorResponse error = JsonConvert.DeserializeObject<ErrorResponse>(i_payload);
                    if (error != null && (error.ErrorCode != 0 || !string.IsNullOrEmpty(error.ErrorMessage)))
                    {
                        return error;
                    }
                }
                catch (JsonException)
                {
                }
            }
            return createError(i_defaultCode, i_defaultMessage);
        }

        private static ErrorResponse createError(int i_code, string i_message)
        {
            return new ErrorResponse { ResponseStatus = "error", ErrorCode = i_code, ErrorMessage = i_message };
        }
    }
}
