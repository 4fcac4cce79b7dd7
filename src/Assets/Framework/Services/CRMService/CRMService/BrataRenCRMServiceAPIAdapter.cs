/*
 * Sends CRM REST calls as JSON POST requests and turns each reply into a typed response for the
 * caller's success or error handler. Every public method follows the same path. It normalizes the
 * request platform, serializes the request to UTF-8 JSON and builds the URL from getAPIEndpoint
 * plus a fixed path. It then logs the call and posts through the shared httpAdapter. In the reply
 * callback, HTTP failures go to the error handler, and bodies that arrive without an HTTP error
 * are deserialized and checked against their signed header by validateCRMAPIResponse. Each reply
 * ends in exactly one handler call.
 */
using BrataRen.Framework.Context;
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Http;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services.CRMService.UserSegmentation;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;

namespace BrataRen.Framework.Services.CRMService
{
    /// <summary>
    /// Network implementation of ICRMServiceAPIAdapter. Each instance owns its own HTTP adapter and
    /// coroutine controller, and holds a copy of the shared validation value.
    /// </summary>
    class BrataRenCRMServiceAPIAdapter : ICRMServiceAPIAdapter
    {
        /// <summary>
        /// Shared by all four calls. It is created once in the constructor, so requests from one
        /// adapter instance share one coroutine controller.
        /// </summary>
        private readonly IHttpAdapter httpAdapter;
        /// <summary>
        /// Read from the "ctx/common" context once, at construction. Later changes to that context
        /// entry are not seen by this instance. The value is passed to every response's
        /// CreateValidationString.
        /// </summary>
        private readonly string sharedS;
        private readonly LogWriter logger = GGLogger.GetLogWriter(typeof(BrataRenCRMServiceAPIAdapter));

        /// <summary>
        /// The context must already hold "shared_s" when this runs. Otherwise sharedS is null, and
        /// the validation strings end with nothing after the last dash.
        /// </summary>
        public BrataRenCRMServiceAPIAdapter()
        {
            ICoroutineController coroutineController = new CoroutineContollerImpl();
            httpAdapter = new HttpAdapterUnityImpl(coroutineController, 15f);
            sharedS = Context.Context.GetInstance().GetData("ctx/common", "shared_s") as string;
        }

        /// <summary>
        /// Posts a promo code to "/v1/redeem/code" and returns asynchronously through the handlers.
        /// A successful reply must pass header validation before i_successResponseHandler sees it.
        /// </summary>
        public void RedeemCode(RedeemCodeRESTRequest i_request, CRMServiceConsts.InternalRedeemCodeAPISuccessHandler i_successResponseHandler, GGRESTConsts.InternalAPIErrorHandler i_errorResponseHandler)
        {
            // Runs before serialization so the corrected platform value is part of the JSON body
            // and of the logged payload.
            GGRESTUtils.FixRequestPlatform(i_request);

            //Convert request to byte array
            String payload = JsonConvert.SerializeObject(i_request);
            // An empty serialization result is sent as no body (null) rather than as a zero-length
            // array.
            byte[] data = string.IsNullOrEmpty(payload) ? null : Encoding.UTF8.GetBytes(payload);

            // The URL is resolved on every call, so a change to MD_CRM_URL or the app environment
            // takes effect on the next request.
            String url = getRedeemCodeEndpointURL();

            //LOG - request
            logger.Info(GGRESTUtils.CreateCallLogString("CRM-API", "POST", "/v1/redeem/code", url, payload, "1.1.1"));

            //##################################################################
            //############### Make request ###################
            httpAdapter.Post(url, data, (string i_responseAsText, HttpError i_httpError, byte[] i_responseAsBytes, string i_errorPayload, Dictionary<String, String> i_responseHTTPHeader) =>
            {
                // Every reply is logged before it is classified, including failures and
                // unparseable bodies.
                logger.Info(GGRESTUtils.CreateResponseLogString("CRM-API", "/v1/redeem/code", url, i_responseAsText, i_httpError, i_errorPayload));

                // Transport or HTTP-level failures take this branch. The body is still passed
                // along, because the server may send a structured error payload.
                if (i_httpError != HttpError.NONE)
                {
                    // Builds a typed error from the body and the error payload when possible.
                    GGRESTErrorResponse errorResponse = GGRESTUtils.ParseErrorResponse(i_responseAsText, i_httpError, i_errorPayload);
                    if (errorResponse != null)
                    {
                        i_errorResponseHandler(errorResponse, i_responseAsText);
                    }
                    else
                    {
                        // Used when the error reply can't be parsed. The caller still gets an
                        // error object plus the raw text, never a null error.
                        i_errorResponseHandler(GGRESTUtils.CreateGenericResponseParseError(i_responseAsText), i_responseAsText);
                        return;
                    }
                }
                else
                {
                    // A body that doesn't deserialize becomes a response that
                    // validateCRMAPIResponse rejects, because that check fails on null.
                    RedeemCodeRESTResponse response = GGRESTUtils.TryDeserialize<RedeemCodeRESTResponse>(i_responseAsText);
                    // An HTTP success is still reported as an error if the response fails its own
                    // Validate, lacks a Header, or has a Header that doesn't match the hash of its
                    // validation string.
                    if (!validateCRMAPIResponse(response, sharedS))
                    {
                        i_errorResponseHandler(GGRESTUtils.CreateGenericResponseParseError(i_responseAsText), i_responseAsText);
                        return;
                    }

                    //Fix the missing status
                    if (string.IsNullOrEmpty(response.Status))
                    {
                        // Applied after validation, so the header was checked against the response
                        // exactly as received. Callers can rely on Status being non-empty.
                        response.Status = "ok";
                    }

                    i_successResponseHandler(response, i_responseAsText);
                }
            }, false);
        }
        
