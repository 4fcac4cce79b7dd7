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
        private readonly IHttpAdapterAsync httpAdapter;
        private readonly LogWriter logger = GGLogger.GetLogWriter(typeof(InstogramAdapter), false);

        public InstogramAdapter()
        {
            httpAdapter = new HttpAdapterAsyncImpl(InstogramServiceConsts.Config.USER_HTTP_TIME_OUT_LIMIT_SECOND, true);
        }

        public async Task<ReportUserResponse> SubmitReportAsync(ReportUserRequest i_request)
        {
            const string responseReportBody = @"{"
                                              + @"""responseTimestamp"": 1546300800000,"
                                              + @"""header"": ""<calculated-hash-value>"","
                                              + @"""status"": ""ok"","
                                              + @"}";

            Task<HttpResponseMessage> responseMessageTask = Task.FromResult(new HttpResponseMessage
            {
                StatusCode = System.Net.HttpStatusCode.OK,
                Content = new StringContent(responseReportBody)
            });
            await Task.Delay(100);
            HttpResponseMessage responseMessage = await responseMessageTask;

            Task<string> responseBodyTask = responseMessage.Content.ReadAsStringAsync();
            await responseBodyTask;

            return JsonConvert.DeserializeObject<ReportUserResponse>(responseBodyTask.Result);
        }
        
        public async Task<UserStateResponse> GetUserStateAsync(UserStateRequest i_request)
        {
            const string responseUrlBody = @"{"
                                           + @"""responseTimestamp"": 1546300800000,"
                                           + @"""header"": ""<calculated-hash-value>"","
                                           + @"""status"": ""ok"","
                                           + @"""state"": ""BANNED"","
                                           + @"""incidentTag"": ""usfgdjfl"","
                                           + @"}";

            Task<HttpResponseMessage> responseMessageTask = Task.FromResult(new HttpResponseMessage
            {
                StatusCode = System.Net.HttpStatusCode.OK,
                Content = new StringContent(responseUrlBody)
            });
            await Task.Delay(100);
            HttpResponseMessage responseMessage = await responseMessageTask;

            Task<string> responseBodyTask = responseMessage.Content.ReadAsStringAsync();
            await responseBodyTask;

            return JsonConvert.DeserializeObject<UserStateResponse>(responseBodyTask.Result);
        }
        
        public async Task<UserInformedResponse> SetUserInformedAsync(UserInformedRequest i_request)
        {
            const string responseUrlBody = @"{"
                                           + @"""responseTimestamp"": 1546300800000,"
                                           + @"""header"": ""<calculated-hash-value>"","
                                           + @"""status"": ""ok"","
                                           + @"}";

            Task<HttpResponseMessage> responseMessageTask = Task.FromResult(new HttpResponseMessage
            {
                StatusCode = System.Net.HttpStatusCode.OK,
                Content = new StringContent(responseUrlBody)
            });
            await Task.Delay(100);
            HttpResponseMessage responseMessage = await responseMessageTask;

            Task<string> responseBodyTask = responseMessage.Content.ReadAsStringAsync();
            await responseBodyTask;

            return JsonConvert.DeserializeObject<UserInformedResponse>(responseBodyTask.Result);
        }

        private string createHeaderHash(params string[] i_params)
        {
            string headerHash = null;
            if (i_params != null && i_params.Length > 0)
            {
                var headerBuilder = new System.Text.StringBuilder();

                foreach (string subParam in i_params)
                {
                    headerBuilder.Append(subParam).Append("-");
                }
                headerBuilder.Append(InstogramServiceConsts.Config.SECRET_KEY);

                string rawHaderConstructed = headerBuilder.ToString();
                string md5HeaderConstructed = MD5Tool.CalculateMD5Hash(rawHaderConstructed);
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
            if (i_successResponse != null
                && i_successResponse.Validate()
                && !string.IsNullOrEmpty(i_successResponse.Header))
            {
                // Validate the response json
                string validationSecret = InstogramServiceConsts.Config.SECRET_KEY;
                string rawHeaderReconstructed = i_successResponse.CreateValidationString(validationSecret);
                if (!string.IsNullOrEmpty(rawHeaderReconstructed))
                {
                    string md5HeaderReconstructed = MD5Tool.CalculateMD5Hash(rawHeaderReconstructed);
                    string base64MD5HeaderReconstructed = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(md5HeaderReconstructed));
                    logger.Info($"--- i_successResponse.Header: \"{i_successResponse.Header}\"" 
                               + $"\n--- md5HeaderReconstructed: \"{md5HeaderReconstructed}\"" 
                               + $"\n--- base64MD5HeaderReconstructed: \"{base64MD5HeaderReconstructed}\"");
                    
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
            string url = null;
            var ggEnvironment = GGApp.Environment;
            switch (ggEnvironment)
            {
                case GGEnvironment.DEVELOPMENT:
                case GGEnvironment.HOMOLOG:
                    url = "https://moderation.example";
                    break;
            }
            return url;
        }
    }
}
