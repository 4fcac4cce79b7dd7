using System;
using System.Collections.Generic;
using System.Text;
using BrataRen.Framework.Core;
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.Http;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services.CRMService.WellezoEOS.Request;
using BrataRen.Framework.Services.CRMService.WellezoEOS.Response;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.CRMService.WellezoEOS
{
    /// <summary>
    /// REST adapter of Wellezo EOS (experiments / offers): POST {endpoint}/v1/lines/{line}/spaces/{space}/assignments.
    /// The endpoint is the MD_EOS_URL setting (an environment variable), else the production host.
    /// </summary>
    public class WellezoEOSAdapter
    {
        private const string DEFAULT_ENDPOINT = "https://eos.backend.example";

        private readonly string lineID;
        private readonly string spaceID;
        private readonly string environment;
        private readonly IHttpAdapter httpAdapter;
        private readonly LogWriter logger = GGLogger.GetLogWriter(typeof(WellezoEOSAdapter));

        public WellezoEOSAdapter(string i_lineID, string i_spaceID, string i_environment, float i_timeout)
        {
            lineID = i_lineID;
            spaceID = i_spaceID;
            environment = string.IsNullOrEmpty(i_environment) ? "production" : i_environment;
            httpAdapter = new HttpAdapterUnityImpl(new CoroutineContollerImpl(), i_timeout);
        }

        public string GetCurrentEnvironment()
        {
            return environment;
        }

        /// <summary>
        /// Asks EOS for the user's assignments. Both callbacks get back i_requestID with the raw answer.
        /// </summary>
        public void GetAssignments(string i_requestID, string i_userID, EOSGetAssignmetsRequest i_request,
            Action<string, EOSGetAssignmentsResponse, string> i_successCallback,
            Action<string, GGRESTErrorResponse, string> i_errorCallback)
        {
            Dictionary<string, object> body = new Dictionary<string, object>
            {
                { "userId", i_userID },
                { "environment", environment },
                { "attributes", i_request.Attributes },
                { "assignments", i_request.Assignments }
            };
            string payload = JsonConvert.SerializeObject(body);
            string url = GetEndpoint() + "/v1/lines/" + lineID + "/spaces/" + spaceID + "/assignments";
            logger.Info("EOS POST " + url + " " + payload);

            httpAdapter.Post(url, Encoding.UTF8.GetBytes(payload), (string i_responseAsText, HttpError i_httpError, byte[] i_responseAsBytes, string i_errorPayload, Dictionary<string, string> i_responseHTTPHeader) =>
            {
                if (i_httpError != HttpError.NONE)
                {
                    GGRESTErrorResponse error = GGRESTUtils.ParseErrorResponse(i_responseAsText, i_httpError, i_errorPayload)
                        ?? GGRESTUtils.CreateGenericResponseParseError(i_responseAsText);
                    i_errorCallback?.Invoke(i_requestID, error, i_responseAsText);
                    return;
                }

                EOSGetAssignmentsResponse response = null;
                try
                {
                    response = JsonConvert.DeserializeObject<EOSGetAssignmentsResponse>(i_responseAsText);
                }
                catch (Exception ex)
                {
                    logger.Warning("EOS answer could not be read: " + ex.Message);
                }

                if (response == null)
                {
                    i_errorCallback?.Invoke(i_requestID, GGRESTUtils.CreateGenericResponseParseError(i_responseAsText), i_responseAsText);
                }
                else
                {
                    i_successCallback?.Invoke(i_requestID, response, i_responseAsText);
                }
            }, false);
        }

        private static string GetEndpoint()
        {
            string url = Environment.GetEnvironmentVariable("MD_EOS_URL");
            return string.IsNullOrEmpty(url) ? DEFAULT_ENDPOINT : url.TrimEnd('/');
        }
    }
}
