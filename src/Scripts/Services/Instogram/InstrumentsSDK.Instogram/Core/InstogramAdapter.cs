/*
 * Sends JSON requests to three paths on a moderation endpoint and keeps only answers whose signed
 * header checks out. Each public method hands its path and request to postAsync, which resolves
 * the endpoint anew on every call, posts the body, and returns the deserialized answer or null
 * when validateAPIResponse rejects it. The check rebuilds the header from the response and the
 * configured secret, takes its MD5 string, Base64-encodes that text and compares it with the
 * received Header. createHeaderHash builds the same kind of value from parameters joined with "-"
 * and the secret.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Http;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services.Instogram.RestApi;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.Framework.Services.Instogram
{
    internal class InstogramAdapter : IInstogramAdapter
    {
        /// <summary>
        /// Built once in the constructor and shared by every request, with the timeout taken from
        /// the service config.
        /// </summary>
        private readonly IHttpAdapterAsync httpAdapter;
        private readonly LogWriter logger = GGLogger.GetLogWriter(typeof(InstogramAdapter), false);

        public InstogramAdapter()
        {
            httpAdapter = new HttpAdapterAsyncImpl(InstogramServiceConsts.Config.USER_HTTP_TIME_OUT_LIMIT_SECOND, true);
        }

        public Task<ReportUserResponse> SubmitReportAsync(ReportUserRequest i_request)
        {
            return postAsync<ReportUserResponse>("/v1/report", i_request);
        }
        
        public Task<UserStateResponse> GetUserStateAsync(UserStateRequest i_request)
        {
            return postAsync<UserStateResponse>("/v1/user-state", i_request);
        }
        
        public Task<UserInformedResponse> SetUserInformedAsync(UserInformedRequest i_request)
        {
            return postAsync<UserInformedResponse>("/v1/user-informed", i_request);
        }

        /// <summary>POSTs the request as JSON; the answer when its header checks out, else null.</summary>
        private async Task<T> postAsync<T>(string i_path, GGRESTBaseRequest i_request) where T : GGRESTBaseResponse
        {
            // The path is appended to an endpoint with trailing slashes removed, so "/v1/report"
            // gives "<endpoint>/v1/report" with a single slash.
            HttpResponseMessage responseMessage = await httpAdapter.Post(getAPIEndpoint() + i_path, System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(i_request)));
            string responseBody = await responseMessage.Content.ReadAsStringAsync();
            // The status code is only logged here and never checked; an error reply goes on to
            // deserialization and validation like any other.
            logger.Info($"Response to {i_path}: {(int)responseMessage.StatusCode} {responseBody}");
            // Malformed JSON makes Newtonsoft throw, so the returned task faults instead of
            // yielding null.
            T response = JsonConvert.DeserializeObject<T>(responseBody);
            // A rejected answer becomes null, so callers must treat null as a failed or unverified
            // reply.
            return validateAPIResponse(response) ? response : null;
        }

        private string createHeaderHash(params string[] i_params)
        {
            string headerHash = null;
            // Null or empty input returns null, with no digest built.
            if (i_params != null && i_params.Length > 0)
            {
                var headerBuilder = new System.Text.StringBuilder();

                foreach (string subParam in i_params)
                {
                    // Every parameter gets a trailing "-" before the secret, so ("a", "b") becomes
                    // "a-b-" followed by the key.
                    headerBuilder.Append(subParam).Append("-");
                }
                headerBuilder.Append(InstogramServiceConsts.Config.SECRET_KEY);

                string rawHaderConstructed = headerBuilder.ToString();
                string md5HeaderConstructed = MD5Tool.CalculateMD5Hash(rawHaderConstructed);
                // The UTF-8 bytes of the MD5 string are Base64-encoded, not the raw digest bytes;
                // validateAPIResponse must use the same steps to match.
                string base64MD5HeaderConstructed = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(md5HeaderConstructed));

                headerHash = base64MD5HeaderConstructed;
                logger.Info($"Created REQUEST header hash:" 
                          + $"\n\t--- md5HeaderConstructed: \"{md5HeaderConstructed}\"" 
                          + $"\n\t--- base64MD5HeaderConstructed: \"{base64MD5HeaderConstructed}\"");
            }
            return headerHash;
        }
        
        private bool validateAPIResponse(GGRESTBaseResponse i_successResponse)
        {
            bool isValidResponse = false;
            // Short-circuit order matters: the null test guards both Validate() and the Header
            // access.
            if (i_successResponse != null
                && i_successResponse.Validate()
                && !string.IsNullOrEmpty(i_successResponse.Header))
            {
                // Validate the response json
                string validationSecret = InstogramServiceConsts.Config.SECRET_KEY;
                string rawHeaderReconstructed = i_successResponse.CreateValidationString(validationSecret);
                // An empty rebuilt string means the response could not produce one, so it is
                // rejected.
                if (!string.IsNullOrEmpty(rawHeaderReconstructed))
                {
                    string md5HeaderReconstructed = MD5Tool.CalculateMD5Hash(rawHeaderReconstructed);
                    string base64MD5HeaderReconstructed = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(md5HeaderReconstructed));
                    logger.Info($"--- i_successResponse.Header: \"{i_successResponse.Header}\"" 
                               + $"\n--- md5HeaderReconstructed: \"{md5HeaderReconstructed}\"" 
                               + $"\n--- base64MD5HeaderReconstructed: \"{base64MD5HeaderReconstructed}\"");
                    
                    // string.Equals is ordinal and case-sensitive, so any difference in the header
                    // rejects the response.
                    if (base64MD5HeaderReconstructed.Equals(i_successResponse.Header))
                    {
                        isValidResponse = true;
                    }
                }
            }
            return isValidResponse;
        }

        private static string getAPIEndpoint()
        {
            string url = System.Environment.GetEnvironmentVariable("MD_MODERATION_URL");
            // A non-empty environment variable takes precedence over the app environment.
            if (!string.IsNullOrEmpty(url)) return url.TrimEnd('/');
            var ggEnvironment = GGApp.Environment;
            switch (ggEnvironment)
            {
                // Development and homolog share one fixed host.
                case GGEnvironment.DEVELOPMENT:
                case GGEnvironment.HOMOLOG:
                    url = "https://moderation.example";
                    break;
            }
            return url;
        }
    }
}
