using BrataRen.Framework.Core;

namespace BrataRen.Framework.Services.CRMService.UserSegmentation
{
    /// <summary>
    /// POST /v1/user-segmentation/segments: asks the CRM for the segments the user belongs to.
    /// </summary>
    public class FetchUserSegmentsRESTRequest : GGRESTBaseRequest
    {
    }
}
