using BrataRen.Framework.Core;

namespace BrataRen.Framework.Services.DataPolicy
{
    /// <summary>
    /// Callback types of the GDPR client service and its REST adapter.
    /// </summary>
    public static class GDPRClientServiceConsts
    {
        /// <summary>Called when the player asked to delete their data: the game wipes what it keeps on the device.</summary>
        public delegate void DeleteDataFromDevice();

        public delegate void InternalPostStatusSuccessHandler(GGRESTBaseResponse i_successResponse, string i_rawResponse);

        public delegate void InternalPostStatusErrorHandler(GGRESTErrorResponse i_errorResponse, string i_rawResponse);
    }
}
