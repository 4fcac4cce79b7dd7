using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.CRMService.UserSegmentation
{
    /// <summary>
    /// Fetches and keeps the CRM segments of the current user.
    /// </summary>
    public interface ICRMUserSegmentationService : IService
    {
        void FetchUserSegments(Action i_successCallback, Action i_errorCallback);

        List<string> GetUserSegments();
    }
}