        /// <summary>
        /// Same flow as RedeemCode, but against "/v1/redeem/gift". The body carries only the base
        /// request fields.
        /// </summary>
        public void RedeemGift(RedeemGiftRESTRequest i_request, CRMServiceConsts.InternalRedeemGiftAPISuccessHandler i_successResponseHandler, GGRESTConsts.InternalAPIErrorHandler i_errorResponseHandler)
        {
            GGRESTUtils.FixRequestPlatform(i_request);

            //Convert request to byte array
            String payload = JsonConvert.SerializeObject(i_request);
            byte[] data = string.IsNullOrEmpty(payload) ? null : Encoding.UTF8.GetBytes(payload);

            String url = getRedeemGiftEndpointURL();

            //LOG - request
            logger.Info(GGRESTUtils.CreateCallLogString("CRM-API", "POST", "/v1/redeem/gift", url, payload, "1.1.1"));

            //##################################################################
            //############### Make request ###################
            httpAdapter.Post(url, data, (string i_responseAsText, HttpError i_httpError, byte[] i_responseAsBytes, string i_errorPayload, Dictionary<String, String> i_responseHTTPHeader) =>
            {
                logger.Info(GGRESTUtils.CreateResponseLogString("CRM-API", "/v1/redeem/gift", url, i_responseAsText, i_httpError, i_errorPayload));

                if (i_httpError != HttpError.NONE)
                {
                    GGRESTErrorResponse errorResponse = GGRESTUtils.ParseErrorResponse(i_responseAsText, i_httpError, i_errorPayload);
                    if (errorResponse != null)
                    {
                        i_errorResponseHandler(errorResponse, i_responseAsText);
                    }
                    else
                    {
                        i_errorResponseHandler(GGRESTUtils.CreateGenericResponseParseError(i_responseAsText), i_responseAsText);
                        return;
                    }
                }
                else
                {
                    RedeemGiftRESTResponse response = GGRESTUtils.TryDeserialize<RedeemGiftRESTResponse>(i_responseAsText);
                    if (!validateCRMAPIResponse(response, sharedS))
                    {
                        i_errorResponseHandler(GGRESTUtils.CreateGenericResponseParseError(i_responseAsText), i_responseAsText);
                        return;
                    }

                    //Fix the missing status
                    if (string.IsNullOrEmpty(response.Status))
                    {
                        response.Status = "ok";
                    }

                    i_successResponseHandler(response, i_responseAsText);
                }
            }, false);
        }

