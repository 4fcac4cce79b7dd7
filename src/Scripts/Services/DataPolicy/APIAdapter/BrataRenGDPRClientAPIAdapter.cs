/*
 * Builds signed JSON requests for a data-policy REST service, posts them, and hands each reply to
 * a caller's success or error handler. Every public request method runs the same steps:
 * GGRESTUtils.FixRequestPlatform, then createHeaderHash over seven request fields plus sharedS,
 * then JSON serialization, then httpAdapter.Post to a URL made of getAPIEndpoint plus an action
 * path. In the reply callback, an HTTP error goes to processErrorAPIResponse. Otherwise the text
 * is parsed into the action's response type and passed to processSuccessAPIResponse, which checks
 * the reply's own signature through validateAPIResponse before calling the success handler.
 * sharedS, read once in the constructor, is the state that request signing and reply checking
 * share.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BrataRen.Framework;
using BrataRen.Framework.Context;
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.Http;
using BrataRen.Framework.Logger;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy
{
    /// <summary>
    /// Implements IGDPRClientAPIAdapter. Each instance owns its HTTP adapter and its own copy of
    /// the secret, so two instances share no request state.
    /// </summary>
    class BrataRenGDPRClientAPIAdapter : IGDPRClientAPIAdapter
    {
        /// <summary>
        /// Set only in the constructor. Every request method posts through it and receives the
        /// reply in the lambda it passes.
        /// </summary>
        private readonly IHttpAdapter httpAdapter;
        /// <summary>
        /// Secret appended last to every request signature and to every reply validation string.
        /// The 'as string' cast leaves it null when the context entry is missing or is not a
        /// string; StringBuilder.Append then adds nothing, so the hashes cover the fields alone.
        /// </summary>
        private readonly string sharedS;

        readonly LogWriter logger = GGLogger.GetLogWriter(typeof(BrataRenGDPRClientAPIAdapter));

        public BrataRenGDPRClientAPIAdapter()
        {
            // The HTTP adapter gets a coroutine controller created just for this instance.
            ICoroutineController coroutineController = new CoroutineContollerImpl();
            httpAdapter = new HttpAdapterUnityImpl(coroutineController, 20f);
            // The secret is read once here, so a value placed in the context later is not seen by
            // this instance.
            sharedS = Context.Context.GetInstance().GetData("GDPRClientService", "HashSecretCode") as string;
        }

        // Public interface to the IGDPRClientAPIAdapter

        public void AcceptToS(AcceptToSRESTRequest i_request,
            GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler,
            GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler)
        {
            // Runs before createHeaderHash so that the signature covers Platform as it stands
            // after this call. Swapping the two would sign a value that may differ from the one
            // sent.
            GGRESTUtils.FixRequestPlatform(i_request);
            // Field order is part of the signature: AppID, AppVersion, Language, Platform,
            // timestamp, SDKVersion, UserID. The server must hash in the same order, and the
            // user-data reply classes rebuild it in that order. Example: fields a1, v1, en, p,
            // 100, s1, u1 hash the string 'a1-v1-en-p-100-s1-u1-' followed by the secret.
            i_request.Header = createHeaderHash(i_request.AppID,
                i_request.AppVersion,
                i_request.Language,
                i_request.Platform,
                i_request.RequestTimestamp.ToString(),
                i_request.SDKVersion,
                i_request.UserID
            );

            // Serialization comes after Header is assigned, so the JSON reflects the request with
            // its signature already set.
            string requestJson = JsonConvert.SerializeObject(i_request);
            // A non-empty JSON string is sent as UTF-8 bytes; only an empty string gives a null
            // body.
            byte[] requestPayload = string.IsNullOrEmpty(requestJson) ? null : Encoding.UTF8.GetBytes(requestJson);
            // Resolves to the service base plus '/accept'. See getAPIEndpoint for how the base is
            // chosen.
            string url = getAcceptToSEndpointURL();

            // The callback receives the body as text and as bytes, an HttpError code, an error
            // payload and the response headers.
            httpAdapter.Post(url, requestPayload, (responseAsText, httpError, responseAsBytes, errorPayload,
                responseHTTPHeader) =>
            {
                // Any code other than HttpError.NONE is a failure. The return keeps a failed
                // request from also reaching the parse-and-validate path, so it calls only the
                // error handler.
                if (httpError != HttpError.NONE)
                {
                    // handle error
                    processErrorAPIResponse(i_errorResponseHandler, responseAsText, httpError, responseAsBytes,
                        errorPayload, responseHTTPHeader
                    );
                    return;
                }

                // If parsing yields null, processSuccessAPIResponse turns that into a generic
                // parse error instead of calling the success handler.
                AcceptToSRESTResponse ToSAcceptedResponse =
                    GGRESTUtils.TryDeserialize<AcceptToSRESTResponse>(responseAsText);
                // handle regular response
                processSuccessAPIResponse(i_successResponseHandler, i_errorResponseHandler, ToSAcceptedResponse,
                    responseAsText);
            });
        }

        /// <summary>
        /// Same sign, post and reply flow as AcceptToS, but it posts to '/consent/accept' and reads
        /// an AcceptConsentRESTResponse.
        /// </summary>
        public void AcceptConsent(AcceptConsentRESTRequest i_request,
            GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler,
            GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler)
        {
            GGRESTUtils.FixRequestPlatform(i_request);
            i_request.Header = createHeaderHash(i_request.AppID,
                i_request.AppVersion,
                i_request.Language,
                i_request.Platform,
                i_request.RequestTimestamp.ToString(),
                i_request.SDKVersion,
                i_request.UserID
            );

            string requestJson = JsonConvert.SerializeObject(i_request);
            byte[] requestPayload = string.IsNullOrEmpty(requestJson) ? null : Encoding.UTF8.GetBytes(requestJson);
            string url = getAcceptConsentEndpointURL();

            httpAdapter.Post(url, requestPayload, (responseAsText, httpError, responseAsBytes, errorPayload,
                responseHTTPHeader) =>
            {
                if (httpError != HttpError.NONE)
                {
                    // handle error
                    processErrorAPIResponse(i_errorResponseHandler, responseAsText, httpError, responseAsBytes,
                        errorPayload, responseHTTPHeader
                    );
                    return;
                }

                AcceptConsentRESTResponse AcceptConsentResponse =
                    GGRESTUtils.TryDeserialize<AcceptConsentRESTResponse>(responseAsText);
                // handle regular response
                processSuccessAPIResponse(i_successResponseHandler, i_errorResponseHandler, AcceptConsentResponse,
                    responseAsText);
            });
        }

        /// <summary>
        /// Mirrors AcceptConsent, but posts to '/consent/deny' and expects a
        /// DenyConsentRESTResponse.
        /// </summary>
        public void DenyConsent(DenyConsentRESTRequest i_request,
            GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler,
            GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler)
        {
            GGRESTUtils.FixRequestPlatform(i_request);
            i_request.Header = createHeaderHash(i_request.AppID,
                i_request.AppVersion,
                i_request.Language,
                i_request.Platform,
                i_request.RequestTimestamp.ToString(),
                i_request.SDKVersion,
                i_request.UserID
            );

            string requestJson = JsonConvert.SerializeObject(i_request);
            byte[] requestPayload = string.IsNullOrEmpty(requestJson) ? null : Encoding.UTF8.GetBytes(requestJson);
            string url = getDenyConsentEndpointURL();

            httpAdapter.Post(url, requestPayload, (responseAsText, httpError, responseAsBytes, errorPayload,
                responseHTTPHeader) =>
            {
                if (httpError != HttpError.NONE)
                {
                    // handle error
                    processErrorAPIResponse(i_errorResponseHandler, responseAsText, httpError, responseAsBytes,
                        errorPayload, responseHTTPHeader
                    );
                    return;
                }

                DenyConsentRESTResponse DenyConsentResponse =
                    GGRESTUtils.TryDeserialize<DenyConsentRESTResponse>(responseAsText);
                // handle regular response
                processSuccessAPIResponse(i_successResponseHandler, i_errorResponseHandler, DenyConsentResponse,
                    responseAsText);
            });
        }

        /// <summary>
        /// Posts to '/personal-data/show'. The request adds Language and Email. The reply is a
        /// ShowPersonalDataRequestRESTResponse, which passes only when its userdata carries the six
        /// keys that type checks.
        /// </summary>
        public void ShowPersonalDataRequest(ShowPersonalDataRequestRESTRequest i_request,
            GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler,
            GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler)
        {
            GGRESTUtils.FixRequestPlatform(i_request);
            i_request.Header = createHeaderHash(i_request.AppID,
                i_request.AppVersion,
                i_request.Language,
                i_request.Platform,
                i_request.RequestTimestamp.ToString(),
                i_request.SDKVersion,
                i_request.UserID
            );

            string requestJson = JsonConvert.SerializeObject(i_request);
            byte[] requestPayload = string.IsNullOrEmpty(requestJson) ? null : Encoding.UTF8.GetBytes(requestJson);
            string url = getShowPersonalDataRequestEndpointURL();

            httpAdapter.Post(url, requestPayload, (responseAsText, httpError, responseAsBytes, errorPayload,
                responseHTTPHeader) =>
            {
                if (httpError != HttpError.NONE)
                {
                    // handle error
                    processErrorAPIResponse(i_errorResponseHandler, responseAsText, httpError, responseAsBytes,
                        errorPayload, responseHTTPHeader
                    );
                    return;
                }

                ShowPersonalDataRequestRESTResponse ShowPersonalDataResponse =
                    GGRESTUtils.TryDeserialize<ShowPersonalDataRequestRESTResponse>(responseAsText);
                // handle regular response
                processSuccessAPIResponse(i_successResponseHandler, i_errorResponseHandler, ShowPersonalDataResponse,
                    responseAsText);
            });
        }

        /// <summary>
        /// Posts to '/personal-data/verify-email' with the verification code in the body.
        /// </summary>
        public void VerifyEmailForShowPersonalData(VerifyEmailForShowPersonalDataRESTRequest i_request,
            GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler,
            GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler)
        {
            GGRESTUtils.FixRequestPlatform(i_request);
            i_request.Header = createHeaderHash(i_request.AppID,
                i_request.AppVersion,
                i_request.Language,
                i_request.Platform,
                i_request.RequestTimestamp.ToString(),
                i_request.SDKVersion,
                i_request.UserID
            );

            string requestJson = JsonConvert.SerializeObject(i_request);
            byte[] requestPayload = string.IsNullOrEmpty(requestJson) ? null : Encoding.UTF8.GetBytes(requestJson);
            string url = getVerifyEmailForShowPersonalDataEndpointURL();

            httpAdapter.Post(url, requestPayload, (responseAsText, httpError, responseAsBytes, errorPayload,
                responseHTTPHeader) =>
            {
                if (httpError != HttpError.NONE)
                {
                    // handle error
                    processErrorAPIResponse(i_errorResponseHandler, responseAsText, httpError, responseAsBytes,
                        errorPayload, responseHTTPHeader
                    );
                    return;
                }

                // The reply is read as ShowPersonalDataRequestRESTResponse, so it succeeds only
                // with the userdata keys and signature that type checks.
                ShowPersonalDataRequestRESTResponse ShowPersonalDataResponse =
                    GGRESTUtils.TryDeserialize<ShowPersonalDataRequestRESTResponse>(responseAsText);
                // handle regular response
                processSuccessAPIResponse(i_successResponseHandler, i_errorResponseHandler, ShowPersonalDataResponse,
                    responseAsText);
            });
        }

        /// <summary>
        /// Posts to '/personal-data/delete'.
        /// </summary>
        public void DeletePersonalDataRequest(DeletePersonalDataRequestRESTRequest i_request,
            GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler,
            GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler)
        {
            GGRESTUtils.FixRequestPlatform(i_request);
            i_request.Header = createHeaderHash(i_request.AppID,
                i_request.AppVersion,
                i_request.Language,
                i_request.Platform,
                i_request.RequestTimestamp.ToString(),
                i_request.SDKVersion,
                i_request.UserID
            );

            string requestJson = JsonConvert.SerializeObject(i_request);
            byte[] requestPayload = string.IsNullOrEmpty(requestJson) ? null : Encoding.UTF8.GetBytes(requestJson);
            string url = getDeletePersonalDataRequestEndpointURL();

            httpAdapter.Post(url, requestPayload, (responseAsText, httpError, responseAsBytes, errorPayload,
                responseHTTPHeader) =>
            {
                if (httpError != HttpError.NONE)
                {
                    // handle error
                    processErrorAPIResponse(i_errorResponseHandler, responseAsText, httpError, responseAsBytes,
                        errorPayload, responseHTTPHeader
                    );
                    return;
                }

                // Also read as ShowPersonalDataRequestRESTResponse, with the same userdata and
                // signature requirements as the show and verify replies.
                ShowPersonalDataRequestRESTResponse ShowPersonalDataResponse =
                    GGRESTUtils.TryDeserialize<ShowPersonalDataRequestRESTResponse>(responseAsText);
                // handle regular response
                processSuccessAPIResponse(i_successResponseHandler, i_errorResponseHandler, ShowPersonalDataResponse,
                    responseAsText);
            });
        }

        /// <summary>
        /// Fetches one text entry for a language and key from '/get-text'. Unlike most requests, it
        /// also sends the signature in the body's 'hash' field.
        /// </summary>
        public void GetTextRequest(GetTextRESTRequest i_request,
            GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler,
            GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler)
        {
            GGRESTUtils.FixRequestPlatform(i_request);
            i_request.Header = createHeaderHash(i_request.AppID,
                i_request.AppVersion,
                i_request.Language,
                i_request.Platform,
                i_request.RequestTimestamp.ToString(),
                i_request.SDKVersion,
                i_request.UserID
            );

            // Copies the signature into Hash, which GetTextRESTRequest serializes as 'hash'. This
            // must follow createHeaderHash, or the body would carry whatever Hash held before.
            i_request.Hash = i_request.Header;

            string requestJson = JsonConvert.SerializeObject(i_request);
            byte[] requestPayload = string.IsNullOrEmpty(requestJson) ? null : Encoding.UTF8.GetBytes(requestJson);
            string url = getGetTextEndpointURL();

            httpAdapter.Post(url, requestPayload, (responseAsText, httpError, responseAsBytes, errorPayload,
                responseHTTPHeader) =>
            {
                if (httpError != HttpError.NONE)
                {
                    // handle error
                    processErrorAPIResponse(i_errorResponseHandler, responseAsText, httpError, responseAsBytes,
                        errorPayload, responseHTTPHeader
                    );
                    return;
                }

                // The reply's validation string is built from Language, TextKey, TextValue and the
                // timestamp, so a reply with any of these altered fails the signature check.
                GetTextRESTResponse textResponse =
                    GGRESTUtils.TryDeserialize<GetTextRESTResponse>(responseAsText);
                // handle regular response
                processSuccessAPIResponse(i_successResponseHandler, i_errorResponseHandler, textResponse,
                    responseAsText);
            });
        }

        /// <summary>
        /// Fetches all texts of one language from '/get-language-content'. Like GetTextRequest, it
        /// copies the signature into the body's 'hash' field.
        /// </summary>
        public void GetLanguageContentRequest(GetLanguageContentRESTRequest i_request,
            GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler,
            GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler)
        {
            GGRESTUtils.FixRequestPlatform(i_request);
            i_request.Header = createHeaderHash(i_request.AppID,
                i_request.AppVersion,
                i_request.Language,
                i_request.Platform,
                i_request.RequestTimestamp.ToString(),
                i_request.SDKVersion,
                i_request.UserID
            );

            // Must follow createHeaderHash, as in GetTextRequest.
            i_request.Hash = i_request.Header;

            string requestJson = JsonConvert.SerializeObject(i_request);
            byte[] requestPayload = string.IsNullOrEmpty(requestJson) ? null : Encoding.UTF8.GetBytes(requestJson);
            string url = getGetLanguageContentsEndpointURL();

            httpAdapter.Post(url, requestPayload, (responseAsText, httpError, responseAsBytes, errorPayload,
                responseHTTPHeader) =>
            {
                if (httpError != HttpError.NONE)
                {
                    // handle error
                    processErrorAPIResponse(i_errorResponseHandler, responseAsText, httpError, responseAsBytes,
                        errorPayload, responseHTTPHeader
                    );
                    return;
                }

                // The trailing true passed below skips validateAPIResponse for this reply, and
                // with it the reply's Validate() check. Any reply that parses to a non-null object
                // reaches the success handler, even with a null LanguageText or no Header.
                GetLanguageContentRESTResponse languageContentResponse =
                    GGRESTUtils.TryDeserialize<GetLanguageContentRESTResponse>(responseAsText);
                // handle regular response
                processSuccessAPIResponse(i_successResponseHandler, i_errorResponseHandler, languageContentResponse,
                    responseAsText, true);
            });
        }

        /// <summary>
        /// Posts to '/get-user-data' with Language and Email. The reply's signature is rebuilt from
        /// six userdata entries in the same order as the request signature.
        /// </summary>
        public void GetUserData(GetUserDataRESTRequest i_request,
            GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler,
            GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler)
        {
            GGRESTUtils.FixRequestPlatform(i_request);
            i_request.Header = createHeaderHash(i_request.AppID,
                i_request.AppVersion,
                i_request.Language,
                i_request.Platform,
                i_request.RequestTimestamp.ToString(),
                i_request.SDKVersion,
                i_request.UserID
            );

            string requestJson = JsonConvert.SerializeObject(i_request);
            byte[] requestPayload = string.IsNullOrEmpty(requestJson) ? null : Encoding.UTF8.GetBytes(requestJson);
            string url = getGetUserDataEndpointURL();

            httpAdapter.Post(url, requestPayload, (responseAsText, httpError, responseAsBytes, errorPayload,
                responseHTTPHeader) =>
            {
                if (httpError != HttpError.NONE)
                {
                    // handle error
                    processErrorAPIResponse(i_errorResponseHandler, responseAsText, httpError, responseAsBytes,
                        errorPayload, responseHTTPHeader
                    );
                    return;
                }

                GetUserDataRESTResponse getUserDataResponse =
                    GGRESTUtils.TryDeserialize<GetUserDataRESTResponse>(responseAsText);
                // handle regular response
                processSuccessAPIResponse(i_successResponseHandler, i_errorResponseHandler, getUserDataResponse,
                    responseAsText);
            });
        }

        public void PostStatusToServer(string i_url, RequestParameter i_parameters, string i_actionPath,
            GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successHandler,
            GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorHandler)
        {
        }

        // Private
        private string createHeaderHash(params string[] i_params)
        {
            // Stays null only when no fields are given. Every caller here passes seven, so it
            // never takes that branch.
            string headerValue = null;
            if (i_params != null && i_params.Length > 0)
            {
                StringBuilder stringBuilder = new StringBuilder();
                foreach (var param in i_params)
                {
                    // A '-' follows every field, including the last one, which separates the final
                    // field from the secret. A null field adds nothing but its dash.
                    stringBuilder.Append(param).Append("-");
                }

                // The secret comes last; validateAPIResponse relies on the reply classes putting
                // it last too.
                stringBuilder.Append(sharedS);

                // The MD5 text returned by MD5Tool is what gets encoded next, not raw digest
                // bytes.
                string payloadHash = MD5Tool.CalculateMD5Hash(stringBuilder.ToString());
                // Base64 over the UTF-8 bytes of the hash text. validateAPIResponse repeats these
                // two steps, so both places must change together.
                headerValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(payloadHash));
            }

            return headerValue;
        }

        static string getAPIEndpoint()
        {
            // The environment variable takes priority over GGApp.Environment. It is read on every
            // call, so a change applies to the next request. Trailing slashes are trimmed so the
            // '/...' suffixes are not doubled; for example, 'host/v2/' becomes 'host/v2'.
            string url = System.Environment.GetEnvironmentVariable("MD_GDPR_URL");
            if (!string.IsNullOrEmpty(url)) return url.TrimEnd('/');
            GGEnvironment env = GGApp.Environment;
            // Staging and Production share one base URL. Development and any other value return
            // null, and because C# concatenates null as an empty string, the getters below then
            // yield only the path, such as '/accept'.
            switch (env)
            {
                case GGEnvironment.Development:
                    return null;
                case GGEnvironment.Staging:
                case GGEnvironment.Production:
                    return "https://gdpr-api.service.example/v2";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Each getter calls getAPIEndpoint anew rather than caching a URL.
        /// </summary>
        static string getAcceptToSEndpointURL()
        {
            return getAPIEndpoint() + "/accept";
        }

        static string getAcceptConsentEndpointURL()
        {
            return getAPIEndpoint() + "/consent/accept";
        }

        static string getDenyConsentEndpointURL()
        {
            return getAPIEndpoint() + "/consent/deny";
        }

        static string getShowPersonalDataRequestEndpointURL()
        {
            return getAPIEndpoint() + "/personal-data/show";
        }

        static string getVerifyEmailForShowPersonalDataEndpointURL()
        {
            return getAPIEndpoint() + "/personal-data/verify-email";
        }

        static string getDeletePersonalDataRequestEndpointURL()
        {
            return getAPIEndpoint() + "/personal-data/delete";
        }

        static string getGetTextEndpointURL()
        {
            return getAPIEndpoint() + "/get-text";
        }

        static string getGetLanguageContentsEndpointURL()
        {
            return getAPIEndpoint() + "/get-language-content";
        }

        static string getGetUserDataEndpointURL()
        {
            return getAPIEndpoint() + "/get-user-data";
        }

        /// <summary>
        /// Checks a reply's signature. The reply must pass its own Validate() and carry a non-empty
        /// Header. Its CreateValidationString(i_sharedS) is then hashed with MD5Tool and
        /// Base64-encoded as in createHeaderHash, and the result must equal Header. Any failed
        /// step, including a null or empty validation string, leaves the result false.
        /// </summary>
        bool validateAPIResponse(GGRESTBaseResponse i_successResponse, string i_sharedS)
        {
            bool result = false;
            if (i_successResponse != null &&
                i_successResponse.Validate() &&
                !string.IsNullOrEmpty(i_successResponse.Header))
            {
                string toBeHashedString = i_successResponse.CreateValidationString(i_sharedS);
                if (!string.IsNullOrEmpty(toBeHashedString))
                {
                    string hashedPayload = MD5Tool.CalculateMD5Hash(toBeHashedString);
                    if (Convert.ToBase64String(Encoding.UTF8.GetBytes(hashedPayload)) == i_successResponse.Header)
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Turns an HTTP failure into an error response for the caller. It uses the parsed error
        /// from GGRESTUtils.ParseErrorResponse when that yields one, or else a generic parse error
        /// built from the body text. The raw text is passed along in both cases.
        /// </summary>
        static void processErrorAPIResponse(GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler, string i_responseAsText, HttpError i_httpError,
            byte[] i_responseAsBytes, string i_errorPayload = null, Dictionary<string, string> i_responseHTTPHeader = null)
        {
            GGRESTErrorResponse errorResponse = GGRESTUtils.ParseErrorResponse(i_responseAsText, i_httpError, i_errorPayload);
            if (errorResponse != null)
            {
                i_errorResponseHandler.Invoke(errorResponse, i_responseAsText);
            }
            else
            {
                i_errorResponseHandler.Invoke(GGRESTUtils.CreateGenericResponseParseError(i_responseAsText), i_responseAsText);
            }
        }

        /// <summary>
        /// Final step of every success path. The parsed reply goes to the success handler only if
        /// it is non-null and, unless validation is skipped, correctly signed; otherwise the error
        /// handler gets a generic parse error with the raw text.
        /// </summary>
        void processSuccessAPIResponse(GDPRClientServiceConsts.InternalPostStatusSuccessHandler i_successResponseHandler, GDPRClientServiceConsts.InternalPostStatusErrorHandler i_errorResponseHandler,
            GGRESTBaseResponse i_successResponse, string i_responseAsText, bool i_skipValidation = false)
        {
            // Precedence is null || (!skip && !valid): a null object always fails, while with
            // i_skipValidation true any non-null object passes.
            if (i_successResponse == null || !i_skipValidation && !validateAPIResponse(i_successResponse, sharedS))
            {
                i_errorResponseHandler.Invoke(GGRESTUtils.CreateGenericResponseParseError(i_responseAsText), i_responseAsText);
            }
            else
            {
                // A reply that passed but has no Status is reported as 'ok', so handlers can rely
                // on a non-empty Status.
                if (string.IsNullOrEmpty(i_successResponse.Status))
                {
                    i_successResponse.Status = "ok";
                }
                
                i_successResponseHandler.Invoke(i_successResponse, i_responseAsText);
            }
        }
    }
}
