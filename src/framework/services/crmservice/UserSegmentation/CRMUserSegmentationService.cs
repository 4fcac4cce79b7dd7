using System;
using System.Collections.Generic;
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Services.User;

namespace BrataRen.Framework.Services.CRMService.UserSegmentation
{
    /// <summary>
    /// Fetches the user's CRM segments (POST /v1/user-segmentation/segments through the CRM adapter) and keeps the last answer.
    /// </summary>
    public class CRMUserSegmentationService : ICRMUserSegmentationService
    {
        private ICRMServiceAPIAdapter adapter;
        private List<string> userSegments = new List<string>();

        public void Awake()
        {
            adapter = new BrataRenCRMServiceAPIAdapter();
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }

        public void FetchUserSegments(Action i_successCallback, Action i_errorCallback)
        {
            IUserService userService = ServiceLocator.Instance.GetService<IUserService>();
            if (adapter == null || userService == null)
            {
                i_errorCallback?.Invoke();
                return;
            }

            FetchUserSegmentsRESTRequest request = new FetchUserSegmentsRESTRequest();
            request.AppID = GGApp.AppID;
            request.AppVersion = GGApp.AppVersion;
            request.Header = null;
            request.Platform = GGApp.PlatformStr;
            request.SDKVersion = "1.1.1";
            request.UserID = userService.GetUserID();

            adapter.FetchUserSegments(request, (FetchUserSegmentsRESTResponse i_successResponse, string i_rawResponse) =>
            {
                userSegments = i_successResponse.Segments != null ? new List<string>(i_successResponse.Segments) : new List<string>();
                i_successCallback?.Invoke();
            }, (GGRESTErrorResponse i_errorResponse, string i_rawResponse) =>
            {
                i_errorCallback?.Invoke();
            });
        }

        public List<string> GetUserSegments()
        {
            return new List<string>(userSegments);
        }
    }
}