        /// <summary>
        /// Same flow as RedeemCode, against "/v1/user-segmentation/segments".
        /// </summary>
        public void FetchUserSegments(FetchUserSegmentsRESTRequest i_request
                                    , CRMServiceConsts.FetchUserSegmentsAPISuccessHandler i_successResponseHandler
                                    , GGRESTConsts.InternalAPIErrorHandler i_errorResponseHandler)
        {
            GGRESTUtils.FixRequestPlatform(i_request);

            //Convert request to byte array
            String payload = JsonConvert.SerializeObject(i_request);
            byte[] data = string.IsNullOrEmpty(payload) ? null : Encoding.UTF8.GetBytes(payload);

            String url = getFetchUserSegmentsEndpointURL();

            //LOG - request
            logger.Info(GGRESTUtils.CreateCallLogString("CRM-API", "POST", "/v1/user-segmentation/segments", url, payload, "1.1.1"));

            //##################################################################
            //############### Make request ###################
            httpAdapter.Post(url, data, (string i_responseAsText, HttpError i_httpError, byte[] i_responseAsBytes, string i_errorPayload, Dictionary<String, String> i_responseHTTPHeader) =>
            {
                logger.Info(GGRESTUtils.CreateResponseLogString("CRM-API", "/v1/user-segmentation/segments", url, i_responseAsText, i_httpError, i_errorPayload));

                if (i_httpError != HttpError.NONE)
                {
                    GGRESTErrorResponse errorResponse = GGRESTUtils.ParseErrorResponse(i_responseAsText, i_httpError, i_errorPayload);
                    if (errorResponse != null)
                    {
                        i_errorResponseHandler(errorResponse, i_responseAsText);
                    }
                    else
                    {
                        i_errorResponseHandler(GGRESTUtils.CreateGenericResponseParseError(i_responseAsText), i_responseAsText);
                        return;
                    }
                }
                else
                {
                    FetchUserSegmentsRESTResponse response = GGRESTUtils.TryDeserialize<FetchUserSegmentsRESTResponse>(i_responseAsText);
                    if (!validateCRMAPIResponse(response, sharedS))
                    {
                        i_errorResponseHandler(GGRESTUtils.CreateGenericResponseParseError(i_responseAsText), i_responseAsText);
                        return;
                    }

                    //Fix the missing status
                    if (string.IsNullOrEmpty(response.Status))
                    {
                        response.Status = "ok";
                    }

                    i_successResponseHandler(response, i_responseAsText);
                }
            }, false);
        }

        /// <summary>
        /// Same flow as RedeemCode, against "/v1/user-attributes". The request's Payload dictionary
        /// is serialized as part of the body.
        /// </summary>
        public void GetUserAttributes(GetUserAttributesRESTRequest i_request
                                    , CRMServiceConsts.GetUserAttributesSuccessHandler i_successResponseHandler
                                    , GGRESTConsts.InternalAPIErrorHandler i_errorResponseHandler)
        {
            GGRESTUtils.FixRequestPlatform(i_request);

            //Convert request to byte array
            String payload = JsonConvert.SerializeObject(i_request);
            byte[] data = string.IsNullOrEmpty(payload) ? null : Encoding.UTF8.GetBytes(payload);

            String url = getGetUserAttributesEndpointURL();

            //LOG - request
            logger.Info(GGRESTUtils.CreateCallLogString("CRM-API", "POST", "/v1/user-attributes", url, payload, "1.1.1"));

            //##################################################################
            //############### Make request ###################
            httpAdapter.Post(url, data, (string i_responseAsText, HttpError i_httpError, byte[] i_responseAsBytes, string i_errorPayload, Dictionary<String, String> i_responseHTTPHeader) =>
            {
                logger.Info(GGRESTUtils.CreateResponseLogString("CRM-API", "/v1/user-attributes", url, i_responseAsText, i_httpError, i_errorPayload));

                if (i_httpError != HttpError.NONE)
                {
                    GGRESTErrorResponse errorResponse = GGRESTUtils.ParseErrorResponse(i_responseAsText, i_httpError, i_errorPayload);
                    if (errorResponse != null)
                    {
                        i_errorResponseHandler(errorResponse, i_responseAsText);
                    }
                    else
                    {
                        i_errorResponseHandler(GGRESTUtils.CreateGenericResponseParseError(i_responseAsText), i_responseAsText);
                        return;
                    }
                }
                else
                {
                    GetUserAttributesRESTResponse response = GGRESTUtils.TryDeserialize<GetUserAttributesRESTResponse>(i_responseAsText);
                    if (!validateCRMAPIResponse(response, sharedS))
                    {
                        i_errorResponseHandler(GGRESTUtils.CreateGenericResponseParseError(i_responseAsText), i_responseAsText);
                        return;
                    }

                    //Fix the missing status
                    if (string.IsNullOrEmpty(response.Status))
                    {
                        response.Status = "ok";
                    }

                    i_successResponseHandler(response, i_responseAsText);
                }
            }, false);
        }

