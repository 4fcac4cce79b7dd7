using System.Threading.Tasks;
using BrataRen.Framework.Services.Instogram.RestApi;

namespace BrataRen.Framework.Services.Instogram
{
    /// <summary>
    /// REST adapter of Instogram, the user moderation backend (reports, the player's ban / report state).
    /// </summary>
    internal interface IInstogramAdapter
    {
        Task<ReportUserResponse> SubmitReportAsync(ReportUserRequest i_request);

        Task<UserStateResponse> GetUserStateAsync(UserStateRequest i_request);

        Task<UserInformedResponse> SetUserInformedAsync(UserInformedRequest i_request);
    }
}