        /// <summary>
        /// Returns true only when every step passes. The response must be non-null and pass its own
        /// Validate, and it must carry a non-empty Header. Its CreateValidationString(shared value)
        /// must also be non-empty. Finally, the Base64 form of that string's MD5 text must equal
        /// Header.
        /// </summary>
        private static bool validateCRMAPIResponse(GGRESTBaseResponse i_successResponse, string i_sharedS)
        {
            bool responseValid = false;

            // Validate is called before CreateValidationString. Subclasses such as
            // RedeemCodeRESTResponse read nested objects in CreateValidationString, and their
            // Validate has already rejected the case where those objects are null.
            if (i_successResponse != null && i_successResponse.Validate())
            {
                if (!String.IsNullOrEmpty(i_successResponse.Header))
                {
                    // Subclasses may return null, as RedeemGiftRESTResponse does when Gifts is
                    // null. The check below treats that as invalid.
                    String requiredValue = i_successResponse.CreateValidationString(i_sharedS);
                    if (!String.IsNullOrEmpty(requiredValue))
                    {
                        // The MD5 text from MD5Tool is encoded as UTF-8 bytes and then as Base64.
                        // Example: a gift reply with 2 gifts hashes "timestamp-2-shared". The
                        // Base64 of that hash text must match Header.
                        string md5Value = MD5Tool.CalculateMD5Hash(requiredValue);
                        var valueBytes = Encoding.UTF8.GetBytes(md5Value);
                        string endCoding = Convert.ToBase64String(valueBytes);

                        // String equality here is ordinal and case-sensitive, so the server must
                        // use the same Base64 alphabet and case of hex output.
                        if (endCoding == i_successResponse.Header)
                        {
                            responseValid = true;
                        }
                    }
                }
            }

            return responseValid;
        }

        #region Private Methods
        /// <summary>
        /// Each endpoint getter appends its fixed path to the base from getAPIEndpoint. The base
        /// has no trailing slash, so exactly one slash separates the two.
        /// </summary>
        private static string getRedeemCodeEndpointURL()
        {
            return getAPIEndpoint() + "/v1/redeem/code";
        }

        public static string getRedeemGiftEndpointURL()
        {
            return getAPIEndpoint() + "/v1/redeem/gift";
        }

        public static string getFetchUserSegmentsEndpointURL()
        {
            return getAPIEndpoint() + "/v1/user-segmentation/segments";
        }

        public static string getGetUserAttributesEndpointURL()
        {
            return getAPIEndpoint() + "/v1/user-attributes";
        }

        /// <summary>
        /// Resolves the base CRM URL. The MD_CRM_URL environment variable, if set and non-empty,
        /// wins over the app environment.
        /// </summary>
        private static string getAPIEndpoint()
        {
            string url = System.Environment.GetEnvironmentVariable("MD_CRM_URL");
            // Trailing slashes are trimmed so that joining with "/v1/..." doesn't produce "//".
            // Example: "host/" becomes "host", and the redeem URL becomes "host/v1/redeem/code".
            if (!string.IsNullOrEmpty(url)) return url.TrimEnd('/');
            // TEST and PROD share one built-in base address.
            switch (GGApp.Environment)
            {
                // DEVELOPMENT has no built-in address. It falls through to the null return unless
                // MD_CRM_URL is set.
                case GGEnvironment.DEVELOPMENT:
                    break;
                case GGEnvironment.TEST:
                case GGEnvironment.PROD:
                    return "https://crm.backend.example";
            }

            // Any environment not matched above also yields null. String concatenation in C#
            // treats null as empty, so the endpoint getters then return only the path, such as
            // "/v1/redeem/code".
            return null;
        }
        #endregion
    }
}
